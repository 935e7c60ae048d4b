using System.Collections;
using System.IO;
using System.Linq;

using UnityEngine;
using UnityEngine.EventSystems;

using Content;
using Managers;

namespace UI {
	public class CaptureToolPreviewDialog : MonoBehaviour, IPointerDownHandler {

		/// <summary>
		/// The rect transform containing inset info
		/// </summary>
		public RectTransform DialogRectTransform;

		/// <summary>
		/// Helper class to interact with WebView plugin.
		/// </summary>
		private WebViewManager WebViewManager = null;

		/// <summary>
		/// Determines whether the media is a movie (mp4 or avi).
		/// </summary>
		private bool isMovie = false;

		/// <summary>
		/// Remember the state the CaptureToolPane was in before opening the dialog
		/// </summary>
		private CaptureToolPane.CaptureMode modeToRestore;

		/// <summary>
		/// Handle touches on the capture tool preview as OK
		/// </summary>
		/// <param name="eventData">Touch event data.</param>
		public void OnPointerDown(PointerEventData eventData) {
			OnContentClicked();
		}

		/// <summary>
		/// Raises the content clicked event.
		/// </summary>
		public void OnContentClicked() {
			DialogManager.Instance.DialogOKPressed();
		}

		/// <summary>
		/// Inits the WebViewPlugin
		/// </summary>
		public void Init() {
			if (!UseWindowsMediaPlugin()) {
				WebViewManager = TopBar.Instance.WebViewManager;
				WebViewManager.OnContentClicked += OnContentClicked;
			}
		}

		/// <summary>
		/// Determines if the application is running on Windows and media is a movie
		/// </summary>
		/// <returns><c>true</c>, if the Windows Media Plugin should be used.</returns>
		private bool UseWindowsMediaPlugin() {
			return (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) && isMovie;
		}

		/// <summary>
		/// Sets the insets inside the WebView
		/// </summary>
		/// <returns>WebViewInsets</returns>
		private WebViewInsets SetInserts(bool fullscreen = false) {
			WebViewInsets insets;

			if (fullscreen) {
				// Full screen & fixed margin
				RectTransform dialogRectTransform = GetComponent<RectTransform>();
				insets = new WebViewInsets(80, 30, 80, 30, (int) dialogRectTransform.sizeDelta.x - 30 - 30, (int) dialogRectTransform.sizeDelta.y - 30 -30);
			} else {
				// Keep size/aspect ration, replace BIG preview
				insets = new WebViewInsets(180, 150, 150, 150, 724, 468);
			}

			int calc_x = (int)(insets.Top / 768f * Screen.height);
			int calc_height = (int)((768 - insets.Top - insets.Bottom) / 768f * Screen.height);
			int calc_y = Screen.height - calc_x - calc_height;
			int calc_width = (int)((float)insets.Width / (float)insets.Height * calc_height);
			int calc_padding = (int) ((Screen.width - calc_width) * 0.5f);

			int right = calc_padding;

			if (fullscreen) {
				insets = new WebViewInsets(calc_x, calc_y, calc_y, calc_y, Screen.width - calc_y * 2, calc_height);
			} else {
				insets = new WebViewInsets(calc_x, calc_padding, calc_y, right, calc_width, calc_height);
			}

			if (!UseWindowsMediaPlugin()) {
				WebViewManager.WebView.SetInsets(insets);
			}

			return insets;
		}

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		private void OnDestroy() {
			if (!UseWindowsMediaPlugin()) {
				WebViewManager.OnContentClicked -= OnContentClicked;
				WebViewManager.Hide();
				if (CaptureToolPane.Instance && CaptureToolPane.Instance.gameObject.activeSelf) {
					// The CaptureTool Pane was in another mode before
					CaptureToolPane.Instance.CurrentCaptureMode = modeToRestore;
				}
			}
		}

