/*
 * An InputField that hides the mobile input line unless told otherwise, and turns off selection
 * transitions and caret blinking once Start has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomInputField : InputField
    {
    public bool OverrideHideMobileInput = false;
	
		protected override void Start()
		{
      base.Start();
      if(!OverrideHideMobileInput)
        {
        shouldHideMobileInput = true;
        }
		 transition = Selectable.Transition.None;
		 caretBlinkRate = 0;
		}

    }
