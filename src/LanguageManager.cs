/*
 * Keeps one shared language selection, loads that language's strings from an XML file under the
 * streaming assets folder into a dictionary, and tells listeners through OnLanguageChanged. Awake
 * registers the instance and reshapes Arabic language names. Start picks a name from player prefs
 * or the system language and assigns SelectedLanguageName, whose setter loads the file and raises
 * the event. Arabic text is reshaped and flagged right to left, and ConfigureTextAlignment mirrors
 * a Text's horizontal anchor to match. Cookie and privacy policy URLs are kept here as well, and
 * storing one raises the same change event.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using ArabicSupport;
using System.Text.RegularExpressions;

public class LanguageManager : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake by the first instance only; other components read it, so they rely on that
	/// Awake having run first.
	/// </summary>
	public static LanguageManager Instance;

    public LanguageNameCodePair[] Languages;
    
    public delegate void OnLanguageChangedDelegate();

    public OnLanguageChangedDelegate OnLanguageChanged;

	private string selectedLanguageName;
	/// <summary>
	/// Index into Languages used by the Default getters; they only check that Languages is
	/// non-empty, so this must be below Languages.Length or those getters throw.
	/// </summary>
	public int defaultLanguageIndex = 4;

	/// <summary>
	/// Linear search by display name; when nothing matches, for example while the name is still
	/// null, the default language's code is returned.
	/// </summary>
	public string SelectedLanguageCode {
        get {
            foreach (LanguageNameCodePair languageNameCodePair in Languages)
            {
                if (languageNameCodePair.LanguageName == SelectedLanguageName)
                {
                    return languageNameCodePair.LanguageCode;
                }
            }
            return DefaultLanguageCode;
        }
	}

	/// <summary>
	/// Left to right text that is aligned right gets aligned left,
	/// right to left text that is aligned left gets aligned right.
	/// </summary>
	/// <param name="Text">Text.</param>
	public static void ConfigureTextAlignment(UnityEngine.UI.Text Text, LocalizedString result)
	{
        // Only left and right anchors are swapped within the same row; centered anchors are never
        // changed. Example: UpperRight on left-to-right text becomes UpperLeft.
        if (result.LeftToRight)
        {
            if (Text.alignment == TextAnchor.UpperRight)
            {
                Text.alignment = TextAnchor.UpperLeft;
            }
            else if (Text.alignment == TextAnchor.MiddleRight)
            {
                Text.alignment = TextAnchor.MiddleLeft;
            }
            else if (Text.alignment == TextAnchor.LowerRight)
            {
                Text.alignment = TextAnchor.LowerLeft;
            }
        }
        else
        {
            if (Text.alignment == TextAnchor.UpperLeft)
            {
                Text.alignment = TextAnchor.UpperRight;
            }
            else if (Text.alignment == TextAnchor.MiddleLeft)
            {
                Text.alignment = TextAnchor.MiddleRight;
            }
            else if (Text.alignment == TextAnchor.LowerLeft)
            {
                Text.alignment = TextAnchor.LowerRight;
            }
        }
	}

	/// <summary>
	/// If the text has arabic in it, it is fixed for display and marked as right to left;
	/// otherwise it is returned unchanged and marked as left to right.
	/// 
	/// this is so because the unity font only support left to right typing. 
	/// </summary>
	/// <param name="input">Input.</param>
    public static LocalizedString CompensateLeftToRight(string input)
	{
        string pattern = @"\p{IsArabic}";
        Regex arabicRegExpression = new Regex(pattern, RegexOptions.IgnoreCase);

        // A single Arabic character anywhere makes the whole string reshaped and marked right to
        // left.
        if (arabicRegExpression.Matches(input).Count > 0)
        {
            // has arabic text.
            return new LocalizedString( ArabicFixer.Fix(input, false, false),false);
        }

        return new LocalizedString(input, true);
	}

	public string SelectedLanguageName
	{
		private set
		{
			// Assigning the name already selected does nothing: no reload and no event.
			if(selectedLanguageName != value)
			{
				selectedLanguageName = value;

				// Paths are built after the new name is stored, so SelectedLanguageCode already
				// reflects it; an unknown name resolves to the default code and both paths are the
				// same.
				string selectedLanguageFilePath = Application.streamingAssetsPath + "/Localization/app/" + SelectedLanguageCode + ".xml";
				string defaultLanguageFilePath = Application.streamingAssetsPath + "/Localization/app/" + DefaultLanguageCode + ".xml";
				LoadLanguage(selectedLanguageFilePath, defaultLanguageFilePath);
			}
		}
		get
		{
			return selectedLanguageName;
		}
	}

	private void LoadLanguage(string selectedLanguageFilePath, string defaultLanguageFilePath)
	{
		var defaultLanguageName = selectedLanguageName;

		// LoadXMLDocument clears CurrentLocalizedTexts on every call, so a failed load leaves the
		// dictionary empty.
		XmlDocument xmlDocument = LoadXMLDocument(selectedLanguageFilePath);

		if (xmlDocument == null)
		{
			Debug.Log("Failed to load " + selectedLanguageFilePath + " Loading default");
            defaultLanguageName = DefaultLanguageName;
            xmlDocument = LoadXMLDocument(defaultLanguageFilePath);
			if (xmlDocument == null)
			{
			    Debug.Log("failed to load default path " + defaultLanguageFilePath);
			}
		}

		// With a null document nothing is parsed and the event still fires, so listeners then
		// receive the not-found strings from GetLocalizedText.
		ParseXML(xmlDocument);

		// Trigger the updates. 
		if (OnLanguageChanged != null)
		{
			OnLanguageChanged();
		}

	}

    public string SelectedISOLanguageCode
    {
        get
        {
            foreach (LanguageNameCodePair languageNameCodePair in Languages)
            {
                if (languageNameCodePair.LanguageName == SelectedLanguageName)
                {
                    return languageNameCodePair.ISOLanguageCode;
                }
            }
            return DefaultISOLanguageCode;
        }
    }

    public string DefaultLanguageName
    {
        // Empty when Languages is null or empty; otherwise the entry at defaultLanguageIndex.
        get { return Languages != null && Languages.Length > 0 ? Languages[defaultLanguageIndex].LanguageName : string.Empty; }
    }

    public string DefaultLanguageCode
    {
        get { return Languages != null && Languages.Length > 0 ? Languages[defaultLanguageIndex].LanguageCode : string.Empty; }
    }

    public string DefaultISOLanguageCode
    {
        get { return Languages != null && Languages.Length > 0 ? Languages[defaultLanguageIndex].ISOLanguageCode : string.Empty; }
    }

    public void SetSelectedLanguage(string languageSelected, string languageCodeSelected)
    {
        // Saved to prefs before the setter runs, so Start on a later run restores this choice
        // without consulting the system language.
        PlayerPrefs.SetString("LanguageName", languageSelected);
        PlayerPrefs.SetString("LanguageCode", languageCodeSelected);
        SelectedLanguageName = languageSelected;
    }
    
    public string GetTeacherGuideAbsolutePathWithPrefix()
    {
        string teacherGuideFolderName = "full/";
        string teacherGuidesPath = Application.streamingAssetsPath + "/TeacherGuides/" + teacherGuideFolderName;

        // Uses the selected language's ISO code; if that PDF is missing, the default language's
        // path is returned without checking that it exists.
        var teacherGuideFilePath = teacherGuidesPath + "TeacherGuide-" + Instance.SelectedISOLanguageCode + ".pdf";
        if (File.Exists(teacherGuideFilePath))
        {
            return PrefixManager.GetCurrentFilePrefix() + teacherGuideFilePath;
        }

        teacherGuideFilePath = teacherGuidesPath + "TeacherGuide-" + Instance.DefaultISOLanguageCode + ".pdf";
        return PrefixManager.GetCurrentFilePrefix() + teacherGuideFilePath;
    }

    public struct LocalizedString
    {
        public LocalizedString(string value, bool leftToRight)
        {
            this.Value = value;
            this.LeftToRight = leftToRight;
        }

        public string Value;
        public bool LeftToRight;
    }

    /// <summary>
    /// Keyed by the element name of each child of the strings node, for example an element Title
    /// gives key "Title".
    /// </summary>
    private Dictionary<string, LocalizedString> CurrentLocalizedTexts = new Dictionary<string, LocalizedString>();
    private Dictionary<BackendPolicyType, string> CurrentBackendURLs = new Dictionary<BackendPolicyType, string>();

    public enum BackendPolicyType
    {
        Cookie,
        Privacy
    }

    /// <summary>
    /// returns the policy URL, empty string if not found.
    /// </summary>
    /// <returns>The policy URL.</returns>
    /// <param name="type">Type.</param>
    public string GetPolicyURLFromBackend(BackendPolicyType type)
    {
        // Returns an empty string for a type that was never stored.
        return CurrentBackendURLs.ContainsKey(type) ? CurrentBackendURLs[type] : string.Empty;
    }

    public void AddPolicyURLFromBackend(BackendPolicyType type,string text)
    {
        // Storing again for the same type replaces the URL instead of adding a second entry.
        if (CurrentBackendURLs.ContainsKey(type))
        {
            CurrentBackendURLs[type] = text;
        }
        else
        {
            CurrentBackendURLs.Add(type, text);
        }

        // Trigger the updates.
        if (OnLanguageChanged != null)
        {
            // Fired here too, so text listeners refresh when a URL arrives, not only on a language
            // change.
            OnLanguageChanged();
        }
    }

    /// <summary>
    /// if the ID was not found in the Dictionary it will return
    /// "LOCALIZATION_ID_NOT_FOUND_" + language name + "_" + ID
    /// </summary>
    /// <param name="localizedStringID">Localized string ID.</param>
    public LocalizedString GetLocalizedText(string localizedStringID)
	{
		if (CurrentLocalizedTexts.ContainsKey(localizedStringID))
		{
			return CurrentLocalizedTexts[localizedStringID];
		}

		// Example: with name English and ID Title the text is
		// "LOCALIZATION_ID_NOT_FOUND_English_Title", marked left to right.
		return new LocalizedString("LOCALIZATION_ID_NOT_FOUND_" + SelectedLanguageName + "_"  + localizedStringID,true);
	}

    /// <summary>
    /// Get the language based on the Language name, returns
    /// the default LanguageName if didn't find the unity language.
    /// </summary>
    /// <returns>The initial language based on system language.</returns>
    private string GetInitialLanguageBasedOnSystemLanguage(string unityLanguageName)
	{
        // Only entries flagged Released match; the argument is the system language enum's name
        // compared to UnityLanguageName, and the first match wins.
        foreach (var language in Languages)
        {
            if (language.Released && language.UnityLanguageName == unityLanguageName)
            {
                return language.LanguageName;
            }
        }

        return DefaultLanguageName;
	}

	/// <summary>
	/// Load the xml document from a filePath, returns null if the file
	/// does not exist.
	/// </summary>
	/// <returns>The XML document.</returns>
	/// <param name="filePath">File path.</param>
	private XmlDocument LoadXMLDocument(string filePath)
	{
		// The dictionary is emptied before the file is even checked, so each load starts from
		// nothing.
		CurrentLocalizedTexts.Clear();

		XmlDocument xmlDocument = new XmlDocument();

		if (IOUtil.File.Exists(filePath))
		{
			// XmlDocument.Load throws on malformed XML; that exception is not caught here.
			xmlDocument.Load(filePath);
		}
		else
		{
			return null;
		}

		return xmlDocument;
	}

	/// <summary>
	/// Parse the current xml document and saves it in the Dictionary.
	/// </summary>
	/// <param name="xmlDocument">Xml document.</param>
	private void ParseXML(XmlDocument xmlDocument)
	{
		if (xmlDocument != null)
		{
			// Only top-level nodes named strings are read; a repeated element name overwrites the
			// earlier value, and each value passes through the Arabic check.
			foreach (XmlNode node in xmlDocument.ChildNodes)
			{
				if (node.Name == "strings")
				{
					foreach (XmlNode stringNode in node)
					{
                        CurrentLocalizedTexts[stringNode.Name] = CompensateLeftToRight(stringNode.InnerText);
					}
				}
			}
		}
	}

	void Awake()
	{
		// Unity's object truth test: a live instance already exists, so this copy and its
		// GameObject are destroyed.
		if (Instance)
		{
			Destroy (this);
			DestroyImmediate (this.gameObject);
		}
		else
		{
			Instance = this;

            foreach (var item in Languages)
            {
                // Names are rewritten in place, so every later comparison against LanguageName
                // uses the reshaped form, and names passed to SetSelectedLanguage must match it.
                item.LanguageName = CompensateLeftToRight(item.LanguageName).Value;
            }
		}
	}

	void Start()
	{
        string languageName = PlayerPrefs.GetString("LanguageName", string.Empty);
        string languageCode = PlayerPrefs.GetString("LanguageCode", string.Empty);

        // If either pref is missing, the stored name is discarded and the system language decides.
        if (languageName == string.Empty || languageCode == string.Empty)
        {
            languageName = GetInitialLanguageBasedOnSystemLanguage(Application.systemLanguage.ToString());
        }

        // First assignment of the selection, which performs the initial load and raises
        // OnLanguageChanged.
        SelectedLanguageName = languageName;

        bool doesFileExist = false;
        // Checks every configured language's full guide and logs an error for each missing PDF;
        // nothing else depends on the result.
        foreach (LanguageNameCodePair pair in Languages)
        {
            var filePath = Application.streamingAssetsPath + "/TeacherGuides/full/TeacherGuide-" + pair.ISOLanguageCode + ".pdf";
            doesFileExist = File.Exists(filePath);
            if (!doesFileExist)
            {
                Debug.LogError("Missing Full Teacher Guide for LanguageCode " + pair.ISOLanguageCode + " for language " + pair.LanguageName);
            }
        }

        // Logs the chosen name and the raw device language, which may differ when prefs overrode
        // the system choice.
        AnalyticsLogger.Instance.LogApplicationEvent("Application Language: " + languageName);
        AnalyticsLogger.Instance.LogApplicationEvent("Device Language: " + Application.systemLanguage);
    }
}
