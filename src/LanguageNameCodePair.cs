/*
 * Serializable record giving one language's names and codes, and whether the game is released in
 * it.
 */
using UnityEngine;

[System.Serializable]
public class LanguageNameCodePair {

	public string UnityLanguageName;
	
	public string LanguageName;
	
	public string LanguageCode; // e.g. "en_us", "en_au"...

	public string ISOLanguageCode; // e.g. "en-US", "en-AU"...  ISO style notation
	
	public bool Released = true;  // this game is released in this language.

}
