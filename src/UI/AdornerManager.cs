/*
 * Builds one input panel per adorner type from prefabs and keeps at most one shown at a time
 * through CurrentlyShownPanel. InitializeFromAwake creates and initialises the panels, and Start
 * then deactivates them. A non-drag tap on a parameter opens the panel chosen by the parameter's
 * instruction type. Each frame, Update watches for a touch or mouse release outside the shown
 * panel and closes it.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;
using Managers;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI
{
	public class AdornerManager : BaseUIElement
	{
		public static AdornerManager Instance;
		
		public GameObject NumericalKeyboardPrefab;
		public GameObject PicturePalettePrefab;
		public GameObject AudioPreviewPrefab;
		public GameObject ColorPalettePrefab;
		public GameObject FormatAdornerPrefab;
		private InputPanel currentlyShownPanel;
		/// <summary>
		/// Filled once in InitializeFromAwake. The lookups below index it directly and rely on
		/// every type having been added.
		/// </summary>
		private Dictionary<AdornerType, InputPanel> adorners = new Dictionary<AdornerType, InputPanel>();

		public InputPanel CurrentlyShownPanel
		{
			get { return currentlyShownPanel; }
			set
			{
				// The old panel is hidden when the value is cleared or replaced; assigning the
				// same panel again leaves it shown.
				if (currentlyShownPanel)
				{
					if (!value || currentlyShownPanel != value)
					{
						currentlyShownPanel.HidePanel();
					}
				}
				currentlyShownPanel = value;
			}
		}

		public RectTransform FormatAdornerRectTransform
		{
			get
			{
				InputPanel formatAdorner = adorners[AdornerType.Format];
				// Returns null while the format adorner is hidden, so a caller gets both the
				// visibility test and the rect from one call.
				if(formatAdorner.Hidden)
				{
					return null;
				}
				return formatAdorner.GetComponent<RectTransform>();
			}
		}

		void Start()
		{
			Instance = this;
			// Runs after InitializeFromAwake has filled the map, so every panel starts inactive.
			foreach(KeyValuePair<AdornerType, InputPanel> adorner in adorners)
			{
				adorner.Value.gameObject.SetActive(false);
			}
		}

		public override void InitializeFromAwake()
		{
			NumericalKeyboardPanel numericalKeyboardPanel = InitializeElement(NumericalKeyboardPrefab).GetComponent<NumericalKeyboardPanel>();
			adorners.Add(AdornerType.NumericalKeyboard, numericalKeyboardPanel);
			
			PictureAdornerPanel picturePad = InitializeElement(PicturePalettePrefab).GetComponent<PictureAdornerPanel>();
			// Sorts the sprite manager's shared list in place before the panel is built from it.
			ApplicationSpriteManager.Instance.DisplayPaneSpriteManager.sprites.Sort(CompareSpriteWithZeroPadding);
			picturePad.Init(ApplicationSpriteManager.Instance.DisplayPaneSpriteManager.sprites);
			adorners.Add(AdornerType.Picture, picturePad);
			
			AudioPreviewAdornerPanel audioPreviewPad = InitializeElement(AudioPreviewPrefab).GetComponent<AudioPreviewAdornerPanel>();
			ApplicationSpriteManager.Instance.AudioPaneSpriteManager.sprites.Sort(CompareSpriteWithZeroPadding);
			audioPreviewPad.Init(ApplicationSpriteManager.Instance.AudioPaneSpriteManager.sprites);
			adorners.Add(AdornerType.AudioPreview, audioPreviewPad);
			
			ColorKeyboardPanel colorPalette = InitializeElement(ColorPalettePrefab).GetComponent<ColorKeyboardPanel>();
			colorPalette.Init();
			adorners.Add(AdornerType.Color, colorPalette);

			FormatAdorner formatPanel = InitializeElement(FormatAdornerPrefab).GetComponent<FormatAdorner>();
			formatPanel.Init();
			adorners.Add(AdornerType.Format, formatPanel);
		}

        private static int CompareSpriteWithZeroPadding(Sprite x, Sprite y)
        {
            // Pads names to two digits, so '2' against '10' compares as '02' against '10' and
            // sorts first. Names of three or more characters are compared as they are.
            return x.name.PadLeft(2, '0').CompareTo(y.name.PadLeft(2, '0'));
        }

	    public void ShowFormatAdorner(bool show)
		{
			if(show)
			{
				CurrentlyShownPanel = adorners[AdornerType.Format];
				// Assigning first hides any other open panel. The format adorner receives no
				// parameter view.
				adorners[AdornerType.Format].ShowPanel(null);
			}
			else if(CurrentlyShownPanel == adorners[AdornerType.Format])
			{
				// Clears the slot only when the format adorner is the one shown, so a different
				// open panel is left alone.
				CurrentlyShownPanel = null;
			}
		}
		
		public void ShowAdornerBasedOnParameter(BaseEventData eventData, Parameter parameterModel)
		{
			// Only a pointer event that is not a drag opens a panel; anything else only logs.
			if(eventData is PointerEventData && !((PointerEventData)eventData).dragging) 
			{
				if (parameterModel.Instruction != null)
				{
					// Background, light and sound instructions get the picture, color and audio
					// panels; every other instruction type gets the numeric keyboard.
					if (parameterModel.Instruction.InstructionTypeDefinition.InstructionType ==
					    InstructionType.DisplayBackground)
					{
						CurrentlyShownPanel = adorners[AdornerType.Picture];
						adorners[AdornerType.Picture].ShowPanel(parameterModel.View);
					}
					else if (parameterModel.Instruction.InstructionTypeDefinition.InstructionType == InstructionType.Light)
					{
						CurrentlyShownPanel = adorners[AdornerType.Color];
						adorners[AdornerType.Color].ShowPanel(parameterModel.View);
					}
					else if (parameterModel.Instruction.InstructionTypeDefinition.InstructionType == InstructionType.PlaySound)
					{
						CurrentlyShownPanel = adorners[AdornerType.AudioPreview];
						adorners[AdornerType.AudioPreview].ShowPanel(parameterModel.View);
					}
					else
					{
						CurrentlyShownPanel = adorners[AdornerType.NumericalKeyboard];
						adorners[AdornerType.NumericalKeyboard].ShowPanel(parameterModel.View);
					}
				}
				else
				{
					// A parameter with no instruction also gets the numeric keyboard.
					CurrentlyShownPanel = adorners[AdornerType.NumericalKeyboard];
					adorners[AdornerType.NumericalKeyboard].ShowPanel(parameterModel.View);
				}
			}
			else
			{
				Debug.LogError("Shouldnt try to Show Adorner here");
			}
		}
		
		private void ShowPanelOfType(AdornerType type, Parameter parameterModel)
		{
			CurrentlyShownPanel = adorners[type];
			adorners[type].ShowPanel(parameterModel.View);
		}

		protected virtual void Update()
		{
			// Does nothing when no panel is shown, when the shown panel stays open on outside
			// clicks, when it is hidden, or in the frame it was requested. That last case stops
			// the tap that opened it from also closing it.
			if(!CurrentlyShownPanel || !CurrentlyShownPanel.CloseOnMouseClickOutside ||
			   CurrentlyShownPanel.Hidden || CurrentlyShownPanel.LastShowRequestFrameCount == Time.frameCount)
			{
				return;
			}
			
			TouchPhase phase = TouchPhase.Stationary;
			Vector2 position = Vector2.zero;
			
			// The first touch takes priority over the mouse. With no touch and no release, the
			// phase stays Stationary and nothing closes.
			if (Input.touchCount > 0)
			{
				Touch touch = Input.GetTouch(0);
				phase = touch.phase;
				position = touch.position;
			}
			else if (Input.mousePresent && (Input.GetMouseButtonUp(0)))
			{
				phase = Input.GetMouseButtonUp(0) ? TouchPhase.Ended : TouchPhase.Moved;
				position = Input.mousePosition;
			}
			
			// Only a release outside the panel's bounds closes it.
			if(phase == TouchPhase.Ended && !CurrentlyShownPanel.ContainsPoint(position))
			{
				HideOnBlockDrag();
			}
		}

		public void HideOnBlockDrag()
		{
			if (CurrentlyShownPanel)
			{
				// Assigning null through the property hides the shown panel.
				CurrentlyShownPanel = null;
			}
		}
	}
}
