/*
 * End-to-end tests of application startup and shell services. They check that a fresh start shows
 * the licence screen with the managers and the web view in place, and that accepting the licence
 * leads to the lobby and is remembered across a restart. They also check the analytics log format,
 * that choosing a language relabels the app, is stored and is sent to the page, and how missing
 * language files and missing keys fall back. Each test begins from a fresh user; calling
 * Harness.Start again restarts the app on the same user data.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Managers;
using UI;
using UI.Lobby;
using Xunit;

public class ShellTests
{
	[Fact]
	public void StartBringsTheAppUpInStartupModeWithItsManagers ()
	{
		Harness.FreshUser ();
		Harness.Start ();
		Assert.Equal (ApplicationMode.Startup, AppManager.Instance.ApplicationMode);
		Assert.NotNull (AppManager.Instance.ExecutionEngine);
		Assert.NotNull (AppManager.Instance.SnapRuleManager);
		Assert.NotNull (AppManager.Instance.LEGODeviceManager);
		Assert.NotNull (TopBar.Instance);
		Assert.EndsWith ("html_content/index.html", Harness.Find<UWKWebView> ().URL);
		// No logged exception at startup means the managers came up cleanly.
		Assert.False (Harness.Logged ("Exception"));
	}

	[Fact]
	public void AcceptingTheEulaShowsTheLobbyAndIsRemembered ()
	{
		Harness.FreshUser ();
		Harness.Start ();
		StartupManager eula = Harness.Find<StartupManager> ();
		Assert.Equal ("I accept the licence agreement", eula.SubmitButton.GetComponentInChildren<Text> ().text);

		Harness.Click (eula.SubmitButton);
		Harness.Frames (2);
		Assert.Equal (ApplicationMode.Lobby, AppManager.Instance.ApplicationMode);
		Assert.True (LobbyManager.Instance.gameObject.activeInHierarchy);
		Assert.False (Harness.Find<StartupManager> ());

		// The second start keeps the user data, so the accepted licence skips startup and goes
		// straight to the lobby.
		Harness.Start ();
		Assert.Equal (ApplicationMode.Lobby, AppManager.Instance.ApplicationMode);
		Assert.False (Harness.Find<StartupManager> ());
	}

	[Fact]
	public void AnalyticsEventsAreLoggedWithTheirKeysAndValues ()
	{
		Harness.FreshUser ();
		Harness.Start ();
		Harness.Click (Harness.Find<StartupManager> ().SubmitButton);
		Harness.Frames (1);
		Assert.True (Harness.Logged ("Arrived at: Lobby"));
		AnalyticsLogger.Instance.LogApplicationEvent ("Export", new[] { "Format", "Pages" }, new[] { "PDF", "3" });
		// Events are logged as the name, then the keys joined by commas after "Keys:", then the
		// values joined by commas after "Values:".
		Assert.True (Harness.Logged ("Export:Keys:Format,Pages:Values:PDF,3"));
	}

	[Fact]
	public void ChoosingALanguageRelabelsTheAppKeepsTheChoiceAndTellsThePage ()
	{
		Harness.FreshUser ();
		Harness.Start ();
		Harness.Click (Harness.Find<StartupManager> ().SubmitButton);
		Harness.Frames (2);
		GameObject german = Harness.Find<LobbyLanguageButtonManager> ().transform.Find ("Deutsch").gameObject;

		ExecuteEvents.Execute (german.GetComponent<LanguageButton> ().Button.gameObject, new PointerEventData (EventSystem.current), ExecuteEvents.pointerClickHandler);
		Harness.Frames (2);
		Text label = LobbyManager.Instance.NewProject.GetComponentInChildren<Text> ();
		Assert.Equal ("Neues Projekt", label.text);
		Assert.Contains (" ✓ Deutsch", german.GetComponent<LanguageButton> ().Text.text);
		// The chosen language is stored in player preferences under "LanguageName", which is why
		// it is still in force after the restart below.
		Assert.Equal ("Deutsch", PlayerPrefs.GetString ("LanguageName"));
		// The page is told of the change through a script that passes the language code.
		Assert.Contains ("unityEmitMessage('LanguageChange', 'de_de')", Harness.Find<UWKWebView> ().EvaluatedScripts);

		Harness.Start ();
		Assert.Equal ("Neues Projekt", LobbyManager.Instance.NewProject.GetComponentInChildren<Text> ().text);
	}

	[Fact]
	public void ALanguageWithoutItsFileFallsBackToTheDefaultStrings ()
	{
		Harness.FreshUser ();
		Harness.Start ();
		// Swedish has no strings file, so the visible text stays in the default language.
		LanguageManager.Instance.SetSelectedLanguage ("Svenska", "sv_se");
		Harness.Frames (1);
		Assert.Equal ("I accept the licence agreement", Harness.Find<StartupManager> ().SubmitButton.GetComponentInChildren<Text> ().text);
		// A missing key gives a marker made of a prefix, the language name and the key.
		Assert.Equal ("LOCALIZATION_ID_NOT_FOUND_Svenska_NoSuchKey", LanguageManager.Instance.GetLocalizedText ("NoSuchKey").Value);

		// A file with comments and an ID given twice: the later one holds.
		string file = Path.Combine (Application.streamingAssetsPath, "Localization", "app", "da_dk.xml"), shipped = File.ReadAllText (file);
		File.WriteAllText (file, "<strings><!-- a --><LobbyNewProject>Nyt</LobbyNewProject><!-- b --><LobbyNewProject>Nyt projekt</LobbyNewProject></strings>");
		try {
			LanguageManager.Instance.SetSelectedLanguage ("Dansk", "da_dk");
			Harness.Frames (1);
			Assert.Equal ("Nyt projekt", LanguageManager.Instance.GetLocalizedText ("LobbyNewProject").Value);
		} finally {
			File.WriteAllText (file, shipped);
		}
	}
}
