/*
 * Receives device events as JSON strings and parses each one with JSONSerializer.ParseJSON. It
 * then asks the LEGODeviceManager on the same GameObject for the matching device and forwards the
 * parsed data to it. Name, button, battery, low-voltage and device-info events all go through
 * UpdateDeviceData, which acts only on the keys present.
 */
using System;
using UnityEngine;

namespace ZenvaRio
{
    public class LEGODeviceCallbacks : MonoBehaviour, ILEGODeviceNativeDelegate
    {
        /// <summary>
        /// This component must share its GameObject with a LEGODeviceManager; if none is found,
        /// only an error is logged here.
        /// </summary>
        private void Awake()
        {
            _deviceManager = gameObject.GetComponent(typeof(LEGODeviceManager)) as LEGODeviceManager;
            if (_deviceManager == null)
                Debug.LogError("Failed to obtain a reference to LEGODeviceManager from LEGODeviceCallbacks");
        }

        #region ILEGODeviceNativeDelegate methods

        /// <summary>
        /// The service is built from the same JSON as the device lookup and is logged before the
        /// null check. When no device matches, the service is created and then dropped.
        /// </summary>
        public void LEDeviceDidAddService(string jsonData)
        {
            var json = JSONSerializer.ParseJSON(jsonData);
            var legoDevice = FindLegoDevice(json);
            var legoService = LEGOService.CreateLEGOService(json, legoDevice);
            Debug.Log("LEDeviceDidAddService with type: " + legoService.ConnectInfo.Type);
            legoDevice?.AddService(legoService);
        }

        public void LEDeviceDidChangeButtonState(string jsonData)
        {
            var json = JSONSerializer.ParseJSON(jsonData);
            var legoDevice = FindLegoDevice(json);
            legoDevice?.UpdateDeviceData(json);
        }

        public void LEDeviceDidChangeName(string jsonData)
        {
            var json = JSONSerializer.ParseJSON(jsonData);
            var legoDevice = FindLegoDevice(json);
            legoDevice?.UpdateDeviceData(json);
        }

        public void LEDeviceDidFailToAddServiceWithError(string jsonData)
        {
        }

        /// <summary>
        /// Only the ConnectID key is read here, and RemoveService by ConnectID does nothing for an
        /// ID the device does not hold.
        /// </summary>
        public void LEDeviceDidRemoveService(string jsonData)
        {
            var json = JSONSerializer.ParseJSON(jsonData);
            var dict = json.GetDictionary();
            var legoDevice = FindLegoDevice(json);
            legoDevice?.RemoveService(dict["ConnectID"].GetString());
        }

        public void LEDeviceDidUpdateBatteryLevel(string jsonData)
        {
            var json = JSONSerializer.ParseJSON(jsonData);
            var legoDevice = FindLegoDevice(json);
            legoDevice?.UpdateDeviceData(json);
        }

        public void LEDeviceDidUpdateLowVoltageState(string jsonData)
        {
            var json = JSONSerializer.ParseJSON(jsonData);
            var legoDevice = FindLegoDevice(json);
            legoDevice?.UpdateDeviceData(json);
        }

        public void LEDeviceDidUpdateDeviceInfo(string jsonData)
        {
            var json = JSONSerializer.ParseJSON(jsonData);
            var legoDevice = FindLegoDevice(json);
            legoDevice?.UpdateDeviceData(json);
        }

        /// <summary>
        /// The whole parsed node is passed on, so the manager decides which keys identify the
        /// device.
        /// </summary>
        private ILEGODevice FindLegoDevice(JSONNode jsonNode)
        {
            return _deviceManager.FindLegoDevice(jsonNode);
        }

        #endregion
        #region fields

        LEGODeviceManager _deviceManager;

        #endregion
    }
}
