using System;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace Messaging
{
	/*
	 * LANController is responsible for the propagation of UDP message that serve as additional
	 * event driven program start mechanisms
	 */
	public class LANController : IUDPMessengerDelegate
	{
		public const string UdpLanBroadcastMessageKey = "message";
		public const string UdpLanBroadcastTimeStampKey = "timestamp";
		public const string UdpLanBroadcastGuidKey = "guid";
		public const int UdpLanBroadcastStopMessageTimeThresholdSeconds = 1;

		//Define a port on which to transmit and receive UDP messages
		private const int ReceivePort = 61557;

		private bool initialized;
		private IUDPMessenger UDPMessenger;
		private DateTime standStillUntilTimeStamp;
		private static LANController instance;

		private Dictionary<string, string> receivedPackages = new Dictionary<string, string>();


		//Singleton constructor
		private LANController ()
		{
			NotificationCenter.Instance.ExecutionWasStopped += RecordStandStillUntilTimestamp;
			Initialize ();

		}

		public ILANControllerListener Listener { get; set; }

		public static LANController Instance {
			get {
				if (instance == null) { 
					instance = new LANController ();
				}
				return instance;
			}
		}

		private void OnDestroy ()
		{
			CloseSockets ();
		}

		public void Pause ()
		{
			CloseSockets ();
		}

		public void CloseSockets ()
		{
			UDPMessenger.Close ();
			initialized = false;
		}

		public void Initialize ()
		{
			if (!initialized) {
				standStillUntilTimeStamp = DateTime.Now;
				UDPMessenger = new MonoUDPMessenger ();
				try {
					UDPMessenger.Initialize (ReceivePort, this);
					initialized = true;
				} catch (Exception e) {
					Debug.LogError ("UDP messenger initialization failed: " + e);
				}

			}
		}

		public void Tick ()
		{
			lock (receivedPackages)
			if (receivedPackages.Count > 0) {
				List<string> processedPackages = new List<string> ();
				foreach (KeyValuePair<string,string> entry in receivedPackages) {
					if (entry.Value != String.Empty) {
						NotifyDelegateOnMessage (entry.Value);
						processedPackages.Add (entry.Key);
					}
				}
				foreach (string key in processedPackages) {
					receivedPackages.Remove (key);
				}
			}
		}


		public void DidReceiveData (byte[] data)
		{
			String message = Encoding.UTF8.GetString (data, 0, data.Length);
			Dictionary<string, JSONNode> jsonNodeDictionary = UnmarshallUDPDataPackage (message);
			if (jsonNodeDictionary != null)
			lock (receivedPackages) {
				// Early broadcast messages might be received in the same or remote app before their sender is added to the tickable listeners.
				//    For that we maintain a list of Guid's that were received 	before their addition
				if (receivedPackages.ContainsKey (jsonNodeDictionary [UdpLanBroadcastGuidKey].GetString ())) {
					receivedPackages.Remove (jsonNodeDictionary [UdpLanBroadcastGuidKey].GetString ());
				} else {
					receivedPackages.Add (jsonNodeDictionary [UdpLanBroadcastGuidKey].GetString (), jsonNodeDictionary [UdpLanBroadcastMessageKey].GetString ());
				}
			}
		}

		//The 'Stop' command is one of the few that does not have a matching program id; a special
		//	time threshold needs to be calculated to roughly guarantee that the stop command will
		//	be propagated to the same device instance that started this program's execution

		private void RecordStandStillUntilTimestamp (object sender, System.EventArgs e)
		{
			standStillUntilTimeStamp = DateTime.Now;
		}

		//Message structure is Dictionary of 3 kv's: guid-message uuid, timestamp, and message
		//	message uuid's main use is to give the ticking delegates the chance to determine
		//	which uuids were themselves sent vs. listening to the uuids sent by outside sources
		public void SendBroadcastMessage (String message)
		{
			if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork && initialized) {
				Guid broadcastGuid = Guid.NewGuid ();
				lock (receivedPackages) receivedPackages.Add (broadcastGuid.ToString (), String.Empty);
				JSONNode rootNode = MarshallUDPDataPackageMessage (message, broadcastGuid);
				byte[] sendBytes = Encoding.UTF8.GetBytes (JSONSerializer.JSONNodeToString (rootNode, false));
				UDPMessenger.SendData (sendBytes);
			} else {
				Debug.Log("Throws away LAN message before broadcasting it while not on a WiFi. Broadcasts only on same device");
			}
			// execute the provided message locally as well; we disregard any state tests, thus making this equivalent
			//		to simulating perfect communication with NO latency
			NotifyDelegateOnMessage (message);
		}

		private Dictionary<string, JSONNode> UnmarshallUDPDataPackage (string data)
		{
			JSONNode jsonNode = JSONSerializer.ParseJSON (data);
			if (jsonNode != null) {
				Dictionary<string, JSONNode> jsonNodeDictionary = jsonNode.GetDictionary ();
				if (jsonNodeDictionary.ContainsKey (UdpLanBroadcastGuidKey) && jsonNodeDictionary.ContainsKey (UdpLanBroadcastTimeStampKey) && jsonNodeDictionary.ContainsKey (UdpLanBroadcastMessageKey)) {
					return jsonNodeDictionary;
				} else {
					Debug.LogWarning ("Throws away received UDP package while it is malformed - missing expected keys");
				}
			}
			return null;
		}

		private JSONNode MarshallUDPDataPackageMessage (String message, Guid guid)
		{
			String guidKey = guid.ToString ();

			String timestampKey;
			DateTime currentTime = DateTime.Now;
			timestampKey = currentTime.ToUniversalTime ().ToString ();

			Dictionary<string, object> nodeDictionaryRepresentation = new Dictionary<string, object> { {UdpLanBroadcastGuidKey, guidKey}, 
				{UdpLanBroadcastTimeStampKey, timestampKey}, 
				{UdpLanBroadcastMessageKey, message}
			};

			JSONNode rootNode = JSONSerializer.ConvertDictionaryToJSONNode (nodeDictionaryRepresentation);
			if (rootNode == null) {
				Debug.LogWarning ("Error marshalling an UDP package");
			}
			return rootNode;
		}

		private void NotifyDelegateOnMessage (String message)
		{
			//DidReceiveData runs on the socket's thread: the received packages are locked, and messages are handed on from Tick and sends
			if (DateTime.Now.Subtract (standStillUntilTimeStamp).TotalSeconds > UdpLanBroadcastStopMessageTimeThresholdSeconds
				&& Listener != null) {
				Listener.DidReceiveLANMessage (message);
			}
		}
	}
}
