/*
 * Loads webview_configuration.json from streaming assets on the first read of CurrentConfiguration
 * and turns it into a WevViewConfiguration holding content URLs and the projects folder. Relative
 * paths are resolved by trying a fixed list of candidate locations in order and taking the first
 * that exists, prefixed by PrefixManager's file prefix. Parsing assigns the new configuration
 * before it resolves paths, because the resolvers read FolderName back through
 * CurrentConfiguration. The Android mount callback can later replace the projects folder.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System.IO;
using Managers;

public class WebViewConfigurationController 
{
    private static bool loadingConfiguration;
    
    /// <summary>
    /// The current configuration.
    /// </summary>
    private static WevViewConfiguration currentConfiguration = null;
    
    /// <summary>
    /// The current configuration.
    /// </summary>
    public static WevViewConfiguration CurrentConfiguration
    {
        get 
        {
            // Null until the first read. Parsing sets the field before it resolves paths, so the
            // resolvers' reads return the half-built configuration instead of starting another
            // load.
            if(currentConfiguration == null)
            {
                LoadConfiguration();
            }
            
            return currentConfiguration; 
        }
    }

    /// <summary>
    /// The web view streaming asssets path.
    /// Necessary for storing and loading webview-capable content.
    /// </summary>
    /// <value>The web view streaming asssets path.</value>
    public static string WebViewStreamingAssetsPath
    {
        get
        {
            return Application.streamingAssetsPath;
        }
    }

    /// <summary>
    /// Callback from the android file extension system. This updates the path to the Projects folder.
    /// </summary>
    /// <param name="url">URL.</param>
    public static void ChangeConfigurationAbsoluteProjectFolderURL(string url)
    {
        CurrentConfiguration.PrefixedAbsoluteProjectsFolder = url;
    }

    
    /// <summary>
    /// Do NOT attempt to directly load the individual elements of the configuration.
    /// </summary>
    private static void LoadConfiguration()
    {
        // Read as UTF-8. The parsed result is cached in currentConfiguration, so later reads reuse
        // it.
        string filename = Application.streamingAssetsPath + "/webview_configuration.json";

        string jsonContents = string.Empty;

        loadingConfiguration = true;

            jsonContents = IOUtil.File.ReadAllText(filename, System.Text.Encoding.UTF8);
            ParseWebConfigurationJSON(jsonContents);
            loadingConfiguration = false;
    }

    /// <summary>
    /// Parses the web configuration JSON.
    /// </summary>
    /// <param name="jsonString">Json string.</param>
    private static void ParseWebConfigurationJSON(string jsonString)
    {
            var JSON = Json.Deserialize( jsonString ) as Dictionary<string,object>;
            
            currentConfiguration = new WevViewConfiguration();
            
            // Keys missing from the file leave the empty-string default. FolderName is read before
            // InitURL because the InitURL lookup builds its first candidate from it; with no
            // FolderName that candidate becomes streamingAssetsPath + "//" + InitURL.
            if(JSON.ContainsKey("FolderName"))
                currentConfiguration.FolderName = JSON["FolderName"].ToString();
            
            if(JSON.ContainsKey("InitURL"))
                currentConfiguration.InitURL = CreateAbsoluteIndexHTMLURL(JSON["InitURL"].ToString());
            
            if(JSON.ContainsKey("ContentLibraryURL"))
                currentConfiguration.ContentLibraryURL = JSON["ContentLibraryURL"].ToString();
            
            if(JSON.ContainsKey("ModelLibraryInspirationURL"))
                currentConfiguration.ModelLibraryInspirationURL = JSON["ModelLibraryInspirationURL"].ToString();
            
            if(JSON.ContainsKey("ModelLibraryProgrammingURL"))
                currentConfiguration.ModelLibraryProgrammingURL = JSON["ModelLibraryProgrammingURL"].ToString();
            
            if(JSON.ContainsKey("ContentToolURL"))
                currentConfiguration.ContentToolURL = JSON["ContentToolURL"].ToString();
            
            if(JSON.ContainsKey("HelpURL"))
                currentConfiguration.HelpURL = JSON["HelpURL"].ToString();

            // The file key is spelled MediaPreviewUrl, unlike the field. The dictionary lookup is
            // case-sensitive, so only that exact key is read.
            if(JSON.ContainsKey("MediaPreviewUrl"))
                currentConfiguration.MediaPreviewURL = JSON["MediaPreviewUrl"].ToString();

            currentConfiguration.PrefixedAbsoluteProjectsFolder = CreateAbsoluteProjectFolderURL();
    }

    /// <summary>
    /// Creates the absolute project folder URL.
    /// </summary>
    /// <returns>The absolute project folder URL.</returns>
    public static string CreateAbsoluteProjectFolderURL()
    {
        // Candidates are tried in list order and the first existing directory wins. With
        // FolderName "html_wedo" the first is streamingAssetsPath + "/html_wedo/"; the two
        // dataPath-relative ones are reached only if it is absent.
        List<string> availablePaths = new List<string>();
        /// the last folder is assumed to contain code responsible for this webview project
        availablePaths.Add(WebViewStreamingAssetsPath + "/" + CurrentConfiguration.FolderName + "/");

        availablePaths.Add(Application.dataPath + "/../../html_wedo_git/");

        availablePaths.Add(Application.dataPath + "/../../../html_wedo_git/");

        foreach (string path in availablePaths)
        {
            if (System.IO.Directory.Exists(path))
            {
                Debug.Log("CreateAbsoluteProjectsFolderURL using " + PrefixManager.GetCurrentFilePrefix() + path);
                return PrefixManager.GetCurrentFilePrefix() + path;
            }

            Debug.LogWarning("CreateAbsoluteProjectsFolderURL refused " + path);
        }

        // On failure a message string is returned in place of a path, not null, and parsing stores
        // it as the folder value.
        return "Unable to set Projects data folder";
    }

    public static string CreateAbsoluteSDTFolderURL ()
    {
        // Built on each call from the project currently open in AppManager, so it follows project
        // changes.
        return PrefixManager.GetUserContentPrefix() + AppManager.Instance.CurrentProjectSavePath;
    }
    
    /// <summary>
    /// Creates the absolute index HTML URL.
    /// </summary>
    /// <returns>The absolute index HT ml URL.</returns>
    /// <param name="relativeInitURL">Relative init URL.</param>
    public static string CreateAbsoluteIndexHTMLURL(string relativeInitURL)
    {
        // Uses the same first-existing-wins search as the folder lookup, but tests files rather
        // than directories. For InitURL "index.html" and FolderName "html_wedo",
        // streamingAssetsPath + "/html_wedo/index.html" is checked first.
        List<string> availablePaths = new List<string>();
        availablePaths.Add(WebViewStreamingAssetsPath + "/" + CurrentConfiguration.FolderName + "/" + relativeInitURL);
        availablePaths.Add(Application.dataPath + "/../../../" + relativeInitURL);
        availablePaths.Add(Application.dataPath + "/../../html_wedo_git/" + relativeInitURL);
        availablePaths.Add(Application.dataPath + "/../../../html_wedo_git/" + relativeInitURL);
        
        foreach(string path in availablePaths)
        {
            if(System.IO.File.Exists(path))
            {
                Debug.Log("CreateAbsoluteIndexHTMLURL using " + PrefixManager.GetCurrentFilePrefix() + path);
                return PrefixManager.GetCurrentFilePrefix() + path;
            }
            
            Debug.LogWarning("CreateAbsoluteIndexHTMLURL refused " + path);
        }
        
        // The relative URL is kept in the failure text so the unresolved entry can be identified.
        return "Unable to translate relative to absolute: " + relativeInitURL;
    }
}
