// Stand-in for the engine's events: UnityEvent, and the event system's handler interfaces, pointer data,
// ExecuteEvents and EventTrigger. There is no mouse: pointer events are delivered by the caller.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction ();
	public delegate void UnityAction<T0> (T0 arg0);

	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> listeners = new List<Delegate> ();

		/// <summary>
		/// This also drops the persistent calls added through AddPersistentListener, which share
		/// this list; Unity's RemoveAllListeners keeps persistent calls.
		/// </summary>
		public void RemoveAllListeners () { listeners.Clear (); }

		/// <summary>A clone's copy: the persistent calls (methods of engine objects), aimed at the clone's objects.</summary>
		internal UnityEventBase Copy (Func<Object, Object> remap)
		{
			var copy = (UnityEventBase)Activator.CreateInstance (GetType ());
			foreach (Delegate d in listeners)
				if (d.Target is Object target) {
					Delegate call = Delegate.CreateDelegate (d.GetType (), remap (target), d.Method);
					copy.listeners.Add (call);
					if (arguments.TryGetValue (d, out object[] own)) copy.arguments[call] = own;
				}
			return copy;
		}

		readonly Dictionary<Delegate, object[]> arguments = new Dictionary<Delegate, object[]> ();

		/// <summary>The editor's persistent call: a method of an engine object, with the event's argument, none, or its own.</summary>
		public void AddPersistentListener (Delegate call, params object[] argument)
		{
			listeners.Add (call);
			if (argument.Length > 0) arguments[call] = argument;
		}

		protected void InvokeAll (params object[] args)
		{
			foreach (Delegate d in listeners.ToArray ())
				d.DynamicInvoke (arguments.TryGetValue (d, out object[] own) ? own : d.Method.GetParameters ().Length == 0 ? null : args);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener (UnityAction call) { listeners.Add (call); }
		public void RemoveListener (UnityAction call) { listeners.Remove (call); }
		public void Invoke () { InvokeAll (); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener (UnityAction<T0> call) { listeners.Add (call); }
		public void RemoveListener (UnityAction<T0> call) { listeners.Remove (call); }
		public void Invoke (T0 arg0) { InvokeAll (arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown (PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp (PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick (PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter (PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit (PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag (PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag (PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag (PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect (BaseEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData (EventSystem eventSystem) { }
		public GameObject selectedObject { get { return EventSystem.current ? EventSystem.current.currentSelectedGameObject : null; } }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData (EventSystem eventSystem) : base (eventSystem) { }

		public Vector2 position, delta, pressPosition;
		public GameObject pointerEnter, pointerDrag, pointerPress;
		public bool dragging;
		public int clickCount = 1;
	}

	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake () { }
		protected virtual void Start () { }
		protected virtual void OnEnable () { }
		protected virtual void OnDisable () { }
		protected virtual void OnDestroy () { }
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem currentSystem;

		public static EventSystem current
		{
			// Unity returns null when no EventSystem exists; this getter makes one on first use,
			// or after the last one was destroyed.
			get { return currentSystem ? currentSystem : (currentSystem = new GameObject ("EventSystem").AddComponent<EventSystem> ()); }
			set { currentSystem = value; }
		}

		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject (GameObject selected)
		{
			currentSelectedGameObject = selected;
			// No OnDeselect goes to the previous selection, and selecting the same object again
			// sends OnSelect again; Unity deselects the old object first and ignores a repeat.
			if (selected) ExecuteEvents.Execute<ISelectHandler> (selected, new BaseEventData (this), (h, d) => h.OnSelect (d));
		}
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1> (T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, d) => h.OnPointerDown ((PointerEventData)d); } }
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, d) => h.OnPointerUp ((PointerEventData)d); } }
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, d) => h.OnPointerClick ((PointerEventData)d); } }
		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return (h, d) => h.OnPointerEnter ((PointerEventData)d); } }
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return (h, d) => h.OnPointerExit ((PointerEventData)d); } }
		public static EventFunction<IBeginDragHandler> beginDragHandler { get { return (h, d) => h.OnBeginDrag ((PointerEventData)d); } }
		public static EventFunction<IDragHandler> dragHandler { get { return (h, d) => h.OnDrag ((PointerEventData)d); } }
		public static EventFunction<IEndDragHandler> endDragHandler { get { return (h, d) => h.OnEndDrag ((PointerEventData)d); } }

		/// <summary>Calls the handler on every active, enabled component of the object that implements it; logs what one throws and goes on.</summary>
		public static bool Execute<T> (GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (!target || !target.activeInHierarchy) return false;
			var handlers = target.components.Where (c => !c.destroyed && c is T && (!(c is Behaviour b) || b.enabled)).Cast<T> ().ToList ();
			foreach (T h in handlers)
				try {
					functor (h, eventData);
				} catch (Exception e) {
					Debug.LogException (e is System.Reflection.TargetInvocationException t ? t.InnerException : e);
				}
			return handlers.Count > 0;
		}

		/// <summary>The nearest object from the target up that handles the event, as the event system would pick it.</summary>
		public static GameObject GetEventHandler<T> (GameObject target) where T : IEventSystemHandler
		{
			// Any component of type T counts, even one that is disabled, destroyed or on an
			// inactive object, whereas Unity counts only handlers that would receive the event.
			for (Transform t = target ? target.transform : null; t != null; t = t.parent)
				if (t.gameObject.components.Any (c => c is T)) return t.gameObject;
			return null;
		}
	}

	public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7, UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16 }

	/// <summary>
	/// Only the five pointer interfaces are implemented, so entries for drag, drop, scroll, select
	/// and the other ids never fire, unlike Unity's EventTrigger.
	/// </summary>
	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent ();
		}

		public List<Entry> triggers = new List<Entry> ();

		void Fire (EventTriggerType id, BaseEventData data)
		{
			foreach (Entry e in triggers.ToArray ())
				if (e.eventID == id && e.callback != null) e.callback.Invoke (data);
		}

		public void OnPointerDown (PointerEventData eventData) { Fire (EventTriggerType.PointerDown, eventData); }
		public void OnPointerUp (PointerEventData eventData) { Fire (EventTriggerType.PointerUp, eventData); }
		public void OnPointerClick (PointerEventData eventData) { Fire (EventTriggerType.PointerClick, eventData); }
		public void OnPointerEnter (PointerEventData eventData) { Fire (EventTriggerType.PointerEnter, eventData); }
		public void OnPointerExit (PointerEventData eventData) { Fire (EventTriggerType.PointerExit, eventData); }
	}
}
