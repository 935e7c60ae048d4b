/*
 * Lists the hubs reported by the device manager as rows built from a prefab inside a scroll view,
 * with one row per device ID. While the panel is enabled and the app is not paused, it registers
 * as the device manager's delegate and keeps scanning. Device callbacks are queued for later and
 * then add rows or refresh them. Row callbacks switch the dialog between view and edit states.
 * Entering or leaving edit state starts a half-second animation, run in Update, that moves the
 * scroll position and a dimming overlay. While editing, only state changes of the edited hub reach
 * the rows, and all rows are refreshed once the exit animation ends.
 */
using System;
using System.Collections.Generic;
using ZenvaRio;
using UI;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class HubDialogPanel : MonoBehaviour, ZenvaRio.ILEGODeviceManagerDelegate, IDetectedDeviceListener
    {
        public ScrollRect ScrollRect;
        public GameObject DetectedDevicePrefab;

        /// <summary>
        /// While in edit mode, this overlay will fade in over the hub buttons (not the manage hub button), dimming everything except for the hub being edited.
        /// Note that the overlay has a hole that shows the Manage Hub button above it
        /// </summary>
        public Image EditModeOverlayImage;

        /// <summary>
        /// Both curves shape the 0-to-1 edit progress. ScrollAnimationCurve drives the scroll
        /// position and the overlay's top inset, so the two move together; OverlayAnimationCurve
        /// drives only the overlay alpha.
        /// </summary>
        public AnimationCurve ScrollAnimationCurve;
        public AnimationCurve OverlayAnimationCurve;

        /// <summary>
        /// View lets every row update through; Edit is set while one hub is being renamed and
        /// blocks most row updates (see PerformActionOnDetectedDevice).
        /// </summary>
        private DialogState dialogState = DialogState.DialogStateView;

        /// <summary>Hub currently being renamed</summary>
        private string editedDeviceID;

        /// <summary>
        /// Entries are added by UpdateScrollRectUI and removed only by RefreshListedDevices, so a
        /// hub that vanishes keeps its row until a refresh finds it disconnected and not
        /// advertising.
        /// </summary>
        private Dictionary<string, DetectedDevice> detectedDevices = new Dictionary<string, DetectedDevice>();

        /// <summary>
        /// This is used as a base to re-set the content height after changing it to accommodate for too few hubs
        /// </summary>
        private float initialContentHeight;

        // Edit Mode Animation
        private bool isAnimatingEditMode;
        /// <summary>
        /// Progress runs from 0 to 1 in Update. Each from/to pair is read by DidEnableEditMode from
        /// the current on-screen values, so a reversal in mid-animation starts where the last one
        /// stopped.
        /// </summary>
        private float editModeAnimationProgress;
        private float fromScrollPositionY;
        private float toScrollPositionY;
        private float fromOverlayAlpha;
        private float toOverlayAlpha;
        private float fromOverlayOffsetMaxY;
        private float toOverlayOffsetMaxY;

        // Start is called before the first frame update
        void Start()
        {
            AnalyticsLogger.Instance.LogArrival("Connection Window");

            // Hide overlay rendering (change overlay alpha to 0)
            Color overlayNewState = Consts.DarkerGrayColor;
            overlayNewState.a = 0f;
            EditModeOverlayImage.color = overlayNewState;

            Debug.Log("HubDialogPanel.Start() - Register delegate and start scan");
            RegisterDelegateAndStartScan();
            initialContentHeight = ScrollRect.content.sizeDelta.y;
            UpdateScrollRectUI(false);
        }

        /// <summary>
        /// Stops scanning and callbacks while the app is in the background and resumes them when it
        /// returns.
        /// </summary>
        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                Debug.Log("HubDialogPanel.OnApplicationPause(true) - Unregister delegate and stop scan");
                UnregisterDelegateAndStopScan();
            }
            else
            {
                Debug.Log("HubDialogPanel.OnApplicationPause(false) - Register delegate and start scan");
                RegisterDelegateAndStartScan();
            }
        }

        void Update()
        {
            if (isAnimatingEditMode)
            {
                // Dividing deltaTime by 0.5 makes a full transition take half a second, about 30
                // frames at 60 fps. Clamp01 lets progress land exactly on 1, so the equality test
                // below can end the animation.
                editModeAnimationProgress = Mathf.Clamp01(editModeAnimationProgress + Time.deltaTime / 0.5f);

                float scrollValueToSet = Mathf.Lerp(fromScrollPositionY, toScrollPositionY, ScrollAnimationCurve.Evaluate(editModeAnimationProgress));
                float alphaValueToSet = Mathf.Lerp(fromOverlayAlpha, toOverlayAlpha, OverlayAnimationCurve.Evaluate(editModeAnimationProgress));
                float offsetValueToSet = Mathf.Lerp(fromOverlayOffsetMaxY, toOverlayOffsetMaxY, ScrollAnimationCurve.Evaluate(editModeAnimationProgress));

                // Building a new Vector2 sets only Y; the content's X anchored position becomes 0.
                ScrollRect.content.anchoredPosition = (Vector2.up * scrollValueToSet);

                Color overlayAlphaValueColor = Consts.DarkerGrayColor;
                overlayAlphaValueColor.a = alphaValueToSet;
                EditModeOverlayImage.color = overlayAlphaValueColor;

                // offsetMax.y is negated, so a positive value moves the overlay's top edge down
                // from the top of its parent by that many units.
                EditModeOverlayImage.rectTransform.offsetMax = new Vector2(EditModeOverlayImage.rectTransform.offsetMax.x, -1 * offsetValueToSet);

                if (editModeAnimationProgress == 1f)
                {
                    isAnimatingEditMode = false;
                    editModeAnimationProgress = 0f;

                    // Only a finished exit animation hides the overlay, restores elastic scrolling
                    // and replays each row's device state; a finished entry animation leaves
                    // everything as it is.
                    if (dialogState == DialogState.DialogStateView)
                    {
                        EditModeOverlayImage.gameObject.SetActive(false);
                        ScrollRect.movementType = ScrollRect.MovementType.Elastic;

                        // Update view according to device state, since while in edit mode
                        // all device states are temporarily ignored
                        foreach (string key in detectedDevices.Keys)
                        {
                            detectedDevices[key].UpdateUIAccordingToState();
                        }
                    }
                }
            }
        }

        void OnDestroy()
        {
            Debug.Log("HubDialogPanel.OnDestroy() - Unregister delegate and stop scan");
            UnregisterDelegateAndStopScan();
        }

        void OnDisable()
        {
            Debug.Log("HubDialogPanel.OnDisable() - Unregister delegate and stop scan");
            UnregisterDelegateAndStopScan();
        }

        void OnEnable()
        {
            Debug.Log("HubDialogPanel.OnEnable() - Register delegate and start scan");
            RegisterDelegateAndStartScan();
            ChangeDialogState(DialogState.DialogStateView);
        }

        private void RegisterDelegateAndStartScan()
        {
            Managers.AppManager.Instance.LEGODeviceManager.RegisterDelegate(this);
            Managers.AppManager.Instance.LEGODeviceManager.Scan();
        }

        private void UnregisterDelegateAndStopScan()
        {
            Managers.AppManager.Instance.LEGODeviceManager.StopScanning();
            Managers.AppManager.Instance.LEGODeviceManager.UnregisterDelegate(this);
        }

        /// <summary>
        /// Adds rows for new devices even during edit mode, then drops rows whose hub is
        /// disconnected and no longer advertising. IDs are collected first and removed in a second
        /// loop because the dictionary cannot change while its Values are being enumerated.
        /// </summary>
        public void RefreshListedDevices()
        {
            Managers.AppManager.Instance.LEGODeviceManager.AllDevices();
            UpdateScrollRectUI(true); //in case new devices appeared

            //destroy gameobjects of the disconnected, not advertising devices
            List<string> destroyedDevices = new List<string>();
            foreach (DetectedDevice detectedDevice in detectedDevices.Values)
            {
                if (detectedDevice.Device.State == DeviceState.DisconnectedNotAdvertising)
                {
                    Destroy(detectedDevice.gameObject);
                    destroyedDevices.Add(detectedDevice.Device.DeviceID);
                }
            }

            foreach (string deviceId in destroyedDevices)
            {
                detectedDevices.Remove(deviceId);
            }

            UpdateScrollRectUI(false);
        }

        /// <summary>
        /// With applicableInEditMode false the call does nothing while a hub is being renamed, so
        /// no rows are added under the edit overlay. A known device only has its row's Device
        /// reference refreshed, and no row is removed here.
        /// </summary>
        private void UpdateScrollRectUI(bool applicableInEditMode)
        {
            if (applicableInEditMode || dialogState == DialogState.DialogStateView)
            {
                ILEGODevice[] allDevices = Managers.AppManager.Instance.LEGODeviceManager.Devices;

                foreach (ILEGODevice legoDevice in allDevices)
                {
                    if (!detectedDevices.ContainsKey(legoDevice.DeviceID))
                    {
                        GameObject item = Instantiate(DetectedDevicePrefab);
                        DetectedDevice detectedDevice = item.GetComponent<DetectedDevice>();
                        detectedDevice.RegisterListener(this);
                        detectedDevice.Device = legoDevice;
                        detectedDevice.transform.SetParent(ScrollRect.content.transform, false); //false makes it not to scale
                        detectedDevices.Add(legoDevice.DeviceID, detectedDevice);
                    }
                    else
                    {
                        // A known ID is matched against every DetectedDevice child of this panel,
                        // and the matching row receives the current device object.
                        DetectedDevice[] childDevices = this.GetComponentsInChildren<DetectedDevice>();

                        foreach (DetectedDevice d in childDevices)
                        {
                            if (d.Device != null && d.Device.DeviceID == legoDevice.DeviceID)
                            {
                                d.Device = legoDevice;
                            }
                        }
                    }
                }

                if (allDevices.Length > 0 && this.initialContentHeight > 0)
                {
                    // Set Content size according to number of detected devices
                    DetectedDevice firstDevice = ScrollRect.content.GetComponentInChildren<DetectedDevice>();
                    float contentHeight = allDevices.Length * (firstDevice.GetComponent<LayoutElement>().preferredHeight + 2);

                    // if the content had to become larger than the scrollrect contains, change the content size
                    if (contentHeight > initialContentHeight)
                    {
                        ScrollRect.content.sizeDelta = new Vector2(ScrollRect.content.sizeDelta.x, initialContentHeight + (contentHeight - initialContentHeight));
                    }
                }
            }
        }

        private void ChangeDialogState(DialogState newState)
        {
            dialogState = newState;
        }

        #region LEGODeviceManagerDelegate

        /// <summary>
        /// Device manager callbacks only queue work on DoOnMainThread.ExecuteOnMainThread; the list
        /// changes later, when that queue is run. A new hub passes false, so it is not listed until
        /// the dialog is back in view state.
        /// </summary>
        public void DeviceDidAppear(ILEGODevice legoDevice)
        {
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                UpdateScrollRectUI(false);
            });
        }

        public void DeviceDidDisappear(ILEGODevice legoDevice)
        {
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                UpdateScrollRectUI(true); //in case it was edited
            });
        }

        public void DidDisconnectFromDevice(ILEGODevice legoDevice)
        {
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                UpdateScrollRectUI(true); //in case it was edited
            });
        }

        public void DidFailToConnectToDevice(ILEGODevice legoDevice)
        {
        }

        public void DidConnectoToDevice(ILEGODevice legoDevice)
        {
        }

        #endregion LEGODeviceManagerDelegate

        #region DetectedDeviceDelegate

        /// <summary>
        /// Ignored while the panel's GameObject is inactive or for an unknown ID. The targets use
        /// 70 per sibling index. Editing the row at index 2 scrolls content Y from its current
        /// value to 140 and moves the overlay's top inset from 210 to 70. Leaving edit mode
        /// animates the scroll to 0 and the inset from 70 back to 210.
        /// </summary>
        public void DidEnableEditMode(string deviceID, bool enable)
        {
            if (this.gameObject.activeSelf && detectedDevices.ContainsKey(deviceID))
            {
                // If enabling, save info to animate
                if (enable)
                {
                    ChangeDialogState(DialogState.DialogStateEdit);
                    editedDeviceID = deviceID;
                    int detectedDeviceSiblingIndex = detectedDevices[deviceID].transform.GetSiblingIndex();

                    // Unrestricted movement stops the ScrollRect from pulling the content back
                    // while it is animated to a target that may lie past its normal bounds.
                    ScrollRect.movementType = ScrollRect.MovementType.Unrestricted;
                    fromScrollPositionY = ScrollRect.content.anchoredPosition.y;
                    toScrollPositionY = detectedDeviceSiblingIndex * 70f;
                    fromOverlayAlpha = EditModeOverlayImage.color.a;
                    toOverlayAlpha = 0.4f;
                    fromOverlayOffsetMaxY = (detectedDeviceSiblingIndex + 1) * 70;
                    toOverlayOffsetMaxY = 70f;
                    isAnimatingEditMode = true;

                    // The overlay is shown at once. On exit it stays active until Update finishes
                    // fading it out and then deactivates it.
                    EditModeOverlayImage.gameObject.SetActive(true);
                }
                else
                // If disabling, save info to animate
                {
                    ChangeDialogState(DialogState.DialogStateView);
                    editedDeviceID = string.Empty;
                    int detectedDeviceSiblingIndex = detectedDevices[deviceID].transform.GetSiblingIndex();

                    fromScrollPositionY = ScrollRect.content.anchoredPosition.y;
                    toScrollPositionY = 0f;
                    fromOverlayAlpha = EditModeOverlayImage.color.a;
                    toOverlayAlpha = 0f;
                    fromOverlayOffsetMaxY = 70f;
                    toOverlayOffsetMaxY = (detectedDeviceSiblingIndex + 1) * 70;
                    isAnimatingEditMode = true;
                }
            }
        }

        /// <summary>
        /// Passes true, so during edit mode the edited hub's state change still gets through. In
        /// that case the rename is closed with the device's current name before the new state is
        /// shown.
        /// </summary>
        public void DidChangeState(string deviceID)
        {
            PerformActionOnDetectedDevice(true, deviceID, () =>
            {
                DetectedDevice device = detectedDevices[deviceID];
                if (dialogState == DialogState.DialogStateEdit)
                {
                    device.EndEdit(device.Device.DeviceName);
                }
                device.DoChangeState();
            });
        }

        public void DidChangeButtonState(string deviceID)
        {
            PerformActionOnDetectedDevice(false, deviceID, () =>
            {
                detectedDevices[deviceID].DoChangeButtonState();
            });
        }

        public void DidChangeName(string deviceID)
        {
            PerformActionOnDetectedDevice(false, deviceID, () =>
            {
                detectedDevices[deviceID].DoChangeName();
                AnalyticsLogger.Instance.LogApplicationEvent("Hub renamed");
            });
        }

        public void DidUpdateBatteryLevel(string deviceID)
        {
            PerformActionOnDetectedDevice(false, deviceID, () =>
            {
                detectedDevices[deviceID].DoUpdateBatteryLevel();
            });
        }

        /// <summary>
        /// Drops events for unknown IDs. In view state every action runs; in edit state only
        /// actions marked applicable and aimed at the edited hub run. Button, name and battery
        /// updates are therefore discarded while editing, and the row refresh at the end of the
        /// exit animation brings those rows up to date.
        /// </summary>
        private void PerformActionOnDetectedDevice(bool applicableInEditMode, string deviceID, System.Action action)
        {
            if (detectedDevices.ContainsKey(deviceID))
            {
                if (dialogState == DialogState.DialogStateView || (applicableInEditMode && editedDeviceID == deviceID))
                {
                    action();
                }
            }
        }

        #endregion DetectedDeviceDelegate

        private enum DialogState
        {
            DialogStateView,
            DialogStateEdit
        }
    }
}
