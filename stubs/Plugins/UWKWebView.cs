// Stand-in for the embedded web view plug-in (a browser engine, not rebuilt here). It keeps the page URL,
// its size and whether it is shown, reports a load as finished when the page's file is there, and records
// the scripts it is asked to run. A test acts as the page: it sends messages and answers scripts.
using System.Collections.Generic;
using UnityEngine;

public class UWKWebView : MonoBehaviour
{
	static int nextID = 1;

	public static event JSEvalDelegate AsyncJSEvaludateCallback;

	public int ID { get; private set; }
	public string URL { get; private set; } = string.Empty;
	public bool Visible { get; private set; } = true;
	public int Width { get; private set; }
	public int Height { get; private set; }
	public Texture2D WebTexture { get; private set; }
	public float ScrollSensitivity { get; set; }
	public RequestNewViewDelegate NewViewRequested;

	/// <summary>The scripts evaluated in this view, oldest first.</summary>
	public readonly List<string> EvaluatedScripts = new List<string> ();

	public event LoadProgressDelegate LoadProgress;
	public event LoadFinishedDelegate LoadFinished;
	public event ContentSizeChangedDelegate ContentSizeChanged;
	public event JSMessageReceivedDelegate JSMessageReceived;
	public event JSConsoleDelegate JSConsole;

	public static UWKWebView AddToGameObject (GameObject gameObject, string url, int width, int height)
	{
		UWKWebView view = gameObject.AddComponent<UWKWebView> ();
		view.ID = nextID++;
		view.Width = width;
		view.Height = height;
		view.WebTexture = new Texture2D (width, height);
		if (!string.IsNullOrEmpty (url)) view.LoadURL (url);
		return view;
	}

	public static void ClearCookies () { }

	public void LoadURL (string url)
	{
		URL = url;
		// A file URI loses its third slash to the Windows-style path; the path is then from the file system's root.
		string local = url.StartsWith ("file:") ? PrefixManager.FileURIToPath (url) : null;
		if (local != null && !System.IO.File.Exists (System.IO.Path.IsPathRooted (local) ? local : "/" + local)) return;
		if (LoadProgress != null) LoadProgress (this, 100);
		if (LoadFinished != null) LoadFinished (this);
	}

	/// <summary>The page sends the program a message, as its script does: "UnityMessage" with a value "Type?key=value&amp;...".</summary>
	public void MessageFromPage (string message, Dictionary<string, object> values)
	{
		if (JSMessageReceived != null) JSMessageReceived (this, message, string.Empty, values);
	}

	/// <summary>The page's answer to a script the program ran with a callback.</summary>
	public static void ResultFromPage (string value)
	{
		if (AsyncJSEvaludateCallback != null) AsyncJSEvaludateCallback (value);
	}

	public void EvaluateJavascript (string javascript, bool requiresCallback)
	{
		EvaluatedScripts.Add (javascript);
		if (requiresCallback && AsyncJSEvaludateCallback != null) AsyncJSEvaludateCallback (string.Empty);
	}

	public void Show () { Visible = true; }
	public void Hide () { Visible = false; }

	public void SetCurrentSize (int width, int height)
	{
		if (width == Width && height == Height) return;
		Width = width;
		Height = height;
		if (ContentSizeChanged != null) ContentSizeChanged (this, width, height);
	}

	public void DrawTexture (Rect position, bool alphaBlend) { }
	public void DrawTextIME (int x, int y) { }
	public void ProcessMouse (Vector3 mousePos) { }
	public void ProcessKeyboard (Event keyEvent) { }
}

namespace UWK
{
	public static class UWKPlugin
	{
		public static void UWK_DestroyView (int id) { }
	}
}
