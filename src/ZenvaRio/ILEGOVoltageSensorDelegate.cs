using System;
using UnityEngine;

namespace ZenvaRio
{
    /// <summary>
    ///  Delegate from the LEGO Voltage sensor
    /// </summary>

	public interface ILEGOVoltageSensorDelegate : ILEGOServiceDelegate
	{
        /// <summary>
        ///  Tells the delegate that the MilliVolt count changed.
        /// </summary>
        void DidUpdateMilliVolts(LEGOVoltageSensor voltageSensor, float oldMilliVolts, float newMilliVolts);
    }
}
