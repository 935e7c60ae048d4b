// Stand-in for the hub's native SDK (a radio driver for a device, not rebuilt here): a simulated hub.
// It keeps the hub's state (name, battery, button, what is plugged into its ports, motor power, light
// colour, sensor readings) and answers each command the way the device would, with the JSON the
// project's hub layer reads. Every answer goes through the dispatcher the project hands in, so it
// reaches the delegates on the main thread; nothing is answered from the constructor.
// A person's hands on the hub (tilting it, holding something before the motion sensor, plugging in a
// sensor, pressing its button) are the methods of SimulatedHub, which a test calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ZenvaRio;

namespace LegoDeviceSDK.Wrapper
{
	public class LegoDeviceSDK : IDisposable
	{
		/// <summary>The SDK the program made last; tests reach the simulated hubs through it.</summary>
		public static LegoDeviceSDK Instance { get; private set; }

		readonly Action<Action> dispatcher;

		public LegoDeviceSDK (string donglePort, Action<Action> dispatcher)
		{
			this.dispatcher = dispatcher;
			DeviceManagerWrapper = new DeviceManager { sdk = this };
			DeviceWrapper = new Device { sdk = this };
			ServiceWrapper = new Service { sdk = this };
			LoggerWrapper = new Logger ();
			// The hub list is fixed: one hub with ID "1" and name "Hub", with a motor on port 0
			// and a tilt sensor on port 1, where a real scan finds whatever hubs are in range with
			// whatever is plugged into them.
			Hubs = new List<SimulatedHub> { new SimulatedHub (this, "1", "Hub") };
			Hubs[0].Attach (0, IOType.LEIOTypeMotor);
			Hubs[0].Attach (1, IOType.LEIOTypeTiltSensor);
			Instance = this;
		}

		public DeviceManager DeviceManagerWrapper { get; private set; }
		public Device DeviceWrapper { get; private set; }
		public Service ServiceWrapper { get; private set; }
		public Logger LoggerWrapper { get; private set; }
		public List<SimulatedHub> Hubs { get; private set; }
		public bool Scanning { get; private set; }

		public void Dispose () { Scanning = false; }

		SimulatedHub Hub (string deviceID) { return Hubs.First (h => h.ID == deviceID); }

		internal void Send (Action<string> callback, Dictionary<string, object> message)
		{
			string json = JsonConvert.SerializeObject (message);
			dispatcher (() => callback (json));
		}

		public class DeviceManager
		{
			internal LegoDeviceSDK sdk;
			public ILEGODeviceManagerNativeDelegate UnityDeviceManagerDelegate { get; set; }

			public void Scan ()
			{
				sdk.Scanning = true;
				foreach (SimulatedHub hub in sdk.Hubs.Where (h => h.State == 0)) hub.Advertise ();
			}

			public void StopScanning () { sdk.Scanning = false; }
			public void ConnectToDevice (string deviceID) { sdk.Hub (deviceID).Connect (); }
			public void DisconnectDevice (string deviceID) { sdk.Hub (deviceID).Disconnect (); }
			public string AllDevices () { return JsonConvert.SerializeObject (sdk.Hubs.Select (h => h.Data ())); }
		}

		public class Device
		{
			internal LegoDeviceSDK sdk;
			public ILEGODeviceNativeDelegate UnityDeviceDelegate { get; set; }

			public void ChangeDeviceName (string deviceID, string name)
			{
				SimulatedHub hub = sdk.Hub (deviceID);
				if (hub.Name == name) return;
				hub.Name = name;
				sdk.Send (UnityDeviceDelegate.LEDeviceDidChangeName, hub.Message ("DeviceName", name));
			}
		}

		public class Service
		{
			internal LegoDeviceSDK sdk;
			public ILEGOServiceNativeDelegate UnityServiceDelegate { get; set; }

			public void Run (string deviceID, string connectID, string direction, string power) { Port (deviceID, connectID).Drive (int.Parse (direction), int.Parse (power)); }
			public void Brake (string deviceID, string connectID) { Port (deviceID, connectID).Drive (3, 0); }
			public void Drift (string deviceID, string connectID) { Port (deviceID, connectID).Drive (0, 0); }

			public void UpdateInputFormat (string deviceID, string connectID, string inputFormat)
			{
				SimulatedPort port = Port (deviceID, connectID);
				port.InputFormat = JsonConvert.DeserializeObject<Dictionary<string, object>> (inputFormat);
				sdk.Send (UnityServiceDelegate.LEServiceDidUpdateInputFormat, port.Message ("InputFormat", port.InputFormat));
				port.Report ();
			}

			public void SetRGBMode (string deviceID, string connectID, string mode) { Port (deviceID, connectID).Mode = int.Parse (mode); }
			public void SetColorIndex (string deviceID, string connectID, string colorIndex) { Port (deviceID, connectID).SetColor (int.Parse (colorIndex)); }
			public void SwitchToDefaultColor (string deviceID, string connectID) { Port (deviceID, connectID).SetColor (SimulatedPort.DefaultColorIndex); }

