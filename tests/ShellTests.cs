using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Managers;
using Xunit;

public class ShellTests
{
	[Fact]
	public void StartShowsTheEulaThenTheLobbyOnceAccepted ()
	{
		Harness.FreshUser ();
		Harness.Start ();
		Assert.Equal (ApplicationMode.Startup, AppManager.Instance.ApplicationMode);
		Assert.NotNull (TopBar.Instance);
		Assert.True (Harness.Logged ("Arrived at: Golden Code"));
		StartupManager eula = Harness.Find<StartupManager> ();
		Assert.NotNull (eula);

		eula.OnSubmitButton ();
		Harness.Frames (2);
		Assert.Equal (ApplicationMode.Lobby, AppManager.Instance.ApplicationMode);
		Assert.True (LobbyManager.Instance.gameObject.activeInHierarchy);
		Assert.False (Harness.Find<StartupManager> ());

		Harness.Start ();
		Assert.Equal (ApplicationMode.Lobby, AppManager.Instance.ApplicationMode);
		Assert.False (Harness.Find<StartupManager> ());
	}
}
