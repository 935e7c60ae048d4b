/*
 * Defines the embedded web view contract. Callers set a local URL and options and call Load, then
 * learn the outcome through OnLoadComplete. Messages from the page arrive through
 * OnReceivedMessage, and script results arrive through OnEvalJavaScriptFinished.
 */
namespace Content
{
    public delegate void EvalJavaScriptFinishedDelegate(IWebView webView, string result);

    public interface IWebView
    {
        event LoadCompleteDelegate OnLoadComplete;

        event ReceivedMessageDelegate OnReceivedMessage;

        event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;

        event WebViewShouldCloseDelegate OnWebViewShouldClose;

        void Init();



        void SetLocalUrl(string url); 


        void AutoShowWhenLoadComplete(bool autoShow);

        void AddUrlScheme(string scheme);

        /// <summary>
        /// Returns void, so any script result can only come back through OnEvalJavaScriptFinished.
        /// </summary>
        void EvaluatingJavaScript(string javaScript, bool requiresCallback);

        /// <summary>
        /// Set the background to transparent, and webview content rendering should take care to display transparent content
        /// If not, the background will go back to normal when the page is fully loaded.
        /// </summary>
        /// <param name="transparent">Transparent.</param>
        void SetTransparentBackground(bool transparent);

        void SetInsets(WebViewInsets insets);

        WebViewInsets GetInsets();

        void Load();

        void Hide();

        void Show();

        bool Loaded();

    }

    public delegate void LoadCompleteDelegate(IWebView webView, bool success, string errorMessage);

    public delegate void ReceivedMessageDelegate(IWebView webView, WebViewMessage message);
}
