using UnityEngine;
using System.Collections;
using static UI.Consts;
using Managers;
using System.IO;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

/// <summary>
/// The KillswitchManager is reponsible starting or blocking the Education application. When the Education application starts,
/// the KillswitchManager will poll the (Killwitch) backend for a response. The information it is interested in is
/// if the killswitch it turned on or off, if the cookie or the privacy polices has been updated or if the latest version
/// of the software is being used. The killswitch can force the application to stop if it is pushed on.
/// </summary>
public class KillswitchManager : MonoBehaviour 
{
	/// <summary>
	/// Application configuration ID for the Education applications.
	/// </summary>
	private const int APP_CONFIG_ID_FREE = 112;
	private const int APP_CONFIG_ID_FULL = 104;
	
	/// <summary>
	/// Key string in the local PlayerPrefs caching the killswitch status between sessions.
	/// </summary>
	private const string killswitchActivatedKey = "6hfsa-7fwxv-3hyds-hg5ds";

	/// <summary>
	/// Dialog title key which should be displayed when a killswitch or minimum version is activated.
	/// </summary>
	private const string dialogTitleKey = "killswitchTitle";

	/// <summary>
	/// Dialog message key which should be displayed when a killswitch is activated.
	/// </summary>
	private const string killswitchMessageKey = "killswitchMessage";

	/// <summary>
	/// Dialog message key which should be displayed when a minimum version is activated.
	/// </summary>
	private const string minimumversionMessageKey = "minimumversionMessage";

	/// <summary>
	/// Key string in the local PlayerPrefs deciding if the minimum version response is activated.
	/// </summary>
	private const string minimumVersionActivatedKey = "minimumversionActivatedKey";

	/// <summary>
	/// The base URL to the killswitch backend. This call to this URL should be made via HTTP GET, and requestion JSON 
	/// encoded response. 
	/// </summary>
	private const string baseURL = "https://service.example/go/";

	//used to know when to check for killswitch again
	private const string lifetimeKey = "287asd-8gsk2-clsD7-djf9aA";

	/// <summary>
	/// Key string in the local PlayerPrefs caching the cookie policy URL between sessions.
	/// </summary>
	private const string cookiePolicyKey = "cachedCookiePolicy";

	/// <summary>
	/// Key string in the local PlayerPrefs caching the privacy policy URL between sessions.
	/// </summary>
	private const string privacyPolicyKey = "cachedPrivacyOPolicy";

	/// <summary>
	/// Reference to the UI image in the Load scene used when starting the application.
	/// </summary>
	public Image ImageStartupLogo;	
	
	/// <summary>
	/// Reference to the UI image in the Load scene used when starting the application.
	/// </summary>
	public Image ImageStartupIconClipboard;

	/// <summary>
	/// Reference to the UI image in the Load scene used when starting the application.
	/// </summary>
	public Image ImageStartupIconLightbulb;

	/// <summary>
	/// Reference to the UI image in the Load scene used when starting the application.
	/// </summary>
	public Image ImageStartupIconAtom;

	/// <summary>
	/// Reference to the UI image in the Load scene used when starting the application.
	/// </summary>
	public Image ImageStartupIconBinocs;
	
	/// <summary>
	/// Reference to the UI text in the Load scene used when a killswitch is activated.
	/// </summary>
	public Text Title;
	
	/// <summary>
	/// Reference to the UI text in the Load scene used when a killswitch is activated.
	/// </summary>
	public Text Message;

	public GameObject Content;

	/// <summary>
	/// When the application starts, get the killswitch response from the backend.
	/// </summary>
	private void Start ()
	{
		//load the application logo through the spritemanager
		ImageStartupLogo.sprite = ApplicationSpriteManager.Instance.Load (ImageName.StartupLogo);

		//load the application logo through the spritemanager
		ImageStartupIconClipboard.sprite = ApplicationSpriteManager.Instance.Load ("watermark4");
		
		//load the application logo through the spritemanager
		ImageStartupIconLightbulb.sprite = ApplicationSpriteManager.Instance.Load ("watermark1");
		
		//load the application logo through the spritemanager
		ImageStartupIconAtom.sprite = ApplicationSpriteManager.Instance.Load ("watermark3");
		
		//load the application logo through the spritemanager
		ImageStartupIconBinocs.sprite = ApplicationSpriteManager.Instance.Load ("watermark2");

		//hide the images
		var images = GetComponentsInChildren<Image>();
		foreach (var img in images)
		{
			img.enabled = false;
		}
		
		StartCoroutine (ContactKillswitch());
	}
	
