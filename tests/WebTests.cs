using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Managers;
using Model;
using UI;
using Xunit;

/// <summary>The web content beside the canvas: the top bar's tabs and the page's messages, with the test acting as the page.</summary>
public class WebTests
{
	static UWKWebView Page { get { return Harness.Find<UWKWebView> (); } }

	static void Send (string message)
	{
		Page.MessageFromPage ("UnityMessage", new Dictionary<string, object> { { "message", message } });
		Harness.Frames (3);
	}

	static bool Ran (string script) { return Page.EvaluatedScripts.Contains (script); }

	[Fact]
	public void TheTabsShowThePagesAndASecondPressClosesThem ()
	{
		LobbyTests.InLobby ();
		LobbyTests.NewProject ();
		Harness.Frames (60);
		Assert.Equal (TopBar.TopBarGroups.ContentLibrary, TopBar.Instance.CurrentActiveSelection);
		Assert.True (Page.Visible);
		Assert.True (Ran ("window.goto('#/content-library')"));

		TopBar.Instance.OnContentLibrary ();
		Harness.Frames (60);
		Assert.Equal (TopBar.TopBarGroups.None, TopBar.Instance.CurrentActiveSelection);
		Assert.False (Page.Visible);

		TopBar.Instance.OnHelp ();
		Harness.Frames (60);
		Assert.True (Page.Visible);
		Assert.True (Ran ("window.goto('#/help')"));
		Send ("UpdateReturnURL?URL=" + System.Uri.EscapeDataString ("HELP:#/help/topic-2"));
		TopBar.Instance.OnHelp ();
		TopBar.Instance.OnContentModels ();
		Harness.Frames (60);
		TopBar.Instance.OnHelp ();
		Harness.Frames (60);
		foreach (var line in Page.EvaluatedScripts) System.Console.WriteLine ("JS " + line);
		Assert.True (Ran ("window.goto('#/help/topic-2')"));
	}
}
