/*
 * Button holding label, button and background references; Init sets label text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageButton : MonoBehaviour {
	public Text Text;
	public Button Button;
	public Image Background;
	
	public void Init(string nameToSet)
	{
		Text.text = nameToSet;
	}
}
