namespace ZenvaRio
{
    /// <summary>
    ///  What the native SDK calls on the device manager, each with the device's JSON
    /// </summary>
    public interface ILEGODeviceManagerNativeDelegate
    {
        void LEDeviceManagerDeviceDidAppear(string jsonData);
        void LEDeviceManagerDeviceDidDisappear(string jsonData);
        void LEDeviceManagerDidDisconnectFromDevice(string jsonData);
        void LEDeviceManagerDidFailToConnectToDevice(string jsonData);
        void LEDeviceManagerDidFinishInterrogatingDevice(string jsonData);
        void LEDeviceManagerDidStartInterrogatingDevice(string jsonData);
        void LEDeviceManagerWillStartConnectingToDevice(string jsonData);
        void LEDeviceManagerDidChangeDeviceConnectingState(string jsonData);
    }
}
