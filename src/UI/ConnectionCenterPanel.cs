/*
 * Tracks the hubs the app is connected to, with one ConnectedHubPanel per hub in connection order,
 * and keeps the screen awake while any hub is connected. As the device manager's delegate, it adds
 * a panel on connect, or disconnects the device once the hub limit is reached. It removes the
 * panel on disconnect or failed connect, then relabels every panel's badges by list position.
 * Notification-center events highlight the panel that matches a port's hub, and show or hide
 * badges while any hardware-addressing view is open. Start and OnDestroy pair up the delegate
 * registration and the event subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using Hardware;
using ZenvaRio;
using Messaging;
using UI.Panels;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class ConnectionCenterPanel : MonoBehaviour, ILEGODeviceManagerDelegate, IConnectionCenter
    {
        /// <summary>
        /// Seconds the screen stays awake after the last hub disconnects, before the system sleep
        /// setting is restored.
        /// </summary>
        private const int revertSleepTime = 120;
        /// <summary>
        /// Count of open hardware-addressing views; badges are shown while it is above zero.
        /// </summary>
        private int activeHardwareAddressingViews = 0;
        /// <summary>
        /// True while the restore coroutine is waiting, so a new connection knows it must cancel
        /// it.
        /// </summary>
        bool revertSleepTimeoutToSystemSettingPending = false;
        public GameObject HubDialogContainer;
        public GameObject AudioDialogContainer;
        public GameObject ConnectedHubPanelPrefab;

		public Button ConnectPanelButton;
		public Button RecordPanelButton;

		/// <summary>
		/// Set in Start, so it is null until this panel's Start has run.
		/// </summary>
		public static ConnectionCenterPanel Instance;
        private List<ConnectedHubPanel> connectedHubs = new List<ConnectedHubPanel>();

        int initialSleepTimeout = revertSleepTime;

        void Start ()
        {
			Instance = this;
            Managers.AppManager.Instance.LEGODeviceManager.RegisterDelegate(this);

            NotificationCenter.Instance.PortChangeNotification += HighlightHubOnPortChange;
            NotificationCenter.Instance.HardwareAddressingViewChangeNotification += OnHardwareAddressingViewChange;

			ConnectPanelButton.image.sprite = ApplicationSpriteManager.Instance.Load(Consts.ImageName.ConnectPanelIcon);
			RecordPanelButton.image.sprite = ApplicationSpriteManager.Instance.Load (Consts.ImageName.RecordPanelIcon);
        }

        void OnDestroy()
        {
            Managers.AppManager.Instance.LEGODeviceManager.UnregisterDelegate(this);
            NotificationCenter.Instance.PortChangeNotification -= HighlightHubOnPortChange;
            NotificationCenter.Instance.HardwareAddressingViewChangeNotification -= OnHardwareAddressingViewChange;
        }

        public int NumberOfConnectedHubs()
        {
            return connectedHubs.Count;
        }

        /// <summary>
        /// Returns the device of the panel at that position in connection order, or null when fewer
        /// hubs are connected.
        /// </summary>
        public ILEGODevice GetDeviceAtHubIndex(int hubIndex)
        {
            if(connectedHubs.Count > hubIndex)
            {
                return connectedHubs[hubIndex].Device;
            }
            return null;
        }

        public void DisplayConnectionDialog()
        {
            Managers.DialogManager.Instance.DisplayConnectionDialog(HubDialogContainer);
        }

        public void DisplayAudioRecordingDialog()
        {
            Managers.DialogManager.Instance.DisplayAudioRecordingDialog(AudioDialogContainer);
        }

        private void AddConnectedHub(ILEGODevice legoDevice)
        {
            // The panel is parented under the PanelContainer instance; with worldPositionStays
            // false, it keeps its local layout values.
            GameObject connectedHubObject = GameObject.Instantiate(ConnectedHubPanelPrefab);
            connectedHubObject.transform.SetParent(PanelContainer.Instance.transform, false);
            ConnectedHubPanel hubPanel = connectedHubObject.GetComponent<ConnectedHubPanel>();
            // Assigning Device registers the panel for device and service callbacks and fills its
            // ports.
            hubPanel.Device = legoDevice;

            // Only the first hub takes the screen lock, matching the release when the list becomes
            // empty again.
            if(connectedHubs.Count == 0) PushScreenLockPrevent();
            connectedHubs.Add(hubPanel);
            
            // Relabels the badges so the new panel gets the sprites for its list position.
            RefreshHubIndexes();

			
			AnalyticsLogger.Instance.LogApplicationEvent("Hub connected");

			AnalyticsLogger.Instance.LogApplicationEvent("Hub Connected Count: " + NumberOfConnectedHubs() );

			AnalyticsLogger.Instance.LogApplicationEvent("Hub Detected Count: " + Managers.AppManager.Instance.LEGODeviceManager.Devices.Length );
        }

        private void RemoveConnectedHub(ILEGODevice legoDevice)
        {
            //Destroy hub panel
            foreach(var hub in connectedHubs)
            {
                if(hub.Device.DeviceID.Equals(legoDevice.DeviceID))
                {
                    // Object.Destroy takes effect at the end of the frame, so the panel's Device
                    // can still be read in RemoveAll below.
                    GameObject.Destroy(hub.gameObject);
                }
            }
            
            //Remove hub from list
            connectedHubs.RemoveAll(connectedHubPanel => connectedHubPanel.Device.DeviceID == legoDevice.DeviceID);

            Debug.Log("Removing hub "+ connectedHubs.Count);
            if(connectedHubs.Count == 0) {
                Debug.Log("Setting timeout to "+ SleepTimeout.SystemSetting +" "+ initialSleepTimeout);
                PopScreenLockPrevent();
            }
            // Remaining panels shift down in the list, so their badge sprites are reloaded for
            // their new positions. For example, after the first of two hubs leaves, the second
            // loads hub_index_11 and hub_index_12.
            RefreshHubIndexes();
        }

        public void PushScreenLockPrevent()
        {
            // A coroutine started by name can be stopped by name, so a hub that connects during
            // the wait cancels the pending restore and the screen stays awake.
            if(revertSleepTimeoutToSystemSettingPending) {
                StopCoroutine("RevertSleepTimeoutToSystemSetting");
                revertSleepTimeoutToSystemSettingPending = false;
            }
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
        /// <summary>
        /// Schedules the restore to happen after revertSleepTime real seconds instead of restoring
        /// sleep at once.
        /// </summary>
        public void PopScreenLockPrevent()
        {
            revertSleepTimeoutToSystemSettingPending = true;
            StartCoroutine("RevertSleepTimeoutToSystemSetting");
        }

        public IEnumerator RevertSleepTimeoutToSystemSetting()
        {
            // Waits on real time, one frame per loop, so the 120-second delay ignores
            // Time.timeScale.
            float waitUntil = Time.realtimeSinceStartup + revertSleepTime;
            while(Time.realtimeSinceStartup < waitUntil)
                yield return null;
                
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            revertSleepTimeoutToSystemSettingPending = false;
        }

        #region ILEGODeviceManagerDelegate implementations

        public void DeviceDidAppear(ILEGODevice legoDevice)
        {
        }

        public void DeviceDidDisappear(ILEGODevice legoDevice)
        {
        }

        public void DidDisconnectFromDevice(ILEGODevice legoDevice)
        {
            RemoveConnectedHub(legoDevice);
        }

        public void DidFailToConnectToDevice(ILEGODevice legoDevice)
        {
            RemoveConnectedHub(legoDevice);
        }

        public void DidConnectoToDevice(ILEGODevice legoDevice)
        {
            // At the hub limit, the new device is disconnected instead of getting a panel.
            if(connectedHubs.Count < Consts.MaximumNumberOfHubConnections)
            {
                AddConnectedHub(legoDevice);
            }
            else
            {
                Managers.AppManager.Instance.LEGODeviceManager.DisconnectDevice(legoDevice);
            }

        }

        #endregion

        private void RefreshHubIndexes()
        {
            // Numbering starts at 1: the first panel loads hub_index_11 and hub_index_12 plus
            // their _highlight variants, and the second loads hub_index_21 and hub_index_22.
            int i = 1;
            foreach(var hubPanel in connectedHubs)
            {
                hubPanel.PortOneHubIndexSprite = ApplicationSpriteManager.Instance.Load(string.Format("hub_index_{0}1", (i)));
                hubPanel.PortOneHubIndexHighlightSprite = ApplicationSpriteManager.Instance.Load(string.Format("hub_index_{0}1_highlight", (i)));

                hubPanel.PortTwoHubIndexSprite = ApplicationSpriteManager.Instance.Load(string.Format("hub_index_{0}2", (i)));
                hubPanel.PortTwoHubIndexHighlightSprite = ApplicationSpriteManager.Instance.Load(string.Format("hub_index_{0}2_highlight", (i)));

                i++;

                // Only the sprite fields are replaced. The images are refreshed here while an
                // addressing view is open; otherwise they stay hidden until one opens.
                if(activeHardwareAddressingViews > 0)
                {
                    hubPanel.EnableHubIndexImages(true);
                }
            }         
        }

        private void HighlightHubOnPortChange(object sender, NotificationCenter.PortChangeEventArgs e)
        {
            Hardware.HardwarePort hardwarePort = e.HardwarePort;

            if(hardwarePort != null)
            {
                // 1000 matches no list position, so a hub outside One to Three clears every
                // panel's highlight.
                var hubIndex = 1000;
                switch(hardwarePort.Hub)
                {
                    case HardwarePort.HardwarePortHub.One: 
                        hubIndex = 0;
                        break;
                    case HardwarePort.HardwarePortHub.Two:
                        hubIndex = 1;
                        break;
                    case HardwarePort.HardwarePortHub.Three:
                        hubIndex = 2;
                        break;
                }

                foreach(var hub in connectedHubs)
                {
                    // Hub One maps to the first connected panel, Two to the second and Three to
                    // the third; every other panel loses its highlight.
                    if(connectedHubs.IndexOf(hub) == hubIndex)
                    {
                        hub.Highlight(hardwarePort);
                    }
                    else 
                    {
                        hub.RemoveHighlight();
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the hub index
        /// </summary>
        private void OnHardwareAddressingViewChange(object sender, NotificationCenter.HardwareAddressingViewChangeEventArgs e)
        {
            // Each enable adds one and each disable subtracts one, so badges are hidden only after
            // every open view has closed.
            activeHardwareAddressingViews = e.IsEnabled ? activeHardwareAddressingViews + 1 : activeHardwareAddressingViews - 1;
            
            if(activeHardwareAddressingViews == 0)
            {
                foreach(var hubPanel in connectedHubs)
                {
                    hubPanel.EnableHubIndexImages(false);
                }
            }
            else
            {
                foreach(var hubPanel in connectedHubs)
                {
                    // images already shown keep the port highlight that a port change may have just set
                    if(hubPanel.PortOneHubIndexImage.sprite == null)
                    {
                        hubPanel.EnableHubIndexImages(true);
                    }
                }
            }
        }
    }
}
