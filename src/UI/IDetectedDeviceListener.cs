using System;
using UnityEngine;

namespace UI{
    /// <summary>
    ///  Delegate of the Detected Device
    /// </summary>
    public interface IDetectedDeviceListener{

        /// <summary>
        ///   Informs the Delegate that the Edit mode has been toggled
        /// </summary>
        void DidEnableEditMode( string deviceID,  bool enable);

        /// <summary>
        ///  Informs the Delegate that the state of the Device has changed
        /// </summary>
        void DidChangeState( string deviceID);

        /// <summary>
        ///  Informs the delegate that the Button state of the Device has changed
        /// </summary>
        void DidChangeButtonState( string deviceID);

        /// <summary>
        ///  Informs the delegate that the name of the Device has changed
        /// </summary>
        void DidChangeName( string deviceID);

        /// <summary>
        ///  Informs the delegate that the Battery level of the device has changed
        /// </summary>
        void DidUpdateBatteryLevel( string deviceID);
    }
}
