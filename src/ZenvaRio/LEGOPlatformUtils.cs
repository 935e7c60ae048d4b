/*
 * Owns the native SDK object and a queue that moves its callbacks onto Unity's main thread.
 * Initialize detects the dongle port, creates the SDK with AddActionToAppThreadQueue as its
 * dispatcher, and links the scene's manager and callback objects to it as native delegates. Update
 * then runs the queued actions each frame until Dispose releases the SDK.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System;

namespace ZenvaRio
{
	internal static class LEGOPlatformUtils
	{
		#region UnityFunctions
		public static void Initialize() { Windows.Initialize (); }
		public static void Update() { Windows.Update (); }
		public static void Dispose() { Windows.Dispose (); }
		#endregion

		#region Platform Specific
		public static class Windows
		{
			public static LegoDeviceSDK.Wrapper.LegoDeviceSDK SDK;

			[DllImport("DonglePortDetector", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			[return: MarshalAs(UnmanagedType.LPStr)]
			static extern string DetectDonglePort();
			
			static readonly Queue<Action> appThreadQueue = new Queue<Action>();

			public static void Initialize()
			{
				SDK = new LegoDeviceSDK.Wrapper.LegoDeviceSDK (DetectDonglePort (), AddActionToAppThreadQueue);
				// FindObjectOfType returns null when the scene has no such object, and that
				// delegate is then left null.
				SDK.DeviceManagerWrapper.UnityDeviceManagerDelegate = UnityEngine.Object.FindObjectOfType (typeof(LEGODeviceManager)) as ILEGODeviceManagerNativeDelegate;
				SDK.DeviceWrapper.UnityDeviceDelegate = UnityEngine.Object.FindObjectOfType (typeof(LEGODeviceCallbacks)) as ILEGODeviceNativeDelegate;
				SDK.ServiceWrapper.UnityServiceDelegate = UnityEngine.Object.FindObjectOfType (typeof(LEGOServiceCallbacks)) as ILEGOServiceNativeDelegate;
			}

			public static void Update()
			{
				// The queue stays locked while actions run, so an enqueue from another thread
				// waits until this frame's batch is done.
				lock(appThreadQueue)
				{
					while (appThreadQueue.Count > 0)
					{
						Action action = appThreadQueue.Dequeue();
						action();
					}
				}
			}

			private static void AddActionToAppThreadQueue(Action action)
			{
				lock(appThreadQueue)
				{
					appThreadQueue.Enqueue(action);
				}
			}

			public static void Dispose()
			{
				if (SDK != null)
				{
					SDK.Dispose();
					// Set to null so that a second Dispose does nothing.
					SDK = null;
				}
			}
		}
		#endregion
	}
}
