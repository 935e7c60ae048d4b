/*
 * Drives a hub motor. Run, Brake and Drift record the commanded direction and power locally and
 * then send the command to the native SDK. UpdateServiceData overwrites those values with what the
 * device reports.
 */
using System.Collections.Generic;

namespace ZenvaRio
{
	public class LEGOMotor : LEGOService
	{
		/// <summary>
		/// The order of the values sets the integer codes used both in commands and in device data:
		/// drifting 0, left 1, right 2, braking 3.
		/// </summary>
		public enum MotorDirection { LEMotorDirectionDrifting, LEMotorDirectionLeft, LEMotorDirectionRight, LEMotorDirectionBraking };
		public const int MaxAllowedPower = 100;
		
		internal LEGOMotor(JSONNode jsonData, ILEGODevice legoDevice)
			: base(jsonData, legoDevice)
		{			
		}
		
		private static void LEGOService_run(string legoDeviceID, string connectID, string motorDirection, string power) { LEGOPlatformUtils.Windows.SDK.ServiceWrapper.Run (legoDeviceID, connectID, motorDirection, power); }
		private static void LEGOService_brake(string legoDeviceID, string connectID) { LEGOPlatformUtils.Windows.SDK.ServiceWrapper.Brake (legoDeviceID, connectID); }
		private static void LEGOService_drift(string legoDeviceID, string connectID) { LEGOPlatformUtils.Windows.SDK.ServiceWrapper.Drift (legoDeviceID, connectID); }

		#region Getters / Setters
		public int Power { get; private set; }
		public MotorDirection Direction { get; private set; }
		
		public bool IsBraking { get { return Direction == MotorDirection.LEMotorDirectionBraking; } }
		
		public bool IsDrifting { get { return Direction == MotorDirection.LEMotorDirectionDrifting; } }
		
		public void Run(MotorDirection motorDirection, int power) { 
			
			Direction = motorDirection;
			Power = power;
			
			// Direction and power go to the SDK as decimal strings, so LEMotorDirectionRight at
			// power 50 is sent as "2" and "50".
			LEGOService_run(Device.DeviceID, ConnectInfo.ConnectID, ((int)motorDirection).ToString(), power.ToString()); 
		}
		
		public void Brake() { 
			
			Direction = MotorDirection.LEMotorDirectionBraking;
			// Braking and drifting both record zero power, and IsBraking and IsDrifting follow
			// from Direction.
			Power = 0;
			
			LEGOService_brake(Device.DeviceID, ConnectInfo.ConnectID ); 
		}
		
		public void Drift() { 
			
			Direction = MotorDirection.LEMotorDirectionDrifting;
			Power = 0;
			
			LEGOService_drift(Device.DeviceID, ConnectInfo.ConnectID); 
		}
		#endregion
		
		#region ILEGOServiceExtended Interface
		public override void UpdateServiceData(JSONNode jsonData)
		{
			base.UpdateServiceData(jsonData);
			Dictionary<string, JSONNode> aDict  = jsonData.GetDictionary();
			if (aDict.ContainsKey("ServiceData"))
			{
				Dictionary<string, JSONNode> aServiceData		= aDict["ServiceData"].GetDictionary();
				Power 	= aServiceData ["Power"].GetInt();
				// The reported integer maps to MotorDirection by the enum's order, so 3 becomes
				// LEMotorDirectionBraking and IsBraking turns true.
				Direction = (MotorDirection) aServiceData["MotorDirection"].GetInt();
			}
		}
		#endregion
	}
}