	IEnumerator ContactKillswitch ()
	{
		//Assemble the URL
		string url = string.Empty;
		
		url = baseURL + APP_CONFIG_ID_FULL + "/win7?format=json";

		
		if (!string.IsNullOrEmpty (url) ) {
			//no killswitch, block application by default
			bool killSwitchActivated = true;
			bool minVersionActivated = true;
			string privacyPolicyURL = null;
			string cookiePolicyURL = null;
			int lifetime = -1;
			WWW killswitchReponse = new WWW (url);
			
			float timer = Time.realtimeSinceStartup;
			while (!killswitchReponse.isDone) {
				yield return null;
				if (timer + 10.0f < Time.realtimeSinceStartup) {
					//try again if no anwser after 10 seconds
					StartCoroutine (ContactKillswitch ());
					yield break;
				}
			}
			
			
			bool parseSuccess = true;
			//no killswitch response received, or parsing of killswitch response failed : block application
			if (!string.IsNullOrEmpty (killswitchReponse.error)) {
				parseSuccess = false;
				
				//if the pppolicies are not in the backend, take the first language as default
				PlayerPrefs.SetString (cookiePolicyKey, "http://service.example/go/7/Cookie");
				PlayerPrefs.SetString (privacyPolicyKey, "http://service.example/go/7/Privacy");
			} else {
				try {
					//get the lifetime
					foreach (KeyValuePair<string, string> kvp in killswitchReponse.responseHeaders) {
						if (kvp.Key == "CACHE-CONTROL") {
							
							string regexSearch = Regex.Match (kvp.Value, @"\d+", RegexOptions.RightToLeft).Value;
							
							if (int.TryParse (regexSearch, out lifetime)) {
								DateTime now = DateTime.Now;
								now = now.AddSeconds (lifetime);
								PlayerPrefs.SetString (lifetimeKey, now.Ticks.ToString ());
							}
						}
					}
					
					JsonReader reader = new JsonTextReader (new StringReader (killswitchReponse.text));
					while (reader.Read()) {
						if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "killswitch") {
							reader.Read();
							string killswitch = (string)reader.Value;
							killSwitchActivated = killswitch == "1";
							PlayerPrefs.SetString (killswitchActivatedKey, killswitch);
						} else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "cookiepolicy") {
							reader.Read();
							cookiePolicyURL = (string)reader.Value;
							if (!string.IsNullOrEmpty (cookiePolicyURL)) {
								PlayerPrefs.SetString (cookiePolicyKey, cookiePolicyURL);
							}
						} else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "privacypolicy") {
							reader.Read();
							privacyPolicyURL = (string)reader.Value;
							if (!string.IsNullOrEmpty (privacyPolicyURL)) {
								PlayerPrefs.SetString (privacyPolicyKey, privacyPolicyURL);
							}
						} else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "killswitchtext") {
							reader.Read();
							string message = (string)reader.Value;
							PlayerPrefs.SetString (killswitchMessageKey, message);						
							Message.text = message;
						} else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "minimumversion") {
							reader.Read();
							string minimumVersion = (string)reader.Value;
							System.Version minVersion = new System.Version(minimumVersion);
							System.Version currentVersion = new System.Version(AppManager.Instance ? AppManager.Instance.Version : (Resources.Load("Version") as TextAsset).text);
							int result = minVersion.CompareTo(currentVersion);
							minVersionActivated = result > 0;
							PlayerPrefs.SetString (minimumVersionActivatedKey, (minVersionActivated ? "1" : "0"));
						} else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "minimumversiontext") {
							reader.Read();
							string message = (string)reader.Value;
							PlayerPrefs.SetString (minimumversionMessageKey, message);						
							Message.text = message;
						}else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "warning") {
							reader.Read();
							string message = (string)reader.Value;
							PlayerPrefs.SetString (dialogTitleKey, message);						
							Title.text = message;
						} 
					}
					reader.Close ();
				} catch (System.Exception e) {
					parseSuccess = false;

					Debug.LogError ("Expcetion happened while trying to parse backend data" + e);
				}
			}
			
			if (!parseSuccess) { 
				//if killswitch was turned on previously, value is cached locally
				if (PlayerPrefs.GetString (killswitchActivatedKey, "0") == "1") {
					killSwitchActivated = true;
					Title.text = PlayerPrefs.GetString (dialogTitleKey);
					Message.text = PlayerPrefs.GetString (killswitchMessageKey);
				} else if (PlayerPrefs.GetString (minimumVersionActivatedKey, "0") == "1") {
					minVersionActivated = true;
					Title.text = PlayerPrefs.GetString (dialogTitleKey);
					Message.text = PlayerPrefs.GetString (minimumversionMessageKey);
				} else { //go on with the cached values
					killSwitchActivated = false;
					minVersionActivated = false;
					cookiePolicyURL = PlayerPrefs.GetString (cookiePolicyKey, string.Empty);
					privacyPolicyURL = PlayerPrefs.GetString (privacyPolicyKey, string.Empty);
				}
			}
			
			if (killSwitchActivated || minVersionActivated) {
				//killswitch is active, dont load next scene	
				//show the killswitch text
				Content.SetActive (true);
				
				//show the images
				
				foreach (var img in GetComponentsInChildren<Image>())
				{
					img.enabled = true;
				}
			} else {
				if (!string.IsNullOrEmpty (cookiePolicyURL)) {
					LanguageManager.Instance.AddPolicyURLFromBackend (LanguageManager.BackendPolicyType.Cookie, cookiePolicyURL);
				}
				if (!string.IsNullOrEmpty (privacyPolicyURL)) {
					LanguageManager.Instance.AddPolicyURLFromBackend (LanguageManager.BackendPolicyType.Privacy, privacyPolicyURL);
				}

				Destroy (gameObject);
			}
		}
		
	}
}
