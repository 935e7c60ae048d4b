/*
 * Shows one connected hub's two ports as icons and value labels, with hub index badges that can be
 * highlighted. Assigning Device registers the panel as the device's delegate and replays each of
 * the device's current services through DidAddService. DidAddService registers for that service's
 * callbacks, records it for teardown and redraws both ports through UpdatePortViews. Later value,
 * direction and removal callbacks update only the affected port, chosen by parsing the service's
 * HubIndex as 0 or 1. Highlight stores a real-time start that Update clears after three seconds,
 * and OnDestroy unregisters from every recorded service and from the device.
 */
using System.Collections.Generic;
using ZenvaRio;
using Hardware;
using Managers;
using Utils;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ConnectedHubPanel : MonoBehaviour, ILEGODeviceDelegate, ILEGOServiceDelegate, ILEGOTiltSensorDelegate
    {

        /// <summary>
        /// Seconds a port badge stays highlighted before Update restores the normal sprite; it is
        /// compared with realtimeSinceStartup, so the game time scale has no effect.
        /// </summary>
        private const int HighlightTimeInterval = 3;

        public Image PortOneHubIndexImage;
        public Image PortOneImageView;
		public Text PortOneValueLabel;

        public Image PortTwoHubIndexImage;
        public Image PortTwoImageView;
        public Text PortTwoValueLabel;

        /// <summary>
        /// These badge sprites are reassigned by ConnectionCenterPanel.RefreshHubIndexes according
        /// to this panel's position among the connected hubs.
        /// </summary>
        public Sprite PortOneHubIndexSprite;
        public Sprite PortOneHubIndexHighlightSprite;

        public Sprite PortTwoHubIndexSprite;
        public Sprite PortTwoHubIndexHighlightSprite;
        
        /// <summary>
        /// Real-time second at which the port's highlight began; 0 means no highlight is waiting to
        /// expire.
        /// </summary>
        private float portOneHubIndexHighlightTime = 0;
        private float portTwoHubIndexHighlightTime = 0;

        private ILEGODevice device = null;
        public ILEGODevice Device
        {
            get
            {
                return device;
            }
            set
            {
                // Detaches from the previous device only when it is replaced by a different device
                // or by null.
                if(device != value && device != null)
                {
                    device.UnregisterDelegate(this);
                }

                device = value;
                if(device != null)
                {
                    device.RegisterDelegate(this);
                    // Replays the services already attached, so the ports are filled without
                    // waiting for new callbacks.
                    foreach (ILEGOService service in device.Services)
                        DidAddService(device, service);
                }
            }
        }

        /// <summary>
        /// Keep a list of services, we need them to unregister ourselves before destroying the view
        /// </summary>
        private List<ILEGOService> registeredServices = new List<ILEGOService>();
        
        private void Update()
        {
            if(portOneHubIndexHighlightTime > 0 || portTwoHubIndexHighlightTime > 0)
            {
                var seconds = Time.realtimeSinceStartup;
                // Example: a badge highlighted at 10.0 s reverts on the first frame after 13.0 s,
                // and its timer returns to 0.
                if(portOneHubIndexHighlightTime > 0 && seconds - portOneHubIndexHighlightTime > HighlightTimeInterval)
                {
                    portOneHubIndexHighlightTime = 0.0f;
                    PortOneHubIndexImage.sprite = PortOneHubIndexSprite;
                }
                    
                if(portTwoHubIndexHighlightTime > 0 && seconds - portTwoHubIndexHighlightTime > HighlightTimeInterval)
                {
                    portTwoHubIndexHighlightTime = 0.0f;
                    PortTwoHubIndexImage.sprite = PortTwoHubIndexSprite;
                }
            }
        }

        private void OnDestroy()
        {
            // Runs before the panel is gone, so no recorded service or device keeps a delegate
            // reference to a destroyed panel.
            foreach (var service in registeredServices) {
                service.UnregisterDelegate(this);
            }
            registeredServices.Clear();

            if(device != null)
            {
                device.UnregisterDelegate(this);
            }
        }

        /// <summary>
        /// Index 0 maps to port one and 1 to port two; any other index is ignored.
        /// </summary>
        private void ClearHubIndex(int hubIndex)
        {
            if(hubIndex == 0)
            {
                PortOneImageView.enabled = false;
                PortOneValueLabel.text = string.Empty;
            }
            else if(hubIndex == 1)
            {
                PortTwoImageView.enabled = false;
                PortTwoValueLabel.text = string.Empty;
            }
        }

        /// <summary>
        /// Rebuilds the port views from the device's full service list rather than from one
        /// service, so any add or remove redraws everything. It only touches ports that still have
        /// a service, which is why DidRemoveService clears the vacated port first. HubIndex must be
        /// an integer string, because int.Parse throws otherwise; indices other than 0 and 1 are
        /// skipped.
        /// </summary>
        private void UpdatePortViews()
        {
            foreach (LEGOService service in Device.Services) 
            {
                if(int.Parse(service.ConnectInfo.HubIndex) != 0 && int.Parse(service.ConnectInfo.HubIndex) != 1 )
                {
                    continue;
                }

                Image imageView = int.Parse(service.ConnectInfo.HubIndex) == 0 ? PortOneImageView : PortTwoImageView;
                imageView.enabled = true;

                Text portLabel = int.Parse(service.ConnectInfo.HubIndex) == 0 ? PortOneValueLabel : PortTwoValueLabel;
                // Resets the label and icon before the type-specific branch, so a port reused by
                // another service type shows no stale content.
                portLabel.text = string.Empty;
                imageView.sprite = null;

                switch (service.ConnectInfo.Type)
                {
                    case IOType.LEIOTypeTiltSensor:
                        LEGOTiltSensor tiltSensor = service as LEGOTiltSensor;
                        // Reuses the direction callback, with Unknown as the old value, to draw
                        // the sensor's current direction icon.
                        DidUpdateDirection(tiltSensor, LEGOTiltSensor.LETiltSensorDirection.LETiltSensorDirectionUnknown, tiltSensor.Direction);
                        break;
                    case IOType.LEIOTypeMotionSensor:
                        LEGOMotionSensor motionSensor = service as LEGOMotionSensor;
                        // Distance is truncated to a whole number, so 7.9 shows as 7.
                        SetPortLabel(portLabel, (int)motionSensor.Distance);
                        imageView.sprite = ApplicationSpriteManager.Instance.Load("icn_small_distance");
                        break;
                    case IOType.LEIOTypeMotor:
                        // A motor starts at 0; later readings arrive through DidUpdateValueData.
                        SetPortLabel(portLabel, 0);
                        imageView.sprite = ApplicationSpriteManager.Instance.Load("icn_small_motor");
                        break;
                    case IOType.LEIOTypeGeneric:
                    default:
                        // Generic and unrecognized types both get the question mark icon, but only
                        // unrecognized types log a warning.
                        if(service.ConnectInfo.Type != IOType.LEIOTypeGeneric) {
                            Debug.LogWarning(string.Format("Unknown sensor with type {0} attached to port {1}",service.ConnectInfo.Type.ToString(), service.ConnectInfo.HubIndex.ToString()));
                        }
                        imageView.sprite = ApplicationSpriteManager.Instance.Load("Questionmark");
                        break;
                }
            }
        }

        private void SetPortLabel(Text label, int value)
        {
            label.text = string.Format("{0}", value);
        }

        /// <summary>
        /// Hiding also zeroes both highlight timers. Otherwise Update would later restore the
        /// normal badge sprites and show the images that were just hidden.
        /// </summary>
        public void EnableHubIndexImages(bool enable)
        {
            if(enable)
            {
                PortOneHubIndexImage.sprite = PortOneHubIndexSprite;
                PortTwoHubIndexImage.sprite = PortTwoHubIndexSprite;
            }
            else 
            {
                portOneHubIndexHighlightTime = 0.0f;
                portTwoHubIndexHighlightTime = 0.0f;
                PortOneHubIndexImage.sprite = null;
                PortTwoHubIndexImage.sprite = null;
            }
        }

        /// <summary>
        /// Clears both badges first, so at most one port on this panel is highlighted. The left
        /// connector side maps to port one and any other side to port two, and a null port only
        /// clears.
        /// </summary>
        public void Highlight(HardwarePort port)
        {
            RemoveHighlight();

            if(port != null)
            {
                if(port.ConnectorSide == HardwarePort.HardwarePortHubConnectorSide.Left)
                {
                    portOneHubIndexHighlightTime = Time.realtimeSinceStartup;
                    PortOneHubIndexImage.sprite = PortOneHubIndexHighlightSprite;
                }
                else 
                {
                    portTwoHubIndexHighlightTime = Time.realtimeSinceStartup;
                    PortTwoHubIndexImage.sprite = PortTwoHubIndexHighlightSprite;
                }
            }
        }

        /// <summary>
        /// Restores the badge sprites at once but leaves the timers running; when they expire,
        /// Update reassigns the same normal sprites.
        /// </summary>
        public void RemoveHighlight()
        {
            PortOneHubIndexImage.sprite = PortOneHubIndexSprite;
            PortTwoHubIndexImage.sprite = PortTwoHubIndexSprite;
        }

        private void RemoveHighlightTimeout()
        {
            PortOneHubIndexImage.sprite = PortOneHubIndexSprite;
            PortTwoHubIndexImage.sprite = PortTwoHubIndexSprite;
        }

        /// <summary>
        /// The callbacks with empty bodies are required by the delegate interfaces and have no
        /// effect on the panel.
        /// </summary>
        public void DidChangeState(ILEGODevice legoDevice, DeviceState oldState, DeviceState newState)
        {
        }

        public void DidAddService(ILEGODevice legoDevice, ILEGOService service)
        {
            Debug.Log("DidAddService: " + service.ServiceName + " Internal: " + service.IsInternalService + "Type: " + service.ConnectInfo.Type);
            // Generic-type services are ignored entirely, and internal services are accepted only
            // when they are RGB lights.
            if(service != null && service.ConnectInfo.Type != IOType.LEIOTypeGeneric)
            {
                if(service.IsInternalService == false || service is LEGORGBLight)
                {
                    ILEGOServiceExtended serviceExtended = service as ILEGOServiceExtended;
                    if(serviceExtended != null)
                    {
                        Debug.Log("ExtendedService: " + serviceExtended.ServiceName);
                        serviceExtended.RegisterDelegate(this);

                        // Each accepted extended service except a motor is given its default input
                        // format through UpdateInputFormat.
                        if(!(serviceExtended is LEGOMotor))
                        {
                            if(serviceExtended is LEGORGBLight)
                            {
                                Debug.Log("Setting DefaultInputFormat for RGB. NotificationsEnabled: " + serviceExtended.DefaultInputFormat.NotificationsEnabled);
                            }
                            serviceExtended.UpdateInputFormat(serviceExtended.DefaultInputFormat);
                        }
                    }

                    // The list guards against registering this panel twice when the same service
                    // is reported again.
                    if(!registeredServices.Contains(service))
                    {
                        service.RegisterDelegate(this);
                        registeredServices.Add(service);
                    }

                    UpdatePortViews();
                }
            }            
        }

        public void DidChangeButtonState(ILEGODevice legoDevice, bool pressed)
        {
        }

        public void DidChangeName(ILEGODevice legoDevice, string oldDeviceName, string newDeviceName)
        {
        }

        public void DidFailToAddServiceWithError(ILEGODevice legoDevice, ILEGOService service, string error)
        {
        }

        public void DidRemoveService(ILEGODevice legoDevice, ILEGOService service)
        {
            // Clears the removed service's port before the redraw, since UpdatePortViews leaves
            // ports that have no service untouched.
            service.UnregisterDelegate(this);
            ClearHubIndex(int.Parse(service.ConnectInfo.HubIndex));
            UpdatePortViews();
        }

        public void DidUpdateBatteryLevel(ILEGODevice legoDevice, int oldBatteryLevel, int newBatteryLevel)
        {
        }

        public void DidUpdateLowVoltageState(ILEGODevice legoDevice, bool lowVoltage)
        {
        }

        public void DidUpdateDeviceInfo(ILEGODevice legoDevice)
        {
        }

        public void DidChangeState(ILEGOService service, ServiceState oldState, ServiceState newState)
        {
        }

        public void DidUpdateInputFormat(ILEGOService service, LEGOInputFormat oldFormat, LEGOInputFormat newFormat)
        {
        }

        public void DidUpdateValueData(ILEGOService service, float oldValue, float newValue)
        {
            int hubIndex = 0;
            // On a failed parse, TryParse leaves hubIndex at 0, so the value is shown on port one.
            if(int.TryParse(service.ConnectInfo.HubIndex, out hubIndex) == false)
            {
                Debug.LogWarning("Could not parse service.ConnectInfo.HubIndex as integer");
            }

            if(hubIndex == 0 || hubIndex == 1)
            {
                Text portLabel = hubIndex == 0 ? PortOneValueLabel : PortTwoValueLabel;
                
                int speed = 0;
                // A motor shows a speed derived from its Power through
                // MotorOptions.SpeedFromRawSpeed instead of the reported value; other services
                // show newValue truncated to an integer.
                LEGOMotor motor = service as LEGOMotor;
                if (motor != null)
                {
                    speed = Hardware.Motors.MotorOptions.SpeedFromRawSpeed(motor.Power);
                }
                else
                {
                    speed = (int)newValue;
                }
                SetPortLabel(portLabel, speed);
            }            
        }

        public void DidUpdateAngle(LEGOTiltSensor tiltSensor, LEGOTiltSensor.LEGOTiltSensorAngle oldAngle, LEGOTiltSensor.LEGOTiltSensorAngle newAngle)
        {
        }

        public void DidUpdateCrash(LEGOTiltSensor tiltSensor, LEGOTiltSensor.LEGOTiltSensorCrash oldCrashValue, LEGOTiltSensor.LEGOTiltSensorCrash newCrashValue)
        {
        }

        public void DidUpdateDirection(LEGOTiltSensor tiltSensor, LEGOTiltSensor.LETiltSensorDirection oldDirection, LEGOTiltSensor.LETiltSensorDirection newDirection)
        {
            // Index 0 selects port one and any other value selects port two; the index must be an
            // integer string for int.Parse.
            Image imageView = (int.Parse(tiltSensor.ConnectInfo.HubIndex) == 0) ? PortOneImageView : PortTwoImageView;
            switch (newDirection)
            {
                case LEGOTiltSensor.LETiltSensorDirection.LETiltSensorDirectionNeutral:
                    imageView.sprite = ApplicationSpriteManager.Instance.Load("icn_small_tilt_neutral");
                    break;
                case LEGOTiltSensor.LETiltSensorDirection.LETiltSensorDirectionForward:
                    // Forward tilt uses the down icon and backward tilt the up icon.
                    imageView.sprite = ApplicationSpriteManager.Instance.Load("icn_small_tilt_down");
                    break;
                case LEGOTiltSensor.LETiltSensorDirection.LETiltSensorDirectionBackward:
                    imageView.sprite = ApplicationSpriteManager.Instance.Load("icn_small_tilt_up");
                    break;
                case LEGOTiltSensor.LETiltSensorDirection.LETiltSensorDirectionLeft:
                    imageView.sprite = ApplicationSpriteManager.Instance.Load("icn_small_tilt_left");
                    break;
                case LEGOTiltSensor.LETiltSensorDirection.LETiltSensorDirectionRight:
                    imageView.sprite = ApplicationSpriteManager.Instance.Load("icn_small_tilt_right");
                    break;
                case LEGOTiltSensor.LETiltSensorDirection.LETiltSensorDirectionUnknown:
                    // An unknown direction only logs a warning and leaves the current sprite as it
                    // is.
                    Debug.LogWarning("Received update for unknown sensor direction");
                    break;
            }
        }
    }
}
