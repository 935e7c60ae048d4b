using UnityEngine;
using Managers;

/// <summary>
/// Attach this component to any text 
///    
/// necessary to localize it via the Dictionary the type MUST be of type UnityEngine.UI.Text
/// 
/// add the key of the text in the respecitve dictionary and the localization will be
/// applied in real-time to the component.
/// 
/// </summary>
public class TextLocalizer : MonoBehaviour {

    public string LocalizerKey;

    public string FreeLocalizerKey;

    public UnityEngine.UI.Text Text;

    public delegate void OnUpdatedTextDelegate();

    public OnUpdatedTextDelegate OnUpdatedText;

	void Awake()
	{
		//add the callback to the Language manager.
		LanguageManager.Instance.OnLanguageChanged += UpdateText;
		//Skip the update event to start to fill the text as fast as possible
		UpdateText();
	}

	public void UpdateText()
	{
		if(Text)
		{
            var result = LanguageManager.Instance.GetLocalizedText(LocalizerKey);

            LanguageManager.ConfigureTextAlignment(Text, result);
            Text.text = result.Value;
        }

        if (OnUpdatedText != null)
        {
            OnUpdatedText();
        }
    }

	void OnDestroy()
	{
		LanguageManager.Instance.OnLanguageChanged -= UpdateText;
	}
}
