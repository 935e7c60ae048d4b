/*
 * Keeps a registry of hubs keyed by device ID and links it to the native SDK wrapper. Game code
 * calls Scan, ConnectToDevice and the other commands, which go straight to the wrapper. Results
 * come back later as JSON strings through the LEDeviceManager handlers: each one parses the JSON,
 * finds or creates the LEGODevice, refreshes its data and then tells every registered listener.
 * AllDevices pulls the full native list and brings the registry in line with it. The Unity
 * lifecycle methods start the platform layer, run its queued callbacks each frame and stop
 * scanning on pause or quit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZenvaRio
{
	public class LEGODeviceManager : MonoBehaviour, ILEGODeviceManager, ILEGODeviceManagerNativeDelegate
	{
		/// <summary>
		/// Holds one LEGODevice per device ID, and the same instance is reused across appear,
		/// update and disconnect events, so listeners can keep a reference to it.
		/// </summary>
		private Dictionary<string, LEGODevice>					_legoDevicesDict				= new Dictionary<string, LEGODevice>();
		/// <summary>
		/// Listeners told about device events, in registration order; RegisterDelegate keeps this
		/// list free of duplicates.
		/// </summary>
		private List<ILEGODeviceManagerDelegate>				_delegates						= new List<ILEGODeviceManagerDelegate>();


		private static void LEGODeviceManager_scan() { LEGOPlatformUtils.Windows.SDK.DeviceManagerWrapper.Scan(); }
		private static void LEGODeviceManager_stopScanning() { LEGOPlatformUtils.Windows.SDK.DeviceManagerWrapper.StopScanning(); }
		private static void LEGODeviceManager_connectToDevice(string legoDeviceID) { LEGOPlatformUtils.Windows.SDK.DeviceManagerWrapper.ConnectToDevice(legoDeviceID); }
		private static void LEGODeviceManager_disconnectDevice(string legoDeviceID) { LEGOPlatformUtils.Windows.SDK.DeviceManagerWrapper.DisconnectDevice(legoDeviceID); }
		private static string LEGODeviceManager_allDevices() { return LEGOPlatformUtils.Windows.SDK.DeviceManagerWrapper.AllDevices(); }


		/// <summary>
		/// Builds a fresh array on each call, so callers get a snapshot that later registry changes
		/// do not alter.
		/// </summary>
		public ILEGODevice[] Devices { get { return new List<LEGODevice>(_legoDevicesDict.Values).ToArray(); } }

		#region Unity Functions

		public void Awake()
		{
			// Must run before any scan or connect call, because the wrappers used here go through
			// the SDK object that this creates.
			LEGOPlatformUtils.Initialize();
		}
		
		public void Update()
		{
			// Runs the native callbacks queued since the last frame, which is when the
			// LEDeviceManager handlers below actually fire.
			LEGOPlatformUtils.Update();
		}

		public void OnApplicationQuit()
		{
			StopScanning();
			LEGOPlatformUtils.Dispose();
		}

		private void OnApplicationPause(bool paused)
		{
			if (paused)
				StopScanning();
		}
		#endregion

		#region ILEGODeviceManager Interface

		public void RegisterDelegate(ILEGODeviceManagerDelegate legoDeviceManagerDelegate)
		{
			// Registering the same listener twice does nothing, so a listener gets each event only
			// once.
			if (!_delegates.Contains(legoDeviceManagerDelegate))
				_delegates.Add(legoDeviceManagerDelegate);
		}

		public void UnregisterDelegate(ILEGODeviceManagerDelegate legoDeviceManagerDelegate)
		{
			_delegates.Remove(legoDeviceManagerDelegate);
		}

		public ILEGODevice FindLegoDevice(string deviceID)
		{
			// Unlike the JSON overload, the indexer throws KeyNotFoundException for an ID that is
			// not in the registry instead of returning null.
			return _legoDevicesDict[deviceID];
		}

		/// <summary>
		/// Logs and returns null for each missing piece: no JSON, no dictionary, no DeviceID, or an
		/// ID that is not registered yet.
		/// </summary>
		internal ILEGODevice FindLegoDevice(JSONNode jsonNode)
		{
			if (jsonNode == null)
			{
				Debug.LogError("Cannot find LEGO Device, JSON was null");
				return null;
			}
			
			Dictionary<string, JSONNode> aDict = jsonNode.GetDictionary();
			if (aDict == null)
			{
				Debug.LogError("Could not get dictionary from JSON; " + jsonNode);
				return null;
			}
			string aLegoDeviceID = aDict["DeviceID"].GetString();

			if (aLegoDeviceID == null)
			{
				Debug.LogError("Could not find DeviceID in JSON: " + jsonNode.GetString());
				return null;
			}
			
			LEGODevice aDevice;
			_legoDevicesDict.TryGetValue(aLegoDeviceID, out aDevice);
			
			if (aDevice == null)
			{
				Debug.LogError("Could not find device with ID: " + aLegoDeviceID);
				return null;
			}
			
			return aDevice;
		}

		internal ILEGOServiceExtended FindLegoService(JSONNode jsonNode)
		{	
			Dictionary<string, JSONNode> aDict = jsonNode.GetDictionary();
			
			string aLegoDeviceID = aDict["DeviceID"].GetString();
			string aConnectID = string.Empty;

			// Service JSON may carry the connect ID nested inside ConnectInfo or at the top level;
			// the nested form is checked first.
			if(aDict.ContainsKey("ConnectInfo"))
				aConnectID = aDict["ConnectInfo"].GetDictionary()["ConnectID"].GetString();
			else
				aConnectID = aDict["ConnectID"].GetString();
			
			ILEGODevice aDevice = FindLegoDevice(aLegoDeviceID);
			
			return aDevice.FindService(aConnectID) as ILEGOServiceExtended;
		}

		public List<ILEGODevice> DevicesInState(DeviceState deviceState)
		{
			List<ILEGODevice> aDeviceList = new List<ILEGODevice>();

			foreach (LEGODevice aLegoDevice in Devices)
			{
				if(aLegoDevice.State == deviceState)
					aDeviceList.Add(aLegoDevice);
			}
			return aDeviceList;
		}

		#endregion 

		#region Setters

		public void Scan() {
			Debug.Log("LEGODeviceManager :: Start BLE scan for hubs");
			LEGODeviceManager_scan();
		}
		
		public void StopScanning() {
			Debug.Log("LEGODeviceManager :: Stop BLE scan for hubs");
			LEGODeviceManager_stopScanning();
		}
		
		public void ConnectToDevice(ILEGODevice legoDevice) {
			ConnectToDevice(legoDevice.DeviceID);
		}
		
		public void ConnectToDevice(string legoDeviceID) {
			LEGODeviceManager_connectToDevice(legoDeviceID);		
		}
		
		public void DisconnectDevice(ILEGODevice legoDevice) {
			DisconnectDevice(legoDevice.DeviceID);
		}
		
		public void DisconnectDevice(string legoDeviceID) {
			LEGODeviceManager_disconnectDevice(legoDeviceID);		
		}
		
		/// <summary>
		/// Reconciles the registry with the native list: new IDs are added, known ones keep their
		/// instance and are refreshed, and IDs the native side no longer reports are dropped. For
		/// example, a registry of A and B with a native list of B and C ends as B (updated) and C
		/// (new).
		/// </summary>
		public void AllDevices() {
			string aJSONString = LEGODeviceManager_allDevices();	
			JSONNode jsonNodeArray = JSONSerializer.ParseJSON(aJSONString);
			
			List<string> anActiveDeviceList = new List<string>();
			foreach (JSONNode deviceNode in jsonNodeArray.GetArray())
			{
				LEGODevice legoDevice = new LEGODevice(deviceNode.GetDictionary()["DeviceID"].GetString());
				anActiveDeviceList.Add(legoDevice.DeviceID);

				if (!_legoDevicesDict.ContainsKey(legoDevice.DeviceID))
				{
					_legoDevicesDict.Add(legoDevice.DeviceID, legoDevice);
				}
				else
				{
					legoDevice = _legoDevicesDict[legoDevice.DeviceID];
				}

				legoDevice.UpdateDeviceData(deviceNode);
			}

			// Removals are collected first because removing from the dictionary while enumerating
			// its Keys would throw.
			List<string> anInactiveDeviceList = new List<string>();
			foreach (string legoDeviceKey in _legoDevicesDict.Keys)
			{
				if (!anActiveDeviceList.Contains(legoDeviceKey))
					anInactiveDeviceList.Add(legoDeviceKey);
			}

			//Remove all inactive devices
			foreach (string key in anInactiveDeviceList)
			{
				_legoDevicesDict.Remove(key);
			}
		}
	
		#endregion

		#region ILEGODeviceManagerNativeDelegate interface

		public void LEDeviceManagerDeviceDidAppear (string jsonData)
		{
			Debug.Log("LEDeviceManagerDeviceDidAppear");
			JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
			// A new object is built just to read the ID; if the ID is already known, it is
			// discarded and the stored instance is updated and reported instead.
			LEGODevice legoDevice = new LEGODevice(jsonNode.GetDictionary()["DeviceID"].GetString());
		
			if (!_legoDevicesDict.ContainsKey(legoDevice.DeviceID))
			{
				_legoDevicesDict.Add(legoDevice.DeviceID, legoDevice);
			}
			else
			{
				legoDevice = _legoDevicesDict[legoDevice.DeviceID];
			}

			legoDevice.UpdateDeviceData(jsonNode);
			_delegates.ForEach(legoDeviceManagerDelegate => legoDeviceManagerDelegate.DeviceDidAppear(legoDevice));
		}

		public void LEDeviceManagerDeviceDidDisappear (string jsonData)
		{
			Debug.Log("LEDeviceManagerDeviceDidDisappear");
			JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
			ILEGODevice legoDevice = FindLegoDevice(jsonNode);
			if (legoDevice == null)
				return;
			legoDevice.UpdateDeviceData(jsonNode);
			_delegates.ForEach(legoDeviceManagerDelegate => legoDeviceManagerDelegate.DeviceDidDisappear(legoDevice));
		}

		public void LEDeviceManagerDidDisconnectFromDevice (string jsonData)
		{
			Debug.Log("LEDeviceManagerDidDisconnectFromDevice");
			JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);

			ILEGODevice legoDevice = FindLegoDevice(jsonNode);
			if (legoDevice == null)
				return;
			legoDevice.UpdateDeviceData(jsonNode);

			_delegates.ForEach(legoDeviceManagerDelegate => legoDeviceManagerDelegate.DidDisconnectFromDevice(legoDevice));

		}

		public void LEDeviceManagerDidFailToConnectToDevice (string jsonData)
		{
			Debug.Log("LEDeviceManagerDidFailToConnectToDevice");
			JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
			ILEGODevice legoDevice = FindLegoDevice(jsonNode);
			legoDevice.UpdateDeviceData(jsonNode);
			_delegates.ForEach(legoDeviceManagerDelegate => legoDeviceManagerDelegate.DidFailToConnectToDevice(legoDevice));
		}

		public void LEDeviceManagerDidFinishInterrogatingDevice (string jsonData)
		{
			JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);

			ILEGODevice legoDevice = FindLegoDevice(jsonNode);
			legoDevice.UpdateDeviceData(jsonNode);
			// Listeners hear about a finished connection only after the hub has been interrogated,
			// not when connecting starts.
			_delegates.ForEach(legoDeviceManagerDelegate => legoDeviceManagerDelegate.DidConnectoToDevice(legoDevice));
		}

		public void LEDeviceManagerDidStartInterrogatingDevice (string jsonData)
		{
			JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
			ILEGODevice legoDevice = FindLegoDevice(jsonNode);
			legoDevice.UpdateDeviceData(jsonNode);
		}
		
		public void LEDeviceManagerWillStartConnectingToDevice (string jsonData)
		{
			JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
			ILEGODevice legoDevice = FindLegoDevice(jsonNode);
			// Only the state is set here; the rest of the JSON is not applied to the device.
			legoDevice.State = DeviceState.Connecting;
		}
		
		public void LEDeviceManagerDidChangeDeviceConnectingState (string jsonData)
		{
		}

		#endregion
	}
}
