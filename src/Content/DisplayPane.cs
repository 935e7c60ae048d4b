/*
 * Keeps a display panel in step with the shared display-pane model. On each model change it shows
 * or hides the object, sets a shortened, direction-adjusted caption and picture, and queues an
 * animation toward the small or fullscreen size. The queued animation is a closure that LateUpdate
 * runs once per frame until it reports it has finished. The last finished mode is remembered, so
 * opening from hidden grows from zero size.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Messaging;
namespace Content
{
	public class DisplayPane : MonoBehaviour
	{

		/// <summary>
		/// Progress gains deltaTime times this on each frame, so an animation reaches 1 after 0.2
		/// seconds of frame time.
		/// </summary>
		private const float animationSpeed = 5f;
		public Text Label;
		public Image BackgroundImage;
		public Image DisplayBorderImage;
		public RectTransform DisplayRectTransform;
		public RectTransform DisplayImageRectTransform;
		public RectTransform InnerBorderRecttransform;

		/// <summary>
		/// Current animation step, which returns false once done. Assigning a new one drops any
		/// animation still running.
		/// </summary>
		private Func<bool> AnimationFunc;

		/// <summary>
		/// Set to DisplayHide on hide, so the next animation starts from zero size and position.
		/// </summary>
		private string lastDisplayPaneMode;


		private void Start()
		{
			this.gameObject.SetActive (Model.DisplayPaneModel.Instance.IsShown);
			NotificationCenter.Instance.DisplayPaneModelChangeNotification += OnDisplayPaneModelChange;
		}

		private void OnDestroy() {
			NotificationCenter.Instance.DisplayPaneModelChangeNotification -= OnDisplayPaneModelChange;
		}

		private void LateUpdate() {

			if (AnimationFunc != null) {
				if (!AnimationFunc()) {
					AnimationFunc = null;
				}
			}
		}

		private void OnDisplayPaneModelChange(System.Object sender, System.EventArgs e)
		{

			// A shown pane is activated before the work below so that its animation can run.
			// Deactivation of a hidden pane waits until the end.
			if (Model.DisplayPaneModel.Instance.IsShown == true) {
				this.gameObject.SetActive (Model.DisplayPaneModel.Instance.IsShown);
			}
			NotificationCenter.Instance.OnDisplayPaneViewChangeNotification(new NotificationCenter.DisplayPaneViewChangeEventArgs(Model.DisplayPaneModel.Instance.IsShown));

			if (Model.DisplayPaneModel.Instance.Label != null)
			{
				string label = Model.DisplayPaneModel.Instance.Label;
				// Captions over 50 characters are cut: a 60-character label becomes its first 50
				// characters plus "..", 52 in all.
				if (Model.DisplayPaneModel.Instance.Label.Length > 50)
				{
					label = Model.DisplayPaneModel.Instance.Label.Substring (0, 50) + "..";
				}
				LanguageManager.LocalizedString formattedString = LanguageManager.CompensateLeftToRight(label);
				this.Label.text = formattedString.Value;
			}

			// An unknown ImageId leaves the previous picture in place.
			if (ApplicationSpriteManager.Instance.DisplayPaneSpriteManager.ValidSpriteName(Model.DisplayPaneModel.Instance.ImageId)) {
				this.BackgroundImage.sprite = ApplicationSpriteManager.Instance.DisplayPaneSpriteManager.RequestHighresImageLoad(Model.DisplayPaneModel.Instance.ImageId);
			} 

			if (Model.DisplayPaneModel.Instance.IsShown == false)
			{
				this.lastDisplayPaneMode = "DisplayHide";
			}
			else if (Model.DisplayPaneModel.Instance.IsFullscreen)
			{
				float progress = 0f;
				AnimationFunc = () => {

					Vector2 initialSizeDelta;
					Vector3 initialAnchoredPosition;

					if(this.lastDisplayPaneMode == "DisplayHide"){
						initialSizeDelta = Vector2.zero;
						initialAnchoredPosition = Vector3.zero;
					}
					else{
						initialSizeDelta = DisplayRectTransform.sizeDelta;
						initialAnchoredPosition = DisplayRectTransform.anchoredPosition;
					}

					if(progress < 1f)
					{
						// Clamping makes the last step land exactly on the target, and the next
						// call then sees progress 1 and finishes.
						progress = Mathf.Clamp01(progress + (Time.deltaTime * animationSpeed));
						DisplayRectTransform.sizeDelta = Vector2.Lerp(initialSizeDelta, new Vector2(945f,695f), progress);
						DisplayRectTransform.anchoredPosition = Vector3.Lerp(initialAnchoredPosition,new Vector3(-43f,-60f,0f),progress);
						// Lerps from the current font size on each frame, so the size closes in on
						// 65 faster than progress alone would give.
						Label.fontSize = (int)Mathf.Lerp (Label.fontSize,65,progress);
						DisplayBorderImage.color = new Color32 (184,184,184,255);
						return true;
					}
					lastDisplayPaneMode = "DisplayLarger";
					return false;
				};
			}
			else if (Model.DisplayPaneModel.Instance.IsShown == true)
			{
				Vector2 initialSizeDelta;
				Vector3 initialAnchoredPosition;
				float progress = 0f;

				if(this.lastDisplayPaneMode == "DisplayHide"){
					initialSizeDelta = Vector2.zero;
					initialAnchoredPosition = Vector3.zero;
				}
				else{
					initialSizeDelta = DisplayRectTransform.sizeDelta;
					initialAnchoredPosition = DisplayRectTransform.anchoredPosition;
				}


				AnimationFunc = () => {

					if(progress < 1f)
					{
						progress = Mathf.Clamp01(progress + (Time.deltaTime * animationSpeed));
						DisplayRectTransform.sizeDelta = Vector2.Lerp(initialSizeDelta,new Vector2(268f,192f),progress);
						DisplayRectTransform.anchoredPosition = Vector3.Lerp(initialAnchoredPosition, new Vector3(0f,-60f,0f),progress);
						Label.fontSize = (int)Mathf.Lerp (Label.fontSize,18,progress);
						DisplayBorderImage.color = new Color32 (184,184,184,255);
						return true;
					}
					lastDisplayPaneMode = "DisplaySmaller";
					return false;
				};
			}

			if (Model.DisplayPaneModel.Instance.IsShown == false)
			{
				this.gameObject.SetActive (Model.DisplayPaneModel.Instance.IsShown);
			}
		}
	}
}
