/*
 * Attaches one web view component to a GameObject on request and reuses one that is already
 * present. The public path always produces a WebViewUWebKitImpl.
 */
using UnityEngine;

namespace Content
{
    public class WebViewFactory
    {
        private static WebViewFactory instance;

        /// <summary>
        /// Created lazily on first read and shared afterwards.
        /// </summary>
        public static WebViewFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new WebViewFactory();
                }
                return instance;
            }
        }

        public IWebView CreateWebView(GameObject gameObject)
        {
            var webView = gameObject.GetComponent<WebViewUWebKitImpl>();
            // Init runs only when the component is newly added; an existing component is returned
            // without being initialised again.
            if (webView == null)
            {
                webView = gameObject.AddComponent<WebViewUWebKitImpl>();
                webView.Init();
            }

            return webView;
        }

        private IWebView CreateEditorStub(GameObject gameObject)
        {
            var webView = gameObject.GetComponent<WebViewEditorStubImpl>();
            if (webView == null)
            {
                webView = gameObject.AddComponent<WebViewEditorStubImpl>();
                webView.Init();
            }

            return webView;
        }
    }
}
