// The start: what the engine's two scenes and their prefabs would hold, made in code. The load scene
// (sprites, language, splash screen, killswitch, LoadManager) comes first; LoadManager then loads
// "MainScene". Each object gets the prefabs and inspector values the code reads; the stand-in gives
// every other serialized engine-object field a fresh child object, as the editor's wiring would.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Managers;
using UI;
using UI.Lobby;
using Content;
using ZenvaRio;
using BTKeyboardDetection;

public static class Start
{
	public static void Main (string[] args)
	{
		Boot ();
		EngineLoop.Run ();
	}

	/// <summary>Loads the first scene; LoadManager loads "MainScene" from it.</summary>
	public static void Boot ()
	{
		// The desktop the program is built for always has the user's Documents and Pictures folders.
		string home = Environment.GetFolderPath (Environment.SpecialFolder.UserProfile);
		Directory.CreateDirectory (Path.Combine (home, "Documents"));
		Directory.CreateDirectory (Path.Combine (home, "Pictures"));
		EngineLoop.Reset ();
		RegisterResources ();
		Application.RegisterScene ("MainScene", MainScene);
		EngineLoop.LoadScene (LoadScene);
	}

	static T Make<T> (string name, Transform parent = null) where T : Component
	{
		var go = new GameObject (name, typeof (RectTransform));
		if (parent != null) go.transform.SetParent (parent, false);
		return go.AddComponent<T> ();
	}

	static GameObject Prefab (string name, params Type[] components)
	{
		return EngineLoop.Asset (() => new GameObject (name, new[] { typeof (RectTransform) }.Concat (components).ToArray ()));
	}

	/// <summary>A prefab whose root holds T; <paramref name="setup"/> sets what the editor's wiring does not.</summary>
	static GameObject Prefab<T> (Action<T> setup, params Type[] more) where T : Component
	{
		return EngineLoop.Asset (() => {
			GameObject prefab = Prefab (typeof (T).Name, new[] { typeof (T) }.Concat (more).ToArray ());
			setup (prefab.GetComponent<T> ());
			return prefab;
		});
	}

	static T[] Children<T> (Transform parent, string name, int count) where T : Component
	{
		return Enumerable.Range (0, count).Select (i => Make<T> (name + i, parent)).ToArray ();
	}

	/// <summary>The sprite sheets: a blank sprite for each name in Resources/SpriteManager/SpriteNames.txt.</summary>
	static void RegisterResources ()
	{
		string[] names = File.ReadAllLines (Path.Combine (Application.dataPath, "Resources", "SpriteManager", "SpriteNames.txt"))
			.Where (n => n.Trim ().Length > 0).ToArray ();
		foreach (string suffix in new[] { "1X", "2X" }) {
			GameObject sheet = Prefab ("SpriteManager" + suffix, typeof (SpriteManager));
			sheet.GetComponent<SpriteManager> ().sprites = names.Select (n => BlankSprite (suffix == "2X" ? n + "@2x" : n)).ToList ();
			Resources.Register ("SpriteManager/SpriteManager" + suffix, sheet);
		}
	}

	static Sprite BlankSprite (string name)
	{
		Sprite sprite = Sprite.Create (new Texture2D (64, 64), new Rect (0, 0, 64, 64), new Vector2 (0.5f, 0.5f));
		sprite.name = name;
		return sprite;
	}

	static void LoadScene ()
	{
		var sprites = Make<ApplicationSpriteManager> ("ApplicationSpriteManager");
		sprites.SpritesGlobalGO = Make<SpriteManager> ("SpritesGlobal", sprites.transform).gameObject;
		sprites.SpritesGlobalGO.AddComponent<DisplayPaneSpriteManager> ();
		sprites.SpritesGlobalGO.AddComponent<AudioPaneSpriteManager> ();

		var language = Make<LanguageManager> ("LanguageManager");
		language.Languages = new[] {
			Language ("Danish", "Dansk", "da_dk", "da-DK"),
			Language ("German", "Deutsch", "de_de", "de-DE"),
			Language ("Spanish", "Español", "es_es", "es-ES"),
			Language ("French", "Français", "fr_fr", "fr-FR"),
			Language ("English", "English", "en_us", "en-US"),
		};
		language.defaultLanguageIndex = 4;

		Make<PrefixManager> ("PrefixManager");
		Make<Splashscreen> ("Splashscreen");

		var killswitch = Make<KillswitchManager> ("KillswitchManager");
		killswitch.Content = Make<RectTransform> ("Content", killswitch.transform).gameObject;
		killswitch.Title = Make<Text> ("Title", killswitch.Content.transform);
		killswitch.Message = Make<Text> ("Message", killswitch.Content.transform);
		killswitch.Content.SetActive (false);

		Make<LoadManager> ("LoadManager");
	}

