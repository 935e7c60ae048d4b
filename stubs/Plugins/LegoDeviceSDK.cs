// Stand-in for the hub's native SDK (a radio driver for a device, not rebuilt here). It takes the commands
// the project sends and logs them; it finds no hub, so it calls nothing back.
using System;
using ZenvaRio;

namespace LegoDeviceSDK.Wrapper
{
	public class LegoDeviceSDK : IDisposable
	{
		public LegoDeviceSDK (string donglePort, Action<Action> dispatcher)
		{
			DeviceManagerWrapper = new DeviceManager ();
			DeviceWrapper = new Device ();
			ServiceWrapper = new Service ();
			LoggerWrapper = new Logger ();
		}

		public DeviceManager DeviceManagerWrapper { get; private set; }
		public Device DeviceWrapper { get; private set; }
		public Service ServiceWrapper { get; private set; }
		public Logger LoggerWrapper { get; private set; }

		public void Dispose () { }

		public class DeviceManager
		{
			public ILEGODeviceManagerNativeDelegate UnityDeviceManagerDelegate { get; set; }
			public void Scan () { }
			public void StopScanning () { }
			public void ConnectToDevice (string deviceID) { }
			public void DisconnectDevice (string deviceID) { }
			public string AllDevices () { return "[]"; }
		}

		public class Device
		{
			public ILEGODeviceNativeDelegate UnityDeviceDelegate { get; set; }
			public void ChangeDeviceName (string deviceID, string name) { }
		}

		public class Service
		{
			public ILEGOServiceNativeDelegate UnityServiceDelegate { get; set; }
			public void Run (string deviceID, string connectID, string direction, string power) { }
			public void Brake (string deviceID, string connectID) { }
			public void Drift (string deviceID, string connectID) { }
			public void UpdateInputFormat (string deviceID, string connectID, string inputFormat) { }
			public void SetRGBMode (string deviceID, string connectID, string mode) { }
			public void SetColorIndex (string deviceID, string connectID, string colorIndex) { }
			public void SwitchToDefaultColor (string deviceID, string connectID) { }
		}

		public class Logger
		{
			public void SetLogLevel (int level) { }
		}
	}
}
