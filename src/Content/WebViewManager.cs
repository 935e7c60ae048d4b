/*
 * Wraps a platform web view, which Initialize creates through WebViewFactory, and sizes it, shows
 * it and feeds it script calls. EvaluatingJavaScript queues each JavaScript call, and Update sends
 * one per frame once the page reports loaded. OnEvalJavaScriptFinished receives the results and
 * saves exported data to disk according to each result's prefix. Messages posted by the page go to
 * a WebViewMessageHandler, which raises this class's public delegates and can change
 * CurrentWebViewSize. Layout is kept as inset sets for a 1024x768 reference screen and scaled to
 * the real screen by CurrentResolutionInsets. Initialize must run before the other members,
 * because it creates WebView, the inset sets and messageHandler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using Managers;
using Content;

namespace Content
{
    public class WebViewManager : MonoBehaviour
    {
        public delegate void BaseWebEventDelegate();

        public delegate void ButtonUpdateWebviewDelegate(bool enable, string buttonName);

        public delegate void ReturnUrlUpdatedDelegate(string message);

        /// <summary>
        /// Layout presets, each backed by one inset set built in Initialize; the three sets differ
        /// only in their bottom inset and height.
        /// </summary>
        public enum WebViewSize
        {
            Half,
            ThreeQuater,
            Full,
        }

        public WebViewManager.BaseWebEventDelegate OnContentClicked;

        public WebViewManager.BaseWebEventDelegate OnBackgroundResizeMessage;

        public WebViewManager.ReturnUrlUpdatedDelegate OnReturnURLUpdated;

        public WebViewManager.ButtonUpdateWebviewDelegate OnUpdateApplicationButton;

        public WebViewManager.WebViewSize CurrentWebViewSize = WebViewManager.WebViewSize.Full;

        public bool IsShowing;

        public Image BackgroundGreyoutSolidColor;

        [SerializeField]
        private string localUrl = "index.html";

        /// <summary>
        /// Reference insets measured in a 1024x768 space and built in Initialize. All three sets
        /// share top 61, left 47 and right 50 and differ in bottom (47, 447, 280), which gives
        /// heights of 660, 260 and 427.
        /// </summary>
        private WebViewInsets fullInsetsInPixelsFor1024ResolutionLeftAligned;

        private WebViewInsets halfInsetsInPixelsFor1024ResolutionLeftAligned;

        private WebViewInsets threeQuatersInsetsInPixelsFor1024ResolutionLeftAligned;

        /// <summary>
        /// Pending script calls. Update removes at most one per frame, so calls are sent in the
        /// order they were queued.
        /// </summary>
        private Queue<WebViewManager.JavascriptMessage> messageQueue = new Queue<WebViewManager.JavascriptMessage>();

        public WebViewMessageHandler messageHandler;

        public IWebView WebView;

        private string errorMessage;

        public WebViewInsets NormalizedResolutionInsets
        {
            get
            {
                // Returns the preset for CurrentWebViewSize in 768-high reference units, mirrored
                // to the right edge while RightAlignWebview is true.
                WebViewInsets webViewInsets = this.fullInsetsInPixelsFor1024ResolutionLeftAligned;
                if (this.CurrentWebViewSize == WebViewManager.WebViewSize.Half)
                {
                    webViewInsets = this.halfInsetsInPixelsFor1024ResolutionLeftAligned;
                }
                else if (this.CurrentWebViewSize == WebViewManager.WebViewSize.ThreeQuater)
                {
                    webViewInsets = this.threeQuatersInsetsInPixelsFor1024ResolutionLeftAligned;
                }
                if (this.RightAlignWebview())
                {
                    // Screen width expressed in 768-high units. At 1920x1080, 768/1080*1920 rounds
                    // to 1365, so the full preset's left inset becomes 1365-927-50 = 388 and its
                    // right inset stays 50.
                    int width = Mathf.RoundToInt(768f / Screen.height * Screen.width);
                    webViewInsets = new WebViewInsets(webViewInsets.Top, width - webViewInsets.Width - webViewInsets.Right, webViewInsets.Bottom, webViewInsets.Right, webViewInsets.Width, webViewInsets.Height);
                }
                return webViewInsets;
            }
        }

        /// <summary>
        /// True while Help is either the current or the last TopBar selection. Both inset
        /// properties then place the view by its distance from the right edge.
        /// </summary>
        private bool RightAlignWebview()
        {
            return TopBar.Instance.CurrentActiveSelection == TopBar.TopBarGroups.Help || TopBar.Instance.LastActiveSelection == TopBar.TopBarGroups.Help;
        }

        public WebViewInsets CurrentResolutionInsets
        {
            get
            {
                WebViewInsets webViewInsets = this.fullInsetsInPixelsFor1024ResolutionLeftAligned;
                if (this.CurrentWebViewSize == WebViewManager.WebViewSize.Half)
                {
                    webViewInsets = this.halfInsetsInPixelsFor1024ResolutionLeftAligned;
                }
                else if (this.CurrentWebViewSize == WebViewManager.WebViewSize.ThreeQuater)
                {
                    webViewInsets = this.threeQuatersInsetsInPixelsFor1024ResolutionLeftAligned;
                }
                // Each reference value is scaled by Screen.height/768. Full preset at 1920x1080:
                // top = ceil(61*1080/768) = 86 and height = floor(660*1080/768) = 928. Width =
                // floor(927/660*928) = 1303, which keeps the reference aspect ratio. Bottom =
                // 1080-86-928 = 66.
                int top = Mathf.CeilToInt(webViewInsets.Top / 768f * Screen.height);
                int height = Mathf.FloorToInt((768 - webViewInsets.Top - webViewInsets.Bottom) / 768f * Screen.height);
                int width = Mathf.FloorToInt((1024 - webViewInsets.Left - webViewInsets.Right) / (768f - webViewInsets.Top - webViewInsets.Bottom) * height);
                int bottom = Screen.height - top - height;
                // The left margin is scaled by the same factor as the top (scaled top over
                // reference top): ceil(47/61*86) = 67. The opposite side takes whatever remains,
                // here right = 1920-67-1303 = 550.
                int left = Mathf.CeilToInt((float)webViewInsets.Left / webViewInsets.Top * top);
                int right = Screen.width - left - width;
                if (this.RightAlignWebview())
                {
                    // When right aligned, the right margin is scaled instead: ceil(50/61*86) = 71.
                    // The left then takes the rest, 1920-71-1303 = 546 in the 1080p example.
                    right = Mathf.CeilToInt((float)webViewInsets.Right / webViewInsets.Top * top);
                    left = Screen.width - right - width;
                }
                return new WebViewInsets(top, left, bottom, right, width, height);
            }
        }

        /// <summary>
        /// Forwards to messageHandler, which is only assigned at the end of Initialize; using this
        /// property earlier dereferences null.
        /// </summary>
        public bool ActivelyRequestMessages
        {
            get
            {
                return this.messageHandler.ActivelyRequestMessages;
            }
            set
            {
                this.messageHandler.ActivelyRequestMessages = value;
            }
        }

        public void Initialize()
        {
            // The factory builds the view on this GameObject, and its four events are routed to
            // this class's handlers.
            this.WebView = WebViewFactory.Instance.CreateWebView(base.gameObject);
            this.WebView.OnReceivedMessage += new ReceivedMessageDelegate(this.OnReceivedMessage);
            this.WebView.OnLoadComplete += new LoadCompleteDelegate(this.OnLoadComplete);
            this.WebView.OnWebViewShouldClose += new WebViewShouldCloseDelegate(this.OnWebViewShouldClose);
            this.WebView.OnEvalJavaScriptFinished += new EvalJavaScriptFinishedDelegate(this.OnEvalJavaScriptFinished);
            // Reference margins in 1024x768 pixels. Width is always 1024-47-50 = 927, and each
            // height is 768 minus the top and that preset's bottom.
            int top = 61;
            int left = 47;
            int right = 50;
            int halfBottom = 447;
            int threeQuartersBottom = 280;
            this.fullInsetsInPixelsFor1024ResolutionLeftAligned = new WebViewInsets(top, left, 47, right, 1024 - left - right, 768 - top - 47);
            this.halfInsetsInPixelsFor1024ResolutionLeftAligned = new WebViewInsets(top, left, halfBottom, right, 1024 - left - right, 768 - top - halfBottom);
            this.threeQuatersInsetsInPixelsFor1024ResolutionLeftAligned = new WebViewInsets(top, left, threeQuartersBottom, right, 1024 - left - right, 768 - top - threeQuartersBottom);
            this.WebView.SetTransparentBackground(true);
            // Applies the preset for the current size, which is Full unless it was changed before
            // Initialize.
            this.WebView.SetInsets(this.CurrentResolutionInsets);
            // Every language change pushes the new code to the page. OnDestroy removes this
            // subscription.
            LanguageManager.Instance.OnLanguageChanged += new LanguageManager.OnLanguageChangedDelegate(this.SetWebContentLanguage);
            // Created last; ActivelyRequestMessages cannot be used until this line has run.
            this.messageHandler = new WebViewMessageHandler(this);
        }

        /// <summary>
        /// Only queues the call, so it can be used before the page has loaded; Update sends it in a
        /// later frame.
        /// </summary>
        public void EvaluatingJavaScript(string javaScript, bool requiresCallback = false)
        {
            this.messageQueue.Enqueue(new WebViewManager.JavascriptMessage(javaScript, requiresCallback));
        }

        private void Update()
        {
            // Waits until a view exists and reports Loaded. While WebView is null (after
            // OnWebViewShouldClose) or a page is loading, calls accumulate in the queue.
            if (this.messageQueue.Count > 0 && this.WebView != null && this.WebView.Loaded())
            {
                WebViewManager.JavascriptMessage message = this.messageQueue.Dequeue();
                // The coroutine waits one more frame before evaluating.
                base.StartCoroutine(this.ExecuteMessage(message));
            }
        }

        private IEnumerator ExecuteMessage(WebViewManager.JavascriptMessage message)
        {
            yield return null;
            // The polling call sent after handled messages is not logged. Other scripts are
            // logged, cut to their first 1024 characters plus " [...]".
            if (message.Javascript != "requestNextUniWebViewMessage()")
            {
                string js = message.Javascript;
                if (js.Length > 1024)
                {
                    js = js.Substring(0, 1024) + " [...]";
                }
                UnityEngine.Debug.Log("Sending JS: " + js);
            }
            this.WebView.EvaluatingJavaScript(message.Javascript, message.RequiresCallback);
            yield break;
        }

        private void OnDestroy()
        {
            LanguageManager.Instance.OnLanguageChanged -= new LanguageManager.OnLanguageChangedDelegate(this.SetWebContentLanguage);
        }

        public void LoadURL(string url)
        {
            // Any url that lacks the substring "http" is treated as local, and the "fake" scheme
            // is registered before loading.
            if (!url.Contains("http"))
            {
                this.WebView.AddUrlScheme("fake");
            }
            this.WebView.SetLocalUrl(url);
            // Auto-show is turned off so that visibility follows only Show, Hide and IsShowing.
            this.WebView.AutoShowWhenLoadComplete(false);
            this.WebView.Load();
            // Clears the previous error; OnLoadComplete sets it again if this load fails.
            this.errorMessage = null;
        }

        public void Hide()
        {
            // The view is called only when the flag actually changes, so repeated Hide or Show
            // calls do nothing.
            if (this.IsShowing)
            {
                this.IsShowing = false;
                this.WebView.Hide();
            }
        }

        public void Show()
        {
            if (!this.IsShowing)
            {
                this.IsShowing = true;
                this.WebView.Show();
            }
        }

        public void HideAndLoadURLDelayed(string url)
        {
            this.Hide();
            // Hides immediately, then starts the load after a 0.01 s coroutine delay.
            base.StartCoroutine(this.LoadURLDelayed(url, 0.01f));
        }

        private IEnumerator LoadURLDelayed(string url, float delay)
        {
            yield return new WaitForSeconds(delay);
            this.LoadURL(url);
            yield break;
        }

        private void OnReceivedMessage(IWebView view, WebViewMessage message)
        {
            this.messageHandler.Handle(message);
        }

        private void OnLoadComplete(IWebView view, bool success, string error)
        {
            // Only failures are recorded; a successful load leaves errorMessage as it is.
            if (!success)
            {
                this.errorMessage = error;
                UnityEngine.Debug.Log("Something wrong in webview loading: " + this.errorMessage);
            }
        }

        public void OnEvalJavaScriptFinished(IWebView view, string result)
        {
            // Dispatches an evaluation result by its prefix. An empty result is ignored without
            // logging, and any other unmatched result is logged.
            if (result.StartsWith("SAVEDATA_"))
            {
                UnityEngine.Debug.Log("Saving SDT Project from DataLength" + result.Length);
                string saveData = result.Replace("SAVEDATA_", string.Empty);
                // The payload after the prefix has the form "<project id>@<data>". The text before
                // the first '@' must parse as a Guid, or the Guid constructor throws. With no '@',
                // IndexOf returns -1 and Substring throws.
                int separatorIndex = saveData.IndexOf("@");
                string projectId = saveData.Substring(0, separatorIndex);
                // Removes "<id>@" so that only the data remains.
                string data = saveData.Replace(projectId + "@", string.Empty);
                AppManager.Instance.ReceiveSaveDataforProjectID(new Guid(projectId), data);
            }
            else if (result.StartsWith("PREVIEW_@data:image/jpeg;base64,"))
            {
                UnityEngine.Debug.Log("Saving SDT Preview from DataLength: " + result.Length);
                // The decoded JPEG is written to SDTPreview.jpg under the current project's save
                // path, then the lobby is told that project's preview changed.
                string base64Image = result.Replace("PREVIEW_@data:image/jpeg;base64,", string.Empty);
                byte[] bytes = Convert.FromBase64String(base64Image);
                string path = AppManager.Instance.CurrentProjectSavePath + "SDTPreview.jpg";
                string directoryName = System.IO.Path.GetDirectoryName(path);
                // Creates the parent folder before the file is written.
                IOUtil.Directory.CreateDirectory(directoryName);
                IOUtil.File.WriteAllBytes(path, bytes);
                LobbyManager.Instance.SDTPreviewUpdated(AppManager.Instance.CurrentProjectID);
            }
            else if (result.StartsWith("data:image/jpeg;base64,"))
            {
                UnityEngine.Debug.Log("Saving SDT Image from DataLength" + result.Length);
                string base64Image = result.Replace("data:image/jpeg;base64,", string.Empty);
                byte[] bytes = Convert.FromBase64String(base64Image);
                // The file is named from DateTime.Now.ToFileTime(), a count of 100-nanosecond
                // ticks, so exports made at different ticks get different names.
                string path = Model.Project.PersisterUtilities.GetMediaStorageLocation() + DateTime.Now.ToFileTime() + ".jpg";
                string directoryName = System.IO.Path.GetDirectoryName(path);
                IOUtil.Directory.CreateDirectory(directoryName);
                IOUtil.File.WriteAllBytes(path, bytes);
                // Tells the page the export finished (queued like any other call), then hands the
                // saved image to an external app.
                this.EvaluatingJavaScript("window.ExportDone()", false);
                UI.CaptureToolPane.Instance.CurrentCaptureManager.PresentImageToExternalApp(path);
            }
            else if (result.StartsWith("data:application/pdf;base64,"))
            {
                UnityEngine.Debug.Log("Saving SDT PDF from DataLength" + result.Length);
                string base64Pdf = result.Replace("data:application/pdf;base64,", string.Empty);
                byte[] bytes = Convert.FromBase64String(base64Pdf);
                string path = Model.Project.PersisterUtilities.GetDocumentStorageLocation() + DateTime.Now.ToFileTime() + ".pdf";
                string directoryName = System.IO.Path.GetDirectoryName(path);
                IOUtil.Directory.CreateDirectory(directoryName);
                IOUtil.File.WriteAllBytes(path, bytes);
                // Same steps as the image branch, but the PDF goes to the document storage
                // location.
                this.EvaluatingJavaScript("window.ExportDone()", false);
                UI.CaptureToolPane.Instance.CurrentCaptureManager.PresentPDFToExternalApp(path);
            }
            else if (!string.IsNullOrEmpty(result))
            {
                UnityEngine.Debug.Log("Received JS Result but couldnt parse it: " + result);
            }
        }

        public void SetWebContentLanguage()
        {
            // The language code is placed inside single quotes without escaping.
            string javaScript = "unityEmitMessage('LanguageChange', '" + LanguageManager.Instance.SelectedLanguageCode + "')";
            this.EvaluatingJavaScript(javaScript, false);
        }

        private bool OnWebViewShouldClose(IWebView view)
        {
            // Only the view owned by this manager is released and allowed to close. Nulling
            // WebView stops Update from sending queued scripts.
            if (this.WebView == view)
            {
                this.WebView = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Queue entry pairing a script with whether its return value should come back through
        /// OnEvalJavaScriptFinished.
        /// </summary>
        public struct JavascriptMessage
        {
            public string Javascript;

            public bool RequiresCallback;

            public JavascriptMessage(string javascript, bool requiresCallback)
            {
                this.Javascript = javascript;
                this.RequiresCallback = requiresCallback;
            }
        }
    }
}
