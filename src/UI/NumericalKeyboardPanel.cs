/*
 * An on-screen number pad that edits the active parameter's value as a string. ButtonClicked sends
 * each key name to a float editor or an integer editor, chosen by the parameter's format;
 * parameters without an Instruction count as floats. Each editor updates the buffer
 * currentEditedText and writes it to Parameter.Value after every key, so the value follows each
 * keystroke. ShowPanel shows the sign key only for DisplayAdd instructions or parameters without
 * an instruction, and shows the decimal key only where floats are edited. Start gives each
 * keyboard button its normal and pressed sprites by name.
 */
using Managers;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Views;

namespace UI
{
    public class NumericalKeyboardPanel : InputPanel
    {
        public Image PlusMinusButton;
        public Image DotButton;

        public Transform Content;

        private void Start()
        {
            foreach (Transform child in Content.transform)
            {
                var button = child.gameObject.GetComponent<Button>();
                if (button != null)
                {
                    var spriteState = new SpriteState();
                    // Sprite names come from the button's GameObject name; a button named Seven
                    // loads SevenPushed and SevenNormal.
                    spriteState.pressedSprite = ApplicationSpriteManager.Instance.Load($"{button.name}Pushed");
                    button.spriteState = spriteState;
                    button.image.sprite = ApplicationSpriteManager.Instance.Load($"{button.name}Normal");
                }
            }
        }

        public void ButtonClicked(string buttonString)
        {
            // Requires ActiveParameterView to be set; any format other than the two float formats
            // is edited as an integer.
            if (ActiveParameterView.Parameter.Instruction == null ||
                ActiveParameterView.Parameter.ParameterFormat == ParameterFormat.PositiveFloat ||
                ActiveParameterView.Parameter.ParameterFormat == ParameterFormat.Float)
            {
                ButtonClickedFloat(buttonString);
            }
            else
            {
                ButtonClickedInteger(buttonString);
            }
        }

        private void ButtonClickedInteger(string buttonString)
        {
            if (ActiveParameterView != null)
            {
                int result;
                // Any key that parses as an integer is appended; "7" after "12" gives "127".
                if (int.TryParse(buttonString, out result))
                {
                    currentEditedText += buttonString;
                }
                else if (buttonString.Equals("KeyboardDelete"))
                {
                    if (currentEditedText.Length > 0)
                    {
                        // Deleting the last character leaves an empty buffer, and that empty
                        // string is written to the value.
                        currentEditedText = currentEditedText.Substring(0, currentEditedText.Length - 1);
                    }
                }
                else
                {
                    // Any other key name only turns an empty buffer into "0".
                    if (currentEditedText.Length == 0)
                    {
                        currentEditedText = "0";
                    }
                }

                ActiveParameterView.Parameter.Value = currentEditedText;
            }
        }

        private void ButtonClickedFloat(string buttonString)
        {
            if (ActiveParameterView != null)
            {
                float result;
                // float.TryParse follows the current culture, like the decimal separator used
                // below.
                if (float.TryParse(buttonString, out result))
                {
                    currentEditedText += buttonString;
                }
                else if (buttonString.Equals("KeyboardDot") &&
                         !currentEditedText.Contains(System.Globalization.NumberFormatInfo.CurrentInfo
                             .NumberDecimalSeparator))
                {
                    if (currentEditedText.Length == 0) // Insert a zero if there is no string
                    {
                        currentEditedText = "0";
                    }

                    currentEditedText += System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                }
                else if (buttonString.Equals("KeyboardDelete"))
                {
                    if (currentEditedText.Length > 0)
                    {
                        currentEditedText = currentEditedText.Substring(0, currentEditedText.Length - 1);
                    }
                }
                else if (buttonString.Equals("KeyboardAddSubtract"))
                {
                    // If nothing has been typed, negation starts from the stored value; a stored
                    // "2.5" becomes "-2.5".
                    if (currentEditedText.Length == 0)
                    {
                        currentEditedText = ActiveParameterView.Parameter.Value;
                    }

                    if (float.TryParse(currentEditedText, out result))
                    {
                        // A buffer that does not parse, such as a lone "-", is left unchanged.
                        currentEditedText = (result * -1).ToString();
                    }
                }


                // Every key writes the buffer, including a second decimal key that added nothing.
                ActiveParameterView.Parameter.Value = currentEditedText;
            }
        }

        public override void ShowPanel(ParameterBlockView parameterView)
        {
            base.ShowPanel(parameterView);

            // The sign key is available for parameters without an instruction or for DisplayAdd
            // instructions.
            PlusMinusButton.enabled = ActiveParameterView.Parameter.Instruction == null ||
                                      (ActiveParameterView.Parameter.Instruction != null &&
                                       ActiveParameterView.Parameter.Instruction.InstructionTypeDefinition
                                           .InstructionType == InstructionType.DisplayAdd);


            DotButton.enabled = ActiveParameterView.Parameter.Instruction == null ||
                                ActiveParameterView.Parameter.ParameterFormat == ParameterFormat.PositiveFloat ||
                                ActiveParameterView.Parameter.ParameterFormat == ParameterFormat.Float;

            // The GameObjects are toggled as well, so hidden keys take no part in the layout or
            // input, not just their images.
            PlusMinusButton.gameObject.SetActive(PlusMinusButton.enabled);
            DotButton.gameObject.SetActive(DotButton.enabled);
        }

        public override void HidePanel()
        {
            base.HidePanel();
        }
    }
}
