using UnityEngine;

/// <summary>
/// Screen resolution manager.
/// </summary>
public class ScreenResolutionManager : MonoBehaviour
{
    /// <summary>
    /// The instance.
    /// </summary>
    public static ScreenResolutionManager Instance;

    /// <summary>
    /// The on screen resolution changed.
    /// </summary>
    public ScreenResolutionChanged OnScreenResolutionChanged;

    /// <summary>
    /// The palette canvas rect transform.
    /// </summary>
    private RectTransform canvasRectTransform;

    /// <summary>
    /// The size of the old delta.
    /// </summary>
    private Vector2 oldSizeDelta;

    /// <summary>
    /// This monobehaviour function is called by unity  when an instance of this class is first loaded in a scene.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// This function is called when the script is needs initialization.
    /// </summary>
    private void Start()
    {
    }

    /// <summary>
    /// This function is called every time the class needs to update.
    /// </summary>
    private void Update()
    {
        // If canvas rect transform is invalid get canvas rect transform reference.
        if (!this.canvasRectTransform)
        {
            this.canvasRectTransform = GameObject.FindGameObjectWithTag(global::Managers.TagManager.PaletteCanvas).GetComponent<RectTransform>();
        }

        // If any changes found on screen width and height.
        if (Screen.currentResolution.width != Screen.width || Screen.currentResolution.height != Screen.height ||
            (this.canvasRectTransform && this.canvasRectTransform.sizeDelta != this.oldSizeDelta))
        {
            // Update changes. 
            if (this.canvasRectTransform)
            {
                this.oldSizeDelta = this.canvasRectTransform.sizeDelta;
            }

            // If delegate is not null invoke. 
            if (this.OnScreenResolutionChanged != null)
            {
                this.OnScreenResolutionChanged(Screen.currentResolution.width, Screen.currentResolution.height);
            }
        }
    }

    /// <summary>
    /// Delegate which is triggered when screen resolution changed. 
    /// </summary>
    /// <param name="newWidth">New screen width.</param>
    /// <param name="newHeight">New screen height.</param>
    public delegate void ScreenResolutionChanged(int newWidth, int newHeight);
}
