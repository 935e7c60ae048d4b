using System;

namespace ZenvaRio
{
    /// <summary>
    ///  Delegate from the LEGODevice manager
    /// </summary>

    public interface ILEGODeviceManagerDelegate
    {
        /// <summary>
        ///  Tells the delegate that a LEGO Device appeared
        /// </summary>
        void DeviceDidAppear(ILEGODevice legoDevice);


        /// <summary>
        ///   A connected LEGO Device dissapeared (Stopped being visible)
        /// </summary>
        void DeviceDidDisappear(ILEGODevice legoDevice);


        /// <summary>
        ///  Tells the delegate that the manager disconnected from the provided device
        /// </summary>
        void DidDisconnectFromDevice(ILEGODevice legoDevice);


        /// <summary>
        ///  Tells the delegate that the manager failed to connect to the provided LEGO Device
        /// </summary>
        void DidFailToConnectToDevice(ILEGODevice legoDevice);
        

        /// <summary>
        ///  Tells the delegate that the manager could connect to the provided device ID
        /// </summary>
        void DidConnectoToDevice(ILEGODevice legoDevice);

    }
    
}
