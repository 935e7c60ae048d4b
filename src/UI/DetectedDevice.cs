/*
 * Drives one row of the detected-devices list and keeps it in step with the device it shows.
 * Pointer handling separates a tap, a long press and a drag: a tap on an advertising device asks
 * the device manager to connect, a long press on a connected device opens name editing, and a drag
 * is handed on to the parent scroll view. Assigning Device registers the row as that device's
 * delegate. The Do* callbacks repaint the row, while most Did* callbacks pass the device ID on to
 * the registered listener.
 */
using UnityEngine;
using ZenvaRio;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Managers;

namespace UI
{
    /// <summary>
    /// Class for objects that represent devices in the detected devices list
    /// </summary>
	public class DetectedDevice : MonoBehaviour, ILEGODeviceDelegate, IBeginDragHandler, IEventSystemHandler, IDragHandler, IEndDragHandler
	{
        /// <summary>
        /// Seconds the pointer must stay down, without dragging, before OnLongPress fires; measured
        /// against Time.realtimeSinceStartup.
        /// </summary>
        private const float LongPressTimeout = 1.0f;

        public Button ConnectedCheckButton;
        public Image ConnectedCheckButtonImage;

        public Text DeviceName;
        public InputField DeviceNameInput;

        public Image InputFieldBackground;
        public Image Background;

        public Button DisconnectDeviceButton;
        public Image DisconnectDeviceButtonImage;

        public Image BatteryLevelImage;

        public CanvasGroup InputTextCanvasGroup;

        /// <summary>
        /// Property for the device that is represented by this object
        /// </summary>
        public ILEGODevice Device
        {
            get
            {
                return device;
            }

            set
            {
                // The old device is unregistered before the field is overwritten, so it stops
                // calling back into this row; assigning the same device does nothing.
                if (device != value && device != null)
                {
                    device.UnregisterDelegate(this);
                }

                if (device != value)
                {
                    device = value;
                    device.RegisterDelegate(this);
                    UpdateDeviceName(device.DeviceName);
                    // The name is set before the state is applied, so the label already holds the
                    // device's name when its colour and style change.
                    UpdateUIAccordingToState();                        
                }
            }
        }

        private Color backgroundColorBeforeButtonPress;

        private ScrollRect scrollingContent;
        private bool isDragging = false;
        private ILEGODevice device;
        private IDetectedDeviceListener listener;
        private bool pointerDown = false;
        /// <summary>
        /// Time of the last PointerDown; -1 only until the first press.
        /// </summary>
        private float lastPress = -1.0f;
        /// <summary>
        /// Set once a long press has fired, so OnLongPress runs at most once per press and the
        /// following PointerUp is not treated as a tap.
        /// </summary>
        private bool longPressed = false;

        /// <summary>
        /// Sets up the UI which was not configured in the Unity Editor
        /// </summary>
        private void Start()
        {
            scrollingContent = this.GetComponentInParent<CustomScrollRect>();

            ConnectedCheckButtonImage.sprite = ApplicationSpriteManager.Instance.Load("icn_check");
            DisconnectDeviceButtonImage.sprite = ApplicationSpriteManager.Instance.Load("icn_remove");
            InputFieldBackground.sprite = ApplicationSpriteManager.Instance.Load(Consts.ImageName.CommonInputField);
        }

        private void Update()
        {
            if (pointerDown && !isDragging)
            {
                // Example: a press at 10.0 s fires the long press on the first frame after 11.0 s,
                // such as 11.02 s. Any drag in between stops the check.
                if (Time.realtimeSinceStartup - lastPress > LongPressTimeout && !longPressed)
                {
                    longPressed = true;
                    OnLongPress();
                }
            }
        }

        /// <summary>
        /// This method is called when this object is destroyed, so it can do some cleanup like unregistering as delegate
        /// from the device it represents.
        /// </summary>
        private void OnDestroy()
        {
            // The listener is dropped and the delegate is unregistered, so the device keeps no
            // reference to a destroyed row.
            listener = null;
            if (device != null)
            {
                device.UnregisterDelegate(this);
            }
        }

