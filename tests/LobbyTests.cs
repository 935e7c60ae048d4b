/*
 * End-to-end tests of the project lobby. They drive the app through the test harness from a fresh
 * user, past the licence screen, and into the lobby. From there they create, save, reopen,
 * duplicate, rename and delete projects, check the info panel, the expand button, the lobby video
 * and exit, and check that pausing or quitting from the canvas saves. Each test rebuilds its own
 * state through InLobby and, where needed, NewProject, and then asserts on the manager singletons
 * and on the files the persister writes. InLobby and NewProject are public so the media tests can
 * reach a canvas the same way.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Managers;
using Model.Project;
using UI.Lobby;
using Views;
using Xunit;

/// <summary>The lobby of saved projects: new, open, save, delete, duplicate, rename, the info panel and the video.</summary>
public class LobbyTests
{
	/// <summary>A new user past the licence, in the lobby.</summary>
	public static void InLobby ()
	{
		// Starts from an empty user profile so no earlier test's projects or accepted licence
		// carry over.
		Harness.FreshUser ();
		Harness.Start ();
		// Accepting the licence is what moves the app from startup into the lobby; the following
		// frames let that switch finish before callers touch the lobby.
		Harness.Click (Harness.Find<StartupManager> ().SubmitButton);
		Harness.Frames (3);
	}

	public static void NewProject ()
	{
		// Expects to be called from the lobby; the five frames let the canvas load before a caller
		// drags blocks onto it.
		Harness.Click (LobbyManager.Instance.NewProject);
		Harness.Frames (5);
	}

	[Fact]
	public void ANewProjectOpensOnTheCanvasAndIsSavedWhenGoingBackToTheLobby ()
	{
		InLobby ();
		NewProject ();
		Assert.Equal (ApplicationMode.Programming, AppManager.Instance.ApplicationMode);
		// One block is enough to make the saved canvas JSON contain an "InstructionType" key,
		// which the assertions below look for.
		var start = CanvasTests.DragOut<InstructionBlockView> ("Start", new Vector2 (400, 700));
		// The ID must be read while the project is open, because it is the key for the project
		// file and preview paths checked after returning to the lobby.
		System.Guid id = AppManager.Instance.CurrentProjectID;

		Harness.Click (TopBar.Instance.GotoLobbyImage);
		Harness.Frames (10);
		Assert.Equal (ApplicationMode.Lobby, AppManager.Instance.ApplicationMode);
		Project saved = PersisterUtilities.LoadProjectFile (id);
		// A fresh user's first project gets the default name with the suffix "1".
		Assert.Equal (UI.Consts.DefaultProjectName + "1", saved.Name);
		Assert.Contains ("\"InstructionType\"", saved.CanvasJson);
		Assert.True (File.Exists (PersisterUtilities.GetProjectCanvasLobbyPreviewPath (id)));
		// Exactly one tile proves that going back saved the project once rather than adding a
		// second entry.
		Assert.Single (Object.FindObjectsOfType<LobbyProject> ());
	}

	/// <summary>
	/// Single throws unless exactly one tile has the name, so a missing or duplicated tile fails
	/// the calling test here.
	/// </summary>
	static LobbyProject Tile (string name) { return Object.FindObjectsOfType<LobbyProject> ().Single (t => t.Name == name); }

	/// <summary>
	/// Sends pointer down, waits 70 frames and sends pointer up on the same object, holding long
	/// enough to count as a long press; the test below shows it revealing a tile's duplicate and
	/// close buttons and opening a title for editing.
	/// </summary>
	static void LongPress (GameObject target)
	{
		ExecuteEvents.Execute (target, new PointerEventData (EventSystem.current), ExecuteEvents.pointerDownHandler);
		Harness.Frames (70);
		ExecuteEvents.Execute (target, new PointerEventData (EventSystem.current), ExecuteEvents.pointerUpHandler);
	}

	[Fact]
	public void OpeningASavedProjectRebuildsItsCanvas ()
	{
		InLobby ();
		NewProject ();
		// Builds Start, MotorOnFor and Light, then sets a parameter and port on the motor so that
		// reopening must restore non-default values.
		var strip = ProgramTests.Strip (new Vector2 (300, 800), "Start", "MotorOnFor", "Light");
		strip[1].Instruction.Parameter.Value = "4";
		strip[1].Instruction.Port = new Hardware.HardwarePort (Hardware.HardwarePort.HardwarePortHub.One, Hardware.HardwarePort.HardwarePortHubConnectorSide.Right);
		var loop = CanvasTests.DragOut<LoopBlockView> ("Repeat", new Vector2 (1600, 900));
		// Snapping the loop onto Light's right attach point makes it the instruction after Light,
		// which is why the reload check reaches it as motor.NextInstruction.NextInstruction.
		CanvasSnapTests.Move (loop, strip[2].RightAttachPoint.position);
		var inside = CanvasTests.DragOut<InstructionBlockView> ("PlaySound", new Vector2 (1600, 900));
		CanvasSnapTests.Move (inside, loop.InnerAttachPoint.position);
		var comment = CanvasTests.DragOut<CommentBlockView> ("CommentBlock", new Vector2 (900, 400));
		comment.InputField.text = "hello";
		System.Guid id = AppManager.Instance.CurrentProjectID;
		Harness.Click (TopBar.Instance.GotoLobbyImage);
		Harness.Frames (10);
		// With the canvas gone, every block found after reopening must come from the saved file.
		Assert.Empty (Object.FindObjectsOfType<InstructionBlockView> ());
		// A sound recorded by an older version, its samples in that version's binary format.
		float[] samples = Enumerable.Repeat (0.25f, 3000).ToArray ();
		// The JSON file holds only the clip's metadata, while the samples go to the separate data
		// file written next.
		PersisterUtilities.WriteToJsonFile (PersisterUtilities.GetUserClipPathForProjectID (id), new SerializedUserClip { Frequency = 1000, Channels = 1, ClipEndTime = 3 });
		using (var file = File.Create (PersisterUtilities.GetUserClipDataPathForProjectID (id)))
			new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ().Serialize (file, samples);

		// Tapping the project's tile opens it, which loads both the canvas and the user clip
		// written above.
		Harness.Tap (Object.FindObjectOfType<LobbyProjectButton> ().gameObject);
		Harness.Frames (10);
		Assert.Equal (ApplicationMode.Programming, AppManager.Instance.ApplicationMode);
		var start = Object.FindObjectsOfType<InstructionBlockView> ().Single (b => b.Instruction.InstructionTypeDefinition.InstructionType == Model.InstructionType.Start);
		var motor = (Model.Instruction)start.Instruction.NextInstruction;
		Assert.Equal (Model.InstructionType.MotorOnFor, motor.InstructionTypeDefinition.InstructionType);
		Assert.Equal ("4", motor.Parameter.Value);
		Assert.Equal (Hardware.HardwarePort.HardwarePortHubConnectorSide.Right, motor.Port.ConnectorSide);
		// Motor, then Light, then the loop: two NextInstruction steps from the motor reach the
		// Repeat block.
		var repeat = (Model.LoopInstruction)motor.NextInstruction.NextInstruction;
		Assert.Equal (Model.InstructionType.PlaySound, repeat.LeftMostInstructionInsideLoop.InstructionTypeDefinition.InstructionType);
		Assert.Equal ("hello", Object.FindObjectOfType<CommentBlockView> ().Text.text);
		var heard = new float[3000];
		UI.MicrophoneController.Instance.recordingAudioSource.clip.GetData (heard, 0);
		// The reopened clip must return exactly the 3000 samples of 0.25 that were serialized, so
		// the old binary sample format is still read.
		Assert.Equal (samples, heard);
	}

	[Fact]
	public void TilesListTheReadableProjectsAndAreDuplicatedRenamedAndDeleted ()
	{
		InLobby ();
		NewProject ();
		Harness.Click (TopBar.Instance.GotoLobbyImage);
		Harness.Frames (10);
		// A file in the project folder that does not parse, and a second file outside that folder.
		string broken = Path.Combine (PersisterUtilities.ApplicationProjectSavePath (), "broken.proj");
		File.WriteAllText (broken, "not a project");
		string old = Path.Combine (Application.persistentDataPath, "old.proj");
		File.WriteAllText (old, "not read by this version");
		// Restarting makes the lobby rescan its folder: the unreadable project is deleted and gets
		// no tile, while the file in the persistent data root is left untouched.
		Harness.Start ();
		Assert.Single (Object.FindObjectsOfType<LobbyProject> ());
		Assert.False (File.Exists (broken));
		Assert.True (File.Exists (old));

		LobbyProject original = Tile (UI.Consts.DefaultProjectName + "1");
		LobbyProjectButton button = original.GetComponentInChildren<LobbyProjectButton> ();
		// The duplicate button stays hidden until the tile is long-pressed.
		Assert.False (button.ButtonDuplicate.gameObject.activeSelf);
		// A media file is placed in the project's data directory so the duplicate can be checked
		// for copying that directory's contents.
		string media = Path.Combine (PersisterUtilities.GetProjectDataDirectoryPath (original.ProjectID), "media");
		Directory.CreateDirectory (media);
		File.WriteAllText (Path.Combine (media, "photo.png"), "png");
		LongPress (button.gameObject);
		Harness.Click (button.ButtonDuplicate);
		Harness.Frames (2);
		// The copy's name is the original's name with "-1" appended.
		LobbyProject copy = Tile (UI.Consts.DefaultProjectName + "1-1");
		// The panel order is the New Project button, then the copy, then the original, so a
		// duplicate is inserted ahead of its source.
		Assert.Equal (new[] { LobbyManager.Instance.NewProject.gameObject, copy.gameObject, original.gameObject }, LobbyManager.Instance.ProjectPanelContent.transform.Cast<Transform> ().Select (t => t.gameObject));
		Assert.True (File.Exists (PersisterUtilities.GetProjectFilePath (copy.ProjectID)));
		Assert.True (File.Exists (PersisterUtilities.GetProjectCanvasLobbyPreviewPath (copy.ProjectID)));
		Assert.Equal ("png", File.ReadAllText (Path.Combine (PersisterUtilities.GetProjectDataDirectoryPath (copy.ProjectID), "media", "photo.png")));

		// A long press on the title opens it for editing; the typed name is written straight to
		// the copy's project file.
		LongPress (copy.Title.gameObject);
		Harness.Type (copy.Title.TitleInput, "Rover");
		Assert.Equal ("Rover", PersisterUtilities.LoadProjectFile (copy.ProjectID).Name);

		LongPress (button.gameObject);
		// The close button on a long-pressed tile deletes that project.
		Harness.Click (button.ButtonClose);
		Harness.Frames (2);
		Assert.False (File.Exists (PersisterUtilities.GetProjectFilePath (original.ProjectID)));
		// Deletion removes both the project file and the directory named by the save path joined
		// directly to the ID.
		Assert.False (Directory.Exists (PersisterUtilities.ApplicationProjectSavePath () + original.ProjectID));
		// Only the renamed copy remains, showing that deleting the original left the duplicate's
		// files alone.
		Assert.Equal (new[] { "Rover" }, Object.FindObjectsOfType<LobbyProject> ().Select (t => t.Name));
	}

	[Fact]
	public void TheInfoPanelGuideLinksVideoAndExitDoTheirActions ()
	{
		InLobby ();
		Assert.False (LobbyManager.Instance.InfoPanelRectTransform.gameObject.activeSelf);
		// The info panel animates open; the 40 frames give the animation time to finish before its
		// active state is checked.
		Harness.Click (LobbyManager.Instance.ImageInfoButton);
		Harness.Frames (40);
		Assert.True (LobbyManager.Instance.InfoPanelRectTransform.gameObject.activeSelf);
		Harness.Click (LobbyManager.Instance.InfoPageButtons[0].transform);
		// The first info button opens the English teacher guide PDF from streaming assets in the
		// shell, which the harness records as a log line.
		Assert.True (Harness.Logged ("Opened in the shell: " + Application.streamingAssetsPath + "/TeacherGuides/full/TeacherGuide-en-US.pdf"));
		// The privacy link comes from a URL registered as if the backend had sent it, so the
		// second button has an address to open.
		LanguageManager.Instance.AddPolicyURLFromBackend (LanguageManager.BackendPolicyType.Privacy, "http://127.0.0.1/privacy");
		Harness.Click (LobbyManager.Instance.InfoPageButtons[1].transform);
		Assert.True (Harness.Logged ("OpenURL: http://127.0.0.1/privacy"));
		// Clicking a page button turns its text blue and leaves the others dark gray.
		Assert.Equal (UI.Consts.BlueTextColor, LobbyManager.Instance.InfoPageTexts[1].color);
		Assert.Equal (UI.Consts.DarkGrayTextColor, LobbyManager.Instance.InfoPageTexts[0].color);
		Harness.Click (LobbyManager.Instance.ImageInfoButton);
		Harness.Frames (40);
		Assert.False (LobbyManager.Instance.InfoPanelRectTransform.gameObject.activeSelf);
		Harness.Click (LobbyManager.Instance.ExpandButton);
		Harness.Frames (40);
		// Expanding grows the project panel and moves the video; these are the sizes and positions
		// the layout takes after 40 frames.
		Assert.Equal (-90, LobbyManager.Instance.ProjectPanelRectTransform.sizeDelta.y);
		Assert.Equal (-400, ((RectTransform)LobbyManager.Instance.LobbyVideo.transform).anchoredPosition.y);

		Harness.Click (LobbyManager.Instance.LobbyVideo.ButtonPlay);
		Assert.True (AppManager.Instance.PlayingMovieThroughPlugin ());
		Assert.True (Harness.Logged ("Movie playing: " + Application.streamingAssetsPath + "/lobby_video.avi"));
		// Any left mouse press while the movie plays should stop it; after two frames the movie
		// component is gone from the app manager.
		Event.Enqueue (new Event { type = EventType.MouseDown, button = 0, mousePosition = new Vector2 (960, 540) });
		Harness.Frames (2);
		Assert.Null (AppManager.Instance.GetComponent<AVProWindowsMediaMovie> ());

		Harness.Click (LobbyManager.Instance.ImageExitButton);
		// The exit button asks the engine to quit.
		Assert.True (EngineLoop.QuitRequested);
	}

	[Fact]
	public void PausingOrQuittingOnTheCanvasSavesTheProject ()
	{
		InLobby ();
		NewProject ();
		CanvasTests.DragOut<InstructionBlockView> ("Start", new Vector2 (400, 700));
		System.Guid id = AppManager.Instance.CurrentProjectID;
		// A pause notice saves the open project without leaving the canvas.
		EngineLoop.Broadcast ("OnApplicationPause", true);
		Harness.Frames (10);
		Assert.Equal (ApplicationMode.Programming, AppManager.Instance.ApplicationMode);
		Assert.Contains ("\"InstructionType\"", PersisterUtilities.LoadProjectFile (id).CanvasJson);
		EngineLoop.Broadcast ("OnApplicationPause", false);
		CanvasTests.DragOut<InstructionBlockView> ("MotorOff", new Vector2 (800, 500));
		// Quitting from the canvas is held back at first (QuitRequested stays false) until the
		// project is saved and the app is back in the lobby, which RunFor waits up to three
		// seconds for.
		Application.Quit ();
		Assert.False (EngineLoop.QuitRequested);
		Assert.True (Harness.RunFor (3, () => EngineLoop.QuitRequested));
		Assert.Equal (ApplicationMode.Lobby, AppManager.Instance.ApplicationMode);
		// Counts key occurrences: two blocks give the JSON three pieces when split on
		// "\"InstructionType\"", so 3 - 1 = 2, proving the block added after the pause was also
		// saved.
		Assert.Equal (2, PersisterUtilities.LoadProjectFile (id).CanvasJson.Split ("\"InstructionType\"").Length - 1);
	}
}
