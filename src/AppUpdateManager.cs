using UnityEngine;
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Managers;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// The AppUpdateManager is responsible for checking the backend for a new version of the Education application.
/// If a new version is available an update dialog is displayed.
/// </summary>
public class AppUpdateManager : MonoBehaviour
{
	/// <summary>
	/// Dialog title key which should be displayed when an update is requested.
	/// </summary>
	private const string appUpdateTitleKey = "appUpdateTitle";
	
	/// <summary>
	/// Dialog message key which should be displayed when an update is requested.
	/// </summary>
	private const string appUpdateMessageKey = "appUpdateMessage";
	
	/// <summary>
	/// The program ID is the same for all versions of an Education application.
	/// </summary>
	private readonly string programID = "<PROGRAM_ID>";
	
	/// <summary>
	/// Current platform specifier, this is will be the specifier used for all Education applications running on a PC.
	/// </summary>
	private readonly string platformID = "win32";
	
	/// <summary>
	/// When the application starts, get the backend version number.
	/// </summary>
	private IEnumerator Start ()
	{
		//Assemble the URL
		string updateURL = "https://education.example/educationdownloads/services/update/UpdateService.svc/version/%version%/programid/%programid%/culture/%locale%/platformid/%platform%/displaylanguage/%locale%/returnformat/json";
		updateURL = updateURL.Replace ("%programid%", programID).Replace ("%locale%", LanguageManager.Instance.SelectedISOLanguageCode).Replace ("%platform%", platformID).Replace ("%version%", AppManager.Instance.Version);

		WWW appUpdateWWW = new WWW (updateURL);
		yield return appUpdateWWW;
		
		bool parseSuccess = true;
		string patchLevel = string.Empty;
		string url = string.Empty;

		if (!string.IsNullOrEmpty (appUpdateWWW.error)) {
			parseSuccess = false;
		} else {
			try {
				JsonReader reader = new JsonTextReader (new StringReader (appUpdateWWW.text));
				while (reader.Read()) {
					if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "PatchLevel") {
						reader.Read();
						patchLevel = (string)reader.Value;
					} else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Url") {
						reader.Read();
						url = (string)reader.Value;
					} 
				}
				reader.Close ();
			} catch (System.Exception e) {
				parseSuccess = false;
				Debug.LogError ("Expcetion happened while trying to parse backend data" + e);
			}
		}

		bool newerVersionAvailable = false;
		if (parseSuccess && !string.IsNullOrEmpty (patchLevel)) {
			int[] currentVersionComponents = AppManager.Instance.Version.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToInt32(s)).ToArray();
			int[] patchLevelComponents = patchLevel.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToInt32(s)).ToArray();

			bool majorLarger = patchLevelComponents[0] > currentVersionComponents[0] ; 
			bool majorEqual = patchLevelComponents[0] == currentVersionComponents[0] ; 
			bool minorLarger = patchLevelComponents[1] > currentVersionComponents[1] ; 
			bool minorEqual = patchLevelComponents[1] == currentVersionComponents[1] ; 
			bool buildLarger = patchLevelComponents[2] > currentVersionComponents[2] ;

			newerVersionAvailable = majorLarger || (majorEqual && minorLarger) || (majorEqual && minorEqual && buildLarger) ;
		}

		if(newerVersionAvailable)
		{
			Managers.DialogManager.instance.DisplayUpdateAppDialog(url);
		}
	
		yield return null;
		UnityEngine.Object.Destroy (gameObject);
	}
}
