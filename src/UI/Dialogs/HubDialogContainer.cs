using UnityEngine;
using UnityEngine.UI;

namespace UI.Dialogs
{
	/// <summary>
	/// Class for instantiating dialog containers used to connect hubs.
	/// </summary>
	public class HubDialogContainer : MonoBehaviour
	{
		/// <summary>
		/// The hub dialog panel to instantiate.
		/// </summary>
		public GameObject HubDialogPanelPrefab;

		/// <summary>
		/// The refresh button associated with this container.
		/// </summary>
		public Button RefreshButton;

		/// <summary>
		/// Gets the dialog icon.
		/// </summary>
		/// <value>The dialog icon.</value>
		public Sprite DialogIcon { get { return ApplicationSpriteManager.Instance.Load("dialog_connect_icon"); } }

		/// <summary>
		/// The animation curve used when rotating the refresh button.
		/// </summary>
		public AnimationCurve curve;		

		// Specific animation settings.
		private bool rotateButton;
		private float rotationProgress;

		private HubDialogPanel hubDialogPanel;

		// Update is called once per frame
		void Update () 
		{
			if (rotateButton)
			{
				rotationProgress = Mathf.Clamp01(rotationProgress + Time.deltaTime * 1f);
				float rotation = Mathf.Lerp(0, -360, curve.Evaluate(rotationProgress));
						
				RefreshButton.transform.eulerAngles = Vector3.forward * rotation;
						
				if (rotationProgress == 1)
				{
					RefreshButton.enabled = true;
					rotateButton = false;

					RefreshButton.image.overrideSprite = ApplicationSpriteManager.Instance.Load("btn_reload_normal");							
				}
			}
		}

		private void Awake()
		{
			GameObject dialogPanel = (GameObject)Instantiate(this.HubDialogPanelPrefab);
			dialogPanel.transform.SetParent(this.gameObject.transform, false);
			this.hubDialogPanel = dialogPanel.GetComponent<HubDialogPanel>();

			RefreshButton.image.sprite = ApplicationSpriteManager.Instance.Load("btn_reload_normal");
			RefreshButton.onClick.AddListener(() =>
			{
				// Initiate refresh of the list of devices
				this.hubDialogPanel.RefreshListedDevices();
				RotateButton();
			});
		}

		private void RotateButton()
		{
			RefreshButton.enabled = false;

			RefreshButton.image.overrideSprite = ApplicationSpriteManager.Instance.Load("btn_reload_pressed");

			rotateButton = true;
			rotationProgress = 0;                
		}
	}
}
