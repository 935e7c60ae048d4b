/*
 * Declares the two service connection states and the callbacks a service delegate receives for
 * state, input-format and value changes, each passed old and new values; the motion, RGB and
 * voltage sensor delegates extend it.
 */
using System;
using UnityEngine;

namespace ZenvaRio
{
    /// <summary>
    ///  Available service state
    /// </summary>
    public enum ServiceState{
        /// <summary>
        /// Implicit value 0, so default(ServiceState) is Connected.
        /// </summary>
        Connected, 
        Disconnected
    }

    /// <summary>
    ///  Delegate from the LEGO Device service
    /// </summary>

    public interface ILEGOServiceDelegate
    {

        /// <summary>
        ///  Tells the delegate that the service state has changed
        /// </summary>
        void DidChangeState(ILEGOService service, ServiceState oldState, ServiceState newState);


        /// <summary>
        ///  Tells the delegate that the format of a service has changed.
        /// </summary>
        void DidUpdateInputFormat(ILEGOService service, LEGOInputFormat oldFormat, LEGOInputFormat newFormat);

        /// <summary>
        ///  Tells the delegate that the value data of a service has changed.
        /// </summary>
        void DidUpdateValueData(ILEGOService service, float oldValue, float newValue);

    }
}
