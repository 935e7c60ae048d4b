/*
 * Stands in for a real web view where none is available. Every call succeeds without loading or
 * showing anything, and Loaded always reports true. Only the insets are kept, so code that sets
 * them and reads them back still sees consistent values.
 */
using UnityEngine;

namespace Content
{
    /// <summary>
    /// Web view editor impl.
    /// </summary>
    public class WebViewEditorStubImpl : MonoBehaviour, IWebView
    {
        private WebViewInsets insets = new WebViewInsets(0, 0, 0, 0, -1, -1);

        public event LoadCompleteDelegate OnLoadComplete;
        public event ReceivedMessageDelegate OnReceivedMessage;
        public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
        public event WebViewShouldCloseDelegate OnWebViewShouldClose;
        
        public void Init()
        {
        }
        
        public bool Loaded()
        {
            return true;
        }
        
        
        public void SetTransparentBackground(bool transparent)
        {
        }
        
        /// <summary>
        /// Copies only the four edges; Width and Height keep the -1 set at construction, whatever
        /// the argument holds.
        /// </summary>
        public void SetInsets(WebViewInsets insets)
        {
            this.insets.Top = insets.Top;
            this.insets.Left = insets.Left;
            this.insets.Bottom = insets.Bottom;
            this.insets.Right = insets.Right;
        }

        public void SetLocalUrl(string url)
        {
        }

        public void AutoShowWhenLoadComplete(bool autoShow)
        {
        }

        public void AddUrlScheme(string scheme)
        {
        }

        public WebViewInsets GetInsets()
        {
            // Returns a copy of the struct, so changing the result does not alter the stored
            // insets.
            return insets;
        }
        
        public void Load()
        {
        }
        
        public void Hide()
        {
        }
        
        public void Show()
        {
        }
        
        public void EvaluatingJavaScript(string javaScript, bool requiresCallback=false)
        {
        }
    }
}