			SimulatedPort Port (string deviceID, string connectID) { return sdk.Hub (deviceID).Ports.First (p => p.ConnectID == connectID); }
		}

		public class Logger
		{
			public int Level { get; private set; }
			public void SetLogLevel (int level) { Level = level; }
		}
	}

	/// <summary>One hub: its advertising and connection state and what is attached to it.</summary>
	public class SimulatedHub
	{
		readonly LegoDeviceSDK sdk;
		int nextConnectID = 1;

		public SimulatedHub (LegoDeviceSDK sdk, string id, string name)
		{
			this.sdk = sdk;
			ID = id;
			Name = name;
			// The battery level starts at a fixed 80 and changes only when a test calls
			// SetBatteryLevel, unlike a real hub, which reports its measured charge.
			BatteryLevel = 80;
			Ports = new List<SimulatedPort> ();
			Attach (50, IOType.LEIOTypeRGBLight);
			Attach (60, IOType.LEIOTypeVoltage);
			Attach (61, IOType.LEIOTypeCurrent);
		}

		public string ID { get; private set; }
		public string Name { get; internal set; }
		public int BatteryLevel { get; private set; }
		public bool ButtonPressed { get; private set; }
		/// <summary>The DeviceState the hub is in: 0 advertising, 2 connecting, 3 interrogating, 4 connected.</summary>
		public int State { get; private set; }
		public List<SimulatedPort> Ports { get; private set; }

		public SimulatedPort this[int hubIndex] { get { return Ports.FirstOrDefault (p => p.HubIndex == hubIndex); } }

		ILEGODeviceManagerNativeDelegate Manager { get { return sdk.DeviceManagerWrapper.UnityDeviceManagerDelegate; } }
		internal ILEGODeviceNativeDelegate Device { get { return sdk.DeviceWrapper.UnityDeviceDelegate; } }
		internal ILEGOServiceNativeDelegate Services { get { return sdk.ServiceWrapper.UnityServiceDelegate; } }

		internal Dictionary<string, object> Message (params object[] pairs)
		{
			var message = new Dictionary<string, object> { { "DeviceID", ID } };
			for (int i = 0; i < pairs.Length; i += 2) message[(string)pairs[i]] = pairs[i + 1];
			return message;
		}

		internal void Send (Action<string> callback, Dictionary<string, object> message) { sdk.Send (callback, message); }

		internal Dictionary<string, object> Data ()
		{
			return Message ("DeviceName", Name, "ConnectedState", State, "BatteryLevel", BatteryLevel, "ButtonState", ButtonPressed, "LowVoltageState", false, "Category", 0, "SupportedFunctions", 0, "LastConnectedNetworkId", -1);
		}

		internal void Advertise ()
		{
			if (sdk.Scanning) Send (Manager.LEDeviceManagerDeviceDidAppear, Data ());
		}

		internal void Connect ()
		{
			// Connecting never fails here: LEDeviceManagerDidFailToConnectToDevice is never
			// called, and the connecting, interrogating and connected steps are all queued at once
			// with no delay, unlike a real radio connection.
			if (State != 0) return;
			State = 2;
			Send (Manager.LEDeviceManagerWillStartConnectingToDevice, Message ());
			State = 3;
			// The device info is made of fixed values, where a real hub reports its own revisions
			// and maker.
			var info = new Dictionary<string, object> { { "FirmwareRevision", "1.0.0.0" }, { "HardwareRevision", "1.0.0.0" }, { "SoftwareRevision", "1.0.0.0" }, { "ManufacturerName", "Simulated" } };
			Send (Manager.LEDeviceManagerDidStartInterrogatingDevice, Message ("ConnectedState", State, "DeviceInfo", info, "BatteryLevel", BatteryLevel));
			State = 4;
			Send (Manager.LEDeviceManagerDidFinishInterrogatingDevice, Message ("ConnectedState", State));
			foreach (SimulatedPort port in Ports) port.Announce ();
		}

		internal void Disconnect ()
		{
			if (State != 4) return;
			State = 0;
			Send (Manager.LEDeviceManagerDidDisconnectFromDevice, Message ("ConnectedState", State));
			Advertise ();
		}

		/// <summary>Plugs an IO into a port (0 left, 1 right; internal services use other numbers).</summary>
		public SimulatedPort Attach (int hubIndex, IOType type)
		{
			Detach (hubIndex);
			var port = new SimulatedPort (this, (nextConnectID++).ToString (), hubIndex, type);
			Ports.Add (port);
			if (State == 4) port.Announce ();
			return port;
		}

		public void Detach (int hubIndex)
		{
			SimulatedPort port = this[hubIndex];
			if (port == null) return;
			Ports.Remove (port);
			if (State == 4) Send (Device.LEDeviceDidRemoveService, Message ("ConnectID", port.ConnectID));
		}

