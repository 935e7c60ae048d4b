/*
 * Describes a connected device to the rest of the app: its identity, button, battery and voltage
 * readings, state, category, supported functions and services. It also covers delegate
 * registration and adding, finding and removing services by IOType or connect ID.
 */
namespace ZenvaRio
{
    public interface ILEGODevice
    {
        string DeviceName { get; }
        string DeviceID { get; }
        LEGODeviceInfo DeviceInfo { get; }

        bool ButtonPressed { get; }
        int BatteryLevel { get; }
        bool LowVoltageState { get; }

        /// <summary>
        /// State is the only settable property, so outside code can change the device state
        /// directly.
        /// </summary>
        DeviceState State { get; set; }
        DeviceCategory Category { get; }
        DeviceFunction SupportedFunctions { get; }
        int LastConnectedNetworkId { get; }

        ILEGOService[] Services { get; }
        ILEGOService[] InterternalServices { get; }
        ILEGOService[] ExternalServices { get; }

        void RegisterDelegate(ILEGODeviceDelegate legoDeviceDelegate);

        void UnregisterDelegate(ILEGODeviceDelegate legoDeviceDelegate);

        ILEGOService FindService(IOType type);
        ILEGOService FindService(string connectID);

        void UpdateDeviceData(global::JSONNode jsonData);

        void AddService(ILEGOService service);
        void RemoveService(ILEGOService service);
        void RemoveService(string connectID);

        void UpdateDeviceName(string name);
    }

    public enum DeviceCategory
    {
        WeDo,
        Duplo,
        System,
        Technic,
        Mindstorms,
        Unknown
    }

    public enum DeviceFunction
    {
        CentralMode,
        PeripheralMode,
        IOPorts,
        ActsAsRemoteController,
        Unknown
    }

    /// <summary>
    /// Members take implicit values 0 to 4 in the order listed. That order runs from advertising to
    /// finished interrogation, but nothing here enforces the transitions.
    /// </summary>
    public enum DeviceState
    {
        DisconnectedAdvertising,
        DisconnectedNotAdvertising,
        Connecting,
        Interrogating,
        InterrogationFinished
    }

    public interface ILEGOCurrentSensorDelegate : ILEGOServiceDelegate
    {
        void DidUpdateMilliAmp(LEGOCurrentSensor currentSensor, float oldMilliAmp, float newMilliAmp);
    }
}
