using Managers;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Startup manager.
/// </summary>
public class StartupManager : MonoBehaviour
{
    /// <summary>
    /// The image startup logo.
    /// </summary>
    public Image ImageStartupLogo;

    /// <summary>
    /// The image startup icon clipboard.
    /// </summary>
    public Image ImageStartupIconClipboard;

    /// <summary>
    /// The image startup icon lightbulb.
    /// </summary>
    public Image ImageStartupIconLightbulb;

    /// <summary>
    /// The image startup icon atom.
    /// </summary>
    public Image ImageStartupIconAtom;

    /// <summary>
    /// The image startup icon binocs.
    /// </summary>
    public Image ImageStartupIconBinocs;

    /// <summary>
    /// The image submit button.
    /// </summary>
    public Image SubmitButtonImage;

    /// <summary>
    /// The submit button.
    /// </summary>
    public Button SubmitButton;

    /// <summary>
    /// The password input field.
    /// </summary>
    public InputField InputField;

    /// <summary>
    /// The image input field.
    /// </summary>
    public Image InputFieldBackground;

    /// <summary>
    /// The image input field status icon.
    /// </summary>
    public Image InputFieldStatusIcon;

    /// <summary>
    /// The I dont have password button.
    /// </summary>
    public Button IDontHavePasswordButton;

    /// <summary>
    /// Enter password label text.
    /// </summary>
    public Text EnterPasswordLabel;

    /// <summary>
    /// The golden code layout rect transform.
    /// </summary>
    public RectTransform GoldenCodeRectTransform;

    /// <summary>
    /// The eula canvas group.
    /// </summary>
    public CanvasGroup EulaCanvasGroup;

    /// <summary>
    /// The status icon approve.
    /// </summary>
    private Sprite StatusIconApprove;

    /// <summary>
    /// The status icon invalid.
    /// </summary>
    private Sprite StatusIconInvalid;

    /// <summary>
    /// The golden code approve.
    /// </summary>
    private Sprite GoldenCodeApprove;

    /// <summary>
    /// The golden code invalid.
    /// </summary>
    private Sprite GoldenCodeInvalid;

    /// <summary>
    /// Flag to indicate field is selected.
    /// </summary>
    private bool selected;

    /// <summary>
    /// The animation progress.
    /// </summary>
    private float animationProgress;

    /// <summary>
    /// This function is called when the class is needs initialization.
    /// </summary>
    private void Start()
    {
        if (FreeEULAAccepted())
        {
            AnalyticsLogger.Instance.LogApplicationEvent("Golden Code Initial Status:" + true);
            this.OnSubmitButton();
            return;
        }

        AnalyticsLogger.Instance.LogArrival("Golden Code");

        this.ImageStartupLogo.sprite = ApplicationSpriteManager.Instance.Load(Consts.ImageName.StartupLogo);
        this.ImageStartupIconClipboard.sprite = ApplicationSpriteManager.Instance.Load("watermark4");
        this.ImageStartupIconLightbulb.sprite = ApplicationSpriteManager.Instance.Load("watermark1");
        this.ImageStartupIconAtom.sprite = ApplicationSpriteManager.Instance.Load("watermark3");
        this.ImageStartupIconBinocs.sprite = ApplicationSpriteManager.Instance.Load("watermark2");
        this.SubmitButtonImage.sprite = ApplicationSpriteManager.Instance.Load(Consts.ImageName.StartupGoldenCodeSubmitButton);
        this.GoldenCodeApprove = ApplicationSpriteManager.Instance.Load(Consts.ImageName.StartupGoldenCodeApprove);
        this.GoldenCodeInvalid = ApplicationSpriteManager.Instance.Load(Consts.ImageName.StartupGoldenCodeInvalid);
        this.InputFieldBackground.sprite = ApplicationSpriteManager.Instance.Load(Consts.ImageName.StartupGoldenCodeInvalid);
        this.StatusIconApprove = ApplicationSpriteManager.Instance.Load(Consts.ImageName.StartupStatusIconApprove);
        this.StatusIconInvalid = ApplicationSpriteManager.Instance.Load(Consts.ImageName.StartupStatusIconInvalid);
        this.InputFieldStatusIcon.sprite = this.StatusIconInvalid;

        DestroyImmediate(this.InputField.gameObject);
        DestroyImmediate(this.InputFieldStatusIcon.gameObject);
        DestroyImmediate(this.IDontHavePasswordButton.gameObject);
        DestroyImmediate(this.EnterPasswordLabel.gameObject);
        
        // Move submit button
        (this.SubmitButton.transform as RectTransform).anchoredPosition3D = new Vector3(0, 115, 0);
    }

