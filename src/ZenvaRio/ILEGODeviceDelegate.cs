using System;

namespace ZenvaRio
{
    /// <summary>
    ///  Delegate from the LEGO device
    /// </summary>
    
    public interface ILEGODeviceDelegate
    {

        /// <summary>
        ///  Tells the delegate that the LEGO device state did change
        /// </summary>
        void DidChangeState( ILEGODevice legoDevice, DeviceState oldState, DeviceState newState);


        /// <summary>
        ///  Tells the delegate that a LEGO device service has been added.
        /// </summary>
        void DidAddService( ILEGODevice legoDevice, ILEGOService service);


        /// <summary>
        ///  Tells the delegate that the button state has changed
        /// </summary>
        void DidChangeButtonState( ILEGODevice legoDevice, bool pressed);


        /// <summary>
        ///  Tells the delegate the LEGO device name changed
        /// </summary>
        void DidChangeName( ILEGODevice legoDevice, string oldDeviceName, string newDeviceName);


        /// <summary>
        ///  Tells the delegate that a service failed to be added to the LEGO device
        /// </summary>
        void DidFailToAddServiceWithError( ILEGODevice legoDevice, ILEGOService service, string error);


        /// <summary>
        ///  Tells the delegate that a service has been removed from the LEGO device
        /// </summary>
        void DidRemoveService(ILEGODevice legoDevice, ILEGOService service);


        /// <summary>
        ///  Tells the delegate that the battery level changed
        /// </summary>
        void DidUpdateBatteryLevel( ILEGODevice legoDevice, int oldBatteryLevel, int newBatteryLevel);


        /// <summary>
        ///  Tells the delegate that the low voltage state changed
        /// </summary>
        void DidUpdateLowVoltageState( ILEGODevice legoDevice, bool lowVoltage);


        /// <summary>
        ///  Tells the delegate that the device info for the device is available
        /// </summary>
        void DidUpdateDeviceInfo(ILEGODevice legoDevice);

    }
}
