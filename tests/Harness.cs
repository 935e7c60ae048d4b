// Runs the program's own start for each test in a fresh user folder, with the engine stand-in's frames.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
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
		Environment.SetEnvironmentVariable ("LAN_BROADCAST_ADDRESS", "127.255.255.255");
		return home;
	}

	/// <summary>Starts the program as the README's start command does and runs until the main scene is up.</summary>
	public static void Start ()
	{
		lock (Debug.History) Debug.History.Clear ();
		ResetSingletons ();
		global::Start.Boot ();
		Assert.True (EngineLoop.RunUntil (() => AppManager.Instance && !UnityEngine.Object.FindObjectOfType<LoadManager> ()), "the main scene did not load");
		Frames (3);
	}

	/// <summary>A new process would start with no plain-C# singletons: the program's lazy ones are dropped.</summary>
	static void ResetSingletons ()
	{
		foreach (Type type in typeof (AppManager).Assembly.GetTypes ().Where (t => !typeof (UnityEngine.Object).IsAssignableFrom (t)))
			foreach (var field in type.GetFields (System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Where (f => f.FieldType == type && !f.IsInitOnly)) {
				(field.GetValue (null) as Messaging.LANController)?.CloseSockets ();
				field.SetValue (null, null);
			}
	}

	/// <summary>A tap as the event system delivers it: pointer down, then pointer up, on the object.</summary>
	public static void Tap (GameObject target)
	{
		var data = new UnityEngine.EventSystems.PointerEventData (UnityEngine.EventSystems.EventSystem.current);
		UnityEngine.EventSystems.ExecuteEvents.Execute (target, data, UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
		UnityEngine.EventSystems.ExecuteEvents.Execute (target, data, UnityEngine.EventSystems.ExecuteEvents.pointerUpHandler);
	}

	/// <summary>A click as the event system delivers it to the control; fails when nothing there takes a click.</summary>
	public static void Click (Component control)
	{
		Assert.True (ExecuteEvents.Execute (control.gameObject, new PointerEventData (EventSystem.current), ExecuteEvents.pointerClickHandler), control.name + " takes no click");
	}

	/// <summary>The user's text in the field being edited, ended with the return key.</summary>
	public static void Type (UnityEngine.UI.InputField field, string text)
	{
		field.text = text;
		Event.Enqueue (new Event { type = EventType.KeyDown, keyCode = KeyCode.Return });
		Frames (1);
	}

	/// <summary>A tap on the dialog canvas's background, beside the dialog.</summary>
	public static void TapBeside ()
	{
		ExecuteEvents.Execute (DialogManager.Instance.BackgroundImage.gameObject, new PointerEventData (EventSystem.current), ExecuteEvents.pointerUpHandler);
	}

	/// <summary>
	/// A drag as the event system delivers it: pointer down and begin drag on the object, a drag event and a frame at each
	/// point, then pointer up and end drag on whatever the drag was handed to.
	/// </summary>
	public static PointerEventData Drag (GameObject target, params Vector2[] path)
	{
		var data = new PointerEventData (EventSystem.current) { position = path[0], pressPosition = path[0] };
		Input.mousePosition = path[0];
		data.pointerPress = ExecuteEvents.GetEventHandler<IPointerDownHandler> (target);
		data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler> (target);
		ExecuteEvents.Execute (data.pointerPress, data, ExecuteEvents.pointerDownHandler);
		ExecuteEvents.Execute (data.pointerDrag, data, ExecuteEvents.beginDragHandler);
		data.dragging = true;
		foreach (Vector2 point in path.Skip (1)) {
			data.delta = point - data.position;
			data.position = point;
			Input.mousePosition = point;
			ExecuteEvents.Execute (data.pointerDrag, data, ExecuteEvents.dragHandler);
			Frames (1);
		}
		ExecuteEvents.Execute (data.pointerPress, data, ExecuteEvents.pointerUpHandler);
		ExecuteEvents.Execute (data.pointerDrag, data, ExecuteEvents.endDragHandler);
		data.dragging = false;
		Frames (12);
		return data;
	}

	/// <summary>Runs frames at about 60 a second until the condition holds or the seconds are spent (program waits use the clock).</summary>
	public static bool RunFor (double seconds, Func<bool> until = null)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew ();
		while (clock.Elapsed.TotalSeconds < seconds) {
			if (until != null && until ()) return true;
			EngineLoop.Frame ();
			System.Threading.Thread.Sleep (16);
		}
		return until != null && until ();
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
