/*
 * Drives the running app through Harness while the test plays the web page. Each test enters the
 * lobby and opens a new project, then clicks top bar tabs or posts page messages. Effects are
 * checked through the scripts the web view recorded in EvaluatedScripts, through log lines, or
 * through model and UI state. ResultFromPage feeds the page's asynchronous answers (saved data,
 * previews, exports) back into the app. The media-picker test sets a process environment variable
 * that the native picker reads, and resets it afterwards.
 */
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
	/// <summary>
	/// The view is looked up through Harness on each access rather than cached.
	/// </summary>
	static UWKWebView Page { get { return Harness.Find<UWKWebView> (); } }

	static void Send (string message)
	{
		// Wraps the text as the "message" entry of a UnityMessage call: an action name, then
		// query-style arguments, as in "LockedStatus?timestamp=5". The three frames let the
		// message be handled before the caller asserts.
		Page.MessageFromPage ("UnityMessage", new Dictionary<string, object> { { "message", message } });
		Harness.Frames (3);
	}

	/// <summary>
	/// This is an exact match against every script run so far, so a call with other arguments does
	/// not count.
	/// </summary>
	static bool Ran (string script) { return Page.EvaluatedScripts.Contains (script); }

	[Fact]
	public void TheTabsShowThePagesAndASecondPressClosesThem ()
	{
		LobbyTests.InLobby ();
		LobbyTests.NewProject ();
		Harness.Frames (60);
		// A new project opens with the content library tab selected and the page sent to it.
		Assert.Equal (TopBar.TopBarGroups.ContentLibrary, TopBar.Instance.CurrentActiveSelection);
		Assert.True (Page.Visible);
		Assert.True (Ran ("window.goto('#/content-library')"));

		// Pressing the selected tab again deselects it and hides the page.
		Harness.Click (TopBar.Instance.ContentLibraryButtonImage);
		Harness.Frames (60);
		Assert.Equal (TopBar.TopBarGroups.None, TopBar.Instance.CurrentActiveSelection);
		Assert.False (Page.Visible);

		Harness.Click (TopBar.Instance.HelpImage);
		Harness.Frames (60);
		Assert.True (Page.Visible);
		Assert.True (Ran ("window.goto('#/help')"));
		// The page reports that it moved to a help topic; the URL is escaped because it holds ':',
		// '#' and '/'.
		Send ("UpdateReturnURL?URL=" + System.Uri.EscapeDataString ("HELP:#/help/topic-2"));
		Harness.Click (TopBar.Instance.HelpImage);
		// The models tab's second sub-button stays hidden until the models tab itself is opened.
		Assert.False (TopBar.Instance.ContentModelsSubButton2Image.gameObject.activeInHierarchy);
		Harness.Click (TopBar.Instance.ContentModelsImage);
		Harness.Frames (60);
		Harness.Click (TopBar.Instance.ContentModelsSubButton2Image);
		Harness.Frames (3);
		Assert.True (Ran ("window.goto('#/models/programming')"));
		Harness.Click (TopBar.Instance.HelpImage);
		Harness.Frames (60);
		// Prints every recorded script, so a failure of the next assertion can be read from the
		// output.
		foreach (var line in Page.EvaluatedScripts) System.Console.WriteLine ("JS " + line);
		// Reopening Help goes to the topic the page last reported rather than the default
		// '#/help', even after visiting the models page.
		Assert.True (Ran ("window.goto('#/help/topic-2')"));
	}

	[Fact]
	public void EachPageMessageDoesItsActionAndTheNextIsRequested ()
	{
		LobbyTests.InLobby ();
		LobbyTests.NewProject ();
		Harness.Frames (60);
		Send ("FormatAdorner?State=Show");
		var format = Assert.IsType<FormatAdorner> (AdornerManager.Instance.CurrentlyShownPanel);
		Send ("UpdateButtonState?EnableButton=textsizelarge");
		// Enabling a format button turns its image dark gray.
		Assert.Equal (Consts.DarkGrayColor, format.Content.Find ("textsizelarge").GetComponent<UnityEngine.UI.Image> ().color);
		Send ("UpdateWebViewSize?Size=Half");
		Assert.Equal (Content.WebViewManager.WebViewSize.Half, TopBar.Instance.WebViewManager.CurrentWebViewSize);
		Send ("ApplicationDataPath?");
		Assert.Contains (Page.EvaluatedScripts, s => s.StartsWith ("window.setSDTPath('file:"));
		Send ("ProjectDataPath?");
		Assert.Contains (Page.EvaluatedScripts, s => s.StartsWith ("window.setProjectPath('file:"));
		Send ("LockedStatus?");
		Assert.True (Ran ("window.setLockedStatus(false)"));
		Send ("Language?Request=Current");
		Assert.True (Ran ("unityEmitMessage('LanguageChange', 'en_us')"));
		// "%20" unescapes to a space, so "Lesson%203" becomes "Lesson 3" in the logged line.
		Send ("AnalyticEvent?Entered=Lesson%203");
		Assert.True (Harness.Logged ("Arrived at: Lesson 3"));
		Send ("LobbySDTPreview?");
		Assert.True (Ran ("window.getLobbySDTPreview()"));
		Send ("Export?Type=PDF");
		Assert.True (Ran ("window.getExportPDF()"));
		Send ("GetPlatform?");
		Assert.True (Ran ("unityEmitMessage('setPlatform', 'WIN_STANDALONE')"));
		// After a handled message, the app asks the page for the next one.
		Assert.Contains ("requestNextUniWebViewMessage()", Page.EvaluatedScripts);
		// A message with no arguments, and one repeated with the same timestamp: each still asks for the next.
		Page.EvaluatedScripts.Clear ();
		Send ("GetPlatform");
		Assert.True (Ran ("unityEmitMessage('setPlatform', 'WIN_STANDALONE')"));
		Send ("LockedStatus?timestamp=5");
		Send ("LockedStatus?timestamp=5");
		// The count is exact because the list was cleared before these three messages.
		Assert.Equal (3, Page.EvaluatedScripts.Count (s => s == "requestNextUniWebViewMessage()"));
		// A video that can't be loaded leaves the next one free to play (once two seconds have passed since the last one ended).
		Harness.Frames (130);
		// The unloadable path is sent first, so the second request shows that the failure left
		// nothing marked as playing.
		Send ("PlayVideo?Path=" + System.Uri.EscapeDataString (PrefixManager.GetCurrentFilePrefix () + Application.streamingAssetsPath + "/no_such_video.avi"));
		Send ("PlayVideo?Path=" + System.Uri.EscapeDataString (PrefixManager.GetCurrentFilePrefix () + Application.streamingAssetsPath + "/lobby_video.avi"));
		Assert.True (AppManager.Instance.PlayingMovieThroughPlugin ());
		Assert.NotNull (AppManager.Instance.GetComponent<AVProWindowsMediaGUIDisplayExtension> ());
		Event.Enqueue (new Event { type = EventType.MouseDown, button = 0, mousePosition = new Vector2 (700, 200) }); // on the video, in the half-size page area
		Harness.Frames (2);
		// The click removes the movie component while the page stays visible.
		Assert.Null (AppManager.Instance.GetComponent<AVProWindowsMediaMovie> ());
		Assert.True (Page.Visible);
		// No error report was logged at any point in the test.
		Assert.False (Harness.Logged ("Logging ErrorInformation"));
	}

	[Fact]
	public void TheDocumentationToolSavesItsDataPreviewAndExports ()
	{
		LobbyTests.InLobby ();
		LobbyTests.NewProject ();
		Harness.Frames (60);
		// The project id is kept so that the saved data and preview file can be located by it.
		System.Guid id = AppManager.Instance.CurrentProjectID;
		Harness.Click (TopBar.Instance.SDTImage);
		Harness.Frames (60);
		Assert.True (Ran ("window.goto('#/documentation')"));
		Send ("LoadProject?");
		Assert.True (Ran ("window.loadProject()"));
		// Pressing add-page before the page disables the button still emits addPage, as checked
		// below.
		Harness.Click (TopBar.Instance.SDTButtonImages[1]);
		Send ("UpdateButtonState?DisableButton=addPage");
		Assert.False (TopBar.Instance.SDTButtonImages[1].GetComponent<UnityEngine.UI.Button> ().interactable);
		Harness.Click (TopBar.Instance.SDTLockToggle);
		Harness.Frames (5);
		Assert.True (Ran ("window.unityEmitMessage('addPage')"));
		Assert.True (Ran ("window.unityEmitMessage('lock')"));
		// Pressing the tool's tab again sends the page a script carrying the project id.
		Harness.Click (TopBar.Instance.SDTImage);
		Harness.Frames (120);
		Assert.Contains (Page.EvaluatedScripts, s => s.Contains (id.ToString ()));
		// Answers as the page: the "SAVEDATA_" prefix, the id and "@" mark the payload, which is
		// stored in the project file.
		UWKWebView.ResultFromPage ("SAVEDATA_" + id + "@{pages:1}");
		Assert.Equal ("{pages:1}", Model.Project.PersisterUtilities.LoadProjectFile (id).StudentDocumentationToolProject);
		Send ("LoadProject?");
		// Loading again now hands the stored data to the page.
		Assert.True (Ran ("window.loadProject({pages:1})"));

		// A blank 4x4 texture encoded at quality 75 gives real JPEG bytes to send as base64.
		string jpeg = System.Convert.ToBase64String (new Texture2D (4, 4).EncodeToJPG (75));
		// With the "PREVIEW_@" prefix the image is written as the lobby preview; the two
		// unprefixed results below are exports, and each opens its storage folder in the shell.
		UWKWebView.ResultFromPage ("PREVIEW_@data:image/jpeg;base64," + jpeg);
		Assert.True (System.IO.File.Exists (Model.Project.PersisterUtilities.GetProjectSDTLobbyPreviewPath (id)));
		UWKWebView.ResultFromPage ("data:image/jpeg;base64," + jpeg);
		// The bytes are only a PDF header, which is enough content for the export path.
		UWKWebView.ResultFromPage ("data:application/pdf;base64," + System.Convert.ToBase64String (System.Text.Encoding.ASCII.GetBytes ("%PDF-1.4")));
		Harness.Frames (5);
		Assert.True (Ran ("window.ExportDone()"));
		Assert.True (Harness.Logged ("Opened in the shell: " + Model.Project.PersisterUtilities.GetMediaStorageLocation ()));
		Assert.True (Harness.Logged ("Opened in the shell: " + Model.Project.PersisterUtilities.GetDocumentStorageLocation ()));
	}

	[Fact]
	public void TheDisplayPaneTabTogglesTheModelsModes ()
	{
		LobbyTests.InLobby ();
		LobbyTests.NewProject ();
		Harness.Frames (60);
		// A new project starts with the display pane hidden.
		Assert.False (DisplayPaneModel.Instance.IsShown);
		Harness.Click (TopBar.Instance.DisplayPaneImage);
		Harness.Frames (60);
		Assert.True (DisplayPaneModel.Instance.IsShown);
		Assert.Equal (TopBar.TopBarGroups.DisplayPane, TopBar.Instance.CurrentActiveSelection);
		// Label and background are set straight on the model; two frames later the pane's UI shows
		// them, with the background matched by sprite name.
		DisplayPaneModel.Instance.SetLabel ("Hello");
		DisplayPaneModel.Instance.SetBackground ("7");
		Harness.Frames (2);
		var pane = Harness.Find<Content.DisplayPane> ();
		Assert.Equal ("Hello", pane.Label.text);
		Assert.Equal ("7", pane.BackgroundImage.sprite.name);
	}

	/// <summary>What the user picks in the file dialog: the native picker reads the process's own environment.</summary>
	static void Pick (string file) { setenv ("FILE_PICKER_SELECTION", file, 1); }

	/// <summary>
	/// The C setenv call changes the process environment itself, and overwrite 1 replaces any
	/// earlier selection.
	/// </summary>
	[System.Runtime.InteropServices.DllImport ("libc")]
	static extern int setenv (string name, string value, int overwrite);

	[Fact]
	public void TheMediaPickerCopiesThePickedImageForThePageAndDeleteMediaRemovesIt ()
	{
		// The image to pick is written into a fresh user home, and the selection is set before the
		// app starts.
		string home = Harness.FreshUser ();
		string picked = System.IO.Path.Combine (home, "photo.jpg");
		System.IO.File.WriteAllBytes (picked, new Texture2D (4, 4).EncodeToJPG (75));
		Pick (picked);
		try {
			Harness.Start ();
			Harness.Click (Harness.Find<StartupManager> ().SubmitButton);
			Harness.Frames (3);
			LobbyTests.NewProject ();
			Harness.Frames (60);
			Send ("ShowMediaPicker?Type=Image&ElementID=picture-1");
			Harness.Frames (5);
			string script = Page.EvaluatedScripts.Single (s => s.StartsWith ("window.unityEmitMessage('imagePath','"));
			// Splitting on quotes, element 3 is the copy's path: the script reads
			// window.unityEmitMessage('imagePath','<copy>','0','picture-1').
			string copy = script.Split ('\'')[3];
			Assert.EndsWith ("','0','picture-1')", script);
			// The returned path is relative to the project save folder.
			Assert.True (System.IO.File.Exists (AppManager.Instance.CurrentProjectSavePath + copy));

			Send ("DeleteMedia?Path=" + System.Uri.EscapeDataString (copy));
			Assert.False (System.IO.File.Exists (AppManager.Instance.CurrentProjectSavePath + copy));
			// Deleting the copy leaves the user's original file in place.
			Assert.True (System.IO.File.Exists (picked));

			// With an empty selection, nothing is sent back for picture-2.
			Pick ("");
			Send ("ShowMediaPicker?Type=Image&ElementID=picture-2");
			Harness.Frames (5);
			Assert.DoesNotContain (Page.EvaluatedScripts, s => s.Contains ("picture-2"));
		} finally {
			// Clearing the selection in finally keeps it from reaching later tests in the same
			// process.
			Pick ("");
		}
	}
}
