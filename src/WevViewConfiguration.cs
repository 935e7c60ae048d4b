/*
 * Holds the parsed web view settings. Every field starts as an empty string, so a key absent from
 * the configuration file reads as empty rather than null. PrefixedAbsoluteProjectsFolder is filled
 * at parse time and may later be overwritten by the mount callback.
 */
using UnityEngine;

public class WevViewConfiguration
{
    /// <summary>
    /// Start URL for the Scratch Tablet Project.
    /// </summary>
    public string InitURL = string.Empty;

    /// <summary>
    /// Project folder name like html_wedo.
    /// </summary>
    public string FolderName = string.Empty;
    
    /// <summary>
    /// The prefixed absolute projects folder.
    /// </summary>
    public string PrefixedAbsoluteProjectsFolder = string.Empty;

    /// <summary>
    /// Gets the prefixed absolute SDT folder.
    /// </summary>
    /// <value>The prefixed absolute SDT folder.</value>
    public string PrefixedAbsoluteSDTFolder
    {
        // Not stored: each read asks the controller, which joins the user-content prefix with
        // AppManager's current project save path, so the value changes when another project is
        // opened.
        get
        {
            return WebViewConfigurationController.CreateAbsoluteSDTFolderURL();
        }
    }
    /// <summary>
    /// The content library URL.
    /// </summary>
    public string ContentLibraryURL = string.Empty;
    
    /// <summary>
    /// The model library inspiration URL.
    /// </summary>
    public string ModelLibraryInspirationURL = string.Empty;
    
    /// <summary>
    /// The model library programming URL.
    /// </summary>
    public string ModelLibraryProgrammingURL = string.Empty;
    
    /// <summary>
    /// The content tool URL.
    /// </summary>
    public string ContentToolURL = string.Empty;
    
    /// <summary>
    /// The help URL.
    /// </summary>
    public string HelpURL = string.Empty;

    /// <summary>
    /// The URL to the HTML derived from the media preview.
    /// </summary>
    public string MediaPreviewURL = string.Empty;

}