        /// <summary>
        /// Register a listener for this object
        /// </summary>
        /// <param name="listener">The listener to register</param>
        public void RegisterListener(IDetectedDeviceListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Called when the pointer is pressed on this object
        /// </summary>
        /// <param name="eventData">The event data related to this event</param>
        public void PointerDown(BaseEventData eventData)
        {
            UpdateBackgroundColor(true);
            lastPress = Time.realtimeSinceStartup;
            pointerDown = true;
        }

        /// <summary>
        /// Called when the pointer is released from this object
        /// </summary>
        /// <param name="eventData">The event data related to this event</param>
        public void PointerUp(BaseEventData eventData)
        {
            UpdateBackgroundColor(false);

            // Only a short press with no drag counts as a tap. Connected and non-advertising
            // devices are skipped, so tapping a connected row does not disconnect it.
            if (!longPressed && !isDragging)
            {
                if (Device.State != DeviceState.InterrogationFinished && Device.State != DeviceState.DisconnectedNotAdvertising)
                {
                    ConnectDisconnectButtonPressed();
                }
            }

            // Both press flags are cleared on every release, so the next press starts fresh.
            longPressed = false;
            pointerDown = false;
        }

        private void OnLongPress()
        {
            if (device.State == DeviceState.InterrogationFinished)
            {
                EnableDeviceNameEditing(true);
            }
        }

        /// <summary>
        /// Called when the connect/disconnect button is pressed
        /// </summary>
        public void ConnectDisconnectButtonPressed()
        {
            switch (Device.State)
            {
                case DeviceState.DisconnectedAdvertising:
                    // At the connection limit the press is ignored and nothing is reported.
                    if (ConnectionCenterPanel.Instance.NumberOfConnectedHubs() < Consts.MaximumNumberOfHubConnections)
                    {
                        // The row is not repainted here; it updates when the device reports its
                        // new state through DoChangeState.
                        AppManager.Instance.LEGODeviceManager.ConnectToDevice(Device);   
                    }              
                    break;

                case DeviceState.InterrogationFinished:
                    AppManager.Instance.LEGODeviceManager.DisconnectDevice(Device);

                    break;
                default:

                    break;
            }
        }

        /// <summary>
        /// Hides the dialog canvas
        /// </summary>
        public void ConnectedCheckButtonPressed()
        {
            // The second argument only matters when the canvas is shown, so this simply starts the
            // dialog canvas fade-out.
            DialogManager.Instance.ToggleDialogCanvas(false, true);
        }

        /// <inheritdoc />
        public void UpdateUIAccordingToState()
        {
            // There are three looks. Advertising gives dark gray text on white. Connected gives
            // white text on blue, with the check and disconnect buttons shown. Every other state
            // gives italic light gray text on white.
            switch (Device.State)
            {
                case DeviceState.DisconnectedAdvertising:
                    UpdateBatteryLevelGraphics();
                    DeviceName.color = Consts.DarkGrayTextColor;
                    DeviceName.fontStyle = FontStyle.Normal;
                    Background.color = Consts.WhiteColor;

					EnableConnectionDependentGraphics(false);
                    break;

                case DeviceState.InterrogationFinished:
                    UpdateBatteryLevelGraphics();
                    DeviceName.color = Consts.WhiteColor;     
                    DeviceName.fontStyle = FontStyle.Normal;
                    Background.color = Consts.BlueColor;
			                
					EnableConnectionDependentGraphics(true);
                    break;

                default:
                    UpdateBatteryLevelGraphics();
                    DeviceName.color = Consts.LightGrayTextColor;
                    DeviceName.fontStyle = FontStyle.Italic;
                    Background.color = Consts.WhiteColor;

					EnableConnectionDependentGraphics(false);
                    break;
            }
        }

        #region IBeginDragHandler implementation
        /// <summary>
        /// Support scrolling even if drag is over a detected device. Start the scroll.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            // The drag is forwarded by name to the parent scroll rect, so the list scrolls even
            // when the drag starts on a row. Unrestricted movement is used while the drag lasts.
            scrollingContent.SendMessage("OnBeginDrag", eventData);
            scrollingContent.movementType = ScrollRect.MovementType.Unrestricted;
            // While this is true, Update suppresses the long press and PointerUp suppresses the
            // tap.
            isDragging = true;
        }
        #endregion

        #region IEndDragHandler implementation
        /// <summary>
        /// Support scrolling even if drag is over a detected device. Stop the scroll.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            scrollingContent.SendMessage("OnEndDrag", eventData);
            isDragging = false;
            // Elastic movement is restored only after the drag ends, so the list springs back
            // within its bounds.
            scrollingContent.movementType = ScrollRect.MovementType.Elastic;
        }
        #endregion

