/*
 * Implements IWebView on top of UWebKit's UWKWebView. Init creates the native view with a
 * power-of-two texture size, and OnGUI draws that texture into windowRect and forwards mouse and
 * keyboard input to it. Load progress is kept in pageLoadProgress, and Loaded is true only at 100.
 * Page messages named "UnityMessage" are parsed from a query-string form into WebViewMessage
 * objects and raised through OnReceivedMessage. Results of asynchronous script evaluation arrive
 * through the static UWKWebView.AsyncJSEvaludateCallback and are raised as
 * OnEvalJavaScriptFinished. SetInsets only stores the rectangle that OnGUI uses for drawing and
 * hit testing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UWK;
using Content;
using Managers;
using UI;


namespace Content
{

    public class WebViewUWebKitImpl : MonoBehaviour, IWebView
    {

        public Texture2D tex;
        /// <summary>
        /// Texture size; Init replaces these defaults from the screen size.
        /// </summary>
        public int Width = 1856;
        public int Height = 1360;
        /// <summary>
        /// Screen area in GUI coordinates (top-left origin) where the page is drawn and mouse input
        /// is accepted; SetInsets sets it from the insets.
        /// </summary>
        private Rect windowRect;
        public event LoadCompleteDelegate OnLoadComplete;
        public event ReceivedMessageDelegate OnReceivedMessage;
        public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
        public event WebViewShouldCloseDelegate OnWebViewShouldClose;

        /// <summary>
        /// Ranges 0 to 100: Load resets it to 0, loadProgress updates it, and loadFinished sets it
        /// to 100.
        /// </summary>
        private int pageLoadProgress;
        public UWKWebView WebView;
        private string localUrl = string.Empty;

        WebViewInsets currentInsets = new WebViewInsets();
        public int X = 0;
        public int Y = 0;
        /// <summary>
        /// Controls drawing only; input is forwarded whether or not the view is shown.
        /// </summary>
        private bool shown = false;

        void OnDestroy()
        {
            // Destroys the native view by its ID and removes the static callback, since a static
            // event would otherwise keep referring to this destroyed component.
            UWKPlugin.UWK_DestroyView(WebView.ID);
            UWKWebView.AsyncJSEvaludateCallback -= new JSEvalDelegate(this.JSEvaluteFinished);
        }

        public bool Loaded()
        {
            return pageLoadProgress == 100;
        }

        public void EvaluatingJavaScript(string javaScript, bool requiresCallback)
        {
            WebView.EvaluateJavascript(javaScript, requiresCallback);
        }

        public void JSEvaluteFinished(string result)
        {
            if (OnEvalJavaScriptFinished != null)
            {
                OnEvalJavaScriptFinished(this, result);
            }
        }

        public void Init()
        {


            Width = Screen.width;
            Height = Screen.height;
            // Each side is rounded up to a power of two with a floor of 1024. A 1920x1080 screen
            // gives 2048x2048, and an 800x600 screen gives 1024x1024.
            Width = Mathf.Max(1024, Mathf.NextPowerOfTwo(Width));
            Height = Mathf.Max(1024, Mathf.NextPowerOfTwo(Height));
            windowRect = new Rect(X, Y, Width, Height);

            UWKWebView.ClearCookies();

            WebView = UWKWebView.AddToGameObject(this.gameObject, string.Empty, Width, Height);
            WebView.LoadProgress += new LoadProgressDelegate(this.loadProgress);
            WebView.LoadFinished += new LoadFinishedDelegate(this.loadFinished);
            WebView.NewViewRequested = null;
            WebView.ScrollSensitivity = 25f;
            WebView.LoadProgress += new LoadProgressDelegate(this.loadProgress);
            WebView.LoadFinished += new LoadFinishedDelegate(this.loadFinished);
            WebView.NewViewRequested = null;
            WebView.ContentSizeChanged += new ContentSizeChangedDelegate(this.ContentSizeChanged);
            WebView.JSMessageReceived += new JSMessageReceivedDelegate(this.JSMessageReceived);
            WebView.JSConsole += new JSConsoleDelegate(this.Console);
            // The callback is static, so its subscription is removed in OnDestroy.
            UWKWebView.AsyncJSEvaludateCallback += new JSEvalDelegate(this.JSEvaluteFinished);
            tex = WebView.WebTexture;
            // The view starts hidden; Show makes it visible.
            WebView.Hide();
        }

        public void ContentSizeChanged(UWKWebView WebView, int width, int height)
        {

        }

        public void Console(UWKWebView WebView, string message, int line, string source)
        {
            Debug.LogError("recieved Console " + message + " " + line + " " + source);
        }

        public void JSMessageReceived(UWKWebView WebView, string message, string json, Dictionary<string, object> mainMessageData)
        {
            // Every JS message also marks the page as loaded and raises OnLoadComplete with
            // success, so Loaded becomes true as soon as the page posts anything.
            loadFinished(WebView);
            if (message == "UnityMessage")
            {
                // More than one entry is logged as an error, but each entry still becomes its own
                // message.
                if (mainMessageData.Count > 1)
                {
                    Debug.LogError("UWebKit args too long");
                }
                foreach (KeyValuePair<string, object> consoleMsg in mainMessageData)
                {

                    Dictionary<string, string> args = new Dictionary<string, string>();
                    // Text before the first '?' is the type. For example,
                    // "UpdateWebViewSize?Size=Half&timestamp=12" gives type "UpdateWebViewSize"
                    // with Size=Half and timestamp=12. With no '?', or nothing after it, the
                    // arguments are empty.
                    string type = consoleMsg.Value.ToString().Split('?')[0];
                    if (consoleMsg.Value.ToString().IndexOf("?") >= 0 && consoleMsg.Value.ToString().IndexOf("?") + 1 < consoleMsg.Value.ToString().Length)
                    {
                        string courseRaw = consoleMsg.Value.ToString().Substring(consoleMsg.Value.ToString().IndexOf("?") + 1, consoleMsg.Value.ToString().Length - consoleMsg.Value.ToString().IndexOf("?") - 1);
                        string[] pairs = courseRaw.Split('&');
                        foreach (string pair in pairs)
                        {

                            // Splitting with a limit of 2 keeps any further '=' inside the value.
                            // Values are URL-unescaped but keys are not. A pair without '=' is
                            // skipped, and a repeated key keeps its last value.
                            string[] vars = pair.Split(new char[] { '=' }, 2);

                            if (vars.Length < 2)
                            {
                                Debug.LogError("Mismatch in message KVP");
                                continue;
                            }
                            string value = WWW.UnEscapeURL((vars.Length > 1) ? vars[1] : string.Empty);

                            args[vars[0]] = value;
                        }

                    }

                    WebViewMessage webViewMessage = new WebViewMessage(type, args);

                    if (OnReceivedMessage != null)
                    {
                        OnReceivedMessage(this, webViewMessage);
                    }
                }
            }

        }

        public void SetTransparentBackground(bool transparent)
        {
        }

        public void SetInsets(WebViewInsets insets)
        {
            currentInsets = insets;
            // Only Left, Top, Width and Height shape the drawing rectangle; the full insets are
            // kept for GetInsets.
            windowRect = new Rect(insets.Left, insets.Top, insets.Width, insets.Height);
        }

        public void SetLocalUrl(string url)
        {

            localUrl = url;
        }

        public void AutoShowWhenLoadComplete(bool autoShow)
        {
        }

        public void AddUrlScheme(string scheme)
        {
        }

        public WebViewInsets GetInsets()
        {
            return currentInsets;
        }

        private void LoadProgress(UWKWebView WebView, int progress)
        {
        }

        public void Load()
        {
            Debug.Log("UWK " + WebView.ID + " loading: " + localUrl);
            // Resetting progress makes Loaded false until the new page finishes, which pauses
            // WebViewManager's script queue.
            pageLoadProgress = 0;
            WebView.LoadURL(localUrl);
        }

        public void Hide()
        {
            this.shown = false;
            WebView.Hide();
        }

        public void Show()
        {
            this.shown = true;
            WebView.Show();
        }


        private void loadFinished(UWKWebView view)
        {
            pageLoadProgress = 100;
            if (OnLoadComplete != null)
            {
                OnLoadComplete(this, true, null);
            }
        }

        private void loadProgress(UWKWebView view, int progress)
        {
            pageLoadProgress = progress;
        }

        public void OnGUI()
        {
            // Resizes the native view to the rectangle on every GUI event.
            WebView.SetCurrentSize((int)windowRect.width, (int)windowRect.height);
            // While a movie plays through the plugin, nothing is drawn and no input is forwarded.
            if (!AppManager.Instance.PlayingMovieThroughPlugin())
            {
                if (WebView != null && shown)
                {
                    WebView.DrawTexture(windowRect, true);
                    WebView.DrawTextIME((int)windowRect.x, (int)windowRect.y);
                }
                if (WebView != null)
                {
                    if (Event.current.type == EventType.Layout)
                    {
                        // The mouse is sampled once per Layout event. Input uses a bottom-left
                        // origin, so y is flipped to GUI coordinates and then made relative to the
                        // rectangle. On a 1080-high screen, mouse y 500 becomes 580, and with a
                        // rectangle top of 86 the view receives 494.
                        Vector3 mousePos = Input.mousePosition;
                        mousePos.y = Screen.height - mousePos.y;
                        if (windowRect.Contains(mousePos))
                        {
                            mousePos.x -= windowRect.x;
                            mousePos.y -= windowRect.y;
                            WebView.ProcessMouse(mousePos);
                        }
                    }
                    if (Event.current.isKey)
                    {
                        // Backspace is forwarded only while the FormatAdorner panel is shown;
                        // otherwise the page never receives it.
                        if (Event.current.keyCode == KeyCode.Backspace)
                        {
                            if (AdornerManager.Instance != null && AdornerManager.Instance.CurrentlyShownPanel != null &&
                                AdornerManager.Instance.CurrentlyShownPanel.GetType() == typeof(FormatAdorner))
                            {
                                WebView.ProcessKeyboard(Event.current);
                            }
                        }
                        else
                        {
                            WebView.ProcessKeyboard(Event.current);
                        }
                        // After forwarding, Tab is marked used so that other GUI code ignores it.
                        if (Event.current.keyCode == KeyCode.Tab || Event.current.character == '\t')
                        {
                            Event.current.Use();
                        }
                    }
                }
            }
        }
    }
}
