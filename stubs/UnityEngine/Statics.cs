// Stand-in for the engine's static services: log, time, screen, application paths, player prefs, resources,
// input, the web request (WWW), cameras and a few attributes and enums. Only what the project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		/// <summary>Every line logged since the start, newest last (the stand-in's console).</summary>
		public static readonly List<string> History = new List<string> ();

		static void Write (LogType type, object message)
		{
			string line = (type == LogType.Log ? "" : type + ": ") + message;
			lock (History) History.Add (line);
			Console.WriteLine (line);
		}

		public static void Log (object message) { Write (LogType.Log, message); }
		public static void LogWarning (object message) { Write (LogType.Warning, message); }
		public static void LogError (object message) { Write (LogType.Error, message); }
		public static void LogException (Exception e) { Write (LogType.Exception, e); }
	}

	public static class Time
	{
		public static float deltaTime { get { return EngineLoop.deltaTime; } }
		public static float unscaledDeltaTime { get { return EngineLoop.deltaTime; } }
		public static float time { get { return EngineLoop.time; } }
		/// <summary>
		/// This is the frame time of the loop here, not wall-clock time; Unity measures real time,
		/// which also advances during a frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return EngineLoop.time; } }
		/// <summary>
		/// This is not reset when a scene loads here; Unity counts from the last level load.
		/// </summary>
		public static float timeSinceLevelLoad { get { return EngineLoop.time; } }
		public static int frameCount { get { return EngineLoop.frameCount; } }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>A fixed 1920 x 1080 screen.</summary>
	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
		public static float dpi { get { return 96; } }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
		public static ScreenOrientation orientation { get { return ScreenOrientation.LandscapeLeft; } }
		public static int sleepTimeout { get; set; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17, MetroPlayerX86 = 18, WSAPlayerX86 = 18 }

	public enum SystemLanguage { Arabic = 1, Chinese = 6, Danish = 8, Dutch = 9, English = 10, Finnish = 13, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Norwegian = 27, Polish = 28, Portuguese = 29, Russian = 30, Spanish = 34, Swedish = 35, Turkish = 37, Unknown = 43 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		static string root;

		/// <summary>The folder that holds Assets/: the current folder or the nearest one above it, or above the program.</summary>
		public static string RootPath
		{
			get {
				if (root != null) return root;
				foreach (string start in new[] { Directory.GetCurrentDirectory (), AppContext.BaseDirectory })
					for (DirectoryInfo d = new DirectoryInfo (start); d != null; d = d.Parent)
						if (Directory.Exists (Path.Combine (d.FullName, "Assets", "StreamingAssets"))) return root = d.FullName;
				return root = Directory.GetCurrentDirectory ();
			}
		}

		public static string dataPath { get { return Path.Combine (RootPath, "Assets"); } }
		public static string streamingAssetsPath { get { return Path.Combine (dataPath, "StreamingAssets"); } }

		/// <summary>The user's data folder: the setting PERSISTENT_DATA_PATH, else a folder in the user's home.</summary>
		public static string persistentDataPath
		{
			get {
				string p = Environment.GetEnvironmentVariable ("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty (p)) p = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), ".config", "unity3d", "RoboticsHub");
				Directory.CreateDirectory (p);
				return p;
			}
		}

		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static bool isEditor { get { return false; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; }

		/// <summary>Registers the code that builds a scene, for LoadLevelAdditiveAsync.</summary>
		public static void RegisterScene (string name, Action build) { scenes[name] = build; }

		public static AsyncOperation LoadLevelAdditiveAsync (string name)
		{
			var op = new AsyncOperation ();
			EngineLoop.StartCoroutine (SceneLoader (), LoadScene (name, op), null);
			return op;
		}

		static MonoBehaviour loader;

		static MonoBehaviour SceneLoader ()
		{
			if (!loader) loader = new GameObject ("SceneLoader").AddComponent<MonoBehaviour> ();
			return loader;
		}

		static System.Collections.IEnumerator LoadScene (string name, AsyncOperation op)
		{
			yield return null;
			if (scenes.TryGetValue (name, out Action build)) EngineLoop.LoadScene (build);
			else Debug.LogError ("Scene '" + name + "' couldn't be loaded");
			op.isDone = true;
		}

		/// <summary>Hands the URL to the operating system; here it is logged.</summary>
		public static void OpenURL (string url) { Debug.Log ("OpenURL: " + url); }

		/// <summary>
		/// Only the function name is logged, and the arguments are dropped; Unity calls the named
		/// function in the hosting web page.
		/// </summary>
		public static void ExternalCall (string functionName, params object[] args) { Debug.Log ("ExternalCall: " + functionName); }

		public static void Quit ()
		{
			EngineLoop.quitCanceled = false;
			EngineLoop.Broadcast ("OnApplicationQuit");
			if (!EngineLoop.quitCanceled) EngineLoop.quitRequested = true;
		}

		public static void CancelQuit () { EngineLoop.quitCanceled = true; }
	}

	/// <summary>Key-value settings kept in a file in the user's data folder between runs.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine (Application.persistentDataPath, "PlayerPrefs.txt"); } }

		internal static void Load ()
		{
			values = new Dictionary<string, string> ();
			loadedFrom = FilePath;
			if (!File.Exists (FilePath)) return;
			foreach (string line in File.ReadAllLines (FilePath)) {
				int tab = line.IndexOf ('\t');
				if (tab > 0) values[Uri.UnescapeDataString (line.Substring (0, tab))] = Uri.UnescapeDataString (line.Substring (tab + 1));
			}
		}

		static Dictionary<string, string> Values { get { if (values == null || loadedFrom != FilePath) Load (); return values; } }

		public static void Save ()
		{
			File.WriteAllLines (FilePath, Values.Select (p => Uri.EscapeDataString (p.Key) + "\t" + Uri.EscapeDataString (p.Value)));
		}

		public static string GetString (string key) { return GetString (key, ""); }
		public static string GetString (string key, string defaultValue) { return Values.TryGetValue (key, out string v) ? v : defaultValue; }
		/// <summary>
		/// Each set is written to disk at once here; Unity writes preferences only on Save or when
		/// the application quits.
		/// </summary>
		public static void SetString (string key, string value) { Values[key] = value ?? ""; Save (); }
		/// <summary>
		/// Values are stored untyped here, so a key set by SetString to "5" gives 5; Unity keeps
		/// ints and strings apart and returns the default for a key of another type.
		/// </summary>
		public static int GetInt (string key, int defaultValue) { return Values.TryGetValue (key, out string v) && int.TryParse (v, out int i) ? i : defaultValue; }
		public static void SetInt (string key, int value) { SetString (key, value.ToString ()); }
		public static bool HasKey (string key) { return Values.ContainsKey (key); }
		public static void DeleteAll () { Values.Clear (); Save (); }
	}

	/// <summary>Assets by path: prefabs the start registers, else files under Assets/Resources.</summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object> ();

		public static void Register (string path, Object asset) { prefabs[path] = asset; }

		public static Object Load (string path) { return Load (path, typeof (Object)); }

		public static T Load<T> (string path) where T : Object { return Load (path, typeof (T)) as T; }

		static Object Load (string path, Type type)
		{
			if (prefabs.TryGetValue (path, out Object found)) return type.IsInstanceOfType (found) ? found : null;
			string dir = Path.Combine (Application.dataPath, "Resources", Path.GetDirectoryName (path));
			if (!Directory.Exists (dir)) return null;
			string file = Directory.GetFiles (dir, Path.GetFileName (path) + ".*").FirstOrDefault ();
			if (file == null) return null;
			Object asset = null;
			string ext = Path.GetExtension (file).ToLowerInvariant ();
			if ((ext == ".png" || ext == ".jpg") && (type == typeof (Sprite) || type == typeof (Texture2D) || type == typeof (Object))) {
				var tex = new Texture2D (2, 2);
				tex.LoadImage (File.ReadAllBytes (file));
				asset = type == typeof (Texture2D) ? (Object)tex : Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), new Vector2 (0.5f, 0.5f));
			} else if (ext == ".wav" && (type == typeof (AudioClip) || type == typeof (Object))) {
				asset = AudioClip.FromWav (File.ReadAllBytes (file));
			} else if (type == typeof (TextAsset) || type == typeof (Object)) {
				asset = new TextAsset (File.ReadAllText (file));
			}
			if (asset != null) asset.name = Path.GetFileName (path);
			return asset;
		}

		public static AsyncOperation UnloadUnusedAssets () { return new AsyncOperation { isDone = true }; }

		public static void UnloadAsset (Object asset) { }
	}

	public class TextAsset : Object
	{
		public TextAsset (string text) { this.text = text; }
		public string text { get; private set; }
	}

	/// <summary>A desktop: no on-screen keyboard.</summary>
	public static class TouchScreenKeyboard
	{
		public static bool isSupported { get { return false; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>The mouse is where a test puts it; so are the fingers on the touch screen (none unless a test puts them).</summary>
	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static bool mousePresent { get { return true; } }
		public static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch (int index) { return touches[index]; }
		public static bool GetMouseButtonUp (int button) { return false; }
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8 }

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }

	/// <summary>The IMGUI event being handled by OnGUI.</summary>
	public class Event
	{
		public static Event current { get; set; }

		/// <summary>Queues an event for the next frame's OnGUI calls (the keyboard and the mouse of this stand-in).</summary>
		public static void Enqueue (Event e) { EngineLoop.guiEvents.Enqueue (e); }

		public EventType type;
		public KeyCode keyCode;
		public char character;
		public int button;
		public Vector2 mousePosition;

		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag || type == EventType.MouseMove; } }

		/// <summary>
		/// Unity sets the type to EventType.Used; this enum has no such member, so Layout takes its
		/// place, and a used event then reads as a layout event.
		/// </summary>
		public void Use () { type = EventType.Layout; }
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public enum NPOTSupport { None, Restricted, Full }

	public static class SystemInfo
	{
		public static string deviceModel { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString (); } }
		public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
	}

	public static class LayerMask
	{
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static int NameToLayer (string layerName) { return Array.IndexOf (layers, layerName); }
	}

	/// <summary>
	/// A web request: file:// and http(s):// are fetched for real. A host that the code names can be pointed at
	/// this machine by the setting WWW_HOST_MAP ("host=http://127.0.0.1:port;..."); others fail as offline.
	/// </summary>
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds (30) };
		static int pending;
		readonly Task task;

		public string url { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string> ();
		public bool isDone { get { return task == null || task.IsCompleted; } }
		public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString (bytes); } }
		public Texture2D textureNonReadable { get { var t = new Texture2D (2, 2); if (bytes != null) t.LoadImage (bytes); return t; } }

		internal static bool Pending { get { return pending > 0; } }

		/// <summary>Releases the request; this stand-in holds nothing native, so the response is simply dropped.</summary>
		public void Dispose () { bytes = null; }

		public WWW (string url)
		{
			this.url = url;
			if (url.StartsWith ("file:", StringComparison.OrdinalIgnoreCase)) {
				try {
					bytes = File.ReadAllBytes (PathFromFileUrl (url));
				} catch (Exception e) {
					error = e.Message;
				}
				return;
			}
			System.Threading.Interlocked.Increment (ref pending);
			task = Fetch (Redirect (url));
		}

		static string PathFromFileUrl (string url)
		{
			string p = Uri.UnescapeDataString (url.Substring (5)).Replace ('\\', '/');
			while (p.StartsWith ("//")) p = p.Substring (1);
			return p;
		}

		static string Redirect (string url)
		{
			var uri = new Uri (url);
			string map = Environment.GetEnvironmentVariable ("WWW_HOST_MAP") ?? "";
			foreach (string entry in map.Split (';')) {
				int eq = entry.IndexOf ('=');
				if (eq > 0 && entry.Substring (0, eq).Trim () == uri.Host)
					return entry.Substring (eq + 1).Trim ().TrimEnd ('/') + uri.PathAndQuery;
			}
			return null;
		}

		async Task Fetch (string target)
		{
			try {
				if (target == null) throw new HttpRequestException ("Cannot resolve destination host");
				using (HttpResponseMessage r = await client.GetAsync (target).ConfigureAwait (false)) {
					foreach (var h in r.Headers.Concat (r.Content.Headers))
						responseHeaders[h.Key.ToUpperInvariant ()] = string.Join (", ", h.Value);
					bytes = await r.Content.ReadAsByteArrayAsync ().ConfigureAwait (false);
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			} catch (Exception e) {
				error = e.Message;
			} finally {
				System.Threading.Interlocked.Decrement (ref pending);
			}
		}

		public static string UnEscapeURL (string s) { return s == null ? null : Uri.UnescapeDataString (s); }
	}

	public class Camera : Behaviour
	{
		static Camera mainCamera;

		/// <summary>The first camera made; the screen maps one to one onto world space.</summary>
		public static Camera main { get { return mainCamera ? mainCamera : (mainCamera = new GameObject ("Main Camera").AddComponent<Camera> ()); } }

		/// <summary>
		/// In Unity, Camera.main is the first enabled camera tagged MainCamera and is null when
		/// there is none; here it is the first camera constructed, and the getter creates one when
		/// none is alive.
		/// </summary>
		public Camera () { if (!mainCamera) mainCamera = this; }

		public RenderTexture targetTexture;

		public Vector3 ScreenToWorldPoint (Vector3 p) { return p; }
		public Vector3 WorldToScreenPoint (Vector3 p) { return p; }

		/// <summary>Renders into the target texture: this stand-in has no renderer, so the picture is blank.</summary>
		public void Render () { RenderTexture.active = targetTexture; }
	}

	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint (RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			return rect.WorldRect.Contains (screenPoint);
		}

		public static Vector2 WorldToScreenPoint (Camera cam, Vector3 worldPoint) { return worldPoint; }

		public static bool ScreenPointToWorldPointInRectangle (RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			// The camera and the rectangle's rotation are ignored, and the result is always true;
			// Unity projects the screen point onto the rectangle's plane through the camera and
			// returns false when the ray misses that plane.
			worldPoint = new Vector3 (screenPoint.x, screenPoint.y, rect.position.z);
			return true;
		}
	}

	public class Renderer : Component
	{
		public Bounds bounds
		{
			get {
				var rt = transform as RectTransform;
				return rt != null ? new Bounds (rt.position, Vector3.Scale ((Vector3)rt.sizeDelta, rt.lossyScale)) : new Bounds (transform.position, Vector3.zero);
			}
		}
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;
	}

	/// <summary>A body: the colliders below it, up to the next body, are one compound and do not trigger each other.</summary>
	public class Rigidbody2D : Component { }

	/// <summary>A box for the 2D triggers: overlapping enabled boxes get OnTriggerEnter2D / OnTriggerExit2D.</summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal Rigidbody2D Body { get { return GetComponentInParent<Rigidbody2D> (); } }

		internal Rect WorldRect
		{
			get {
				Vector3 s = transform.lossyScale;
				Vector3 c = transform.position + new Vector3 (offset.x * s.x, offset.y * s.y, 0);
				float w = Math.Abs (size.x * s.x), h = Math.Abs (size.y * s.y);
				return new Rect (c.x - w / 2, c.y - h / 2, w, h);
			}
		}
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
		public float planeDistance = 100;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1;
		public bool blocksRaycasts = true;
		public bool interactable = true;
	}

	public class Font : Object { }

	public class GUIContent
	{
		public string text;
		public GUIContent (string text) { this.text = text; }
	}

	/// <summary>Text measure: a fixed advance of six tenths of the font size a character, lines by newline and wrap.</summary>
	public class GUIStyle
	{
		public Font font;
		public int fontSize = 12;

		float Advance { get { return fontSize * 0.6f; } }

		public Vector2 CalcSize (GUIContent content)
		{
			string[] lines = (content.text ?? "").Split ('\n');
			return new Vector2 (lines.Max (l => l.Length) * Advance, lines.Length * fontSize * 1.2f);
		}

		public float CalcHeight (GUIContent content, float width)
		{
			int perLine = Math.Max (1, (int)(width / Advance));
			int lines = (content.text ?? "").Split ('\n').Sum (l => Math.Max (1, (l.Length + perLine - 1) / perLine));
			return lines * fontSize * 1.2f;
		}
	}

	public class GUISkin : Object { }

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
}

namespace AOT
{
	[AttributeUsage (AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute (Type type) { }
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>The code imports the namespace and calls nothing in it.</summary>
	public static class SceneManager { }
}

namespace UnityEngine.Assertions
{
	/// <summary>The code imports the namespace and calls nothing in it.</summary>
	public static class Assert { }
}
