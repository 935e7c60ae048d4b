/*
 * Holds the latest reading of a hub's current sensor, taken either from full service data or from
 * single MilliAmp updates.
 */
using System.Collections.Generic;

namespace ZenvaRio
{
	public class LEGOCurrentSensor : LEGOService
	{
		#region Constructors
		
		public LEGOCurrentSensor(JSONNode jsonData, ILEGODevice legoDevice)
			: base(jsonData, legoDevice)
		{			
		}
		
		#endregion
		
		#region Getters / Setters
		public float MilliAmp { get; private set; }
		#endregion
		
		#region ILEGOServiceExtended Interface
		public override void UpdateServiceData(JSONNode jsonData)
		{
			base.UpdateServiceData(jsonData);
			Dictionary<string, JSONNode> aDict  = jsonData.GetDictionary();
			// Service JSON without ServiceData leaves the last reading unchanged.
			if (aDict.ContainsKey("ServiceData"))
			{
				Dictionary<string, JSONNode> aServiceData		= aDict["ServiceData"].GetDictionary();
				MilliAmp = aServiceData["MilliAmp"].GetFloat();
			}
		}
		
		#endregion

		#region ILEGOCurrentSensorNativeDelegate
		internal void DidUpdateMilliAmp(JSONNode jsonData)
		{
			Dictionary<string, JSONNode> aDict  = jsonData.GetDictionary();
			
			float aMilliAmp = aDict ["MilliAmp"].GetFloat();
			// The previous value is kept so that ILEGOCurrentSensorDelegate listeners among the
			// service's delegates receive both the old and the new reading.
			float oldMilliAmp = MilliAmp;
			MilliAmp = aMilliAmp;

			_delegates.OfType<ILEGOCurrentSensorDelegate>().ForEach(serviceDelegate => serviceDelegate.DidUpdateMilliAmp(this, oldMilliAmp, MilliAmp));
		}
		#endregion
	}
}
