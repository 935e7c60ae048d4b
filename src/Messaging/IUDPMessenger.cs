using System;

namespace Messaging
{
    /// <summary>
    ///   Establishes a UDP connection with a UDP server
    /// </summary>
    public interface IUDPMessenger
    {
        /// <summary>
        ///  Initializes the UDP messenger with the following parameters
        /// </summary>
        void Initialize(int receivePort, IUDPMessengerDelegate messengerDelegate);

        /// <summary>
        ///  Closes the UDP connection
        /// </summary>
        void Close();

        /// <summary>
        ///  Sends data over UDP
        /// </summary>
        void SendData(byte[] data);
        
    }


    /// <summary>
    ///  Delegate from the UDPMessenger
    /// </summary>
    public interface IUDPMessengerDelegate
    {
        /// <summary>
        ///  Received data over UDP from own or other devices
        /// </summary>
        void DidReceiveData(byte[] data);
    }

}
