/*
 * Central point for finding and connecting LEGO devices: Scan starts discovery and StopScanning
 * ends it, while objects added with RegisterDelegate receive the appearance, connection and
 * disconnection messages until UnregisterDelegate removes them. Known devices are exposed through
 * Devices, can be looked up by ID with FindLegoDevice, or filtered by DeviceState with
 * DevicesInState. ConnectToDevice and DisconnectDevice take a device instance, not an ID string.
 */
using System;
using System.Collections.Generic;

namespace ZenvaRio
{
    /// <summary>
    ///  Acts a central manager object for all connecting to LEGO devices
    /// </summary>

    public interface ILEGODeviceManager
    {

        #region Properties

        /// <summary>
        ///  Gets an array with all the LEGO Device instances registered in the manager
        /// </summary>
        ILEGODevice[] Devices
        {
            // Only a getter is declared, so code holding this interface can read the registered
            // devices but cannot assign a new array.
            get;
        }

        #endregion


        #region Delegates


        /// <summary>
        ///  Registers a LEGO Device Manager Delegate
        /// </summary>
        void RegisterDelegate(ILEGODeviceManagerDelegate legoDeviceManagerDelegate);


        /// <summary>
        ///  Discontinues the delivery of delegate messages to a LEGO Device Manager Delegate
        /// </summary>
        void UnregisterDelegate(ILEGODeviceManagerDelegate legoDeviceManagerDelegate);


        #endregion

        #region Device Search


        /// <summary>
        ///  Find a device by its ID
        /// </summary>
        ILEGODevice FindLegoDevice( string deviceID);


        /// <summary>
        ///  Returns all the LEGO devices that contain in a certain device state
        /// </summary>
        List<ILEGODevice> DevicesInState(DeviceState deviceState);


        #endregion


        #region Scanning and Discovery

        
        /// <summary>
        ///  Scan for all LEGO devices in range
        /// </summary>
        void Scan();


        /// <summary>
        ///  Stops the scanning for LEGO devices in Range
        /// </summary>
        void StopScanning();

        #endregion


        #region Device Connection / Disconnection


        /// <summary>
        ///  Connects to the provided LEGO device
        /// </summary>
        void ConnectToDevice(ILEGODevice legoDeviceID);


        /// <summary>
        ///  Diconnects the provided LEGO device
        /// </summary>
        void DisconnectDevice(ILEGODevice legoDeviceID);


        /// <summary>
        ///  Disconnects from all the devices and remove them from the list
        /// </summary>
        void AllDevices();

        #endregion
    }
    
}
