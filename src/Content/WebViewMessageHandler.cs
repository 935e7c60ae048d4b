/*
 * Interprets messages posted by the web page and acts on them for the owning WebViewManager.
 * Handle first drops a message that repeats the previous type with a timestamp no newer than the
 * last one seen. It then switches on the type: some cases raise the manager's delegates, some call
 * other managers, and some answer the page by queuing JavaScript through the manager. While
 * ActivelyRequestMessages is set, handling or dropping a message queues a request for the next
 * one, so the page is polled one message at a time. Most cases log a missing argument with
 * LogMessageErrorInformation and then do nothing.
 */
using Content;
using Managers;
using UI;
using UnityEngine;
using Model.Project;
using System.Collections.Generic;

namespace Content
{
    public class WebViewMessageHandler
    {
        /// <summary>
        /// Type of the last accepted timestamped message; used only to detect repeats, together
        /// with lastTimestamp.
        /// </summary>
        private string lastMessageType = string.Empty;

        private WebViewManager webViewManager;

        private long lastTimestamp;

        public WebViewMessageHandler(WebViewManager webViewManager)
        {
            // Polling stays off until the manager switches it on.
            this.ActivelyRequestMessages = false;
            this.webViewManager = webViewManager;
        }

        public bool ActivelyRequestMessages { get; set; }