		public void SetBatteryLevel (int level)
		{
			BatteryLevel = level;
			if (State == 4) Send (Device.LEDeviceDidUpdateBatteryLevel, Message ("BatteryLevel", level));
		}

		public void PressButton (bool pressed)
		{
			ButtonPressed = pressed;
			if (State == 4) Send (Device.LEDeviceDidChangeButtonState, Message ("ButtonState", pressed));
		}
	}

	/// <summary>A service of a hub: a motor, a sensor or the hub's own light, voltage and current.</summary>
	public class SimulatedPort
	{
		public const int DefaultColorIndex = 3;
		static readonly int[][] colors = {
			new[] { 0, 0, 0 }, new[] { 255, 105, 180 }, new[] { 128, 0, 128 }, new[] { 0, 0, 255 }, new[] { 135, 206, 235 }, new[] { 0, 255, 255 },
			new[] { 0, 255, 0 }, new[] { 255, 255, 0 }, new[] { 255, 165, 0 }, new[] { 255, 0, 0 }, new[] { 255, 255, 255 },
		};
		readonly SimulatedHub hub;

		internal SimulatedPort (SimulatedHub hub, string connectID, int hubIndex, IOType type)
		{
			this.hub = hub;
			ConnectID = connectID;
			HubIndex = hubIndex;
			Type = type;
			ColorIndex = DefaultColorIndex;
			// Readings start at fixed values and change only when a test calls Tilt or
			// SetDistance, where a real sensor reports what it measures. The voltage starts at
			// 7200 millivolts and the motion distance at 10; every other reading, including the
			// current, starts at 0 and stays there even while a motor runs.
			Value = type == IOType.LEIOTypeVoltage ? 7200 : type == IOType.LEIOTypeMotionSensor ? 10 : 0;
		}

		public string ConnectID { get; private set; }
		public int HubIndex { get; private set; }
		public IOType Type { get; private set; }
		public Dictionary<string, object> InputFormat { get; internal set; }
		/// <summary>Motor: 0 drifting, 1 left, 2 right, 3 braking.</summary>
		public int Direction { get; private set; }
		public int Power { get; private set; }
		public int Mode { get; internal set; }
		public int ColorIndex { get; private set; }
		/// <summary>The reading: tilt direction code, distance, millivolts or milliamps.</summary>
		public float Value { get; private set; }

		bool Notifying { get { return InputFormat != null && Convert.ToBoolean (InputFormat["NotificationsEnabled"]); } }

		internal Dictionary<string, object> Message (params object[] pairs) { return hub.Message (new object[] { "ConnectID", ConnectID }.Concat (pairs).ToArray ()); }

		internal void Announce ()
		{
			var info = new Dictionary<string, object> { { "ConnectID", ConnectID }, { "HubIndex", HubIndex.ToString () }, { "HardwareRevision", "1.0.0.0" }, { "SoftwareRevision", "1.0.0.0" }, { "Type", (int)Type } };
			hub.Send (hub.Device.LEDeviceDidAddService, hub.Message ("ConnectInfo", info));
		}

		internal void Drive (int direction, int power)
		{
			Direction = direction;
			Power = power;
			hub.Send (hub.Services.LEServiceUpdateServiceData, Message ("ServiceData", new Dictionary<string, object> { { "Power", power }, { "MotorDirection", direction } }));
			hub.Send (hub.Services.LEServiceDidUpdateValueData, Message ("Value", power));
		}

		internal void SetColor (int index)
		{
			ColorIndex = index;
			int[] rgb = colors[Math.Max (0, Math.Min (index, colors.Length - 1))];
			hub.Send (hub.Services.LERGBLightDidUpdateColorIndex, Message ("ColorIndex", index));
			hub.Send (hub.Services.LERGBLightDidUpdateColor, Message ("Red", rgb[0], "Green", rgb[1], "Blue", rgb[2]));
		}

		/// <summary>The hub is tilted: 0 neutral, 3 backward, 5 right, 7 left, 9 forward.</summary>
		public void Tilt (int direction) { Measure (direction); }

		/// <summary>Something is held before the motion sensor, at this distance.</summary>
		public void SetDistance (float distance) { Measure (distance); }

		void Measure (float value)
		{
			Value = value;
			if (Notifying) Report ();
		}

		internal void Report ()
		{
			if (Type == IOType.LEIOTypeTiltSensor) hub.Send (hub.Services.LETiltSensorDidUpdateDirection, Message ("Direction", (int)Value));
			if (Type == IOType.LEIOTypeMotionSensor) hub.Send (hub.Services.LEMotionSensorDidUpdateDistance, Message ("Distance", Value));
			hub.Send (hub.Services.LEServiceDidUpdateValueData, Message ("Value", Value));
		}
	}
}
