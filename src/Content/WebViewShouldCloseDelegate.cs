/*
 * Bool-returning close check. With several handlers attached, invoking it yields only the last
 * handler's result.
 */
namespace Content
{
    public delegate bool WebViewShouldCloseDelegate(IWebView webView);
}
