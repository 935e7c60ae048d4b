/*
 * Counts connected hubs and returns the device at a hub index.
 */
using ZenvaRio;

namespace UI.Panels
{
    public interface IConnectionCenter
    {
        int NumberOfConnectedHubs(); 
        ILEGODevice GetDeviceAtHubIndex(int hubIndex);
    }
}