        #region IDragHandler implementation
        /// <summary>
        /// Support scrolling even if drag is over a detected device. Update the scroll.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            scrollingContent.SendMessage("OnDrag", eventData);
        }
        #endregion

        private void UpdateBatteryLevelGraphics()
        {
            if (Device.State == DeviceState.InterrogationFinished)
            {
                // While name editing shows the input field background, the row is white, so the
                // battery is tinted dark gray; otherwise it is white on the blue connected
                // background.
                if (InputFieldBackground.isActiveAndEnabled)
                {
                    BatteryLevelImage.color = Consts.DarkGrayColor;
                }
                else
                {
                    BatteryLevelImage.color = Consts.WhiteColor;
                }

                // The icon is chosen by range: 1–10 gives Battery0, 11–25 Battery1, 26–50
                // Battery2, 51–75 Battery3 and above 75 Battery4. For example, 60 gives Battery3.
                // A level of 0 or less keeps whatever sprite was set before, yet the image is
                // still enabled.
                if (device.BatteryLevel > 0)
                {
                    if (device.BatteryLevel <= 10)
                    {
                        BatteryLevelImage.sprite = ApplicationSpriteManager.Instance.Load("Battery0");
                    }
                    else if (device.BatteryLevel <= 25)
                    {
                        BatteryLevelImage.sprite = ApplicationSpriteManager.Instance.Load("Battery1");
                    }
                    else if (device.BatteryLevel <= 50)
                    {                                   
                        BatteryLevelImage.sprite = ApplicationSpriteManager.Instance.Load("Battery2");
                    }
                    else if (device.BatteryLevel <= 75)
                    {                                                           
                        BatteryLevelImage.sprite = ApplicationSpriteManager.Instance.Load("Battery3");
                    }
                    else
                    {                                   
                        BatteryLevelImage.sprite = ApplicationSpriteManager.Instance.Load("Battery4");
                    }
                }
                BatteryLevelImage.enabled = true;
            }
            else
            {
                // The battery is shown only for a connected device.
                BatteryLevelImage.enabled = false;
            }
        }

        /// <summary>
        /// Called when the value of the DeviceName input field has changed
        /// </summary>
        /// <param name="value">The new value of the DeviceName input field</param>
        public void OnChangeValue(string value)
        {
            // Called on every edit, so each keystroke is pushed to the device, not only the final
            // name.
            UpdateDeviceName(value);
        }

        /// <summary>
        /// Called when the editing of the DeviceName input field has ended
        /// </summary>
        /// <param name="value">The current value of the DeviceName input field</param>
        public void EndEdit(string value)
        {
            UpdateDeviceName(value);
            EnableDeviceNameEditing(false);
        }

        void UpdateDeviceName(string value)
        {
            // The label gets a direction-compensated copy with matching alignment, while the input
            // field and the device get the raw text.
            LanguageManager.LocalizedString localizedString = LanguageManager.CompensateLeftToRight(value);
            LanguageManager.ConfigureTextAlignment(DeviceName, localizedString);

            DeviceName.text = localizedString.Value;
            DeviceNameInput.text = value;
            // Writes the name back to the device, so this runs both for names the user edits and
            // for names the device reports through DoChangeName.
            Device.UpdateDeviceName(value);
        }

        private void UpdateBackgroundColor(bool pointerDown)
        {
            if (pointerDown)
            {
                // The pressed highlight applies only to rows that can be tapped. Connected rows
                // keep their blue and non-advertising rows keep their look.
                if (Device.State != DeviceState.InterrogationFinished && Device.State != DeviceState.DisconnectedNotAdvertising)
                {
                    Background.color = Consts.LightGrayColor;
                }
            }
            else
            {
                if (Device.State != DeviceState.InterrogationFinished && Device.State != DeviceState.DisconnectedNotAdvertising)
                {
                    Background.color = Consts.WhiteColor;
                }
            }
        }

        private void EnableDeviceNameEditing(bool enable)
        {
            // The listener is told first, keyed by device ID; the listener must have been
            // registered before a long press or this call fails.
            listener.DidEnableEditMode(device.DeviceID, enable);

            // The input field takes touches only while editing. At other times presses fall
            // through to the row's own pointer handling.
            InputTextCanvasGroup.blocksRaycasts = enable;
            InputFieldBackground.enabled = enable;

            if (enable)
            {
                DeviceNameInput.ActivateInputField();
                DeviceNameInput.interactable = true;
                DeviceNameInput.Select();
            }
            else
            {
                DeviceNameInput.DeactivateInputField();
                DeviceNameInput.interactable = false;
            }

            // This runs after InputFieldBackground.enabled has been set, because the battery tint
            // it recomputes depends on that flag.
            UpdateGraphicsForDeviceNameEditing();
        }

        private void UpdateGraphicsForDeviceNameEditing()
        {
            bool enableButtons;
            if (Device.State == DeviceState.InterrogationFinished)
            {
                // Interactable is used as the editing flag. While editing, a white row with blue
                // text replaces the blue row and the buttons are hidden, so they cannot be pressed
                // mid-edit.
                if (DeviceNameInput.IsInteractable())
                {
                    DeviceName.color = Consts.BlueTextColor;
                    Background.color = Consts.WhiteColor;

                    enableButtons = false;
                }
                else
                {
                    DeviceName.color = Consts.WhiteColor;
                    Background.color = Consts.BlueColor;

                    enableButtons = true;
                }

                UpdateBatteryLevelGraphics();
            }
            else
            {
                enableButtons = false;
            }

            EnableConnectionDependentGraphics(enableButtons);
        }

        private void EnableConnectionDependentGraphics(bool enableGraphics)
        {
            ConnectedCheckButton.enabled = enableGraphics;
            ConnectedCheckButtonImage.enabled = enableGraphics;
            // The disconnect button's whole GameObject is toggled, while for the check button only
            // the Button and Image components are switched, so its GameObject stays active.
            DisconnectDeviceButton.gameObject.SetActive(enableGraphics);
            DisconnectDeviceButton.enabled = enableGraphics;
        }

        #region ILEGODeviceDelegate implementation

        /// <inheritdoc />
        public void DoChangeState()
        {
            UpdateUIAccordingToState();
        }

        /// <inheritdoc />
        public void DoChangeButtonState()
        {
            // The row turns light green while the hub's button is held; on release the normal
            // state colours are reapplied.
            if (device.ButtonPressed)
            {
                Background.color = Consts.LightGreenColor;
            }
            else
            {
                UpdateUIAccordingToState();
            }
        }

        /// <inheritdoc />
        public void DoChangeName()
        {
            UpdateDeviceName(device.DeviceName);
        }

        /// <inheritdoc />
        public void DoUpdateBatteryLevel()
        {
            UpdateBatteryLevelGraphics();
        }

        /// <inheritdoc />
        public void DidChangeState(ILEGODevice legoDevice, DeviceState oldState, DeviceState newState)
        {
            // Only the device ID is passed on; the listener is expected to read any details it
            // needs from the device.
            listener.DidChangeState(legoDevice.DeviceID);
        }

        /// <inheritdoc />
        public void DidAddService(ILEGODevice legoDevice, ILEGOService service)
        {
            // Each RGB light service is switched to discrete mode as it is added. The cast is
            // checked because a service with this IO type need not be an LEGORGBLight.
            if(service.ConnectInfo.Type == IOType.LEIOTypeRGBLight)
            {
                LEGORGBLight rgbLight = service as LEGORGBLight;
                if(rgbLight != null)
                    rgbLight.RGBMode = LEGORGBLight.LERGBLightMode.LERGBLightModeDiscrete;
            }
        }

        /// <inheritdoc />
        public void DidChangeButtonState(ILEGODevice legoDevice, bool pressed)
        {
            listener.DidChangeButtonState(legoDevice.DeviceID);
        }

        /// <inheritdoc />
        public void DidChangeName(ILEGODevice legoDevice, string oldDeviceName, string newDeviceName)
        {
            listener.DidChangeName(legoDevice.DeviceID);
        }

        /// <inheritdoc />
        public void DidFailToAddServiceWithError(ILEGODevice legoDevice, ILEGOService service, string error)
        {
            
        }

        /// <inheritdoc />
        public void DidRemoveService(ILEGODevice legoDevice, ILEGOService service)
        {
            
        }

        /// <inheritdoc />
        public void DidUpdateBatteryLevel(ILEGODevice legoDevice, int oldBatteryLevel, int newBatteryLevel)
        {
            // The old and new battery levels are not forwarded; the row's own icon is refreshed
            // separately through DoUpdateBatteryLevel.
            listener.DidUpdateBatteryLevel(legoDevice.DeviceID);
        }

        /// <inheritdoc />
        public void DidUpdateLowVoltageState(ILEGODevice legoDevice, bool lowVoltage)
        {
            
        }

        /// <inheritdoc />
        public void DidUpdateDeviceInfo(ILEGODevice legoDevice)
        {
			
        }

        #endregion
    }
}
