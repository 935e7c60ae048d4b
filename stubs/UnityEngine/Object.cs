// Stand-in for the game engine's object model: objects, game objects, components and their lifecycle.
// Only the members the project calls, with the behaviour its logic rests on (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static implicit operator bool (Object o) { return !ReferenceEquals (o, null) && !o.destroyed; }

		public static bool operator == (Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) { return !(a == b); }

		public override bool Equals (object other) { return other is Object o ? this == o : (other == null && !this); }

		public override int GetHashCode () { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode (this); }

		public override string ToString () { return name + " (" + GetType ().Name + ")"; }

		public static T Instantiate<T> (T original) where T : Object { return (T)Cloner.Clone (original); }

		/// <summary>
		/// The rotation argument is ignored and only the position is applied; Unity sets the copy's
		/// rotation too.
		/// </summary>
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone (original, position);
		}

		public static void Destroy (Object obj) { if (obj) EngineLoop.QueueDestroy (obj); }

		public static void DestroyImmediate (Object obj) { if (obj) EngineLoop.DestroyNow (obj); }

		/// <summary>
		/// Does nothing in this stub; Unity marks the object to survive the loading of a new scene.
		/// </summary>
		public static void DontDestroyOnLoad (Object obj) { }

		public static T FindObjectOfType<T> () where T : Object { return (T)FindObjectOfType (typeof (T)); }

		public static Object FindObjectOfType (Type type) { return EngineLoop.FindObjects (type).FirstOrDefault (); }

		public static T[] FindObjectsOfType<T> () where T : Object { return EngineLoop.FindObjects (typeof (T)).Cast<T> ().ToArray (); }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal bool isAsset;
		bool active = true;

		public GameObject () : this ("New Game Object") { }

		public GameObject (string name) : this (name, new Type[0]) { }

		public GameObject (string name, params Type[] components)
		{
			this.name = name;
			isAsset = EngineLoop.BuildingAssets > 0;
			EngineLoop.Register (this);
			bool rect = components.Contains (typeof (RectTransform));
			Attach (rect ? new RectTransform () : new Transform ());
			foreach (Type t in components)
				if (t != typeof (RectTransform) && t != typeof (Transform)) AddComponent (t);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		/// <summary>
		/// Any string is accepted here; Unity throws when the tag is not defined in the project's
		/// tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public int layer { get; set; }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public GameObject gameObject { get { return this; } }

		public void SetActive (bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			EngineLoop.HierarchyActivationChanged (this, was);
		}

		internal void Attach (Component c)
		{
			c.gameObject = this;
			components.Add (c);
			if (c is MonoBehaviour mb) EngineLoop.behaviours.Add (mb);
		}

		internal void SetActiveSilently (bool value) { active = value; }

		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }

		public Component AddComponent (Type type)
		{
			if (type == typeof (RectTransform) || type == typeof (Transform)) {
				if (type == typeof (RectTransform) && !(components[0] is RectTransform)) {
					RectTransform rt = new RectTransform ();
					rt.CopyFrom (transform);
					rt.gameObject = this;
					components[0] = rt;
					return rt;
				}
				return transform;
			}
			Component c = (Component)Activator.CreateInstance (type, true);
			Attach (c);
			foreach (RequireComponent req in type.GetCustomAttributes (typeof (RequireComponent), true))
				if (GetComponent (req.m_Type0) == null) AddComponent (req.m_Type0);
			EngineLoop.ComponentAdded (c);
			return c;
		}

		public T GetComponent<T> () { return (T)(object)GetComponent (typeof (T)); }

		public Component GetComponent (Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType (c)) return c;
			return null;
		}

		internal IEnumerable<Component> ComponentsOf (Type type)
		{
			return components.Where (c => !c.destroyed && type.IsInstanceOfType (c));
		}

		internal IEnumerable<GameObject> SelfAndDescendants (bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform child in transform.children.ToArray ())
				foreach (GameObject go in child.gameObject.SelfAndDescendants (includeInactive))
					yield return go;
		}

		public T GetComponentInChildren<T> () { return GetComponentsInChildren<T> ().FirstOrDefault (); }

		public T[] GetComponentsInChildren<T> () { return GetComponentsInChildren<T> (false); }

		public T[] GetComponentsInChildren<T> (bool includeInactive)
		{
			return SelfAndDescendants (includeInactive).SelectMany (g => g.ComponentsOf (typeof (T))).Cast<T> ().ToArray ();
		}

		public T GetComponentInParent<T> ()
		{
			for (Transform t = transform; t != null; t = t.parent) {
				Component c = t.gameObject.GetComponent (typeof (T));
				if (c != null) return (T)(object)c;
			}
			return default (T);
		}

		public void SendMessage (string methodName, object value)
		{
			foreach (Component c in components.ToArray ())
				if (c is MonoBehaviour) EngineLoop.Invoke (c, methodName, value);
		}

		/// <summary>
		/// A tag that nothing carries, or that is not defined, gives null here; Unity throws for a
		/// tag that is not defined in the project.
		/// </summary>
		public static GameObject FindGameObjectWithTag (string tag)
		{
			return EngineLoop.Objects.FirstOrDefault (g => g.tag == tag && g.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } internal set { owner = value; } }

		public Transform transform { get { return owner.transform; } }

		public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }

		public string tag { get { return owner.tag; } set { owner.tag = value; } }

		public T GetComponent<T> () { return owner.GetComponent<T> (); }

		public Component GetComponent (Type type) { return owner.GetComponent (type); }

		public T GetComponentInChildren<T> () { return owner.GetComponentInChildren<T> (); }

		public T[] GetComponentsInChildren<T> () { return owner.GetComponentsInChildren<T> (); }

		public T[] GetComponentsInChildren<T> (bool includeInactive) { return owner.GetComponentsInChildren<T> (includeInactive); }

		public T GetComponentInParent<T> () { return owner.GetComponentInParent<T> (); }

		public void SendMessage (string methodName, object value) { owner.SendMessage (methodName, value); }
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				EngineLoop.EnabledChanged (this);
			}
		}

		public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnableCalled;

		public Coroutine StartCoroutine (IEnumerator routine) { return EngineLoop.StartCoroutine (this, routine, null); }

		public Coroutine StartCoroutine (string methodName)
		{
			IEnumerator routine = (IEnumerator)EngineLoop.Invoke (this, methodName, null);
			return EngineLoop.StartCoroutine (this, routine, methodName);
		}

		public void StopCoroutine (string methodName) { EngineLoop.StopCoroutines (this, methodName); }

		public void StopCoroutine (Coroutine routine) { if (routine != null) routine.stopped = true; }

		public void StopAllCoroutines () { EngineLoop.StopCoroutines (this, null); }

		public static void print (object message) { Debug.Log (message); }
	}

	/// <summary>The handle of a running coroutine; another coroutine may wait for it.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator> ();
		internal object waitingFor;
		internal int stepFrame;
		internal float resumeAt;
		internal bool stopped, finished;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Only 0 or 1 here; Unity reports fractional progress while an operation runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// Only the one-type form is given; Unity also has two- and three-type constructors, which
		/// fill m_Type1 and m_Type2.
		/// </summary>
		public Type m_Type0;
		public RequireComponent (Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage (AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	/// <summary>
	/// The header and tooltip texts are dropped here; Unity's attributes derive from
	/// PropertyAttribute and keep the text for the inspector.
	/// </summary>
	[AttributeUsage (AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute { public HeaderAttribute (string header) { } }

	[AttributeUsage (AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute { public TooltipAttribute (string tooltip) { } }

	/// <summary>
	/// Instantiate: a deep copy of an object tree with its components and serialized field values; fields
	/// that point inside the original tree are pointed at the matching objects of the copy.
	/// </summary>
	static class Cloner
	{
		internal static Object Clone (Object original, Vector3? position = null)
		{
			GameObject root = original is Component rc ? rc.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object> ();
			GameObject copy = CopyTree (root, null, map);
			copy.name = root.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component) CopyFields ((Component)pair.Key, (Component)pair.Value, map);
			if (position.HasValue) copy.transform.position = position.Value;
			EngineLoop.ActivateTree (copy);
			return original is Component ? map[original] : copy;
		}

		static GameObject CopyTree (GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject (source.name, source.transform is RectTransform ? new[] { typeof (RectTransform) } : new Type[0]);
			go.tag = source.tag;
			go.layer = source.layer;
			go.SetActiveSilently (source.activeSelf);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.CopyFrom (source.transform);
			if (parent != null) go.transform.SetParentSilently (parent);
			foreach (Component c in source.components.Skip (1).Where (c => !c.destroyed)) {
				Component nc = (Component)Activator.CreateInstance (c.GetType (), true);
				go.Attach (nc);
				map[c] = nc;
			}
			foreach (Transform child in source.transform.children)
				CopyTree (child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields (Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Transform) return;
			if (from is Behaviour fb) ((Behaviour)to).isEnabled = fb.isEnabled;
			bool engineType = from.GetType ().Assembly == typeof (Object).Assembly;
			for (Type t = from.GetType (); t != typeof (Component) && t != typeof (Behaviour) && t != typeof (MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly && !engineType) continue;
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField> () == null) continue;
					if (f.GetCustomAttribute<NonSerializedAttribute> () != null) continue;
					f.SetValue (to, Remap (f.GetValue (from), map));
				}
			}
		}

		static object Remap (object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue (o, out Object m) ? m : o;
			if (value is Events.UnityEventBase ev) return ev.Copy (t => map.TryGetValue (t, out Object m) ? m : t);
			if (value is Array arr && arr.GetType ().GetElementType () is Type et) {
				Array na = Array.CreateInstance (et, arr.Length);
				for (int i = 0; i < arr.Length; i++) na.SetValue (Remap (arr.GetValue (i), map), i);
				return na;
			}
			if (value is IList list && value.GetType ().IsGenericType && value.GetType ().GetGenericTypeDefinition () == typeof (List<>)) {
				IList nl = (IList)Activator.CreateInstance (value.GetType ());
				foreach (object item in list) nl.Add (Remap (item, map));
				return nl;
			}
			Type vt = value?.GetType ();
			if (vt != null && vt.IsClass && vt.IsDefined (typeof (SerializableAttribute), false) && !(value is string) && !(value is Delegate) && vt.GetConstructor (Type.EmptyTypes) != null) {
				object copy = Activator.CreateInstance (vt);
				for (Type t = vt; t != null && t != typeof (object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly && f.GetCustomAttribute<NonSerializedAttribute> () == null) f.SetValue (copy, Remap (f.GetValue (value), map));
				return copy;
			}
			return value;
		}
	}
}