        public void Handle(WebViewMessage message)
        {
            // Example: "UpdateButtonState" with timestamp 5 is accepted; the same type again with
            // 5 is dropped, and with 6 it is accepted. A message of another type always passes and
            // replaces the stored pair, even if its timestamp is older. A missing or unparseable
            // timestamp skips the check and leaves the stored pair unchanged.
            if (message.Args.ContainsKey("timestamp"))
            {
                long timestamp = 0L;
                if (long.TryParse(message.Args["timestamp"], out timestamp))
                {
                    if (this.lastTimestamp >= timestamp && message.Type == this.lastMessageType)
                    {
                        // A dropped message still asks for the next one while polling, because
                        // otherwise the request is only sent at the end of Handle.
                        if (this.ActivelyRequestMessages)
                        {
                            this.webViewManager.EvaluatingJavaScript("requestNextUniWebViewMessage()", false);
                        }
                        return;
                    }
                    this.lastMessageType = message.Type;
                    this.lastTimestamp = timestamp;
                }
            }
            switch (message.Type)
            {
                case "UpdateReturnURL":
                    if (!message.Args.ContainsKey("URL"))
                    {
                        this.LogMessageErrorInformation(message);
                    }
                    else if (this.webViewManager.OnReturnURLUpdated != null)
                    {
                        this.webViewManager.OnReturnURLUpdated(message.Args["URL"]);
                    }
                    break;
                case "UpdateButtonState":
                    // If both keys are present, EnableButton wins and DisableButton is ignored.
                    if (!message.Args.ContainsKey("EnableButton") && !message.Args.ContainsKey("DisableButton"))
                    {
                        this.LogMessageErrorInformation(message);
                    }
                    else if (message.Args.ContainsKey("EnableButton"))
                    {
                        if (this.webViewManager.OnUpdateApplicationButton != null)
                        {
                            this.webViewManager.OnUpdateApplicationButton(true, message.Args["EnableButton"]);
                        }
                    }
                    else if (message.Args.ContainsKey("DisableButton") && this.webViewManager.OnUpdateApplicationButton != null)
                    {
                        this.webViewManager.OnUpdateApplicationButton(false, message.Args["DisableButton"]);
                    }
                    break;
                case "FormatAdorner":
                    if (!message.Args.ContainsKey("State"))
                    {
                        this.LogMessageErrorInformation(message);
                    }
                    else
                    {
                        // Only the exact value "Show" shows the adorner; any other value hides it.
                        AdornerManager.Instance.ShowFormatAdorner(message.Args["State"] == "Show");
                    }
                    break;
                case "UpdateWebViewSize":
                    if (!message.Args.ContainsKey("Size"))
                    {
                        this.LogMessageErrorInformation(message);
                    }
                    else
                    {
                        // "Quarter" selects the ThreeQuater preset. An unrecognised Size leaves
                        // the size unchanged, but the insets are still reapplied and the resize
                        // delegate is still raised.
                        if (message.Args["Size"] == "Half")
                        {
                            this.webViewManager.CurrentWebViewSize = WebViewManager.WebViewSize.Half;
                        }
                        else if (message.Args["Size"] == "Full")
                        {
                            this.webViewManager.CurrentWebViewSize = WebViewManager.WebViewSize.Full;
                        }
                        else if (message.Args["Size"] == "Quarter")
                        {
                            this.webViewManager.CurrentWebViewSize = WebViewManager.WebViewSize.ThreeQuater;
                        }
                        // Recomputes pixel insets for the current screen through the manager's
                        // CurrentResolutionInsets.
                        this.webViewManager.WebView.SetInsets(this.webViewManager.CurrentResolutionInsets);
                        if (this.webViewManager.OnBackgroundResizeMessage != null)
                        {
                            this.webViewManager.OnBackgroundResizeMessage();
                        }
                    }
                    break;
                case "ShowMediaPicker":
                    if (!message.Args.ContainsKey("Type") || !message.Args.ContainsKey("ElementID"))
                    {
                        this.LogMessageErrorInformation(message);
                    }
                    else
                    {
                        string elementId = message.Args["ElementID"];
                        // A Type other than Image or Video is ignored without logging.
                        if (message.Args["Type"] == "Image")
                        {
                            CaptureToolPane.Instance.SelectImage(elementId);
                        }
                        else if (message.Args["Type"] == "Video")
                        {
                            CaptureToolPane.Instance.SelectVideo(elementId);
                        }
                    }
                    break;
                case "DeleteMedia":
                    if (!message.Args.ContainsKey("Path"))
                    {
                        this.LogMessageErrorInformation(message);
                    }
                    else
                    {
                        CaptureToolPane.Instance.RemoveMedia(message.Args["Path"]);
                    }
                    break;
                case "ContentInteraction":
                    if (!message.Args.ContainsKey("InteractionType"))
                    {
                        this.LogMessageErrorInformation(message);
                    }
                    else
                    {
                        // Only "Clicked" is supported; any other interaction type is logged as an
                        // error.
                        switch (message.Args["InteractionType"])
                        {
                            case "Clicked":
                                if (this.webViewManager.OnContentClicked != null)
                                {
                                    this.webViewManager.OnContentClicked();
                                }
                                break;
                            default:
                                UnityEngine.Debug.LogError("Unsupported InteractionType for " + message.Type);
                                break;
                        }
                    }
                    break;
                case "LoadProject":
                    {
                        // Reads the current project's file from disk on every request. This case
                        // checks no arguments.
                        Model.Project.Project project = PersisterUtilities.LoadProjectFile(PersisterUtilities.GetProjectFilePath(AppManager.Instance.CurrentProjectID));
                        string stdPathForProject = project.StudentDocumentationToolProject;
                        // The stored path is URL-unescaped and placed in the call without quotes,
                        // so its text becomes JavaScript source as it stands.
                        this.webViewManager.EvaluatingJavaScript("window.loadProject(" + WWW.UnEscapeURL(stdPathForProject) + ")", false);
                        break;
                    }
                case "ApplicationDataPath":
                    {
                        string path = WebViewConfigurationController.CurrentConfiguration.PrefixedAbsoluteSDTFolder;
                        path = PrefixManager.NormalizeFileURI(path);
                        // The folder path is normalised and then escaped for a single-quoted
                        // JavaScript literal. ProjectDataPath below is escaped but not normalised.
                        this.webViewManager.EvaluatingJavaScript("window.setSDTPath('" + EscapeJavaScriptString(path) + "')", false);
                        break;
                    }
                case "ProjectDataPath":
                    this.webViewManager.EvaluatingJavaScript("window.setProjectPath('" + EscapeJavaScriptString(WebViewConfigurationController.CurrentConfiguration.PrefixedAbsoluteProjectsFolder) + "')", false);
                    break;
                case "LockedStatus":
                    // bool.ToString gives "True" or "False"; lowercasing turns it into the
                    // JavaScript literal true or false.
                    this.webViewManager.EvaluatingJavaScript("window.setLockedStatus(" + TopBar.Instance.GetSDTLockStatus().ToString().ToLower() + ")", false);
                    break;
                case "LobbySDTPreview":
                    // With requiresCallback set, the return value comes back through
                    // WebViewManager.OnEvalJavaScriptFinished, which chooses what to do from the
                    // result's prefix.
                    this.webViewManager.EvaluatingJavaScript("window.getLobbySDTPreview()", true);
                    break;
                case "Language":
                    if (!message.Args.ContainsKey("Request"))
                    {
                        this.LogMessageErrorInformation(message);
                    }
                    else if (message.Args["Request"] == "Current")
                    {
                        this.webViewManager.SetWebContentLanguage();
                    }
                    break;
                case "AnalyticEvent":
                    // Dictionary keys are unique, so each message logs at most one arrival; all
                    // other keys are ignored.
                    foreach (KeyValuePair<string, string> keyValuePair in message.Args)
                    {
                        if (keyValuePair.Key == "Entered")
                        {
                            AnalyticsLogger.Instance.LogArrival(keyValuePair.Value);
                        }
                    }
                    break;
                case "Export":
                    if (!message.Args.ContainsKey("Type"))
                    {
                        this.LogMessageErrorInformation(message);
                    }
                    else if (message.Args["Type"] == "Image")
                    {
                        // Both export calls ask for a callback; the manager saves the returned
                        // base64 data and presents the resulting file.
                        this.webViewManager.EvaluatingJavaScript("window.getExportImage()", true);
                    }
                    else if (message.Args["Type"] == "PDF")
                    {
                        this.webViewManager.EvaluatingJavaScript("window.getExportPDF()", true);
                    }
                    break;
                case "GetPlatform":
                    {
                        // Reports this fixed platform string whatever the actual runtime is.
                        string platform = "WIN_STANDALONE";
                        UnityEngine.Debug.Log("unityEmitMessage('setPlatform', '" + platform + "')");
                        this.webViewManager.EvaluatingJavaScript("unityEmitMessage('setPlatform', '" + platform + "')", false);
                        break;
                    }
                case "PlayVideo":
                    if (!message.Args.ContainsKey("Path"))
                    {
                        this.LogMessageErrorInformation(message);
                    }
                    else
                    {
                        string path = message.Args["Path"];
                        AppManager.Instance.PlayVideoInFullscreen(path, true);
                    }
                    break;
                case "AudioVolume":
                    if (!message.Args.ContainsKey("AudioVolumeValue"))
                    {
                        this.LogMessageErrorInformation(message);
                    }
                    break;
                case "AudioRecorded":
                    if (!message.Args.ContainsKey("AudioData") || !message.Args.ContainsKey("AudioSampleRate") || !message.Args.ContainsKey("IsLastAudioData") || !message.Args.ContainsKey("AudioNumOfBuffers"))
                    {
                        this.LogMessageErrorInformation(message);
                    }
                    break;
                case "CaptureImage":
                    if (!message.Args.ContainsKey("ImageData"))
                    {
                        this.LogMessageErrorInformation(message);
                    }
                    break;
                case "StopVideoRecording":
                    if (!message.Args.ContainsKey("VideoData"))
                    {
                        this.LogMessageErrorInformation(message);
                    }
                    break;
                default:
                    // Unknown types produce an error line followed by a dump of their arguments.
                    UnityEngine.Debug.LogError("Received Message with unknown method " + message.Type);
                    this.LogMessageErrorInformation(message);
                    break;
            }
            // Also runs after unknown or incomplete messages, so polling continues whatever the
            // outcome.
            if (this.ActivelyRequestMessages)
            {
                this.webViewManager.EvaluatingJavaScript("requestNextUniWebViewMessage()", false);
            }
        }

        /// <summary>
        /// Logs one error line naming the type, then one line per argument key and value.
        /// </summary>
        public void LogMessageErrorInformation(WebViewMessage message)
        {
            UnityEngine.Debug.LogError("Logging ErrorInformation for Message " + message.Type);
            foreach (KeyValuePair<string, string> keyValuePair in message.Args)
            {
                UnityEngine.Debug.Log("Key: " + keyValuePair.Key + " with value " + keyValuePair.Value);
            }
        }

        /// <summary>
        /// Makes a value safe to place inside single quotes in generated JavaScript.
        /// </summary>
        private static string EscapeJavaScriptString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Backslashes are doubled first so that the backslashes added before quotes are not
            // doubled again; for example, C:\a'b becomes C:\\a\'b. A null or empty value is
            // returned unchanged.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
