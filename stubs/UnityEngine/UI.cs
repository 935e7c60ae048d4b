// Stand-in for the engine's UI widgets: state only and nothing is drawn; layout groups line up their children. A button's
// click, an input field's edits and a scroll rect's drags behave as the engine's do.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		public Sprite sprite, overrideSprite;
		public bool preserveAspect;
		public Type type;
		public float fillAmount = 1;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect (0, 0, 1, 1);
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public float lineSpacing = 1;
	}

	public struct SpriteState
	{
		public Sprite highlightedSprite, pressedSprite, disabledSprite;
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		[SerializeField] Image targetImage;
		public bool interactable = true;
		public SpriteState spriteState;
		public Transition transition = Transition.ColorTint;

		/// <summary>The image the selectable tints: the one set, else the image on its own object.</summary>
		public Image image
		{
			// Adds an Image when none is set or found, whereas Unity only returns the target
			// graphic as an Image, which may be null.
			get { return targetImage ? targetImage : (targetImage = GetComponent<Image> () ?? gameObject.AddComponent<Image> ()); }
			set { targetImage = value; }
		}

		public bool IsInteractable () { return interactable && enabled; }

		public virtual void Select () { EventSystem.current.SetSelectedGameObject (gameObject); }

		public virtual void OnPointerDown (PointerEventData eventData) { }
		public virtual void OnPointerUp (PointerEventData eventData) { }
		public virtual void OnPointerEnter (PointerEventData eventData) { }
		public virtual void OnPointerExit (PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent ();

		public virtual void OnPointerClick (PointerEventData eventData)
		{
			if (IsActive () && IsInteractable ()) onClick.Invoke ();
		}

		bool IsActive () { return isActiveAndEnabled; }
	}

	/// <summary>A click flips it.</summary>
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent ();
		bool on;

		public bool isOn
		{
			get { return on; }
			set { if (on == value) return; on = value; onValueChanged.Invoke (value); }
		}

		public void OnPointerClick (PointerEventData eventData)
		{
			if (isActiveAndEnabled && IsInteractable ()) isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		public SliderEvent onValueChanged = new SliderEvent ();
		public float minValue, maxValue = 1;
		float current;

		public float value
		{
			get { return current; }
			set {
				float v = Mathf.Clamp (value, minValue, maxValue);
				if (v == current) return;
				current = v;
				onValueChanged.Invoke (v);
			}
		}
	}

	/// <summary>Setting the text calls onValueChange; ending the edit calls onEndEdit.</summary>
	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		public OnChangeEvent onValueChange = new OnChangeEvent ();
		public SubmitEvent onEndEdit = new SubmitEvent ();
		public Text textComponent;
		public int characterLimit;
		public float caretBlinkRate = 0.85f;
		public bool shouldHideMobileInput;
		string value = "";

		public OnChangeEvent onValueChanged { get { return onValueChange; } }

		public bool isFocused { get; private set; }

		public string text
		{
			get { return value; }
			set {
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring (0, characterLimit);
				if (v == this.value) return;
				this.value = v;
				if (textComponent) textComponent.text = v;
				onValueChange.Invoke (v);
			}
		}

		public void ActivateInputField () { isFocused = true; }

		/// <summary>A press starts the edit, as the engine's does.</summary>
		public override void OnPointerDown (PointerEventData eventData) { if (IsInteractable ()) ActivateInputField (); }

		/// <summary>The return key ends the edit.</summary>
		void OnGUI ()
		{
			if (isFocused && Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Return) DeactivateInputField ();
		}

		public void DeactivateInputField ()
		{
			if (!isFocused) return;
			isFocused = false;
			onEndEdit.Invoke (value);
		}

		/// <summary>
		/// Does nothing here, whereas Unity moves the caret to the end of the text and extends the
		/// selection when shift is true.
		/// </summary>
		public void MoveTextEnd (bool shift) { }
	}

	/// <summary>Drags move the content by the pointer's delta.</summary>
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }

		public RectTransform content;
		public MovementType movementType = MovementType.Elastic;
		public bool horizontal = true, vertical = true;

		public virtual void OnBeginDrag (PointerEventData eventData) { }

		public virtual void OnDrag (PointerEventData eventData)
		{
			if (!content) return;
			// Moves the content by the raw delta with no limits, whereas Unity applies
			// movementType, inertia and the viewport's bounds.
			content.anchoredPosition += new Vector2 (horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0);
		}

		public virtual void OnEndDrag (PointerEventData eventData) { }
	}

	public class LayoutElement : UIBehaviour
	{
		public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1;
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset ();
	}

	/// <summary>Lays its active children out in a row (left to right) or a column (top down) after each frame's updates.</summary>
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;

		protected abstract bool Horizontal { get; }

		void LateUpdate ()
		{
			var own = gameObject.AddComponent<RectTransform> (); // a layout group requires one, as the engine adds it
			float at = Horizontal ? -own.pivot.x * own.sizeDelta.x + padding.left : (1 - own.pivot.y) * own.sizeDelta.y - padding.top;
			foreach (Transform t in transform.children.ToArray ()) {
				if (!(t is RectTransform child) || !child.gameObject.activeSelf) continue;
				var element = child.GetComponent<LayoutElement> ();
				float w = element && element.preferredWidth >= 0 ? element.preferredWidth : child.sizeDelta.x;
				float h = element && element.preferredHeight >= 0 ? element.preferredHeight : child.sizeDelta.y;
				// Only positions are set here, whereas Unity's layout groups can also resize
				// children and apply alignment and flexible sizes.
				child.localPosition = Horizontal ? new Vector3 (at + child.pivot.x * w, child.localPosition.y, child.localPosition.z) : new Vector3 (child.localPosition.x, at - (1 - child.pivot.y) * h, child.localPosition.z);
				at += Horizontal ? w + spacing : -(h + spacing);
			}
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override bool Horizontal { get { return true; } } }

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override bool Horizontal { get { return false; } } }

	/// <summary>
	/// Arranges nothing here, whereas Unity lays children out in cells of cellSize.
	/// </summary>
	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2 (100, 100), spacing;
	}

	public class ContentSizeFitter : UIBehaviour { }

	public class AspectRatioFitter : UIBehaviour
	{
		public float aspectRatio = 1;
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution = new Vector2 (800, 600);
		public float referencePixelsPerUnit = 100;
	}

	public class Mask : UIBehaviour { }
}

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