	static TextLocalizer Localized (string name, Transform parent, string key)
	{
		var localizer = Make<TextLocalizer> (name, parent);
		localizer.LocalizerKey = key;
		localizer.Text = localizer.gameObject.AddComponent<Text> ();
		return localizer;
	}

	static LanguageNameCodePair Language (string unityName, string name, string code, string iso)
	{
		return new LanguageNameCodePair { UnityLanguageName = unityName, LanguageName = name, LanguageCode = code, ISOLanguageCode = iso, Released = true };
	}

	static void Trigger (GameObject target, EventTriggerType type, UnityEngine.Events.UnityAction<BaseEventData> call)
	{
		var entry = new EventTrigger.Entry { eventID = type };
		entry.callback.AddListener (call);
		(target.GetComponent<EventTrigger> () ?? target.AddComponent<EventTrigger> ()).triggers.Add (entry);
	}

	static void MainScene ()
	{
		var app = Make<AppManager> ("AppManager");
		app.SnapRuleManagerPrefab = Prefab ("SnapRuleManager", typeof (SnapRuleManager));
		app.ViewManagerPrefab = Prefab ("ViewManager", typeof (ViewManager));
		app.InstructionViewFactoryPrefab = Prefab ("InstructionViewFactory", typeof (Views.InstructionViewFactory));
		app.InstructionBlockViewFactoryPrefab = Prefab ("InstructionBlockViewFactory", typeof (Views.InstructionBlockViewFactory));
		app.ParameterBlockViewFactoryPrefab = Prefab ("ParameterBlockViewFactory", typeof (Views.ParameterBlockViewFactory));
		app.CommentBlockViewFactoryPrefab = Prefab ("CommentBlockViewFactory", typeof (Views.CommentBlockViewFactory));
		app.PaletteViewFactoryPrefab = Prefab<Views.PaletteViewFactory> (factory => factory.PaletteViewPrefab = Prefab ("PaletteView", typeof (Views.PaletteView), typeof (LayoutElement)));
		app.GhostViewManagerPrefab = Prefab ("GhostViewManager", typeof (GhostViewManager));
		app.DispatcherPrefab = Prefab ("Dispatcher", typeof (Execution.Dispatcher));
		app.AudioManagerPrefab = Prefab ("AudioManager", typeof (AudioManager));

		var dialogs = Make<DialogManager> ("DialogManager");
		dialogs.BaseDialogPanelPrefab = Prefab ("BaseDialogPanel", typeof (DialogPanel));
		dialogs.UpdateAppDialog = Prefab ("UpdateAppDialog", typeof (UpdateAppDialog));

		var canvas = Make<Canvas> ("Canvas");
		canvas.tag = TagManager.PaletteCanvas;
		((RectTransform)canvas.transform).sizeDelta = new Vector2 (Screen.width, Screen.height);
		Make<ScreenResolutionManager> ("ScreenResolutionManager");

		var topBar = Make<TopBar> ("TopBar", canvas.transform);
		topBar.WebViewManager = topBar.gameObject.AddComponent<WebViewManager> ();
		topBar.CaptureToolModeButtons = Children<Button> (topBar.transform, "CaptureToolModeButton", 3);
		topBar.CaptureToolButtonImages = Children<Image> (topBar.transform, "CaptureToolButtonImage", 3);
		topBar.CaptureToolButtonLayoutElements = Children<LayoutElement> (topBar.transform, "CaptureToolButtonLayout", 3);
		topBar.SDTButtonImages = Children<Image> (topBar.transform, "SDTButtonImage", 5);
		topBar.SDTButtonLayoutElements = Children<LayoutElement> (topBar.transform, "SDTButtonLayout", 5);
		topBar.SDTButtonDividers = Children<Image> (topBar.transform, "SDTButtonDivider", 4);
		topBar.TopBarButtonDividers = Children<Image> (topBar.transform, "TopBarButtonDivider", 5);
		topBar.ContentLibrarySubButtonImage = Make<Image> ("ContentLibrarySubButton", topBar.transform);
		topBar.ContentModelsSubButton1Image = Make<Image> ("ContentModelsSubButton1", topBar.transform);
		topBar.ContentModelsSubButton2Image = Make<Image> ("ContentModelsSubButton2", topBar.transform);
		foreach (Image image in new[] { topBar.ContentLibrarySubButtonImage, topBar.ContentModelsSubButton1Image, topBar.ContentModelsSubButton2Image }.Concat (topBar.SDTButtonImages))
			image.gameObject.AddComponent<ButtonSpriteSwapper> ();

		var lobby = Make<LobbyManager> ("LobbyManager", canvas.transform);
		lobby.ProjectPanels = Make<ProjectPanel> ("ProjectPanel", lobby.transform);
		lobby.ProjectPanel = lobby.ProjectPanels.gameObject;
		lobby.LobbyVideo = Make<LobbyVideo> ("LobbyVideo", lobby.transform);

		lobby.NewProject = Make<Button> ("NewProject", lobby.transform);
		Localized ("NewProjectLabel", lobby.NewProject.transform, "LobbyNewProject");

		var eula = Make<StartupManager> ("StartupManager", canvas.transform);
		eula.SubmitButton = Make<Button> ("SubmitButton", eula.transform);
		Localized ("AcceptLabel", eula.SubmitButton.transform, "StartupEulaAccept");
		Make<TextVersionAppender> ("VersionLabel", eula.transform).TextLocalizer = Localized ("VersionText", eula.transform, "AppVersion");
		Make<AppUpdateManager> ("AppUpdateManager");

		var languageButtons = Make<LobbyLanguageButtonManager> ("LanguageButtons", lobby.transform);
		languageButtons.LanguageButtonPrefab = Prefab ("LanguageButton", typeof (LanguageButton));

		var programming = Make<ProgrammingCanvas> ("ProgrammingCanvas", canvas.transform);
		programming.Canvas = canvas;
		Make<CaptureToolPane> ("CaptureToolPane", canvas.transform);
		Make<MicrophoneController> ("MicrophoneController");
		Make<SelectionHighlighter> ("SelectionHighlighter", canvas.transform);

		// The bottom panels: the palette and the connection centre with a panel for each connected hub.
		GameObject detectedDevice = Prefab<DetectedDevice> (row => {
			row.DeviceNameInput.onValueChange.AddListener (row.OnChangeValue);
			row.DeviceNameInput.onEndEdit.AddListener (row.EndEdit);
			row.DisconnectDeviceButton.onClick.AddListener (row.ConnectDisconnectButtonPressed);
			row.ConnectedCheckButton.onClick.AddListener (row.ConnectedCheckButtonPressed);
			Trigger (row.gameObject, EventTriggerType.PointerDown, row.PointerDown);
			Trigger (row.gameObject, EventTriggerType.PointerUp, row.PointerUp);
		}, typeof (LayoutElement));
		GameObject hubList = Prefab<HubDialogPanel> (list => {
			list.DetectedDevicePrefab = detectedDevice;
			list.ScrollRect.content = Make<RectTransform> ("Content", list.ScrollRect.transform);
		});
		var panels = Make<PanelContainer> ("PanelContainer", canvas.transform);
		panels.PalettePanel = Prefab<PalettePanel> (palette => palette.GetComponent<CustomScrollRect> ().content.gameObject.AddComponent<HorizontalLayoutGroup> (), typeof (CustomScrollRect));
		panels.ConnectionCenterPanel = Prefab<ConnectionCenterPanel> (center => {
			center.HubDialogContainer = Prefab<UI.Dialogs.HubDialogContainer> (dialog => dialog.HubDialogPanelPrefab = hubList);
			center.ConnectedHubPanelPrefab = Prefab<ConnectedHubPanel> (hubPanel => { });
			center.ConnectPanelButton.onClick.AddListener (center.DisplayConnectionDialog);
		});

		var hub = new GameObject ("LEGODeviceManager");
		hub.AddComponent<LEGODeviceManager> ();
		hub.AddComponent<LEGODeviceCallbacks> ();
		hub.AddComponent<LEGOServiceCallbacks> ();
		Make<DoOnMainThread> ("DoOnMainThread");
		Make<BTKeyboardDetectionManager> ("BTKeyboardDetectionManager");
	}
}
