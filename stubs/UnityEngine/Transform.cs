// Stand-in for the engine's transform hierarchy and UI rectangles; no rotation, no layout pass. A rectangle's children keep
// their place from their anchors as its size changes.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 eulerAngles, localEulerAngles;

		internal virtual void CopyFrom (Transform t)
		{
			localPosition = t.localPosition;
			localScale = t.localScale;
			rotation = t.rotation;
			eulerAngles = t.eulerAngles;
			localEulerAngles = t.localEulerAngles;
		}

		public Transform parent { get { return parentTransform; } set { SetParent (value); } }

		public int childCount { get { return children.Count; } }

		public Transform GetChild (int index) { return children[index]; }

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScale : Vector3.Scale (parentTransform.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint (localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint (value); }
		}

		/// <summary>
		/// Rotation is ignored: the point is only scaled by lossyScale and offset by position,
		/// whereas Unity also rotates it, as it does in TransformVector.
		/// </summary>
		public Vector3 TransformPoint (Vector3 p) { return position + Vector3.Scale (lossyScale, p); }

		public Vector3 TransformVector (Vector3 v) { return Vector3.Scale (lossyScale, v); }

		public Vector3 InverseTransformPoint (Vector3 p) { return InverseTransformDirection (p - position); }

		/// <summary>
		/// Divides by lossyScale, and a zero axis gives 0, whereas Unity's
		/// InverseTransformDirection undoes only rotation and ignores scale.
		/// </summary>
		public Vector3 InverseTransformDirection (Vector3 v)
		{
			Vector3 s = lossyScale;
			return new Vector3 (s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}

		public void SetParent (Transform newParent) { SetParent (newParent, true); }

		public void SetParent (Transform newParent, bool worldPositionStays)
		{
			bool was = gameObject.activeInHierarchy;
			Vector3 world = position;
			SetParentSilently (newParent);
			if (worldPositionStays) position = world;
			EngineLoop.HierarchyActivationChanged (gameObject, was);
		}

		internal void SetParentSilently (Transform newParent)
		{
			DetachFromParent ();
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add (this);
		}

		internal void DetachFromParent ()
		{
			if (parentTransform != null) parentTransform.children.Remove (this);
			parentTransform = null;
		}

		List<Transform> Siblings { get { return parentTransform != null ? parentTransform.children : null; } }

		public int GetSiblingIndex () { return Siblings?.IndexOf (this) ?? 0; }

		public void SetSiblingIndex (int index)
		{
			List<Transform> s = Siblings;
			if (s == null) return;
			s.Remove (this);
			s.Insert (Mathf.Clamp (index, 0, s.Count), this);
		}

		public void SetAsLastSibling () { SetSiblingIndex (int.MaxValue); }

		public void SetAsFirstSibling () { SetSiblingIndex (0); }

		public Transform FindChild (string childName) { return Find (childName); }

		/// <summary>
		/// Matches only direct children by exact name, whereas Unity also takes a path with slashes
		/// to reach deeper descendants.
		/// </summary>
		public Transform Find (string childName) { return children.FirstOrDefault (c => c.name == childName); }

		public IEnumerator GetEnumerator () { return children.ToList ().GetEnumerator (); }
	}

	/// <summary>A rectangle: anchoredPosition is its local position, sizeDelta its size, pivot a fraction of it.</summary>
	public class RectTransform : Transform
	{
		Vector2 size = new Vector2 (100, 100);
		public Vector2 pivot = new Vector2 (0.5f, 0.5f);
		public Vector2 anchorMin = new Vector2 (0.5f, 0.5f), anchorMax = new Vector2 (0.5f, 0.5f);

		internal override void CopyFrom (Transform t)
		{
			base.CopyFrom (t);
			if (t is RectTransform r) {
				size = r.size;
				pivot = r.pivot;
				anchorMin = r.anchorMin;
				anchorMax = r.anchorMax;
			}
		}

		/// <summary>Its size: as it changes, a child moves with the point between its anchors, and grows as far apart as they are.</summary>
		public Vector2 sizeDelta
		{
			// Holds the full size whatever the anchors, whereas Unity's sizeDelta is the size
			// minus the span between the anchors.
			get { return size; }
			set {
				Vector2 change = value - size;
				size = value;
				foreach (RectTransform child in children.OfType<RectTransform> ()) {
					Vector2 anchor = new Vector2 (Mathf.Lerp (child.anchorMin.x, child.anchorMax.x, child.pivot.x), Mathf.Lerp (child.anchorMin.y, child.anchorMax.y, child.pivot.y));
					child.localPosition += new Vector3 ((anchor.x - pivot.x) * change.x, (anchor.y - pivot.y) * change.y, 0);
					child.sizeDelta += new Vector2 ((child.anchorMax.x - child.anchorMin.x) * change.x, (child.anchorMax.y - child.anchorMin.y) * change.y);
				}
			}
		}

		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3 (value.x, value.y, localPosition.z); } }

		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }

		public Rect rect { get { return new Rect (-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

		public Vector2 offsetMin
		{
			get { return anchoredPosition - new Vector2 (sizeDelta.x * pivot.x, sizeDelta.y * pivot.y); }
			set { SetOffsets (value, offsetMax); }
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + new Vector2 (sizeDelta.x * (1 - pivot.x), sizeDelta.y * (1 - pivot.y)); }
			set { SetOffsets (offsetMin, value); }
		}

		void SetOffsets (Vector2 min, Vector2 max)
		{
			sizeDelta = max - min;
			anchoredPosition = min + new Vector2 (sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
		}

		/// <summary>Bottom left, top left, top right, bottom right, in world space.</summary>
		public void GetWorldCorners (Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint (new Vector3 (r.xMin, r.yMin, 0));
			corners[1] = TransformPoint (new Vector3 (r.xMin, r.yMax, 0));
			corners[2] = TransformPoint (new Vector3 (r.xMax, r.yMax, 0));
			corners[3] = TransformPoint (new Vector3 (r.xMax, r.yMin, 0));
		}

		internal Rect WorldRect
		{
			get {
				var c = new Vector3[4];
				GetWorldCorners (c);
				return new Rect (c[0].x, c[0].y, c[2].x - c[0].x, c[2].y - c[0].y);
			}
		}
	}
}
