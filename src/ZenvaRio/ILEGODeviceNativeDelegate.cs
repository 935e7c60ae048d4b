namespace ZenvaRio
{
    /// <summary>
    ///  What the native SDK calls about one device, each with the JSON of the change
    /// </summary>
    public interface ILEGODeviceNativeDelegate
    {
        void LEDeviceDidAddService(string jsonData);
        void LEDeviceDidChangeButtonState(string jsonData);
        void LEDeviceDidChangeName(string jsonData);
        void LEDeviceDidFailToAddServiceWithError(string jsonData);
        void LEDeviceDidRemoveService(string jsonData);
        void LEDeviceDidUpdateBatteryLevel(string jsonData);
        void LEDeviceDidUpdateLowVoltageState(string jsonData);
        void LEDeviceDidUpdateDeviceInfo(string jsonData);
    }
}
