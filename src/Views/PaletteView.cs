/*
 * Represents one draggable palette entry for an instruction, a parameter or a comment block. At
 * most one of the two definitions is set, and neither is set for a comment; InstantiateView uses
 * that to choose which drag the ViewManager starts. SetBackgroundSprite sizes the layout element
 * from the sprite, and Show and Hide scale the view in or out, with Hide destroying the object at
 * the end.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Model;
using Managers;
using UnityEngine.EventSystems;

namespace Views
{
	public class PaletteView:MonoBehaviour
	{
		private ViewManager viewManager;
		public Image BackgroundImage;
		public Image IconImage;
		public Image Mirror;
		public Text Text;
		//animating is set while a show/hide animation coroutine runs; further animations are ignored during that period.
		private bool animating;
		//shown defines visibility of palette view object. This value is set at the very end of a show or hide animation.
		private bool shown;

		public InstructionTypeDefinition InstructionTypeDefinition
		{
			get;
			private set;
		}

		public ParameterTypeDefinition ParameterTypeDefinition
		{
			get;
			private set;
		}


		public float ViewHeightInBottomBar = 90f;

		void Start()
		{
			// InstantiateView relies on this reference, so it must not be called before Start has
			// run.
			viewManager = AppManager.Instance.ViewManager;
		}

		public void Initialize()
		{
			InstructionTypeDefinition = null;
			ParameterTypeDefinition = null;
		}

		public void Initialize(InstructionTypeDefinition instructionTypeDefinition)
		{
			InstructionTypeDefinition = instructionTypeDefinition;
			ParameterTypeDefinition = null;
		}

		public void Initialize(ParameterTypeDefinition parameterTypeDefinition)
		{
			InstructionTypeDefinition = null;
			ParameterTypeDefinition = parameterTypeDefinition;
		}

		public void InstantiateView(Vector3 worldPosition, PointerEventData eventData)
		{
			if(InstructionTypeDefinition != null) {
				viewManager.InitiateInstructionDrag(worldPosition, InstructionTypeDefinition.InstructionType, eventData);
			} else if(ParameterTypeDefinition != null) {
				viewManager.InitiateParameterDrag(worldPosition, ParameterTypeDefinition.ParameterType, eventData);
			} else {
				viewManager.InitiateCommentDrag(worldPosition, eventData);
			}
		}

		public void SetSizes()
		{
			IconImage.GetComponent<RectTransform>().sizeDelta = GetComponent<RectTransform>().sizeDelta;
			Mirror.GetComponent<RectTransform>().sizeDelta = GetComponent<RectTransform>().sizeDelta;
		}

		public void SetBackgroundSprite(Sprite sprite)
		{
			BackgroundImage.sprite = sprite;
			Mirror.sprite = sprite;
			// A null sprite is still assigned but leaves the layout element untouched.
			if(sprite) {
				LayoutElement layoutElement = gameObject.GetComponent<LayoutElement>();
				layoutElement.minHeight = ViewHeightInBottomBar;
				// Parameter entries are square; the others keep the sprite's aspect ratio, e.g. a
				// 200 by 100 sprite at height 90 gives a min width of 180. This reads
				// ParameterTypeDefinition, so Initialize must come first.
				if(ParameterTypeDefinition != null) {
					layoutElement.minWidth = layoutElement.minHeight;
				} else {
					layoutElement.minWidth = BackgroundImage.sprite.rect.width / BackgroundImage.sprite.rect.height * layoutElement.minHeight;
				}
				layoutElement.preferredWidth = layoutElement.minHeight;
				layoutElement.preferredHeight = layoutElement.minHeight;
			}
		}

		public void SetIconSprite(Sprite sprite)
		{
			IconImage.sprite = sprite;
			IconImage.enabled = (sprite != null);
		}

		public void Show(float scalingSpeed)
		{
			if( !shown ) {
				StartCoroutine(ShowHideAnimation(true, scalingSpeed));
			}
		}

		public void Hide(float scalingSpeed)
		{
			if(shown) {
				StartCoroutine(ShowHideAnimation(false, scalingSpeed));
			}
		}

		private IEnumerator ShowHideAnimation(bool showing, float scalingSpeed)
		{
			// A second coroutine started while one runs ends at once; since shown changes only at
			// the end, Show or Hide called mid-animation starts such a coroutine that does
			// nothing.
			if( animating ) {
				yield break;
			}
			animating = true;
			Vector3 endScale = showing ? new Vector3(1f,1f,1f) : new Vector3(0f,0f,0f);

			// The scale jumps to the start value first, so each animation runs the full range
			// between 0 and 1.
			transform.localScale = showing? new Vector3(0f,0f,0f) : new Vector3(1f,1f,1f);

			Vector3 currentVelocity = new Vector3(0f,0f,0f);

			while (transform.localScale != endScale) {
				transform.localScale = Vector3.SmoothDamp (transform.localScale, endScale, ref currentVelocity, scalingSpeed);
				yield return null;
			}

			animating = false;
			shown = showing;

			if( showing == false ) {
				Destroy( gameObject );
			}
		}
	}
}
