// Stand-in for the engine's player loop: message calls, coroutines, deferred destruction, 2D triggers and
// the frame loop. Not part of the engine's API: the start (host/) and the tests drive the engine through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static int BuildingAssets, Deferred;
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		static readonly List<MonoBehaviour> deferredWake = new List<MonoBehaviour> ();
		static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		static readonly List<Object> destroyQueue = new List<Object> ();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo> ();
		static readonly HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)> ();
		internal static readonly Queue<Event> guiEvents = new Queue<Event> ();
		internal static bool quitRequested, quitCanceled;

		/// <summary>True once Application.Quit went through: the frame loop ends.</summary>
		public static bool QuitRequested { get { return quitRequested; } }
		internal static int frameCount;
		internal static float time, deltaTime = 1f / 60f;
		static bool endOfFramePhase;

		internal static IEnumerable<GameObject> Objects { get { return objects.Where (g => !g.destroyed && !g.isAsset).ToArray (); } }

		/// <summary>Objects made inside <paramref name="build"/> are assets (prefabs): never woken, updated or found.</summary>
		public static T Asset<T> (Func<T> build)
		{
			int first = objects.Count;
			BuildingAssets++;
			try { return build (); } finally { WireFrom (first); BuildingAssets--; }
		}

		/// <summary>Loads a scene as the engine would: every object is made first, then all wake in the order made.</summary>
		public static void LoadScene (Action build)
		{
			int first = objects.Count;
			Deferred++;
			try { build (); } finally { Deferred--; }
			WireFrom (first);
			if (Deferred > 0) return;
			MonoBehaviour[] wake = deferredWake.ToArray ();
			deferredWake.Clear ();
			foreach (MonoBehaviour mb in wake)
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) Wake (mb);
		}

		internal static void Register (GameObject go) { objects.Add (go); }

		/// <summary>
		/// The editor's wiring, for the objects made since index <paramref name="first"/>: each unassigned serialized
		/// field of the project's components that holds an engine object gets a fresh child object of that type, and
		/// strings, lists, arrays and serializable classes get empty values, as the engine's serialization gives them.
		/// </summary>
		static void WireFrom (int first)
		{
			foreach (GameObject go in objects.Skip (first).ToArray ())
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour> ().ToArray ())
					if (mb.GetType ().Assembly != typeof (Object).Assembly) Wire (mb);
		}

		static void Wire (MonoBehaviour mb) { WireFields (mb, mb.GetType (), mb.transform); }

		static void WireFields (object target, Type type, Transform parent)
		{
			for (Type t = type; t != null && t != typeof (MonoBehaviour) && t != typeof (object) && t != typeof (ValueType); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if ((!f.IsPublic && f.GetCustomAttribute<SerializeField> () == null) || f.IsInitOnly) continue;
					Type ft = f.FieldType;
					object value = f.GetValue (target);
					if (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && ft.IsDefined (typeof (SerializableAttribute), false) && ft.Assembly != typeof (Object).Assembly) {
						WireFields (value, ft, parent);
						f.SetValue (target, value);
						continue;
					}
					if (value != null) continue;
					// Unity leaves an unassigned object reference null. Here such a field gets a
					// new child object named after the field, with a RectTransform, so code that
					// reads it finds a live object where Unity would give null.
					if (ft == typeof (GameObject) || (typeof (Component).IsAssignableFrom (ft) && ft.Assembly == typeof (Object).Assembly && !ft.IsAbstract)) {
						var child = new GameObject (f.Name, typeof (RectTransform));
						child.transform.SetParentSilently (parent);
						value = ft == typeof (GameObject) ? child : typeof (Transform).IsAssignableFrom (ft) ? (object)child.transform : child.AddComponent (ft);
					} else if (ft == typeof (string)) {
						value = "";
					} else if (ft.IsArray) {
						value = Array.CreateInstance (ft.GetElementType (), 0);
					} else if (ft.IsGenericType && ft.GetGenericTypeDefinition () == typeof (List<>) || (!typeof (Object).IsAssignableFrom (ft) && ft.IsClass && ft.IsDefined (typeof (SerializableAttribute), false) && ft.GetConstructor (Type.EmptyTypes) != null && !typeof (Delegate).IsAssignableFrom (ft))) {
						value = Activator.CreateInstance (ft);
						if (!ft.IsGenericType && ft.Assembly != typeof (Object).Assembly) WireFields (value, ft, parent);
					}
					if (value != null) f.SetValue (target, value);
				}
		}

		internal static void ComponentAdded (Component c)
		{
			if (c is MonoBehaviour mb && !c.gameObject.isAsset) {
				if (Deferred > 0) deferredWake.Add (mb);
				else if (c.gameObject.activeInHierarchy) Wake (mb);
			}
		}

		internal static void ActivateTree (GameObject root)
		{
			if (root.isAsset) return;
			MonoBehaviour[] all = root.SelfAndDescendants (true).SelectMany (g => g.components.OfType<MonoBehaviour> ()).ToArray ();
			if (Deferred > 0) { deferredWake.AddRange (all); return; }
			foreach (MonoBehaviour mb in all)
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) Wake (mb);
		}

		static void Wake (MonoBehaviour mb)
		{
			if (!mb.awoken) {
				mb.awoken = true;
				Invoke (mb, "Awake", null);
			}
			if (!mb.destroyed && mb.isEnabled && !mb.onEnableCalled && mb.gameObject.activeInHierarchy) {
				mb.onEnableCalled = true;
				Invoke (mb, "OnEnable", null);
			}
		}

		static void Sleep (MonoBehaviour mb)
		{
			if (!mb.onEnableCalled) return;
			mb.onEnableCalled = false;
			Invoke (mb, "OnDisable", null);
		}

		internal static void HierarchyActivationChanged (GameObject go, bool was)
		{
			if (go.isAsset || was == go.activeInHierarchy) return;
			if (!was) {
				ActivateTree (go);
				return;
			}
			foreach (MonoBehaviour mb in go.SelfAndDescendants (true).SelectMany (g => g.components.OfType<MonoBehaviour> ()).ToArray ()) {
				Sleep (mb);
				StopCoroutines (mb, null);
			}
		}

		internal static void EnabledChanged (Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || b.gameObject == null || b.gameObject.isAsset || !b.gameObject.activeInHierarchy || !mb.awoken) return;
			if (b.isEnabled) Wake (mb);
			else Sleep (mb);
		}

		/// <summary>Calls a message method by name, at any access level, as the engine does; logs what it throws.</summary>
		public static object Invoke (object target, string name, object arg)
		{
			MethodInfo m = FindMethod (target.GetType (), name, arg == null ? 0 : 1) ?? (arg == null ? null : FindMethod (target.GetType (), name, 0));
			if (m == null) return null;
			object[] args = m.GetParameters ().Length == 0 ? null : new[] { arg };
			try {
				return m.Invoke (target, args);
			} catch (TargetInvocationException e) {
				Debug.LogException (e.InnerException);
				return null;
			}
		}

		static MethodInfo FindMethod (Type type, string name, int parameters)
		{
			var key = (type, name, parameters);
			if (methods.TryGetValue (key, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault (m => m.Name == name && m.GetParameters ().Length == parameters && !m.IsGenericMethodDefinition);
			return methods[key] = found;
		}

		/// <summary>Sends a message to every live behaviour, e.g. OnApplicationPause.</summary>
		public static void Broadcast (string name, object arg = null)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray ())
				if (!mb.destroyed && !mb.gameObject.isAsset && mb.awoken) {
					object r = Invoke (mb, name, arg);
					if (r is IEnumerator e) StartCoroutine (mb, e, null);
				}
		}

		internal static IEnumerable<Object> FindObjects (Type type)
		{
			foreach (GameObject go in Objects) {
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType (go)) yield return go;
				foreach (Component c in go.ComponentsOf (type)) yield return c;
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine, string name)
		{
			var c = new Coroutine { owner = owner, methodName = name };
			if (routine == null) { c.finished = true; return c; }
			c.stack.Push (routine);
			coroutines.Add (c);
			Step (c);
			return c;
		}

		internal static void StopCoroutines (MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == (object)owner && (name == null || c.methodName == name)) c.stopped = true;
		}

		static void Step (Coroutine c)
		{
			c.waitingFor = null;
			c.stepFrame = frameCount;
			while (!c.stopped) {
				IEnumerator top = c.stack.Peek ();
				bool more;
				try {
					more = top.MoveNext ();
				} catch (Exception e) {
					Debug.LogException (e);
					c.finished = true;
					return;
				}
				if (!more) {
					c.stack.Pop ();
					if (c.stack.Count == 0) { c.finished = true; return; }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested) { c.stack.Push (nested); continue; }
				if (current is WaitForSeconds w) c.resumeAt = time + w.seconds;
				c.waitingFor = current ?? c;
				return;
			}
		}

		static bool Ready (Coroutine c)
		{
			object w = c.waitingFor;
			if (w is WaitForEndOfFrame) return endOfFramePhase;
			if (endOfFramePhase) return false;
			if (w == c) return c.stepFrame < frameCount;
			if (w is WaitForSeconds) return time >= c.resumeAt;
			if (w is WWW www) return www.isDone;
			if (w is AsyncOperation op) return op.isDone;
			if (w is Coroutine other) return other.finished || other.stopped;
			return c.stepFrame < frameCount;
		}

		static void RunCoroutines ()
		{
			foreach (Coroutine c in coroutines.ToArray ()) {
				if (c.owner.destroyed) c.stopped = true;
				if (!c.stopped && !c.finished && Ready (c)) Step (c);
			}
			coroutines.RemoveAll (c => c.stopped || c.finished);
		}

		// ---- destruction ----

		internal static void QueueDestroy (Object obj) { if (!destroyQueue.Contains (obj)) destroyQueue.Add (obj); }

		internal static void DestroyNow (Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go) {
				foreach (GameObject g in go.SelfAndDescendants (true).ToArray ().Reverse ())
					foreach (Component c in g.components.ToArray ()) DestroyComponent (c);
				foreach (GameObject g in go.SelfAndDescendants (true).ToArray ()) g.destroyed = true;
				go.transform.DetachFromParent ();
				objects.RemoveAll (g => g.destroyed);
			} else if (obj is Transform t) {
				DestroyNow (t.gameObject);
			} else if (obj is Component c) {
				DestroyComponent (c);
				c.gameObject.components.Remove (c);
			} else {
				obj.destroyed = true;
			}
		}

		static void DestroyComponent (Component c)
		{
			if (c is MonoBehaviour mb) {
				Sleep (mb);
				StopCoroutines (mb, null);
				if (mb.awoken) Invoke (mb, "OnDestroy", null);
				behaviours.Remove (mb);
			}
			c.destroyed = true;
		}

		// ---- 2D triggers ----

		static void Triggers ()
		{
			// Unlike Unity, a pair raises trigger messages even when neither collider has a
			// Rigidbody2D, overlap is tested on rectangles only, and OnTriggerStay2D is never
			// sent. Each overlap is stored in both orders, so both objects get Enter and Exit.
			BoxCollider2D[] colliders = FindObjects (typeof (BoxCollider2D)).Cast<BoxCollider2D> ().Where (b => b.enabled).ToArray ();
			Rigidbody2D[] bodies = colliders.Select (c => c.Body).ToArray ();
			var now = new HashSet<(BoxCollider2D, BoxCollider2D)> ();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = 0; j < colliders.Length; j++)
					if (i != j && colliders[i].gameObject != colliders[j].gameObject && (bodies[i] == null || bodies[i] != bodies[j]) && colliders[i].WorldRect.Overlaps (colliders[j].WorldRect))
						now.Add ((colliders[i], colliders[j]));
			foreach (var pair in touching.ToArray ())
				if (!now.Contains (pair)) {
					touching.Remove (pair);
					if (pair.Item1 && pair.Item2) pair.Item1.gameObject.SendMessage ("OnTriggerExit2D", pair.Item2);
				}
			foreach (var pair in now)
				if (touching.Add (pair)) pair.Item1.gameObject.SendMessage ("OnTriggerEnter2D", pair.Item2);
		}

		// ---- the frame ----

		/// <summary>Runs one frame: Start, triggers, Update, coroutines, LateUpdate, OnGUI, end of frame, destruction.</summary>
		public static void Frame ()
		{
			frameCount++;
			// Time advances a fixed 1/60 s a frame however long the frame really took, so
			// WaitForSeconds counts frames: 0.5 s is 30 frames, even in RunUntil's unpaced loop.
			// Unity measures the real elapsed time.
			time += deltaTime;
			for (int pass = 0; pass < 4; pass++) {
				MonoBehaviour[] pending = behaviours.Where (Live).Where (mb => !mb.started).ToArray ();
				if (pending.Length == 0) break;
				foreach (MonoBehaviour mb in pending) {
					if (!Live (mb) || mb.started) continue;
					mb.started = true;
					if (Invoke (mb, "Start", null) is IEnumerator e) StartCoroutine (mb, e, "Start");
				}
			}
			Triggers ();
			Call ("Update");
			RunCoroutines ();
			Call ("LateUpdate");
			// Unity sends a Layout event before each input event and a Repaint each frame. Here a
			// frame with nothing queued gets one Layout only, and queued events arrive with no
			// Layout before them.
			do {
				Event.current = guiEvents.Count > 0 ? guiEvents.Dequeue () : new Event { type = EventType.Layout };
				Call ("OnGUI");
			} while (guiEvents.Count > 0);
			endOfFramePhase = true;
			RunCoroutines ();
			endOfFramePhase = false;
			while (destroyQueue.Count > 0) {
				Object[] queue = destroyQueue.ToArray ();
				destroyQueue.Clear ();
				foreach (Object o in queue) DestroyNow (o);
			}
		}

		static bool Live (MonoBehaviour mb)
		{
			return !mb.destroyed && mb.awoken && mb.isEnabled && !mb.gameObject.isAsset && mb.gameObject.activeInHierarchy;
		}

		static void Call (string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray ())
				if (Live (mb) && mb.started) Invoke (mb, message, null);
		}

		/// <summary>Runs frames until Application.Quit, at about 60 frames a second; Ctrl+C closes the window.</summary>
		public static void Run ()
		{
			bool closing = false;
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; closing = true; };
			var clock = System.Diagnostics.Stopwatch.StartNew ();
			while (!quitRequested) {
				if (closing) {
					closing = false;
					Application.Quit ();
				}
				Frame ();
				int wait = (int)(frameCount * 1000f / 60f - clock.ElapsedMilliseconds);
				if (wait > 0) Thread.Sleep (wait);
			}
		}

		/// <summary>Runs frames until the condition holds or the frame budget is spent; true when it holds.</summary>
		public static bool RunUntil (Func<bool> condition, int maxFrames = 2000)
		{
			for (int i = 0; i < maxFrames; i++) {
				if (condition ()) return true;
				Frame ();
				if (WWW.Pending) Thread.Sleep (2);
			}
			return condition ();
		}

		/// <summary>Destroys every object and starts over, as a fresh start of the program would; the clock and frame count run on.</summary>
		public static void Reset ()
		{
			foreach (GameObject go in objects.ToArray ())
				if (go && go.transform.parent == null && !go.isAsset) DestroyNow (go);
			objects.Clear ();
			behaviours.Clear ();
			deferredWake.Clear ();
			coroutines.Clear ();
			destroyQueue.Clear ();
			touching.Clear ();
			guiEvents.Clear ();
			quitRequested = quitCanceled = false;
			Resources.prefabs.Clear ();
			Application.scenes.Clear ();
			PlayerPrefs.Load ();
		}
	}
}
