namespace Messaging
{
    /// <summary>
    ///  Listener of a LAN controller
    /// </summary>
    public interface ILANControllerListener
    {
        /// <summary>
        ///  A message was received over the LAN
        /// </summary>
        void DidReceiveLANMessage(string message);
    }
}
