/*
 * A service of a hub: one attached or internal IO (motor, sensor, light) and its latest value,
 * with the delegates that are told when its state, input format or value changes.
 */
using System;

namespace ZenvaRio
{
    public interface ILEGOService
    {
        string ServiceName { get; }

        /// <summary>
        ///  True for the services built into the hub; attached IO sits on port 0 or 1.
        /// </summary>
        bool IsInternalService { get; }

        LEGOConnectInfo ConnectInfo { get; }

        ServiceState State { get; set; }

        float Value { get; }

        LEGOInputFormat DefaultInputFormat { get; }

        void RegisterDelegate(ILEGOServiceDelegate serviceDelegate);

        void UnregisterDelegate(ILEGOServiceDelegate serviceDelegate);
    }
}
