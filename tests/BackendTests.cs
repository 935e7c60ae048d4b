/*
 * Each test boots the program against a local BackendServer whose replies come from a backend.json
 * in a fresh home folder, and WWW_HOST_MAP points the program's requests at that server. Serve
 * rewrites the file before a start. StartAndReply holds the server's replies until the killswitch
 * overlay has been found, then waits until the overlay is either shown or destroyed. The tests
 * then read the overlay's texts, the policy links, the cached decision once the server is out of
 * reach, and the update dialog in the lobby.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Managers;
using UI;
using Xunit;

/// <summary>The start's killswitch and update checks, against the replacement services on this machine.</summary>
public class BackendTests : IDisposable
{
	readonly BackendServer server;
	readonly string settings;

	public BackendTests ()
	{
		// xUnit builds a new instance for each test, so every test gets its own home folder and
		// settings file.
		string home = Harness.FreshUser ();
		settings = Path.Combine (home, "backend.json");
		server = new BackendServer (settings);
		Environment.SetEnvironmentVariable ("WWW_HOST_MAP", server.HostMap);
	}

	public void Dispose () { server.Dispose (); }

	/// <summary>
	/// Both arguments are raw JSON spliced in without escaping, so callers pass object text; the
	/// default update reply has PatchLevel 1.4.2.
	/// </summary>
	void Serve (string killswitch, string update = "{\"PatchLevel\": \"1.4.2\", \"Url\": \"http://127.0.0.1/download\"}")
	{
		File.WriteAllText (settings, "{\"killswitch\": " + killswitch + ", \"update\": " + update + "}");
	}

	/// <summary>Starts with the replies held until the main scene is up, then lets them through.</summary>
	KillswitchManager StartAndReply ()
	{
		// Holding replies until after Find keeps a reply from arriving before the overlay has been
		// looked up.
		server.Replying.Reset ();
		Harness.Start ();
		KillswitchManager killswitch = Harness.Find<KillswitchManager> ();
		server.Replying.Set ();
		// The condition uses Unity's object truth test, so a destroyed overlay ends the wait just
		// as a shown one does.
		EngineLoop.RunUntil (() => !killswitch || killswitch.Content.activeSelf);
		Harness.Frames (2);
		return killswitch;
	}

	/// <summary>
	/// The two cases block in different ways: killswitch "1" shows killswitchtext, while killswitch
	/// "0" with minimumversion 9.0.0 shows minimumversiontext; warning supplies the title in both.
	/// </summary>
	[Theory]
	[InlineData ("\"killswitch\": \"1\", \"killswitchtext\": \"Switched off\", \"minimumversion\": \"1.0.0\"", "Switched off")]
	[InlineData ("\"killswitch\": \"0\", \"minimumversion\": \"9.0.0\", \"minimumversiontext\": \"Too old\"", "Too old")]
	public void ABlockingReplyKeepsTheOverlayUpWithItsTexts (string reply, string expected)
	{
		Serve ("{\"warning\": \"Notice\", " + reply + "}");
		KillswitchManager overlay = StartAndReply ();
		Assert.True (overlay);
		Assert.True (overlay.Content.activeInHierarchy);
		Assert.Equal ("Notice", overlay.Title.text);
		Assert.Equal (expected, overlay.Message.text);
	}

	[Fact]
	public void AReplyBeforeTheMainSceneStillAppliesTheMinimumVersion ()
	{
		Serve ("{\"killswitch\": \"0\", \"minimumversion\": \"2.1.0\", \"minimumversiontext\": \"Too old\"}");
		Harness.Start ();
		KillswitchManager overlay = Harness.Find<KillswitchManager> ();
		EngineLoop.RunUntil (() => !overlay || overlay.Content.activeSelf);
		Assert.True (overlay && overlay.Content.activeInHierarchy);
		Assert.Equal ("Too old", overlay.Message.text);
		Assert.False (Harness.Logged ("Exception"));
	}

	[Fact]
	public void AnOpenReplyHandsThePolicyLinksOnAndRemovesTheOverlay ()
	{
		Serve ("{\"killswitch\": \"0\", \"minimumversion\": \"1.4.2\", \"cookiepolicy\": \"http://127.0.0.1/cookie\", \"privacypolicy\": \"http://127.0.0.1/privacy\"}");
		// StartAndReply returns a destroyed overlay here, which Unity's truth test reads as false.
		Assert.False (StartAndReply ());
		Assert.Equal ("http://127.0.0.1/cookie", LanguageManager.Instance.GetPolicyURLFromBackend (LanguageManager.BackendPolicyType.Cookie));
		Assert.Equal ("http://127.0.0.1/privacy", LanguageManager.Instance.GetPolicyURLFromBackend (LanguageManager.BackendPolicyType.Privacy));
	}

	[Fact]
	public void WithoutAReplyTheCachedDecisionStands ()
	{
		Serve ("{\"warning\": \"Notice\", \"killswitch\": \"1\", \"killswitchtext\": \"Switched off\", \"minimumversion\": \"1.0.0\"}");
		StartAndReply ();
		// With the map cleared, the second start's requests no longer reach the server, so any
		// overlay can only come from what the first start kept.
		Environment.SetEnvironmentVariable ("WWW_HOST_MAP", null);

		KillswitchManager offline = StartAndReply ();
		Assert.True (offline && offline.Content.activeInHierarchy);
		Assert.Equal ("Switched off", offline.Message.text);
	}

	[Theory]
	[InlineData ("1.5.0", true)]
	[InlineData ("1.4.2", false)]
	public void ANewerPatchLevelOpensTheUpdateDialogInTheLobby (string patchLevel, bool shown)
	{
		PlayerPrefs.SetInt ("30dh5-sdfk23-asdf80as-2", 1);
		Serve ("{\"killswitch\": \"0\", \"minimumversion\": \"1.0.0\"}", "{\"PatchLevel\": \"" + patchLevel + "\", \"Url\": \"http://127.0.0.1/download\"}");
		Harness.Start ();
		EngineLoop.RunUntil (() => !Harness.Find<AppUpdateManager> ());
		Assert.Equal (ApplicationMode.Lobby, AppManager.Instance.ApplicationMode);
		UpdateAppDialog dialog = Harness.Find<UpdateAppDialog> ();
		// The cast uses Unity's truth test, so a missing dialog gives false.
		Assert.Equal (shown, (bool)dialog);
		if (!shown) return;
		Assert.True (DialogManager.instance.DialogCanvas.gameObject.activeInHierarchy);
		// A tap on the background beside the dialog must not close it, which is checked after 30
		// frames.
		Harness.TapBeside ();
		Harness.Frames (30);
		Assert.True (dialog);
		Harness.Click (dialog.transform.Find ("UpdateButton"));
		Harness.Frames (30);
		Assert.True (Harness.Logged ("OpenURL: http://127.0.0.1/download"));
		Assert.False (Harness.Find<UpdateAppDialog> ());
	}
}
