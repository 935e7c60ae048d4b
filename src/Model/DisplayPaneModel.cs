/*
 * Holds the display pane's label, background image id, fullscreen flag and visibility, and cycles
 * the pane through three display modes. Each change goes through a method that raises
 * NotificationCenter's display-pane-model change event, so listeners re-read the properties after
 * it. SetLabel and SetBackground also force the pane visible, while mode changes set visibility
 * and fullscreen from the chosen mode.
 */
using System;
using Messaging;
using System.Globalization;

namespace Model 
{

  public class DisplayPaneModel {
		
    public const string DisplayPaneModelChangeNotification = "DisplayPaneModelChangeNotification";

    const string DefaultLabel = "";
    const string DefaultImageId = "0";
    const bool DefaultIsFullscreen = false;
    const bool DefaultIsShown = false;

    private static DisplayPaneModel instance;

    private bool isFullscreen;
	  
	  string Mode;
      string[] Modes;
      /// <summary>
      /// Index 2 is DisplayHide, so the index matches the Mode the constructor sets; ToggleModes
      /// and SetMode keep the two in step.
      /// </summary>
      int currentModeIndex = 2;

	  private DisplayPaneModel () {
	    Modes = new string[] {"DisplaySmaller", "DisplayLarger", "DisplayHide"};
		  Mode = "DisplayHide"; 
	  }

    public static DisplayPaneModel Instance {
        get 
        {
            if (instance == null) {
                instance = new DisplayPaneModel ();
                // ResetProperties runs once, on first access, so the first reader also triggers a
                // change notification.
                instance.ResetProperties ();
            }
            return instance;
        }
    }

    public string Label { get; private set; }

    public string ImageId { get; private set; }

    public bool IsFullscreen { 
      	get 
      	{
        	return isFullscreen;
      	}
      	private set
      	{
        	isFullscreen = value;
      	}
    }

    public bool IsShown { get; private set; }

    public void ResetProperties ()
    {
        this.Label = String.Empty;
        this.ImageId = DefaultImageId;
        this.IsFullscreen = DefaultIsFullscreen;
        this.IsShown = DefaultIsShown;
        this.NotifyChangesDidHappen ();
    }

    public void SetLabel (string label) 
    {
        this.Label = label;
        this.IsShown = true;
        this.NotifyChangesDidHappen ();
    }

    public void SetBackground(string imageId) 
    {        	
        this.ImageId = imageId;
        this.IsShown = true;
        this.NotifyChangesDidHappen ();
    }

		
    public bool IsNumeric(string param, out float value)
    {
      // NumberStyles.Any with the current culture accepts signs, thousands separators, currency
      // symbols and exponents; the out value is 0 when parsing fails.
      return float.TryParse(param, NumberStyles.Any, NumberFormatInfo.CurrentInfo, out value);
        
    }

    public void ToggleModes()
    {
      if (Modes == null) {
        return;
      }
      // if we're at the end, return to the first mode
      if (currentModeIndex == Modes.GetUpperBound(0)) {
        currentModeIndex = 0;
        Mode = Modes[currentModeIndex];
      } 
      else {
        Mode = Modes[++currentModeIndex];
      }
      UpdateStateBasedOnMode ();
    }
	  
    public void SetMode (string mode)
    {
      for(int i = 0; i < Modes.Length; i++) {
        if (Modes[i] == mode) {
          Mode = mode;
          currentModeIndex = i;
          UpdateStateBasedOnMode ();
          return;
        }
      }
      UnityEngine.Debug.LogError("Setting invalid display mode");
    }
	  
    private void UpdateStateBasedOnMode ()
    {
      if(Mode == "DisplayLarger") {
        this.IsFullscreen = true;
        this.IsShown = true; 
      }
      else if(Mode == "DisplaySmaller") {
        this.IsFullscreen = false;
        this.IsShown = true; 
      }
      else if(Mode == "DisplayHide") {
        // Hiding leaves IsFullscreen as it was, so a later SetLabel or SetBackground shows the
        // pane at its previous size.
        this.IsShown = false;
      }
      this.NotifyChangesDidHappen ();
    }
      
    private void NotifyChangesDidHappen ()
    {
        NotificationCenter.Instance.OnDisplayPaneModelChangeNotification (EventArgs.Empty);
    }
  }
}
