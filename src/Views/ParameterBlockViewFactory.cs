/*
 * Builds ParameterBlockViews from Parameters. CreateParameterBlockWithParameter picks a builder by
 * parameter type. Each builder instantiates and binds the view through CreateView and applies one
 * of three background sprite families and an icon. The result is then finished with
 * PostFactoryInitialize. Unknown types are logged and yield null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Managers;
using Model;

namespace Views {
	public class ParameterBlockViewFactory : Manager {	
		public GameObject ParameterBlockViewPrefab;

		public override void Initialize () {
		}

		public ParameterBlockView CreateParameterBlockView(Parameter parameter) {
			return CreateParameterBlockWithParameter(parameter);
		}
		
		public ParameterBlockView CreateParameterBlockWithParameter(Parameter parameter) {
			ParameterBlockView parameterBlockView = null;

			// Tilt and motion sensors use the orange family with their default mode as icon.
			// Random, display and sound use the blue family with a fixed icon. Number and text
			// inputs use the blue-white family with no icon.
			switch (parameter.ParameterTypeDefinition.ParameterType)
			{
				case ParameterType.TiltSensorNeutral:
					parameterBlockView = CreateTiltSensorBlock(parameter);
					break;
				case ParameterType.MotionSensor:
					parameterBlockView = CreateMotionSensorBlock(parameter);
					break;
				case ParameterType.NumberInput:
					parameterBlockView = CreateNumberInputBlock(parameter);
					break;
				case ParameterType.TextInput:
					parameterBlockView = CreateTextInputBlock(parameter);
					break;
				case ParameterType.RandomInput:
					parameterBlockView = CreateRandomInputBlock(parameter);
					break;
				case ParameterType.DisplayInput:
					parameterBlockView = CreateDisplayInputBlock(parameter);
					break;
				case ParameterType.SoundSensorInput:
					parameterBlockView = CreateSoundSensorBlock(parameter);
					break;
				default:
					Debug.LogError("Unknown Type");
					break;
			}
			
			// PostFactoryInitialize runs only on a view that was built and fully decorated.
			if (parameterBlockView != null) {
				parameterBlockView.PostFactoryInitialize();
			}
			
			return parameterBlockView;
		}
		
		private ParameterBlockView CreateSoundSensorBlock(Parameter parameter) {
			ParameterBlockView parameterBlockView = CreateView(parameter);
			DecorateParameterSmartDeviceInputBlock(parameterBlockView);
			DecorateBlockIcon(parameterBlockView, "SoundSensor");
			return parameterBlockView;
		}
		
		private ParameterBlockView CreateDisplayInputBlock(Parameter parameter)
		{
			ParameterBlockView parameterBlockView = CreateView(parameter);
			DecorateParameterSmartDeviceInputBlock(parameterBlockView);
			DecorateBlockIcon(parameterBlockView, "DisplayInput");
			return parameterBlockView;
		}
        
		private ParameterBlockView CreateMotionSensorBlock(Parameter parameter) {
			ParameterBlockView parameterBlockView = CreateView(parameter);
			DecorateParameterHardwareInputBlock(parameterBlockView);
			// The icon sprite is loaded by the name of the type's default parameter mode, like the
			// mode sprites that CreateView loads.
			DecorateBlockIcon(parameterBlockView, parameter.ParameterTypeDefinition.DefaultParameterMode);
            return parameterBlockView;
        }

        private ParameterBlockView CreateTiltSensorBlock(Parameter parameter) {
			ParameterBlockView parameterBlockView = CreateView(parameter);
			DecorateParameterHardwareInputBlock(parameterBlockView);
			DecorateBlockIcon(parameterBlockView, parameter.ParameterTypeDefinition.DefaultParameterMode);
            return parameterBlockView;
        }
        
        private ParameterBlockView CreateRandomInputBlock(Parameter parameter) {
			ParameterBlockView parameterBlockView = CreateView(parameter);
			DecorateParameterSmartDeviceInputBlock(parameterBlockView);
			DecorateBlockIcon(parameterBlockView, "Dice");
            return parameterBlockView;
        }

        private ParameterBlockView CreateNumberInputBlock(Parameter parameter) {
			ParameterBlockView parameterBlockView = CreateView(parameter);
			DecorateParameterUserInputBlock(parameterBlockView);
			// A null icon name disables the icon image.
			DecorateBlockIcon(parameterBlockView, null);
            return parameterBlockView;
        }

        private ParameterBlockView CreateTextInputBlock(Parameter parameter) {
			ParameterBlockView parameterBlockView = CreateView(parameter);
			DecorateParameterUserInputBlock(parameterBlockView);
			DecorateBlockIcon(parameterBlockView, null);
            return parameterBlockView;
        }
        
        public void DecorateBlockIcon(BlockView block, string iconName)
        {
	        // With a name, the icon sprite is loaded and its RectTransform is stretched to fill
	        // its parent with zero offsets. With null, the icon image is disabled instead.
	        if (iconName != null) {
		        block.IconImage.sprite = ApplicationSpriteManager.Instance.Load(iconName);
                RectTransform r = block.IconImage.GetComponent<RectTransform>();
                r.anchorMin = Vector2.zero;
                r.anchorMax = Vector2.one;
                r.offsetMin = Vector2.zero;
                r.offsetMax = Vector2.zero;
            } else {
		        block.IconImage.enabled = false;
	        }
        }
        
        private void DecorateParameterSmartDeviceInputBlock(BlockView block) {
	        DecorateParameterBlock(block, "ParameterBlue");
        }
        
        private void DecorateParameterUserInputBlock(BlockView block) {
	        DecorateParameterBlock(block, "ParameterBlueWhite");
        }
        
        private void DecorateParameterHardwareInputBlock(BlockView block) {
	        DecorateParameterBlock(block, "ParameterOrange");
        }
        
        private void DecorateParameterBlock(BlockView block, string withNamePrefix) {
	        // All three families share the same suffixes: for "ParameterOrange" this loads
	        // ParameterOrange, ParameterOrangeHighLight and ParameterOrangeLiftup, and every
	        // family uses ParameterGhost.
	        block.BackgroundImageSprite = ApplicationSpriteManager.Instance.Load(withNamePrefix + string.Empty);
	        block.BackgroundHighlightImageSprite = ApplicationSpriteManager.Instance.Load(withNamePrefix + "HighLight");
	        block.BackgroundLiftUpImageSprite = ApplicationSpriteManager.Instance.Load(withNamePrefix + "Liftup");
	        block.CurrentBackgroundSprite = block.BackgroundImageSprite;
	        block.GhostSprite = ApplicationSpriteManager.Instance.Load("ParameterGhost");
            // Sizing runs last, after CurrentBackgroundSprite is set.
            block.SetBackgroundSize();
        }
		
		public ParameterBlockView CreateView(Parameter parameter) {
			GameObject parameterBlockViewGameObject = Instantiate(ParameterBlockViewPrefab);
			// Names the object after its type, for example "NumberInput PBV".
			parameterBlockViewGameObject.name = parameter.ParameterTypeDefinition.ParameterType + " PBV";
			ParameterBlockView parameterBlockView = parameterBlockViewGameObject.GetComponent<ParameterBlockView>();

			// Only number and text inputs keep the label. DestroyImmediate removes it at once, so
			// the Text null check in UpdateViewText, reached from Initialize below, already skips
			// it.
			if (parameter.ParameterTypeDefinition.ParameterType != ParameterType.NumberInput &&
				parameter.ParameterTypeDefinition.ParameterType != ParameterType.TextInput) {
				DestroyImmediate(parameterBlockView.Text.gameObject);
			}

			// The parameter points at its view before Initialize makes the view its listener.
			parameter.View = parameterBlockView;
			parameterBlockView.Initialize(parameter); // initial configure, parses data from parameter. Does not add strings etc
			
			// One sprite is loaded per mode and keyed by the mode name, so DidChangeMode can swap
			// the icon.
			if (parameterBlockView.Parameter.Modes != null) {
				foreach (string mode in parameterBlockView.Parameter.Modes) {
					parameterBlockView.ModeImages.Add(mode, ApplicationSpriteManager.Instance.Load(mode));
				}
			}
			
			return parameterBlockView;
		}
	}
}
