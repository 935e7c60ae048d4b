// Runs the program's own start for each test in a fresh user folder, with the engine stand-in's frames.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Managers;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public static class Harness
{
	/// <summary>A new user: empty home folder and settings, no backend, no log.</summary>
	public static string FreshUser ()
	{
		string home = Path.Combine (Path.GetTempPath (), "robotics-tests", Guid.NewGuid ().ToString ("N"));
		Directory.CreateDirectory (home);
		Environment.SetEnvironmentVariable ("HOME", home);
		Environment.SetEnvironmentVariable ("PERSISTENT_DATA_PATH", Path.Combine (home, "persistent"));
		Environment.SetEnvironmentVariable ("WWW_HOST_MAP", null);
		return home;
	}

	/// <summary>Starts the program as the README's start command does and runs until the main scene is up.</summary>
	public static void Start ()
	{
		lock (Debug.History) Debug.History.Clear ();
		global::Start.Boot ();
		Assert.True (EngineLoop.RunUntil (() => AppManager.Instance && !UnityEngine.Object.FindObjectOfType<LoadManager> ()), "the main scene did not load");
		Frames (3);
	}

	public static void Frames (int count)
	{
		for (int i = 0; i < count; i++) EngineLoop.Frame ();
	}

	public static bool Logged (string text)
	{
		lock (Debug.History) return Debug.History.Any (line => line.Contains (text));
	}

	public static T Find<T> () where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T> (); }
}
