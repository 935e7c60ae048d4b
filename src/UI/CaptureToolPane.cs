/*
 * Runs the in-app capture pane: it takes photos and videos through a platform capture manager,
 * grabs images of the programming canvas, and passes picked media to the web view as JavaScript
 * messages. Mode changes go through the CurrentCaptureMode setter, which starts the capture
 * session when entering Camera or Video and stops it when leaving both. A finished capture goes
 * through AnimatePictureCapture, which flies the image into the last-preview frame and then
 * restores the mode. The busy flags and the shared two-second cooldown in mediaCaptureTimer gate
 * the capture, preview and flip buttons. CaptureToolPluginCallbackReceiver relays the capture
 * manager's callbacks here.
 */
using Managers;
using Model.Project;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class CaptureToolPane : MonoBehaviour
    {
        /// <summary>
        /// Cooldown in seconds shared by Capture, OnShowPreview and OnFlipCamera, measured against
        /// mediaCaptureTimer.
        /// </summary>
        private const int DefaultCaptureMediaTimeout = 2;

        public enum CaptureMode
        {
            None,
            Camera,
            Video,
            Canvas
        }

        /// <summary>
        /// The mode the pane is in now; change it only through CurrentCaptureMode so sessions start
        /// and stop.
        /// </summary>
        private CaptureMode currentCaptureMode = CaptureMode.None;
        /// <summary>
        /// Set by Reset, so Instance stays null until Start has run on some pane.
        /// </summary>
        private static CaptureToolPane instance;
        private bool recordingVideo = false;
        /// <summary>
        /// Path of the last captured or saved image, opened by OnShowPreview when no movie path is
        /// set.
        /// </summary>
        private string currentPreviewPath = string.Empty;

        /// <summary>
        /// Path of the last recorded video; OnShowPreview prefers it over currentPreviewPath.
        /// </summary>
        private string currentMoviePath = string.Empty;
        private bool animatingCapture;
        private bool capturingImage;
        /// <summary>
        /// Id of the web element that opened the picker, echoed back to JavaScript so the reply
        /// reaches that element.
        /// </summary>
        private string pickerElementID = string.Empty;
        /// <summary>
        /// Lower-case extension to MIME type, used when embedding a picked image as a data URI.
        /// </summary>
        private static Dictionary<string, string> imageMimeTypes = new Dictionary<string, string> {
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".png", "image/png" },
            { ".gif", "image/gif" },
            { ".tiff", "image/tiff" },
            { ".tif", "image/tiff" },
            { ".bmp", "image/bmp" }
        };

        /// <summary>
        /// Last mode other than None, so AnimationComplete can reopen the pane in the mode the user
        /// left.
        /// </summary>
        private CaptureMode lastCaptureMode = CaptureMode.None;

        public Text VideoRecordingText;
        public Image BackgroundCapturePane;
        public Image ButtonCaptureImage;
        public Image ButtonCameraFlipImage;
        public Button ButtonCameraFlip;
        public Button ButtonCapture;
        public RawImage LastPreviewRawTexture;
        public Image LastPreviewFrameBackground;
        public RawImage LivePreviewRawImage;
        public RectTransform PreviewAreaRectTransform;
        public Image LivePreviewAreaBackgroundImage;

        /// <summary>
        /// realtimeSinceStartup of the last accepted tap, shared by the capture, preview and flip
        /// buttons.
        /// </summary>
        private float mediaCaptureTimer;

        public CaptureMode CurrentCaptureMode {
            get {
                return currentCaptureMode;
            }
            // A repeated value does nothing, so the session is not restarted when the mode does
            // not change.
            set {
                if (currentCaptureMode != value) {
                    if (value != CaptureMode.None) {
                        lastCaptureMode = value;
                    }

                    // need to enable/disable rendering of the programming
                    ProgrammingCamera.Instance.RenderProgrammingCanvasThroughRenderTexture(value == CaptureMode.Canvas);

                    // need to enable/disable camera flip
                    ButtonCameraFlip.gameObject.SetActive(value == CaptureMode.Camera || value == CaptureMode.Video);

                    // not currently starting capture session
                    if (currentCaptureMode != CaptureMode.Camera && currentCaptureMode != CaptureMode.Video
                       && (value == CaptureMode.Camera || value == CaptureMode.Video)) {
                        // The live preview rectangle is sent before the session starts so the
                        // native preview opens in the right place.
                        CalculateLivePreviewPosition();
                        // Only a move from a non-camera mode into Camera or Video starts a
                        // session; a switch between Camera and Video keeps the running one.
                        CurrentCaptureManager.StartCaptureSession();
                        ButtonCapture.interactable = true;
                        ButtonCameraFlip.interactable = true;
                    }
                    // not currently ending capture session
                    else if ((currentCaptureMode == CaptureMode.Camera || currentCaptureMode == CaptureMode.Video)
                        && (value != CaptureMode.Camera && value != CaptureMode.Video)) {
                        // Leaving Camera or Video for None or Canvas stops the session; Canvas
                        // needs none because it reads the render texture.
                        CurrentCaptureManager.StopCaptureSession();
                        ButtonCapture.interactable = true;
                    }
                    currentCaptureMode = value;
                }
            }
        }

        public static CaptureToolPane Instance {
            get {
                return instance;
            }
        }

        public bool CurrentlyCapturing {
            get {
                // True while a video records, a capture animates or a photo is being taken;
                // capture, preview and flip check it before acting.
                return recordingVideo || AnimatingCapture || CapturingImage;
            }
        }

        public bool AnimatingCapture {
            get {
                return animatingCapture;
            }
            set {
                // The mode buttons are disabled while the flag is set and enabled again when it
                // clears, so the mode cannot change mid-animation.
                SetAllModeButtonsState(!value);

                animatingCapture = value;
            }
        }

        public bool CapturingImage {
            get {
                return capturingImage;
            }
            set {
                SetAllModeButtonsState(!value);

                capturingImage = value;
            }
        }

        /// <summary>
        /// Made by CaptureManagerFactory in Reset; every session, capture, recording and picker
        /// call goes through it.
        /// </summary>
        public ICaptureManager CurrentCaptureManager { get; private set; }

        void Start()
        {
            // Reset hides the pane, which sets the mode to None, so no capture session runs until
            // Show(true).
            Reset();
        }

        void OnDestroy()
        {
            // Setting None stops a running camera session when the pane is destroyed.
            CurrentCaptureMode = CaptureMode.None;
        }

        public void Reset()
        {
            // A new capture manager replaces the old one; the old session is not stopped here.
            CurrentCaptureManager = CaptureManagerFactory.CreateCaptureManager();

            lastCaptureMode = CaptureMode.None;
            instance = this;

            Show(false);

            LivePreviewAreaBackgroundImage.color = Consts.CaptureToolLivePreviewBackgroundColor;
            VideoRecordingText.enabled = false;
            if (LastPreviewRawTexture.texture != null) {
                // The old preview texture is freed before the reference is cleared.
                DestroyImmediate(LastPreviewRawTexture.texture);
            }
            LastPreviewRawTexture.texture = null;

            currentPreviewPath = string.Empty;
            currentMoviePath = string.Empty;

            recordingVideo = false;

            // These setters re-enable the mode buttons as a side effect.
            AnimatingCapture = false;
            CapturingImage = false;
        }
        
        public void Show(bool show)
        {
            if (show) {
                // The microphone is stopped while the pane is open and resumed when it closes.
                MicrophoneController.Instance.StopListening();
                // Opening always starts in Camera mode, which starts the camera session through
                // the setter.
                CurrentCaptureMode = CaptureMode.Camera;

                AnalyticsLogger.Instance.LogArrival("Capture Tool");

                BackgroundCapturePane.sprite = ApplicationSpriteManager.Instance.Load("capture_bg");
                ButtonCaptureImage.sprite = ApplicationSpriteManager.Instance.Load("capture_trigger");
                ButtonCameraFlipImage.sprite = ApplicationSpriteManager.Instance.Load("capture_icn_flip");
                LastPreviewFrameBackground.sprite = ApplicationSpriteManager.Instance.Load("capture_preview_background");
            } else {
                MicrophoneController.Instance.ResumeListening();
                CurrentCaptureMode = CaptureMode.None;
            }

            gameObject.SetActive(show);
        }

        public void Capture()
        {
            // Taps within two seconds of the last accepted one are ignored; e.g. a tap at 10.0 s
            // opens the gate, another at 11.5 s is dropped.
            if (Time.realtimeSinceStartup > mediaCaptureTimer + DefaultCaptureMediaTimeout) {
                mediaCaptureTimer = Time.realtimeSinceStartup;

                switch (CurrentCaptureMode) {
                    case CaptureMode.Canvas:
                        if (!CurrentlyCapturing) {
                            currentPreviewPath = string.Empty;
                            currentMoviePath = string.Empty;

                            // Setting CapturingImage disables the mode buttons;
                            // SaveImageFromCanvas clears it once the pixels are read.
                            CapturingImage = true;

                            AnalyticsLogger.Instance.LogApplicationEvent("Captured Canvas");

                            StartCoroutine(SaveImageFromCanvas());
                        }
                        break;
                    case CaptureMode.Camera:
                        if (!CurrentlyCapturing) {
                            currentPreviewPath = string.Empty;
                            currentMoviePath = string.Empty;

                            // Cleared in OnImageRecorded when the manager reports the saved file,
                            // or in OnCaptureSessionError.
                            CapturingImage = true;

                            CurrentCaptureManager.CaptureImage(PersisterUtilities.GetMediaStorageLocation());
                        }
                        break;
                    case CaptureMode.Video:
                        // In Video mode one button both starts and stops recording; recordingVideo
                        // stays true until OnVideoRecordingEnd.
                        if (!AnimatingCapture) {
                            if (!recordingVideo) {
                                currentPreviewPath = string.Empty;
                                currentMoviePath = string.Empty;

                                recordingVideo = true;
                                CurrentCaptureManager.StartRecording(PersisterUtilities.GetMediaStorageLocation());
                            } else {
                                CurrentCaptureManager.StopRecording(PersisterUtilities.GetMediaStorageLocation());
                            }
                        }
                        break;
                }
            }
        }

        public void OnShowPreview()
        {
            if (CurrentlyCapturing) {
                return;
            }

            // The check comes before the timer update, so a tap during the cooldown does not
            // extend it.
            if (Time.realtimeSinceStartup <= mediaCaptureTimer + DefaultCaptureMediaTimeout) {
                return;
            }
            mediaCaptureTimer = Time.realtimeSinceStartup;

            if (AnimatingCapture) {
                return;
            }

            // A recorded video takes precedence over a still image in the preview dialog.
            if (currentMoviePath != string.Empty) {
                DialogManager.Instance.DisplayImagePreview(currentMoviePath, false, false);
            } else if (currentPreviewPath != string.Empty) {
                DialogManager.Instance.DisplayImagePreview(currentPreviewPath, false, false);
            }
        }

        public void OnFlipCamera()
        {
            if (CurrentlyCapturing) {
                return;
            }

            if (Time.realtimeSinceStartup <= mediaCaptureTimer + DefaultCaptureMediaTimeout) {
                return;
            }
            mediaCaptureTimer = Time.realtimeSinceStartup;

            CurrentCaptureManager.ToggleFrontBackCamera();
        }

        public IEnumerator CaptureCanvasLobbyImage()
        {

            // Canvas mode makes the programming camera render into its render texture, which is
            // read below after the frame ends.
            CurrentCaptureMode = CaptureMode.Canvas;
            yield return new WaitForEndOfFrame();

            RenderTexture.active = ProgrammingCamera.Instance.ProgrammingRenderTexture;

            // The selection highlight is hidden for the render so it does not show in the lobby
            // preview, and restored afterwards.
            SelectionHighlighter.Instance.HideInstantly();
            ProgrammingCamera.Instance.GetComponent<Camera>().Render();

            int renderWidth = Mathf.FloorToInt(ProgrammingCamera.Instance.ProgrammingRenderTexture.width);
            int renderHeight = Mathf.FloorToInt(ProgrammingCamera.Instance.ProgrammingRenderTexture.height);
            // Mipmaps are made here and ReadPixels is asked to rebuild them, so the level-2 mip
            // holds a quarter-size copy.
            Texture2D fullscreenTexture = new Texture2D(renderWidth, renderHeight, TextureFormat.RGB24, true);
            fullscreenTexture.ReadPixels(new Rect(0.0f, 0.0f, renderWidth, renderHeight), 0, 0, true);

            // Mip level 2 is a quarter of each side; e.g. a 1024-wide render gives a 256-wide
            // capture, and the band start and height are divided by 4 too.
            int mipLevelWidth = Mathf.FloorToInt(renderWidth / 4f);
            int mipLevelHeight = Mathf.FloorToInt( Mathf.FloorToInt(renderHeight * Consts.CanvasCaptureYHeight) / 4f);
            int captureRectYBegin = Mathf.FloorToInt(renderHeight * Consts.CanvasCaptureY / 4f);

            Texture2D capturedTexture = new Texture2D(mipLevelWidth, mipLevelHeight, TextureFormat.RGB24, false);
            // Reads the canvas band from mip level 2 instead of the full-size pixels, giving a
            // small thumbnail.
            capturedTexture.SetPixels(fullscreenTexture.GetPixels(0, captureRectYBegin, mipLevelWidth, mipLevelHeight, 2));
            capturedTexture.Apply();

            Destroy(fullscreenTexture);
            RenderTexture.active = null;
            SelectionHighlighter.Instance.RestoreCurrentAlpha();

            // Saved as the project's lobby preview; SaveTexture2D destroys the texture after
            // writing it.
            SaveTexture2D(capturedTexture, true);

            // Renders the main camera once more after the canvas grab.
            Camera.main.Render();
        }

        private IEnumerator SaveImageFromCanvas()
        {
            // ReadPixels must run after rendering has finished for the frame, hence the wait for
            // end of frame.
            yield return new WaitForEndOfFrame();

            RenderTexture.active = ProgrammingCamera.Instance.ProgrammingRenderTexture;

            int renderWidth = ProgrammingCamera.Instance.ProgrammingRenderTexture.width;
            int renderHeight = ProgrammingCamera.Instance.ProgrammingRenderTexture.height;

            int textureWidth = renderWidth;

            // Only a horizontal band of the canvas is kept: it starts at CanvasCaptureY and spans
            // CanvasCaptureYHeight of the render height.
            int textureHeight = Mathf.FloorToInt(renderHeight * Consts.CanvasCaptureYHeight);
            int captureRectYBegin = Mathf.FloorToInt(renderHeight * Consts.CanvasCaptureY);
            int captureRectHeight = textureHeight;

            Texture2D fullscreenTexture = new Texture2D(renderWidth, renderHeight, TextureFormat.RGB24, false);
            fullscreenTexture.ReadPixels(new Rect(0.0f, 0.0f, renderWidth, renderHeight), 0, 0, false);

            Texture2D capturedTexture = new Texture2D(textureWidth, textureHeight, TextureFormat.RGB24, false);
            capturedTexture.SetPixels(fullscreenTexture.GetPixels(0, captureRectYBegin, textureWidth, captureRectHeight));
            capturedTexture.Apply();

            RenderTexture.active = null;

            Destroy(fullscreenTexture);

            // Cleared before the animation; AnimatePictureCapture then sets AnimatingCapture,
            // which keeps CurrentlyCapturing true.
            CapturingImage = false;
            yield return StartCoroutine(AnimatePictureCapture(capturedTexture, CaptureMode.Canvas));

            // The file is written after the animation, and the texture is kept because it now
            // shows in the last-preview frame.
            SaveTexture2D(capturedTexture, false);
        }

        private void CalculateLivePreviewPosition()
        {
            Vector3[] corners = new Vector3[4];
            RectTransform preview_RT = LivePreviewAreaBackgroundImage.GetComponent<RectTransform>();
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 1 is
            // the top-left corner whatever the variable name says.
            preview_RT.GetWorldCorners(corners);

            Vector3 cornerRightTop = RectTransformUtility.WorldToScreenPoint(Camera.main, corners[1]);
            Vector3 cornerLeftBottom = RectTransformUtility.WorldToScreenPoint(Camera.main, corners[0]);
            Vector3 cornerRightBottom = RectTransformUtility.WorldToScreenPoint(Camera.main, corners[2]);

            // E.g. screen corners (100,200), (100,500), (400,500), (400,200) give x 100, width
            // 300, height 300 and y 200, the bottom edge in screen space.
            int x = (int)cornerRightTop.x;
            int width = (int)(cornerRightBottom.x - cornerRightTop.x);
            int height = (int)(cornerRightTop.y - cornerLeftBottom.y);
            int y = (int)(cornerRightTop.y - height);

            CurrentCaptureManager.SetLivePreviewPosition(x, y, width, height);
        }

        public void AnimationComplete(bool shown)
        {
            // Called once the pane's show or hide animation ends, so the preview rectangle matches
            // the pane's final layout.
            CalculateLivePreviewPosition();

            if (shown) {
                CurrentCaptureMode = lastCaptureMode;
            } else {
                CurrentCaptureMode = CaptureMode.None;
            }
        }

        public void OnImageRecorded(string path)
        {

            // The mode is dropped to None, which stops the camera session, and
            // AnimatePictureCapture restores this mode afterwards.
            CaptureMode captureModeToRestore = CurrentCaptureMode;

            CurrentCaptureMode = CaptureMode.None;
            CapturingImage = false;
            currentPreviewPath = path;

            if (IOUtil.File.Exists(path)) {
                StartCoroutine(LoadTextureAndAnimatePictureCapture(path, captureModeToRestore));
            } else {
                Debug.LogError("Unable to load image from path " + path);
            }

            AnalyticsLogger.Instance.LogApplicationEvent("Captured Photo");
        }

        private IEnumerator LoadTextureAndAnimatePictureCapture(string path, CaptureMode capturemodeToRestore)
        {
            Texture2D texture = null;

            bool blockingLoad = false;
            // Network paths are read synchronously from bytes; other paths are loaded through WWW
            // with the current file prefix.
            blockingLoad = PrefixManager.IsNetworkPath(path);

            if (blockingLoad) {
                byte[] fileData = IOUtil.File.ReadAllBytes(path);
                // The 2×2 size is a placeholder; LoadImage resizes the texture to the decoded
                // image.
                texture = new Texture2D(2, 2);
                texture.LoadImage(fileData);
                texture.Apply();
                yield return null;
            } else {
                WWW file = new WWW(PrefixManager.GetCurrentFilePrefix() + path);
                yield return file;

                // On a load error only a log is written and the animation still runs with whatever
                // texture WWW returned.
                if (!string.IsNullOrEmpty(file.error)) {
                    Debug.LogError(string.Format("Couldn't load texture {0}: {1}", file.url, file.error));
                }

                texture = file.textureNonReadable;
                file.Dispose();
            }

            bool shouldRotateCapture = false;
            // In LandscapeRight the captured image is turned 180 degrees so it shows upright.
            shouldRotateCapture = Screen.orientation == ScreenOrientation.LandscapeRight;

            StartCoroutine(AnimatePictureCapture(texture, capturemodeToRestore, shouldRotateCapture));
        }

        private void SetAllModeButtonsState(bool enabled)
        {
            // The mode buttons live on the top bar; every one of them is switched together.
            foreach (Button button in TopBar.Instance.CaptureToolModeButtons) {
                button.interactable = enabled;
            }

        }

        public void OnVideoRecordingStart(string path)
        {
            // Mode and camera switches are locked for the whole recording and unlocked in
            // OnVideoRecordingEnd.
            SetAllModeButtonsState(false);
            ButtonCameraFlip.interactable = false;

            // The timer coroutine stops on its own when OnVideoRecordingEnd clears recordingVideo.
            StartCoroutine(UpdateVideoRecordingText());
        }

        public void OnVideoRecordingEnd(string path)
        {
            SetAllModeButtonsState(true);

            recordingVideo = false;
            ButtonCameraFlip.interactable = true;
            // A new recording becomes what OnShowPreview opens next.
            currentMoviePath = path;

            AnalyticsLogger.Instance.LogApplicationEvent("Captured Video");

        }

        private IEnumerator UpdateVideoRecordingText()
        {
            VideoRecordingText.enabled = true;
            // Waits one frame before the start time is taken.
            yield return null;

            DateTime time = DateTime.Now;

            while(recordingVideo) {
                float timeInSeconds = (float)DateTime.Now.Subtract(time).TotalSeconds;
                int seconds = Mathf.FloorToInt(timeInSeconds);
                // The hundredths of a second are scaled by 0.6, so the last field runs from 0 to
                // 59; e.g. 75.5 s shows "01 : 15 : 30".
                int miliSeconds = Mathf.FloorToInt(Mathf.FloorToInt(timeInSeconds % 1f * 100f) * 0.6f);
                VideoRecordingText.text = (seconds / 60).ToString("00") + " : " + 
                    (seconds % 60).ToString("00") + " : " + 
                    miliSeconds.ToString("00");
                yield return null;
            }

            VideoRecordingText.enabled = false;
        }

        public void SelectVideo(string IDForElementShowingPicker)
        {
            // Saved so the picker result can be routed back to the element that asked for it.
            pickerElementID = IDForElementShowingPicker;
            CurrentCaptureManager.ShowVideoPicker(AppManager.Instance.CurrentProjectSavePath);
        }

        public void SelectImage(string IDForElementShowingPicker)
        {
            pickerElementID = IDForElementShowingPicker;
            CurrentCaptureManager.ShowImagePicker(AppManager.Instance.CurrentProjectSavePath);
        }

        public void OnImageSelectedFromPicker(string path, bool embed = false)
        {
            string orientation = "0";

            // The picker may append "Orientation:" plus a value to the path; e.g.
            // "/p/a.jpgOrientation:90" splits into path "/p/a.jpg" and orientation "90".
            if (path.Contains("Orientation:")) {
                int startPoint = path.IndexOf("Orientation:") + "Orientation:".Length;
                orientation = path.Substring(startPoint);
                path = path.Substring(0, path.IndexOf("Orientation:"));
            }


            // Picked images must lie in the project save folder unless they are embedded; anything
            // else is only logged.
            if (path.Contains(AppManager.Instance.CurrentProjectSavePath) || embed) {
                if(embed) {
                    string imageMimetype = GetImageMimeType(Path.GetExtension(path).ToLower());
                    byte[] fileData = IOUtil.File.ReadAllBytes(path);
                    string imageAsBase64Text = Convert.ToBase64String(fileData);
                    // Embedding inlines the file as a base64 data URI, so the web side needs no
                    // file access.
                    path = string.Format("data:{0};base64,{1}", imageMimetype, imageAsBase64Text);
                }
                else {
                    // Removing the project save path leaves a project-relative path for the web
                    // view.
                    path = path.Replace(AppManager.Instance.CurrentProjectSavePath, string.Empty);
                }

                // Each argument is escaped because it is spliced into a single-quoted JavaScript
                // string.
                TopBar.Instance.WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('imagePath','" + EscapeJavaScriptString(path) + "','" + EscapeJavaScriptString(orientation) + "','" + EscapeJavaScriptString(pickerElementID) + "')", false);
            } else {
                Debug.Log("Selected non-embedded media didnt contain ProjectSavePath ( " + 
                    AppManager.Instance.CurrentProjectSavePath + " ). Received: " + path);
            }
        }

        public void OnVideoSelectedFromPicker(string path)
        {
            // Videos are never embedded; only those inside the project save folder are reported,
            // as project-relative paths.
            if (path.Contains(AppManager.Instance.CurrentProjectSavePath)) {
                path = path.Replace(AppManager.Instance.CurrentProjectSavePath, string.Empty);
                TopBar.Instance.WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('videoPath','" + EscapeJavaScriptString(path) + "','','" + EscapeJavaScriptString(pickerElementID) + "')", false);

            } else {
                Debug.Log("Selected media didnt contain ProjectSavePath");
            }
        }

        public void OnMediaPickerAbortFail()
        {
            // Reports cancel or failure to the element that opened the picker so it can stop
            // waiting.
            TopBar.Instance.WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('mediaPickerAbortFail','" + EscapeJavaScriptString(pickerElementID) + "')", false);
        }
        /// <summary>
        /// Called when we hit an exception while activating Camera or Microphone and we do not have the needed permissions.
        /// </summary>
        public void OnCaptureSessionError()
        {
            CurrentCaptureMode = CaptureMode.None;
            CapturingImage = false;
            recordingVideo = false;
            AnimatingCapture = false;

            SetAllModeButtonsState(true);

            // The capture and flip buttons stay disabled until the mode setter starts a new
            // session and enables them again.
            ButtonCameraFlip.interactable = false;
            ButtonCapture.interactable = false;
        }

        public void RemoveMedia(string projectRelativePath)
        {
            // The web side may send paths carrying the user content prefix; it is removed before
            // joining with the project save folder.
            if (!string.IsNullOrEmpty(PrefixManager.GetUserContentPrefix())) {
                projectRelativePath = projectRelativePath.Replace(PrefixManager.GetUserContentPrefix(),string.Empty);
            }
            string path = AppManager.Instance.CurrentProjectSavePath + projectRelativePath;
            if(IOUtil.File.Exists(path)) {
                IOUtil.File.Delete(path);
            }
            else {
                Debug.Log("Unable to delete media at path " + path);
            }
        }

        private IEnumerator AnimatePictureCapture(Texture2D texture, CaptureMode capturemodeToRestore, bool shouldRotateCapture = false)
        {
            // The mode buttons stay locked until the last line of this coroutine.
            AnimatingCapture = true;
            //wait for .2 seconds to allow other stuff to finish before animating.
            yield return new WaitForSeconds(.2f);

            // A copy of the live preview is animated so the real live preview object keeps its
            // place and layout.
            GameObject animatedLivePreview = (GameObject)Instantiate(LivePreviewRawImage.gameObject);
            animatedLivePreview.transform.localEulerAngles = new Vector3(0, 0, shouldRotateCapture ? 180 : 0);
            LastPreviewRawTexture.transform.localEulerAngles = new Vector3(0, 0, shouldRotateCapture ? 180 : 0);
            // The layout components are removed so they do not override the size and position set
            // each frame below.
            Destroy(animatedLivePreview.GetComponent<AspectRatioFitter>());
            Destroy(animatedLivePreview.GetComponent<VerticalLayoutGroup>());

            RectTransform targetRectTransform = LastPreviewFrameBackground.GetComponent<RectTransform>();
            RectTransform initialRectTransform = LivePreviewAreaBackgroundImage.GetComponent<RectTransform>();
            RectTransform animationRectTransform = animatedLivePreview.GetComponent<RectTransform>();

            animatedLivePreview.transform.SetParent(LivePreviewAreaBackgroundImage.transform.parent, false);


            RawImage animatedRawImage = animatedLivePreview.GetComponent<RawImage>();
            animatedRawImage.enabled = true;
            animatedRawImage.texture = (Texture)texture;
            animatedRawImage.uvRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
            animatedRawImage.color = Color.white;


            LivePreviewRawImage.enabled = false;

            Vector3 initialPosition = initialRectTransform.position;
            Vector2 initialSize = initialRectTransform.sizeDelta;
            Vector2 anchorMin = initialRectTransform.anchorMin;
            Vector2 anchorMax = initialRectTransform.anchorMax;
            Vector2 pivot = initialRectTransform.pivot;
            float animationProgress = 0;
            while (animationProgress < 1) {
                // Progress grows by 1.5 per second, so the move lasts about 0.67 s; Clamp01 makes
                // the last step land exactly on 1.
                animationProgress = Mathf.Clamp01(animationProgress + Time.deltaTime * 1.5f);

                // Size, position, anchors and pivot all move from the live preview rect to the
                // last-preview frame so the copy lands exactly on it.
                animationRectTransform.sizeDelta = Vector2.Lerp(initialSize, targetRectTransform.sizeDelta, animationProgress);
                animationRectTransform.position = Vector3.Lerp(initialPosition, targetRectTransform.position, animationProgress);
                animationRectTransform.anchorMin = Vector2.Lerp(anchorMin, targetRectTransform.anchorMin, animationProgress);
                animationRectTransform.anchorMax = Vector2.Lerp(anchorMax, targetRectTransform.anchorMax, animationProgress);
                animationRectTransform.pivot = Vector2.Lerp(pivot, targetRectTransform.pivot, animationProgress);
                yield return null;
            }

            // The texture shown before is freed because the new capture replaces it.
            if (LastPreviewRawTexture.texture) {
                Destroy(LastPreviewRawTexture.texture);
            }

            Destroy(animatedLivePreview);

            LivePreviewRawImage.enabled = true;

            if (LastPreviewRawTexture.texture != null) {
                DestroyImmediate(LastPreviewRawTexture.texture);
            }
            LastPreviewRawTexture.texture = texture;

            // Restores the mode saved by the caller, which restarts the camera session for photos
            // taken with the camera.
            CurrentCaptureMode = capturemodeToRestore;
            AnimatingCapture = false;
        }

        private void SaveTexture2D(Texture2D tex, bool saveAsLobbyPreview)
        {
            string savePath;

            if (saveAsLobbyPreview) {
                // Lobby previews have one fixed path per project and are overwritten; other
                // captures get a new GUID-named JPG each time.
                savePath = PersisterUtilities.GetProjectCanvasLobbyPreviewPath(AppManager.Instance.CurrentProjectID);
            } else {
                savePath = PersisterUtilities.GetMediaStorageLocation() + System.Guid.NewGuid().ToString() + ".jpg";
                currentPreviewPath = savePath;
            }

            string directoryPath = Path.GetDirectoryName(savePath);
            // Creates the target folder first so the write does not fail on a missing directory.
            IOUtil.Directory.CreateDirectory(directoryPath);

            // Encoded at JPG quality 100, the highest.
            byte[] bytes = tex.EncodeToJPG(100);
            IOUtil.File.WriteAllBytes(savePath, bytes);

            if (saveAsLobbyPreview) {
                // Only the lobby preview texture is freed here; the other caller keeps its texture
                // on screen.
                DestroyImmediate(tex);
            }
        }

        private static string EscapeJavaScriptString(string value)
        {
            if (string.IsNullOrEmpty(value)) {
                return value;
            }
            // Backslashes are doubled first so the escapes added later are not doubled too; e.g.
            // it's becomes it\'s.
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        #region From Toolbar Buttons
        public void OnCaptureToolVideo()
        {
            CurrentCaptureMode = CaptureMode.Video;
        }

        public void OnCaptureToolCanvas()
        {
            CurrentCaptureMode = CaptureMode.Canvas;
        }

        public void OnCaptureToolCamera()
        {
            CurrentCaptureMode = CaptureMode.Camera;
        }

        private static string GetImageMimeType(string extension)
        {
            extension = extension.ToLower();
            if (imageMimeTypes.ContainsKey(extension)) {
                return imageMimeTypes[extension];
            }
            // Unknown extensions become "image/" plus the extension without its dot; e.g. ".webp"
            // gives "image/webp".
            return "image/" + extension.Substring(1);
        }
        #endregion
    }
}
