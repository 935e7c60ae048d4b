using Managers;
using UnityEngine;

/// <summary>
/// Attach to the Text the actual version.
/// Also, the Text Localizer should be bound so the version gets udpated each time the localization changes.
/// </summary>
public class TextVersionAppender : MonoBehaviour {

    public TextLocalizer TextLocalizer;

	void Awake () {
		if (TextLocalizer)
        {
            TextLocalizer.OnUpdatedText += AppendVersion;
        }
	}

    public void AppendVersion()
    {
        if (TextLocalizer && TextLocalizer.Text)
        {
            TextLocalizer.Text.text += " " + AppManager.Instance.Version;
        }
    }

    void OnDestroy()
    {
        if (TextLocalizer)
        {
            TextLocalizer.OnUpdatedText -= AppendVersion;
        }
    }
}
