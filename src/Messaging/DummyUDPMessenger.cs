using Messaging;

namespace Messaging
{
	/// <summary>
	/// Dummy UDP messenger. This version of the app does not support UDP.
	/// </summary>
	public class DummyUDPMessenger : IUDPMessenger
	{
		public void Initialize(int receivePort, IUDPMessengerDelegate messengerDelegate)
		{
			// This version does not support UDP.
		}

		public void Close()
		{
			// This version does not support UDP.
		}

		public void SendData(byte[] data)
		{
			// This version does not support UDP.
		}
	}
}
