using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	/// <summary>
	/// Class for dialog panels.
	/// </summary>
	public class DialogPanel : BaseUIElement
	{
        #region Properties
        /// <summary>
        /// The image component of the background panel.
        /// </summary>
		public Image BackgroundImage;

        /// <summary>
        /// The image component of the dialog icon.
        /// </summary>
		public Image IconImage;

        /// <summary>
        /// The image backgound of the dialog icon.
        /// </summary>
		public Image IconBackgroundImage;

        /// <summary>
        /// The close button associated with this dialog panel.
        /// </summary>
		public Button CloseButton;
        #endregion

        /// <summary>
        /// Closes the dialog.
        /// </summary>
        public void CloseDialog()
        {
            Managers.DialogManager.Instance.DialogOKPressed();
        }

        #region BaseUIElement Overrides
        /// <inheritdoc />
        public override void InitializeFromAwake()
        {
			BackgroundImage.sprite = ApplicationSpriteManager.Instance.Load("window_audio");
			IconBackgroundImage.sprite = ApplicationSpriteManager.Instance.Load("dialog_connect_icon_background");
			CloseButton.image.sprite = ApplicationSpriteManager.Instance.Load("btn_close_new");
        }
        #endregion
	}
}
