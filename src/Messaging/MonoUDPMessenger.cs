using System;
using System.Net;
using System.Net.Sockets;

namespace Messaging
{
    public class MonoUDPMessenger : IUDPMessenger
    {
        private IPEndPoint ReceiveEndPoint;
        private UdpClient ReceiverUdpClient;
        private UdpClient SenderUdpClient;
        private Int32 receivePort;
        private IUDPMessengerDelegate messengerDelegate;
        // Where broadcasts go: the local network, unless the setting LAN_BROADCAST_ADDRESS points them elsewhere (the tests: this machine)
        private static readonly IPAddress BroadcastAddress = Environment.GetEnvironmentVariable("LAN_BROADCAST_ADDRESS") is string address ? IPAddress.Parse(address) : IPAddress.Broadcast;

        
        public void Initialize(Int32 receivePort, IUDPMessengerDelegate messengerDelegate)
        {
            // Define a UDP client to receive messages and bind to the receivePort
            this.receivePort = receivePort;
            this.messengerDelegate = messengerDelegate;
            ReceiverUdpClient = new UdpClient();
            SenderUdpClient = new UdpClient();
            ReceiveEndPoint = new IPEndPoint(IPAddress.Broadcast, receivePort);

			// enable socket reuse to make it possible to have Unity players and the Editor to run at the same time
			//Assumption is that app is stopped AND any it's threads are done before this function is called, if in the editor
			ReceiverUdpClient.Client.SetSocketOption (SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			ReceiverUdpClient.Client.Bind (new IPEndPoint (IPAddress.Any, receivePort));
			ReceiverUdpClient.EnableBroadcast = true;
			SenderUdpClient.Client.SetSocketOption (SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			SenderUdpClient.EnableBroadcast = true;

			StartWatchingForUDPBroadcasts();
        }
        public void Close()
        {
            if (SenderUdpClient != null)
            {
                SenderUdpClient.Close();
            }
            if (ReceiverUdpClient != null)
            {
                ReceiverUdpClient.Close();
            }
        }
        public void SendData(Byte[] data)
        {
            //Create the endpoint to receive the broadcast messages on
            IPEndPoint RemoteEndPoint = new IPEndPoint(BroadcastAddress, receivePort);
            SenderUdpClient.BeginSend(data, data.Length, RemoteEndPoint, new AsyncCallback(this.SendDataCallback), null);
        }

        //Watch for incoming UDP messages
        private void StartWatchingForUDPBroadcasts()
        {
            if (ReceiverUdpClient != null)
            {
                ReceiverUdpClient.BeginReceive(new AsyncCallback(this.ReceiveDataCallback), null);
            }
        }
        //Handle received messages
        private void ReceiveDataCallback(IAsyncResult ar)
        {
            if (ReceiverUdpClient != null)
            {
                byte[] data;
                try { data = ReceiverUdpClient.EndReceive(ar, ref ReceiveEndPoint); }
                catch (Exception e) when (e is ObjectDisposedException || e is SocketException) { return; } // the socket was closed while a receive was pending
                if (messengerDelegate != null)
                {
                    messengerDelegate.DidReceiveData(data);
                }
                //Restart watching for new incoming messages
                if (ReceiverUdpClient != null)
                {
                    ReceiverUdpClient.BeginReceive(new AsyncCallback(this.ReceiveDataCallback), null);
                }
            }
        }

        private void SendDataCallback(IAsyncResult ar)
        {
            if (SenderUdpClient != null)
            {
                SenderUdpClient.EndSend(ar);
            }
        }
    }
}
