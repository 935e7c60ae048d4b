/*
 * Holds the state of one device and tells registered delegates when that state changes.
 * UpdateDeviceData applies incoming JSON dictionaries: it compares each key that is present with
 * the stored value and fires the matching delegate callback only on a change. Services live in one
 * list; AddService and RemoveService set their ServiceState and notify delegates, and moving State
 * to either disconnected value removes every service first. UpdateDeviceName only forwards to the
 * native wrapper, and DeviceName itself changes only when UpdateDeviceData receives a DeviceName
 * key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZenvaRio
{
    public class LEGODevice : ILEGODevice
    {
        /// <summary>
        /// Only DeviceID is set here. Name, info and the other properties keep their defaults until
        /// the first UpdateDeviceData, and State starts as DisconnectedNotAdvertising.
        /// </summary>
        internal LEGODevice(string deviceID)
        {
            DeviceID = deviceID;
        }

        #region region: native wrapper

        /// <summary>
        /// Passes the rename to the Windows SDK device wrapper; DeviceName is not touched.
        /// </summary>
        private static void LEGODevice_updateDeviceName(string legoDeviceID, string name)
        {
            LEGOPlatformUtils.Windows.SDK.DeviceWrapper.ChangeDeviceName(legoDeviceID, name);
        }

        #endregion
        #region region: interface implementation

        #region region: properties

        /// <summary>
        /// The device name
        /// </summary>
        public string DeviceName { get; private set; }

        /// <summary>
        /// The device id
        /// </summary>
        public string DeviceID { get; private set; }

        /// <summary>
        /// The device info
        /// </summary>
        public LEGODeviceInfo DeviceInfo { get; private set; }

        /// <summary>
        /// Indicates whether the device button has been pressed
        /// </summary>
        public bool ButtonPressed { get; private set; }

        /// <summary>
        /// The battery level of the device
        /// </summary>
        public int BatteryLevel { get; private set; }

        /// <summary>
        /// Indicates the low voltage state of the device
        /// </summary>
        public bool LowVoltageState { get; private set; }

        #endregion
        #region region: computed properties

        /// <summary>
        /// Indicates the state of the device
        /// </summary>
        public DeviceState State
        {
            get
            {
                return _state;
            }

            set
            {
                // Assigning the current value does nothing: no service removal and no
                // DidChangeState callback.
                if (_state != value)
                {
                    // Both disconnected states drop all services, and each removal fires
                    // DidRemoveService before DidChangeState is sent.
                    if (value == DeviceState.DisconnectedNotAdvertising || value == DeviceState.DisconnectedAdvertising)
                    {
                        // Services returns a copied array, so removing from _services inside this
                        // loop does not disturb the enumeration.
                        foreach (var service in Services)
                            RemoveService(service);
                    }

                    var oldValue = _state;
                    _state = value;

                    // Delegates are called in registration order, after _state already holds the
                    // new value, and receive the transition as (old, new).
                    _delegates.ForEach(legoDeviceDelegate => legoDeviceDelegate.DidChangeState(this, oldValue, _state));
                }
            }
        }

        /// <summary>
        /// Indicates the device category
        /// </summary>
        public DeviceCategory Category { get { return _category; } }

        /// <summary>
        /// Indicates the device supported functions
        /// </summary>
        public DeviceFunction SupportedFunctions { get { return _supportedFunctions; } }

        /// <summary>
        /// Last connected network id
        /// </summary>
        public int LastConnectedNetworkId { get { return _lastConnectedNetworkId; } }

        /// <summary>
        /// All of the services that a device is currently advertising.
        /// </summary>
        public ILEGOService[] Services { get { return _services.ToArray(); } }

        /// <summary>
        /// All of the internal services that a device is currently advertising.
        /// </summary>
        public ILEGOService[] InterternalServices { get { return _services.FindAll(service => service.IsInternalService).ToArray(); } }

        /// <summary>
        /// All of the externals services that a device is currently advertising.
        /// </summary>
        public ILEGOService[] ExternalServices { get { return _services.FindAll(service => !service.IsInternalService).ToArray(); } }

        #endregion
        #region region: methods

        /// <summary>
        /// Registers a delegate to handle callback for interaction with the device.
        /// </summary>
        /// <param name="legoDeviceDelegate">the delegate to register</param>
        public void RegisterDelegate(ILEGODeviceDelegate legoDeviceDelegate)
        {
            // A delegate already in the list is not added again, so it is called once per event;
            // Contains matches by the delegate's Equals.
            if (!_delegates.Contains(legoDeviceDelegate))
                _delegates.Add(legoDeviceDelegate);
        }

        /// <summary>
        /// Unregisters a delegate to handle callback for interaction with the device.
        /// </summary>
        /// <param name="legoDeviceDelegate"></param>
        public void UnregisterDelegate(ILEGODeviceDelegate legoDeviceDelegate)
        {
            _delegates.Remove(legoDeviceDelegate);
        }

        /// <summary>
        /// Adds a new service to the device
        /// </summary>
        /// <param name="service">the ILEGOService instance to be added</param>
        public void AddService(ILEGOService service)
        {
            // The service is listed and set Connected before delegates are told, so it already
            // appears in Services when DidAddService runs.
            _services.Add(service);
            service.State = ServiceState.Connected;
            _delegates.ForEach(legoDeviceDelegate => legoDeviceDelegate.DidAddService(this, service));
        }

        /// <summary>
        /// Removes a service from the device
        /// </summary>
        /// <param name="connectID">the ConnectID of the service to remove</param>
        public void RemoveService(string connectID)
        {
            // Matches the first service with this ConnectInfo.ConnectID; an unknown ID returns
            // with no state change and no callback.
            var service = _services.Find(existing => existing.ConnectInfo.ConnectID == connectID);
            if (service == null)
                return;
            // The service is marked Disconnected, then leaves the list, and delegates are told
            // last, when it is already gone from Services.
            service.State = ServiceState.Disconnected;
            _services.Remove(service);

            _delegates.ForEach(legoDeviceDelegate => legoDeviceDelegate.DidRemoveService(this, service));
        }

        /// <summary>
        /// Removes a service from the device
        /// </summary>
        /// <param name="service">the ILEGOService instance to be removed</param>
        public void RemoveService(ILEGOService service)
        {
            // This overload does no lookup: the Disconnected state and DidRemoveService happen
            // even for an instance not in the list, where List.Remove just returns false.
            service.State = ServiceState.Disconnected;
            _services.Remove(service);
            _delegates.ForEach(legoDeviceDelegate => legoDeviceDelegate.DidRemoveService(this, service));
        }

        /// <summary>
        /// List.Find returns the earliest added service with this IOType. If none matches, it logs
        /// through Unity's Debug.Log and returns null.
        /// </summary>
        public ILEGOService FindService(IOType type)
        {
            var service = _services.Find(s => s.ConnectInfo.Type == type);
            if (service == null)
                UnityEngine.Debug.Log("Could not find service for IOType: " + type.ToString());

            return service;
        }

        /// <summary>
        /// Same as the IOType overload, but it matches on ConnectID.
        /// </summary>
        public ILEGOService FindService(string connectID)
        {
            var service = _services.Find(s => s.ConnectInfo.ConnectID == connectID);
            if (service == null)
                UnityEngine.Debug.Log("Could not find service for ConnectID: " + connectID);

            return service;
        }

        /// <summary>
        /// Each key is optional, and absent keys leave their values untouched. For example,
        /// {"BatteryLevel":80} with BatteryLevel at 75 sets 80 and calls
        /// DidUpdateBatteryLevel(this, 75, 80); sending it again fires nothing.
        /// </summary>
        public void UpdateDeviceData(JSONNode jsonData)
        {
            var data = jsonData.GetDictionary();

            // The property is assigned before the callback, so delegates that read DeviceName see
            // the new name.
            if (data.ContainsKey("DeviceName"))
            {
                var oldValue = DeviceName;
                var newValue = data["DeviceName"].GetString();
                if (oldValue != newValue)
                {
                    DeviceName = newValue;

                    _delegates.ForEach(legoDeviceDelegate => legoDeviceDelegate.DidChangeName(this, oldValue, newValue));
                }
            }

            if(data.ContainsKey("DeviceID"))
            {
                DeviceID = data["DeviceID"].GetString();
            }

            if (data.ContainsKey("ButtonState"))
            {
                var oldValue = ButtonPressed;
                var newValue = data["ButtonState"].GetBool();
                if (oldValue != newValue)
                {
                    ButtonPressed = newValue;

                    _delegates.ForEach(legoDeviceDelegate => legoDeviceDelegate.DidChangeButtonState(this, newValue));
                }
            }

            if (data.ContainsKey("BatteryLevel"))
            {
                var oldValue = BatteryLevel;
                var newValue = data["BatteryLevel"].GetInt();
                if (oldValue != newValue)
                {
                    BatteryLevel = newValue;

                    _delegates.ForEach(legoDeviceDelegate => legoDeviceDelegate.DidUpdateBatteryLevel(this, oldValue, newValue));
                }
            }

            if (data.ContainsKey("LowVoltageState"))
            {
                var oldValue = LowVoltageState;
                var newValue = data["LowVoltageState"].GetBool();
                if (oldValue != newValue)
                {
                    LowVoltageState = newValue;

                    _delegates.ForEach(legoDeviceDelegate => legoDeviceDelegate.DidUpdateLowVoltageState(this, newValue));
                }
            }

            // A new LEGODeviceInfo is built on every update. It replaces the stored one, and
            // DidUpdateDeviceInfo fires, only when none is stored yet or IsEqual finds a differing
            // field.
            if (data.ContainsKey("DeviceInfo"))
            {
                var oldValue = DeviceInfo;
                var newValue = new LEGODeviceInfo(data["DeviceInfo"]);
                if (oldValue == null || oldValue.IsEqual(newValue) == false)
                {
                    DeviceInfo = newValue;

                    _delegates.ForEach(legoDeviceDelegate => legoDeviceDelegate.DidUpdateDeviceInfo(this));
                }
            }

            // The integer is cast to DeviceState and assigned through the State setter, which may
            // remove services and fires DidChangeState. DidUpdateDeviceInfo then fires as well, so
            // a state change reaches each delegate twice.
            if(data.ContainsKey("ConnectedState"))
            {
                var oldValue = State;
                var newValue = (DeviceState)data["ConnectedState"].GetInt();
                if(oldValue != newValue)
                {
                    State = newValue;

                    _delegates.ForEach(legoDeviceDelegate => legoDeviceDelegate.DidUpdateDeviceInfo(this));
                }
            }

            // Category, SupportedFunctions and LastConnectedNetworkId are stored without any
            // callback, and the int casts accept values that are not named enum members.
            if (data.ContainsKey("Category"))
            {
                _category = (DeviceCategory)data["Category"].GetInt();
            }

            if (data.ContainsKey("SupportedFunctions"))
            {
                _supportedFunctions = (DeviceFunction)data["SupportedFunctions"].GetInt();
            }

            if (data.ContainsKey("LastConnectedNetworkId"))
            {
                _lastConnectedNetworkId = data["LastConnectedNetworkId"].GetInt();
            }
        }

        /// <summary>
        /// Uses the current DeviceID, so a DeviceID received through UpdateDeviceData changes which
        /// device the rename targets.
        /// </summary>
        public void UpdateDeviceName(string name)
        {
            LEGODevice_updateDeviceName(DeviceID, name);
        }

        #endregion
        #endregion
        #region region: fields

        /// <summary>
        /// Defaults until data arrives: disconnected, Unknown category and functions, and -1 as the
        /// last connected network id.
        /// </summary>
        DeviceState _state = DeviceState.DisconnectedNotAdvertising;
        DeviceCategory _category = DeviceCategory.Unknown;
        DeviceFunction _supportedFunctions = DeviceFunction.Unknown;
        int _lastConnectedNetworkId = -1;

        List<ILEGODeviceDelegate> _delegates = new List<ILEGODeviceDelegate>();
        List<ILEGOService> _services = new List<ILEGOService>();

        #endregion
    }
}
