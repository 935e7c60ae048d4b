/*
 * Builds the lobby's language list. At Start it adds one button under this transform for each
 * released language in LanguageManager, names the button's GameObject after the language and marks
 * the saved selection. Clicking a button stores the language and its code in LanguageManager and
 * restyles all buttons. The marked button gets a blue background, white text and a check mark; the
 * others get a white background, dark gray text and blank padding before the name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI.Lobby
{
	public class LobbyLanguageButtonManager : MonoBehaviour
	{
		public static LobbyLanguageButtonManager Instance;
		public GameObject LanguageButtonPrefab;
		private List<LanguageButton> languageButtons = new List<LanguageButton>();

        private void Start()
        {
            Instance = this;


            // Add buttons for each language we support
            for (int i = 0; i < LanguageManager.Instance.Languages.Length; i++)
            {
                //stop adding non released languages to selection list
                if (!LanguageManager.Instance.Languages[i].Released)
                    continue;

                // Copied into locals declared inside the loop, so each click handler captures its
                // own language rather than the loop index.
                var currentLanguageName = LanguageManager.Instance.Languages[i].LanguageName;
                var currentLanguageCode = LanguageManager.Instance.Languages[i].LanguageCode;

                GameObject buttonGo = Instantiate(LanguageButtonPrefab);
                buttonGo.transform.SetParent(this.transform, false);
                buttonGo.name = currentLanguageName;
                LanguageButton button = buttonGo.GetComponent<LanguageButton>();
                button.Init(currentLanguageName);
                languageButtons.Add(button);

                button.Button.onClick.AddListener(() => OnLanguageSelected(currentLanguageName, currentLanguageCode));
            }


            // Select the selected language after loading
            SetSelectedButton(LanguageManager.Instance.SelectedLanguageName);
        }

		private void OnLanguageSelected(string languageSelected, string languageCodeSelected)
		{
			LanguageManager.Instance.SetSelectedLanguage(languageSelected, languageCodeSelected);
            SetSelectedButton(languageSelected);
		}

		private void SetSelectedButton(string buttonName)
		{

            foreach (LanguageButton button in languageButtons)
            {
                // Matching uses the component's name, which is the GameObject name set to the
                // language name when the button was created.
                button.Background.color = buttonName == button.name ? UI.Consts.LanguageSelectionBlueColor : UI.Consts.WhiteColor;
                button.Text.color = buttonName == button.name ? UI.Consts.WhiteColor : UI.Consts.DarkGrayTextColor;
                button.Text.text = (buttonName == button.name ? " ✓ " : "     ") + button.name;
            }
        }
    }
}
