/*
 * Collects named usage events and sends each as a text line through an ILogger, here always a
 * UnityLogger. A single shared instance is created on first access to Instance, and its
 * constructor starts a session at once, so that first access already emits the platform, device
 * and session-start lines. The string constants are message texts for callers to pass in; those
 * ending in a colon or a space are prefixes meant to have a value appended.
 */
using System;
using UnityEngine;

 public class AnalyticsLogger
{
	//Application
	public const string KeySessionStarted				= "Session Started";
	public const string KeySessionEnded					= "Session Ended";
	// Screen Arrivals
	public const string KeyArrivalLobby					= "Lobby";
	public const string KeyArrivalProgrammingCanvas		= "Programming Canvas";
	public const string KeyArrivalGoldenCode			= "Golden Code";
	public const string KeyArrivalSoundEditor			= "Sound Editor";
	public const string KeyArrivalConnectionWindow		= "Connection Window";
	public const string KeyArrivalCaptureTool			= "Capture Tool";

	// Application States
	public const string KeyApplicationStatePause		= "Application Paused";
	public const string KeyApplicationStateResume		= "Application Resumed";

	// Golden Code
	public const string KeyGoldenCodeInitialStatus		= "Golden Code Initial Status:";
	public const string KeyFreeInitialStatus			= "Application Initial Status: Free";
	public const string KeyGoldenCodeValidEntered		= "Valid Golden code entered";
	public const string KeyGoldenCodeInvalidEntered		= "Invalid Golden code entered";

	// Lobby
	public const string KeyLobbyProjectRenamed			= "Project renamed";
	public const string KeyLobbyProjectDuplicated		= "Project duplicated";

	// Programming Canvas
	public const string KeyProgrammingCanvasAddedBlock		= "Added Block to canvas: ";
	public const string KeyProgrammingCanvasAddedParameter	= "Added Parameter to canvas: ";
	public const string KeyProgrammingCanvasAddedComment	= "Added Comment Bubble to canvas";

	// Connection Window
	public const string KeyConnectionHubConnected		= "Hub connected";
	public const string KeyConnectionHubConnectedCount	= "Hub Connected Count: ";
	public const string KeyConnectionHubDetectedCount	= "Hub Detected Count: ";
	public const string KeyConnectionHubRenamed			= "Hub renamed";

	// Capture Tool
	public const string KeyCapturePhotoCaptured			= "Captured Photo";
	public const string KeyCaptureVideoCaptured			= "Captured Video";
	public const string KeyCaptureCanvasCaptured		= "Captured Canvas";

	// Device
	public const string KeyExecutionStarted				= "Execution Started";
	public const string KeyLANExecutionStarted			= "LAN Execution Started";
	public const string KeyExecutionStopped				= "Execution Stopped";
	
	// Locations
	public const string KeyApplicationLanguage			= "Application Language: ";
	public const string KeyDeviceLanguage				= "Device Language: ";

	private ILogger Logger;

	//Singleton accessor
	private static AnalyticsLogger instance;

	public static AnalyticsLogger Instance
	{
		get
		{
			// Created lazily on first read; the constructor itself is public, so other instances
			// with their own sessions can still be made.
			if (instance == null)
			{
				instance = new AnalyticsLogger();
			}
			return instance;
		}
	}

	// -----------------------------------
	// CONSTRUCTORS
	// -----------------------------------
	public AnalyticsLogger() {

		Logger = new UnityLogger ();

		// Runs after the field initializers, so sessionID is still Guid.Empty here and the device
		// details get logged.
		StartSession();
	}

	// -----------------------------------
	// GUID
	// -----------------------------------
	private Guid sessionID = Guid.Empty;

	// -----------------------------------
	// Logger Method
	// -----------------------------------
	public void StartSession() {
		// The ID is set only once per instance and EndSession never clears it, so every call after
		// the first logs only Session Started, not the platform and device lines again.
		if (sessionID == Guid.Empty) {
			sessionID = Guid.NewGuid();

			LogApplicationEvent("Platform: "+Application.platform);
			// Keys and values are paired by index: DeviceModel with SystemInfo.deviceModel, and so
			// on.
			LogApplicationEvent ("SystemInformation", new string[]{"DeviceModel","DeviceType","OperatingSystem"}, new string[]{SystemInfo.deviceModel,SystemInfo.deviceType.ToString(),SystemInfo.operatingSystem});
		}
		LogApplicationEvent (KeySessionStarted);
	}

	public void EndSession() {
		LogApplicationEvent(KeySessionEnded);
	}

	public void LogArrival(string arrivalLocation) {
		// For example LogArrival(KeyArrivalLobby) logs "Arrived at: Lobby".
		Logger.Log ("Arrived at: " + arrivalLocation);
	}

	public void LogApplicationEvent(string eventMessage) {
		Logger.Log (eventMessage);
	}
	
	public void LogApplicationEvent(string eventMessage, string[] keys, string[] values) {
		Logger.Log (eventMessage, keys, values);
	}
}