    /// <summary>
    /// This method check wheather EULA is accepted or not.
    /// </summary>
    public bool FreeEULAAccepted()
    {
        return PlayerPrefs.GetInt("30dh5-sdfk23-asdf80as-2", 0) == 1;
    }

    /// <summary>
    /// Checks whether the last entered code was correct or not.
    /// </summary>
    /// <returns>True if entered code was correct.</returns>
    public bool CouldValidateGoldenGode()
    {
        return this.GoldenCodeAccepted(PlayerPrefs.GetInt("lastEnteredCode", 0));
    }

    /// <summary>
    /// This method will be called on text change and show status icon values. 
    /// </summary>
    /// <param name="currentText">Current text.</param>
    public void OnTextFieldChange(string currentText)
    {
        if (this.GoldenCodeAccepted(currentText))
        {
            this.InputFieldStatusIcon.sprite = this.StatusIconApprove;
            this.InputFieldBackground.sprite = this.GoldenCodeApprove;
            this.SubmitButton.gameObject.SetActive(true);

            PlayerPrefs.SetInt("lastEnteredCode", HashString(currentText));
        }
        else
        {
            this.InputFieldStatusIcon.sprite = this.StatusIconInvalid;
            this.InputFieldBackground.sprite = this.GoldenCodeInvalid;
            this.SubmitButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// This message will be called when password field is selected. 
    /// </summary>
    public void OnGoldenCodeFieldSelect(BaseEventData data)
    {
        this.Selected = true;
    }

    /// <summary>
    /// This message will be called when password field end edit. 
    /// </summary>
    public void OnEndEdit(string currentText)
    {
        if (this.GoldenCodeAccepted(currentText))
        {
            AnalyticsLogger.Instance.LogApplicationEvent("Valid Golden code entered");
        }
        else
        {
            AnalyticsLogger.Instance.LogApplicationEvent("Invalid Golden code entered");
        }

        this.selected = false;

        // Become keyboard first responder to continue to receive input from the hardware keyboard		
        if (AppManager.Instance.BTKeyboardDetectionManager != null)
        {
            AppManager.Instance.BTKeyboardDetectionManager.BecomeFirstResponder(true);
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is selected.
    /// </summary>
    /// <value><c>true</c> if selected; otherwise, <c>false</c>.</value>
    public bool Selected
    {
        get
        {
            return this.selected;
        }

        set
        {
            this.selected = value;
        }
    }

    /// <summary>
    /// This function is called every time the class needs to update.
    /// </summary>
    private void Update()
    {
    }

    /// <summary>
    /// This method will be called when submit button is pressed. 
    /// </summary>
    public void OnSubmitButton()
    {
        PlayerPrefs.SetInt("30dh5-sdfk23-asdf80as-2", 1);
        AppManager.Instance.ApplicationMode = ApplicationMode.Lobby;
        Destroy(this.gameObject);
    }

    /// <summary>
    /// This method will be called when DontHavePassword button is pressed. 
    /// </summary>
    public void OnDontHavePassword()
    {
        DialogManager.instance.DisplayNoPasswordDialog();
    }

    /// <summary>
    /// This method check wheather given code is valid or not.
    /// </summary>
    /// <returns><c>true</c> if golden code accepted the specified code; otherwise, <c>false</c>.</returns>
    /// <param name="code">Given code password.</param>
    private bool GoldenCodeAccepted(int code)
    {
        return code == -935803885;
    }

    /// <summary>
    /// This method check wheather code is valid or not. 
    /// </summary>
    /// <returns><c>true</c> if golden code accepted the specified code; otherwise, <c>false</c>.</returns>
    /// <param name="code">Given code password.</param>
    private bool GoldenCodeAccepted(string code)
    {
        return HashString(code) == -935803885;
    }

    /// <summary>
    /// Gets the unique hash of the given password.
    /// </summary>
    /// <returns>The hash being returned.</returns>
    /// <param name="text">Given text password to be hashed.</param>
    private static int HashString(string text)
    {
        int hash = 23;
        foreach (char c in text)
        {
            hash = (hash * 31) + c;
        }

        return hash;
    }
}
