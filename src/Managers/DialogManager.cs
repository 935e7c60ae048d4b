using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;
using Messaging;
using UI;
using UI.Dialogs;

namespace Managers
{
	/// <summary>
	/// Class for managing dialogs: showing and closing them.
	/// </summary>
	public class DialogManager : MonoBehaviour
	{
		/// <summary>
		/// The singleton instance of DialogManager.
		/// </summary>
		public static DialogManager instance;

		/// <summary>
		/// The  DialogManager's  singleton instance.
		/// </summary>
		public static DialogManager Instance { get { return instance; } }

		/// <summary>
		/// The canvas on which dialogs are displayed.
		/// </summary>
		public Canvas DialogCanvas;

		public CanvasScaler DialogCanvasScaler;

		public GameObject BaseDialogPanelPrefab;

		public GameObject CaptureToolPreviewPrefab;

		public GameObject PasswordDialog;

		public GameObject UpdateAppDialog;

		/// <summary>
		/// The background image which is shown behind the dialog.
		/// </summary>
		public Image BackgroundImage;

		// Animation settings.
		private bool animateBackground;
		private bool displayBackground;
		private float animationProgress;

		private bool reopenWebViewOnClose;

		private bool allowCloseOnBackground = true;

		// Initializations.
		void Awake ()
		{
			instance = this;
		}

		void Start ()
		{
			// Initially hide the dialog canvas.
			ToggleDialogCanvas(false);
		}

		// Performs the animation on the background image.
		void Update ()
		{           
			if (animateBackground)
			{
				animationProgress = Mathf.Clamp01(animationProgress + Time.deltaTime * 6);

				byte newAlpha = (byte)(102 * (displayBackground ? animationProgress : 1 - animationProgress));
				BackgroundImage.color = new Color32(0, 0, 0, newAlpha);

				if (animationProgress == 1)
				{
					animationProgress = 0;
					animateBackground = false;

					if (!displayBackground)
					{
						DialogCanvas.gameObject.SetActive(false);						
					}
				}
			}    
		}

		/// <summary>
		/// Toggles the visibility of the dialog canvas.
		/// </summary>
		/// <param name="enable">If set to <c>true</c>, displays the dialog canvas, otherwise hides it.</param>
		public void ToggleDialogCanvas(bool enable, bool hideAllTabs = true)
		{			
			animateBackground = true;
			displayBackground = enable;

			if (enable)
			{
				DialogCanvas.gameObject.SetActive(true);

				// Restore the ability for a BT keyboard to send events to Unity - as those events have been turned off when this dialog canvas was opened.
				if (AppManager.Instance.BTKeyboardDetectionManager != null)
				{
					AppManager.Instance.BTKeyboardDetectionManager.BecomeFirstResponder(true);
				}

				// Hide the top bar to prevent its use when the dialog is shown. The only exception to this should be the mouse outside
				// of the dialog canvas that hides the dialog canvas.
				if (hideAllTabs)
				{
					TopBar.Instance.QueueActiveGroupSelection(TopBar.TopBarGroups.None);
				}
			}
			else
			{
                allowCloseOnBackground = true;

				// Destroy the dialog panel currently shown on the dialog canvas
				DialogPanel panel = DialogCanvas.GetComponentInChildren<DialogPanel>();
				if (panel != null)
				{
					Destroy(panel.gameObject);
				}

				// If we should restore the WebView after closing, restore that one
				if (reopenWebViewOnClose)
				{				
					// Reset this flag - as the action shouldn't be taken twice
					reopenWebViewOnClose = false;

					// Restore the previously active tab to avoid leaving the top bar hidden.
					TopBar.Instance.QueueActiveGroupSelection(TopBar.Instance.LastActiveSelection);
				}
			}

			// Always pause video when toggling dialogs.
            TopBar.Instance.WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('pauseVideo')", false);
		}

		/// <summary>
		/// Called when the background image is pressed.
		/// </summary>
		public void BackgroundPressed()
		{	
            if (allowCloseOnBackground)
            {
                ToggleDialogCanvas(false);
            }
		}

		/// <summary>
		/// Called when the OK button is pressed.
		/// </summary>
		public void DialogOKPressed()
		{
			ToggleDialogCanvas(false);
		}

		public void DisplayNoPasswordDialog()
		{
			GameObject canvasObject = (GameObject)Instantiate(BaseDialogPanelPrefab);
			canvasObject.transform.SetParent(Instance.DialogCanvas.transform, false);
			DialogPanel displayDialog = canvasObject.GetComponent<DialogPanel>();
			displayDialog.GetComponent<RectTransform>().sizeDelta = new Vector2(700f, 275f);
			Destroy(displayDialog.IconImage.gameObject);
			Destroy(displayDialog.IconBackgroundImage.gameObject);

			GameObject instantiated = (GameObject)Instantiate(this.PasswordDialog);
			instantiated.transform.SetParent(canvasObject.transform, false);

			this.ToggleDialogCanvas(true);
		}

		public void DisplayUpdateAppDialog(string updateAppURL)
        {
            if (AppManager.Instance.ApplicationMode == ApplicationMode.Lobby)
            {
                allowCloseOnBackground = false;
                GameObject canvasObject = (GameObject)Instantiate(BaseDialogPanelPrefab);
                canvasObject.transform.SetParent(Instance.DialogCanvas.transform, false);
                DialogPanel displayDialog = canvasObject.GetComponent<DialogPanel>();
                displayDialog.GetComponent<RectTransform>().sizeDelta = new Vector2(700f, 275f);
                Destroy(displayDialog.CloseButton.gameObject);
                Destroy(displayDialog.IconImage.gameObject);
                Destroy(displayDialog.IconBackgroundImage.gameObject);

                GameObject instantiated = (GameObject)Instantiate(this.UpdateAppDialog);
                instantiated.transform.SetParent(canvasObject.transform, false);
                instantiated.GetComponent<UpdateAppDialog>().SetUpdateAppURL(updateAppURL);

                this.ToggleDialogCanvas(true);
            }
		}

