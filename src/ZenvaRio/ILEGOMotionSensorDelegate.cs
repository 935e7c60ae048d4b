using System;
using UnityEngine;

namespace ZenvaRio
{
	/// <summary>
	///  Delegate from the LEGO Motion Sensor
	/// </summary>

	public interface ILEGOMotionSensorDelegate : ILEGOServiceDelegate
	{
		/// <summary>
		///  Tells the delegate that the count the Motion Sensor picks up changed
		/// </summary>
		void DidUpdateCount(LEGOMotionSensor motionSensor, int oldCount, int newCount);


		/// <summary>
		/// Tells the delegate that the distance the Motion Sensor picks up changed
		/// </summary>
		void DidUpdateDistance(LEGOMotionSensor motionSensor, float oldDistance, float newDistance);


	}
}
