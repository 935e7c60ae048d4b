/*
 * Singleton that listens to LEGO devices and their motion and tilt sensor services, answers polls
 * for current sensor values by port, and forwards each value update to registered observers. It
 * registers as delegate with the device manager, with every device whose interrogation has
 * finished and with their sensor services. It then keeps those registrations in step as devices
 * and services appear, connect, change state or go away. Ports are found by scanning the ByPort
 * list through HardwarePort.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Managers;
using Hardware;
using Hardware.Sensors;
using Hardware.Motors;
using ZenvaRio;

namespace Hardware.Sensors
{
	public class SensorController  : ILEGODeviceDelegate, ILEGODeviceManagerDelegate, ILEGOServiceDelegate
	{
		private static SensorController instance;
		
		/// <summary>
		/// Public and editable directly; AddObserver is the path that avoids duplicates. Null
		/// entries are dropped on the next value update.
		/// </summary>
		public List<ISensorControllerObserver> SensorControllerObservers = new List<ISensorControllerObserver>();
		
		private SensorController ()
		{
			// Registering with the manager first means devices appearing after this point still
			// reach DeviceDidAppear.
			AppManager.Instance.LEGODeviceManager.RegisterDelegate(this);
			foreach (LEGODevice device in AppManager.Instance.LEGODeviceManager.DevicesInState(DeviceState.InterrogationFinished))
			{
				device.RegisterDelegate(this);
				foreach (LEGOService service in device.Services)
				{
					if (service.ConnectInfo.Type == IOType.LEIOTypeMotionSensor || service.ConnectInfo.Type == IOType.LEIOTypeTiltSensor)
					{
						service.RegisterDelegate(this);
					}
				}
			}
		}
		
		public void AddObserver(ISensorControllerObserver observer)
		{
			if (!this.SensorControllerObservers.Contains(observer))
			{
				this.SensorControllerObservers.Add(observer);
			}
		}

		public static SensorController Instance {
			get { 
				if (instance == null) {
					instance = new SensorController();
				}
				return instance;
			}
		}
		

		public int CurrentDistanceSensorValue(HardwarePort port)
		{
			return CurrentSensorValue(port, IOType.LEIOTypeMotionSensor);
		}

		public int CurrentTiltSensorValue(HardwarePort port)
		{
			return CurrentSensorValue(port, IOType.LEIOTypeTiltSensor);
		}
		
		public int CurrentSensorValue(HardwarePort port, IOType sensorType)
		{
			ILEGOService sensor = null;
			if (port == null)
			{
				sensor =  FirstAttachedService(sensorType);
			}
			else
			{
				sensor = port.AttachedService();
			}

			// The type check makes a port holding a different sensor or a motor read as 0, the
			// same as having no sensor. The float value is truncated toward zero.
			if (sensor != null && sensor.ConnectInfo.Type == sensorType)	
			{
				return (int)(sensor.Value);
			}
			return 0;
		}

		/// <summary>
		/// Unknown strings, including null, return 0, the same result as TiltSensorNeutral.
		/// </summary>
		public int ValueFromTiltSensorMode(string mode)
		{
			if (mode == "TiltSensorLeft")
			{
				return 7;
			}
			if (mode == "TiltSensorRight")
			{
				return 5;
			}
			if (mode == "TiltSensorForward")
			{
				return 9;
			}
			if (mode == "TiltSensorBackward")
			{
				return 3;
			}
			if (mode == "TiltSensorNeutral")
			{
				return 0;
			}
			return 0;
		}
		
		public void DeviceDidAppear(ILEGODevice legoDevice) 
		{
			legoDevice.RegisterDelegate(this);			
		}
		
		public void DeviceDidDisappear(ILEGODevice legoDevice)
		{
			legoDevice.UnregisterDelegate(this);
		}
		
		//ILEGODeviceDelegate
		public void DidDisconnectFromDevice(ILEGODevice legoDevice) {
			legoDevice.UnregisterDelegate(this);
		}
		
		public void DidFailToConnectToDevice(ILEGODevice legoDevice) {
		}
		

		public void DidConnectoToDevice(ILEGODevice legoDevice) {
			legoDevice.RegisterDelegate(this);
		}

		public void DidChangeState(ILEGODevice legoDevice, DeviceState oldState, DeviceState newState) {
			// Only the finished state registers; other transitions leave the registration as it
			// is.
			if (newState == DeviceState.InterrogationFinished) 
			{
				legoDevice.RegisterDelegate(this);
			}
		}
		
		public void DidAddService(ILEGODevice legoDevice, ILEGOService service) {
			// Only motion and tilt sensors are watched; motors and lights added later get no
			// delegate.
			if (service.ConnectInfo.Type == IOType.LEIOTypeMotionSensor || service.ConnectInfo.Type == IOType.LEIOTypeTiltSensor)
			{
				service.RegisterDelegate(this);
			}
		}
		
		public void DidChangeButtonState(ILEGODevice legoDevice, bool pressed) {
		}
		
		public void DidChangeName(ILEGODevice legoDevice, string oldDeviceName, string newDeviceName) {
		}
		
		public void DidFailToAddServiceWithError(ILEGODevice legoDevice, ILEGOService service, string error) {
		}
		
		public void DidRemoveService(ILEGODevice legoDevice, ILEGOService service) {
			// Unregisters whatever service is removed, whether or not it was a sensor.
			service.UnregisterDelegate(this);
		}
		
		public void DidUpdateBatteryLevel(ILEGODevice legoDevice, int oldBatteryLevel, int newBatteryLevel) {
		}
		
		public void DidUpdateLowVoltageState(ILEGODevice legoDevice, bool lowVoltage) {
		}
		
		public void DidUpdateDeviceInfo(ILEGODevice legoDevice) {
		}
		
		//ILEGOServiceDelegate
		public void DidChangeState(ILEGOService service, ServiceState oldState, ServiceState newState) {
		}
		
		public void DidUpdateInputFormat(ILEGOService service, LEGOInputFormat oldFormat, LEGOInputFormat newFormat) {
		}
		
		public void DidUpdateValueData(ILEGOService service, float oldValue, float newValue) {
			// The port is null when the service is not a LEGOService or no ByPort connector holds
			// it; observers still get the update.
			HardwarePort port = PortFromService(service as LEGOService);
			//Note: i = i -1 to remove the item safely from the list...
			for (int i = this.SensorControllerObservers.Count -1 ; i > -1 ; i--)
			{
				bool removeObserver = false;
				// An observer returns true to be removed after this update.
				removeObserver = this.SensorControllerObservers[i] == null || this.SensorControllerObservers[i].DidUpdateValueData(this, (int)newValue, port, service.ConnectInfo.Type);
				if (removeObserver)
				{
					this.SensorControllerObservers.Remove(this.SensorControllerObservers[i]);
				}
			}
		}
		

		//UTILITIES
		public ILEGOService FirstAttachedService(IOType type)
		{
			ILEGOService service = null;
			foreach (HardwarePort port in HardwareAddressing.ListOfAllHardwarePortsForAddressingMode(HardwareAddressing.Mode.ByPort))
			{
				// Ports are checked starting from hub One Left, so when several sensors share a
				// type, the earliest in that order wins.
				LEGOService s =  port.AttachedService();
				if (s != null && s.ConnectInfo.Type == type) 
				{
					service = s;
					break;
				}
			}
			return service;
		}

		public HardwarePort PortFromService(LEGOService service)
		{
			HardwarePort port = null;
			foreach(HardwarePort p in HardwareAddressing.ListOfAllHardwarePortsForAddressingMode(HardwareAddressing.Mode.ByPort))
			{
				// There is no break here: if several ports match, the last one in ByPort order is
				// returned.
				if (p.HasServiceConnected(service))
				{
					port = p;
				}
			}

			return port;
		}
	}
}