		public void DisplayAudioRecordingDialog(GameObject audioRecordingDialogPrefab)
		{
			// Depending from which screen the audio recording is activated we need to set reopenWebViewOnClose
			EnableAutoWebViewOpen();

			// End execution - no more messages are allowed after this step - massages from executed program will stop when dialog opened.
			NotificationCenter.Instance.OnExecutionWasStopped(EventArgs.Empty);
				
			GameObject dialogPanel = (GameObject)Instantiate(BaseDialogPanelPrefab);
			dialogPanel.transform.SetParent(Instance.DialogCanvas.transform, false);

			DialogPanel displayPanel = dialogPanel.GetComponent<DialogPanel>();
			displayPanel.IconImage.preserveAspect = true;

			dialogPanel.SetActive(true);
			displayPanel.IconBackgroundImage.enabled = false;

			GameObject recordingDialog = (GameObject)Instantiate(audioRecordingDialogPrefab);
			recordingDialog.transform.SetParent(dialogPanel.transform, false);
			displayPanel.IconImage.sprite = recordingDialog.GetComponent<AudioRecordingPanel>().DialogIcon;

			dialogPanel.GetComponent<RectTransform>().sizeDelta = recordingDialog.GetComponent<AudioRecordingPanel>().DialogPanelSize;

			ToggleDialogCanvas(true);
		}

		public void DisplayConnectionDialog(GameObject hubDialogPrefab)
		{	
			// Need to set this flag in order to reopen Web View content (lesson or project).
			// We do not want this behaviour in Lobby.
			EnableAutoWebViewOpen();

			GameObject displayConnectionPanel = (GameObject)Instantiate(BaseDialogPanelPrefab);
			displayConnectionPanel.transform.SetParent(Instance.DialogCanvas.transform, false);

			DialogPanel displayPanel = displayConnectionPanel.GetComponent<DialogPanel>();
			displayPanel.IconImage.preserveAspect = true;

			displayConnectionPanel.SetActive(true);
			displayPanel.IconBackgroundImage.enabled = true;

            GameObject hubDialogContainerObject = (GameObject)Instantiate(hubDialogPrefab);
            displayPanel.IconImage.sprite = hubDialogContainerObject.GetComponent<HubDialogContainer>().DialogIcon;
			hubDialogContainerObject.transform.SetParent(displayConnectionPanel.transform, false);	

			ToggleDialogCanvas(true);
		}

		public void DisplayImagePreview(string imagePath, bool hideAllTabs = true, bool fullScreen = false)
		{	
			bool isVideo = Path.GetExtension(imagePath).ToLower() == ".avi" || Path.GetExtension(imagePath).ToLower() == ".mp4" || Path.GetExtension(imagePath).ToLower() == ".3gp";

			if (isVideo && Application.platform == RuntimePlatform.Android)
			{
				// No video preview support on Android.
				return; 

			}
				
			ToggleDialogCanvas(true, hideAllTabs);

			GameObject canvasObject = (GameObject)Instantiate(BaseDialogPanelPrefab);
			canvasObject.transform.SetParent(DialogCanvas.transform, false);
			DialogPanel displayDialog = canvasObject.GetComponent<DialogPanel>();
			displayDialog.IconBackgroundImage.enabled = false;
			canvasObject.GetComponent<DialogPanel>().IconImage.enabled = false;

			if (fullScreen)
			{
				displayDialog.GetComponent<RectTransform>().sizeDelta = DialogCanvas.GetComponent<RectTransform>().sizeDelta * 0.95f;
			}
			else
			{
				displayDialog.GetComponent<RectTransform>().sizeDelta = new Vector2(765f, 550f);
			}

			GameObject instantiated = (GameObject)Instantiate(CaptureToolPreviewPrefab);
			instantiated.transform.SetParent(canvasObject.transform, false);
			CaptureToolPreviewDialog previewDialog = instantiated.GetComponent<CaptureToolPreviewDialog>();

			// Add the DialogCanvasCloser so the dialog can close when pressed
			DialogCanvasCloser bgCloser = displayDialog.gameObject.AddComponent<DialogCanvasCloser>();
			EventTrigger eventTrigger = displayDialog.gameObject.AddComponent<EventTrigger>();
			EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
			trigger.AddListener(bgCloser.OnPointerUp);
			EventTrigger.Entry entry = new EventTrigger.Entry() { callback = trigger, eventID = EventTriggerType.PointerUp };
			eventTrigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>();
			eventTrigger.triggers.Add(entry);			

			previewDialog.LoadPath(imagePath, fullScreen);
		}

		private void EnableAutoWebViewOpen()
		{
			reopenWebViewOnClose = TopBar.Instance.CurrentActiveSelection == TopBar.TopBarGroups.ContentLibrary
				|| TopBar.Instance.CurrentActiveSelection ==  TopBar.TopBarGroups.ContentModels
				|| TopBar.Instance.CurrentActiveSelection == TopBar.TopBarGroups.Help;
		}
	}
}