		/// <summary>
		/// Load the specified path
		/// </summary>
		/// <param name="imagePath">Image path.</param>
		/// <param name="fullScreen">If set to <c>true</c> full screen.</param>
		public void LoadPath(string imagePath, bool fullScreen = false)
		{
			// Determine wether the passed media is a movie or not
			isMovie = Path.GetExtension(imagePath).ToLower() == ".avi" || Path.GetExtension(imagePath).ToLower() == ".mp4" || Path.GetExtension(imagePath).ToLower() == ".3gp";

			Init();

			WebViewInsets insets = SetInserts(false);

			// Instantiate and setup media player
			if ((Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) && isMovie) {
				AVProWindowsMediaMovie mediaMovie = gameObject.AddComponent<AVProWindowsMediaMovie>();
				mediaMovie._folder = Path.GetDirectoryName(imagePath);
				mediaMovie._filename = Path.GetFileName(imagePath);
				mediaMovie._loop = false;
				mediaMovie._loadOnStart = false;
				mediaMovie._playOnStart = false;
				mediaMovie.LoadMovie(true);
				if (mediaMovie.MovieInstance != null) {
					AVProWindowsMediaGUIDisplay mediaMovieDisplay = gameObject.AddComponent<AVProWindowsMediaGUIDisplay>();
					mediaMovieDisplay._movie = mediaMovie;
					mediaMovieDisplay._scaleMode = ScaleMode.StretchToFill;
					mediaMovieDisplay._fullScreen = false;
					mediaMovieDisplay._alphaBlend = false;
					mediaMovieDisplay._depth = 0;
					mediaMovieDisplay._color = Color.white;
					mediaMovieDisplay._x = (float) insets.Left / (float) Screen.width;
					mediaMovieDisplay._width = (float) insets.Width / (float) Screen.width;
					float renderViewPortHeight = (float) insets.Height / (float) Screen.height;
					mediaMovieDisplay._height = mediaMovieDisplay._width *
						((float)mediaMovie.MovieInstance.Height / (float)mediaMovie.MovieInstance.Width) *
						((float) Screen.width / (float)Screen.height);
					mediaMovieDisplay._y = (float) insets.Top / (float) Screen.height + renderViewPortHeight * 0.5f - mediaMovieDisplay._height * 0.5f;

					mediaMovie.MovieInstance.Play();
				}
			} else {

				string path = PrefixManager.GetCurrentFilePrefix();
				string webViewPath = WebViewConfigurationController.CurrentConfiguration.MediaPreviewURL;
				WebViewManager.EvaluatingJavaScript("window.goto('" + webViewPath + "')");

				if (!imagePath.StartsWith(path)) {
					imagePath = path + imagePath;
				}

				StartCoroutine(LoadPathAsync(imagePath, fullScreen));
			}
		}

		/// <summary>
		/// Load the specified path (async)
		/// </summary>
		/// <param name="imagePath">Image path.</param>
		/// <param name="fullScreen">If set to <c>true</c> full screen.</param>
		private IEnumerator LoadPathAsync(string filePath, bool fullScreen = false)
		{
			// Remember the current mode so we can restore it when the dialog is closed
			modeToRestore = CaptureToolPane.Instance.CurrentCaptureMode;
			// Temporarily stop the CaptureToolPane logic while the dialog is open
			CaptureToolPane.Instance.CurrentCaptureMode = CaptureToolPane.CaptureMode.None;

			// Give time to let the thumbnail disappear
			yield return new WaitForSeconds(1f);

			// Recalculate Insets
			SetInserts(fullScreen);

			WebViewManager.Show();

			// Convert to proper media path
			filePath = filePath.Replace("\\","/").Replace("'", "\\'");

			// Compile JS
			string message = ((new string[] {".mov",".mp4",".avi",".3gp"}).Contains(Path.GetExtension(filePath).ToLower()) ? "window.setVideo" : "window.setImage") + "('" + filePath + "')";

			// Load
			WebViewManager.EvaluatingJavaScript(message);
		}
	}
}
