/*
 * Holds the latest millivolt reading of a voltage sensor; full service data sets it silently,
 * while change notifications also tell voltage-sensor delegates the old and new value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ZenvaRio
{
    public class LEGOVoltageSensor : LEGOService
    {
		public LEGOVoltageSensor(JSONNode jsonData, ILEGODevice legoDevice) : base(jsonData, legoDevice)
		{
		}
		
		public float MilliVolts { get; private set; }
		
		#region ILEGOService Inherited methods
		
		public override void UpdateServiceData (JSONNode jsonData)
		{
			base.UpdateServiceData (jsonData);

			Dictionary<string, JSONNode> dict = jsonData.GetDictionary();
			
			// Without ServiceData the previous reading, 0 at first, is kept.
			if (dict.ContainsKey ("ServiceData")) 
			{
				Dictionary<string, JSONNode> serviceData = dict ["ServiceData"].GetDictionary ();
				
				float milliVolts = serviceData ["MilliVolts"].GetFloat ();
				
				MilliVolts = milliVolts;
			}
		}

		#endregion

		#region Delegate methods
				
		internal void DidUpdateMilliVolts( JSONNode jsonData )
		{
			Dictionary<string, JSONNode> dict = jsonData.GetDictionary ();
			
			float milliVolts = dict ["MilliVolts"].GetFloat ();
			
			// Kept so delegates get both: 3000 then 3200 reports (3000, 3200).
			float oldValue = MilliVolts;
			
			MilliVolts = milliVolts;
			
			// OfType skips delegates of other kinds.
			_delegates.OfType<ILEGOVoltageSensorDelegate>().ForEach( 
				serviceDelegate => serviceDelegate.DidUpdateMilliVolts(this, oldValue, MilliVolts)
				);
		}
		
		#endregion
	
    }
}
