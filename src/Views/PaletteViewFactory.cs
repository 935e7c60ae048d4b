/*
 * Builds the palette: one new prefab instance for each listed instruction type and each listed
 * parameter type, plus one comment block, each named after its type. For each type it creates the
 * type definition through the instruction or parameter factory and initializes the PaletteView
 * with it. It then sets the background and icon sprites from that definition, loading each sprite
 * by name from ApplicationSpriteManager. The category picks the background colour, and the type or
 * its default mode picks the icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Model;
using Managers;

namespace Views
{
	public class PaletteViewFactory:Manager
	{
		public GameObject PaletteViewPrefab;

		/// <summary>
		/// Nothing to set up here; the views are built on demand by CreateViews.
		/// </summary>
		public override void Initialize()
		{

		}

		/// <summary>
		/// The list order is the palette order: 17 instruction entries, then 7 parameter entries,
		/// then the comment block, 25 views in all. Each call instantiates a fresh prefab copy that
		/// is not parented here.
		/// </summary>
		public List<PaletteView> CreateViews()
		{
			return new List<PaletteView>{
								CreateView(InstructionType.MotorPower),
								CreateView(InstructionType.MotorOnFor),
								CreateView(InstructionType.MotorOff),
								CreateView(InstructionType.MotorThisWay),
								CreateView(InstructionType.MotorThatWay),
								CreateView(InstructionType.Light),
								CreateView(InstructionType.PlaySound),
								CreateView(InstructionType.DisplayBackground),
								CreateView(InstructionType.Display),
								CreateView(InstructionType.DisplayAdd),
								CreateView(InstructionType.DisplayResize),
								CreateView(InstructionType.Start),
								CreateView(InstructionType.StartOnKeyPress),
								CreateView(InstructionType.StartOnMessage),
								CreateView(InstructionType.SendMessage),
								CreateView(InstructionType.WaitFor),
								CreateView(InstructionType.Repeat),
								CreateView(ParameterType.TiltSensorNeutral),
								CreateView(ParameterType.MotionSensor),
								CreateView(ParameterType.SoundSensorInput),
								CreateView(ParameterType.NumberInput),
								CreateView(ParameterType.TextInput),
								CreateView(ParameterType.DisplayInput),
								CreateView(ParameterType.RandomInput),
								CreateCommentBlockView()};
		}

		private PaletteView CreateView(InstructionType instructionType)
		{
			GameObject paletteBlockInstance = Instantiate(PaletteViewPrefab);
			// The GameObject name is the enum's ToString text, e.g. MotorPower.
			paletteBlockInstance.name = instructionType.ToString();

			PaletteView paletteView = paletteBlockInstance.GetComponent<PaletteView>();
			InstructionTypeDefinition typeDef = InstructionFactory.Instance.CreateInstructionTypeDefinition(instructionType);
			// Initialize runs before ConfigureIcons, because SetBackgroundSprite chooses a square
			// or aspect-based width from which definition is set.
			paletteView.Initialize(typeDef);
			ConfigureIcons(paletteView, typeDef);
			return paletteView;
		}

		private PaletteView CreateView(ParameterType parameterType)
		{
			GameObject paletteBlockInstance = Instantiate(PaletteViewPrefab);
			paletteBlockInstance.name = parameterType.ToString();

			PaletteView paletteView = paletteBlockInstance.GetComponent<PaletteView>();
			// Parameter definitions come from ParameterFactory, following the same steps as the
			// instruction path above.
			ParameterTypeDefinition typeDef = ParameterFactory.Instance.CreateParameterTypeDefinition(parameterType);
			paletteView.Initialize(typeDef);
			ConfigureIcons(paletteView, typeDef);
			paletteView.SetSizes(); // sizes for IconImage and Mirror have to be adjusted separately for ParameterViews (circle shape)
			return paletteView;
		}

		private PaletteView CreateCommentBlockView()
		{
			GameObject paletteBlockInstance = Instantiate(PaletteViewPrefab);
			paletteBlockInstance.name = "CommentBlock";

			PaletteView paletteView = paletteBlockInstance.GetComponent<PaletteView>();
			// With neither definition set, InstantiateView starts a comment drag and
			// SetBackgroundSprite uses the sprite's aspect ratio for the width.
			paletteView.Initialize();
			paletteView.SetBackgroundSprite(ApplicationSpriteManager.Instance.Load("BubbleCommentPalette"));
			// A null icon disables IconImage; this entry keeps its Text component.
			paletteView.SetIconSprite(null);
			return paletteView;
		}

		private void ConfigureIcons(PaletteView view, InstructionTypeDefinition instructionTypeDefinition)
		{
			view.SetBackgroundSprite(DetermineInstructionBackgroundSprite(instructionTypeDefinition));
			// Every instruction entry loses its Text component, whatever its type.
			Destroy(view.Text);
			// Some cases go through SetIconSprite, which also sets IconImage.enabled from the
			// sprite, while others assign IconImage.sprite directly and leave the enabled state as
			// it is.
			switch(instructionTypeDefinition.InstructionType) {
				case InstructionType.Start: 
					view.SetIconSprite(ApplicationSpriteManager.Instance.Load("PlayPalette"));
					break;
				case InstructionType.MotorPower:
					view.SetIconSprite(ApplicationSpriteManager.Instance.Load("MotorSpeedPalette"));
					break;
				case InstructionType.MotorOnFor:
					view.SetIconSprite(ApplicationSpriteManager.Instance.Load("MotorTimePalette"));
					break;
				case InstructionType.MotorOff:
					view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("MotorStopPalette");
					break;
				case InstructionType.MotorThisWay:
					// Mode-based names join the text of the definition's DefaultInstructionMode
					// with Palette, so that text must match a sprite name.
					view.IconImage.sprite = ApplicationSpriteManager.Instance.Load(instructionTypeDefinition.DefaultInstructionMode + "Palette");
					break;
				case InstructionType.MotorThatWay:
					view.IconImage.sprite = ApplicationSpriteManager.Instance.Load(instructionTypeDefinition.DefaultInstructionMode + "Palette");
					break;
				case InstructionType.Light:
					view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("RGBLightPalette");
					break;
				case InstructionType.PlaySound: 
					view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("NodePalette");
					break;
				case InstructionType.DisplayBackground: 
					view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("DisplayBackgroundPalette");
					break;
				case InstructionType.Display: 
					view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("DisplayPalette");
					break;
				case InstructionType.DisplayAdd: 
					view.IconImage.sprite = ApplicationSpriteManager.Instance.Load(instructionTypeDefinition.DefaultInstructionMode + "Palette");
					break;
				case InstructionType.DisplayResize: 
					view.IconImage.sprite = ApplicationSpriteManager.Instance.Load(instructionTypeDefinition.DefaultInstructionMode + "Palette");
					break;
				case InstructionType.StartOnMessage:
					view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("MailboxPalette");			
					break;
				case InstructionType.StartOnKeyPress:
					view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("KeyboardKeyPalette");
					break;
				case InstructionType.SendMessage: 
					view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("EnvelopePalette");
					break;
				case InstructionType.WaitFor: 
					view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("HourglassPalette");
					break;
				case InstructionType.Repeat:
					view.SetIconSprite(ApplicationSpriteManager.Instance.Load("LoopWithoutParameterPalette"));
					break;
				default:
					// An unknown type still gets its background sprite from the call above; only
					// the icon is not set here.
					Debug.LogWarning("Cannot cofigure palette block for unknown type: " + instructionTypeDefinition.InstructionType);
					break;
			}
		}

		private void ConfigureIcons(PaletteView view, ParameterTypeDefinition parameterTypeDefinition)
		{
			// The background is set while ParameterTypeDefinition is already assigned, so a
			// non-null sprite gives a square layout.
			view.SetBackgroundSprite(DetermineParameterBackgroundSprite(parameterTypeDefinition));
			switch(parameterTypeDefinition.ParameterType) {
				case ParameterType.TiltSensorNeutral:
					Destroy(view.Text);
					// The icon name is the text of DefaultParameterMode followed by Palette.
					view.SetIconSprite(ApplicationSpriteManager.Instance.Load(parameterTypeDefinition.DefaultParameterMode + "Palette"));
					break;
				case ParameterType.MotionSensor:
					Destroy(view.Text);
					view.SetIconSprite(ApplicationSpriteManager.Instance.Load(parameterTypeDefinition.DefaultParameterMode + "Palette"));
					break;
				case ParameterType.SoundSensorInput:
					Destroy(view.Text);
					view.SetIconSprite(ApplicationSpriteManager.Instance.Load("SoundSensorPalette"));
					break;
				// Text and number inputs keep the Text component and show sample text instead of
				// an icon; every other parameter type, unknown ones included, has its Text
				// destroyed.
				case ParameterType.TextInput:
					view.Text.text = "abc";
					view.SetIconSprite(null);
					break;
				case ParameterType.NumberInput:
					view.Text.text = "123";
					view.SetIconSprite(null);
					break;
				case ParameterType.DisplayInput:
					Destroy(view.Text);
					view.SetIconSprite(ApplicationSpriteManager.Instance.Load("DisplayInputPalette"));
					break;
				case ParameterType.RandomInput:
					Destroy(view.Text);
					view.SetIconSprite(ApplicationSpriteManager.Instance.Load("DicePalette"));
					break;
				default:
					Destroy(view.Text);
					Debug.LogWarning("Cannot configure palette block for unknown type: " + parameterTypeDefinition.ParameterType);
					break;
			}
		}

		private Sprite DetermineInstructionBackgroundSprite(InstructionTypeDefinition instructionTypeDefinition)
		{
			Sprite typeSprite = null;
			// Example: a HardwareOutput instruction whose definition may have a parameter loads
			// BlockGreenWithParPalette.
			string key = (instructionTypeDefinition.MayHaveParameter() ? "WithPar" : "WithoutPar");
			if(instructionTypeDefinition.InstructionCategory == InstructionCategory.HardwareOutput) {
				typeSprite = ApplicationSpriteManager.Instance.Load("BlockGreen" + key + "Palette");
			} else if(instructionTypeDefinition.InstructionCategory == InstructionCategory.SmartDeviceOutput) {
				typeSprite = ApplicationSpriteManager.Instance.Load("BlockRed" + key + "Palette");
			} else if(instructionTypeDefinition.InstructionType == InstructionType.Repeat) {
				typeSprite = ApplicationSpriteManager.Instance.Load("LoopPalette");
			} else if(instructionTypeDefinition.InstructionCategory == InstructionCategory.FlowControl) {
				typeSprite = ApplicationSpriteManager.Instance.Load("BlockYellow" + key + "Palette");
			} else if(instructionTypeDefinition.InstructionCategory == InstructionCategory.Start) {
				typeSprite = ApplicationSpriteManager.Instance.Load("Start" + key + "Palette");
			}
			return typeSprite;
		}

		private Sprite DetermineParameterBackgroundSprite(ParameterTypeDefinition parameterTypeDefinition)
		{
			Sprite typeSprite = null;

			switch(parameterTypeDefinition.ParameterCategory) {
				case ParameterCategory.SmartDeviceInput:
					// SmartDeviceInput splits further: number and text inputs use the blue-white
					// sprite, all others plain blue.
					switch( parameterTypeDefinition.ParameterType ) {
						case ParameterType.NumberInput:
						case ParameterType.TextInput:
							typeSprite = ApplicationSpriteManager.Instance.Load("ParameterBlueWhitePalette");
							break;
						default:
							typeSprite = ApplicationSpriteManager.Instance.Load("ParameterBluePalette");
							break;
					}
					break;
				case ParameterCategory.HardwareInput:
					typeSprite = ApplicationSpriteManager.Instance.Load("ParameterOrangePalette");
					break;
				// Any other category yields a null background.
				default:
					break;
			}
			return typeSprite;
		}
	}
}
