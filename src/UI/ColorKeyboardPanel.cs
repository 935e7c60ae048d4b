/*
 * Offers eleven color buttons and writes the chosen button's index, as a string, into the active
 * parameter's value. Init loads a normal and a pushed sprite for each color into two parallel
 * lists, builds one button per entry and maps each button to its image. ButtonClicked and
 * ShowPanel walk that map to show the selected button pushed and the rest normal. HidePanel drops
 * the parameter view, so the closed panel keeps no reference to it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class ColorKeyboardPanel : InputPanel
	{
		public GameObject ButtonPrefab;
		public Transform Content;
		
		List<Sprite> normalColors = new List<Sprite>();
		List<Sprite> pushedColors = new List<Sprite>();
		Dictionary<Button, Image> buttonImages = new Dictionary<Button, Image>();
		
		public void Init()
		{
			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersBlack"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersBlackPushed"));

			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersMagenta"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersMagentaPushed"));

			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersPurple"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersPurplePushed"));

			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersDarkBlue"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersDarkBluePushed"));

			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersCyan"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersCyanPushed"));

			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersGreen"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersGreenPushed"));

			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersLimeGreen"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersLimeGreenPushed"));

			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersYellow"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersYellowPushed"));

			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersOrange"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersOrangePushed"));

			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersRed"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersRedPushed"));

			// White's pushed sprite is added before its normal one, but both land at index 10 in
			// their lists, so the pairs stay aligned.
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersWhitePushed"));
			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersWhite"));
			
			for(int i = 0; i < normalColors.Count; i++)
			{
				GameObject button = Instantiate(ButtonPrefab);
				Button buttonComponent = button.GetComponent<Button>();
				Image buttonImage = button.GetComponent<Image>();
				buttonImages.Add(buttonComponent, buttonImage);

				button.transform.SetParent(Content, false);
				buttonImage.sprite = normalColors[i];
				// The label and name are the index, for example '0' for black and '10' for white;
				// the name becomes the parameter value.
				buttonComponent.GetComponentInChildren<Text>().text = i.ToString("0");
				buttonComponent.name = (i).ToString("0");
				buttonComponent.onClick.AddListener(() => ButtonClicked(buttonComponent));
			}
		}

		public void ButtonClicked(Button buttonSelected)
		{
			ActiveParameterView.Parameter.Value = buttonSelected.name;
			int index = 0;
			foreach(KeyValuePair<Button, Image> kv in buttonImages)
			{
				// The index counts entries in enumeration order to pick the matching sprite pair.
				kv.Value.sprite = (kv.Key == buttonSelected) ? pushedColors[index] : normalColors[index];
				index++;
			}
		}
		
		public override void ShowPanel(Views.ParameterBlockView parameterView)
		{
			base.ShowPanel(parameterView);
			int index = 0;
			foreach(KeyValuePair<Button, Image> kv in buttonImages)
			{
				// The Image is on the same GameObject as the Button, so its name is also the index
				// string. The button whose index equals the stored value is shown pushed.
				kv.Value.sprite = (ActiveParameterView.Parameter.Value == kv.Value.name) ? pushedColors[index] : normalColors[index];
				index++;
			}
		}

		public override void HidePanel()
		{
			base.HidePanel();
			// Cleared on hide, so a later click can only act after ShowPanel sets a view again.
			ActiveParameterView = null;
		}
	}
}
