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
	/// <summary>
	/// Boot finishes before EngineLoop.Run is called. It registers the sprite sheets and the main
	/// scene and loads the load scene, so those objects already exist when the loop takes over.
	/// </summary>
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
		// Directory.CreateDirectory does nothing when the folder is already there, so Boot can run
		// again on the same profile. It also creates any missing parent folders.
		Directory.CreateDirectory (Path.Combine (home, "Documents"));
		Directory.CreateDirectory (Path.Combine (home, "Pictures"));
		EngineLoop.Reset ();
		RegisterResources ();
		// The MainScene method itself is registered, not its result, so none of the main scene's
		// objects or prefabs exist until the scene is loaded by this name.
		Application.RegisterScene ("MainScene", MainScene);
		// LoadScene runs through EngineLoop and builds the load scene. Its LoadManager, made last
		// there, is what later asks for "MainScene".
		EngineLoop.LoadScene (LoadScene);
	}

	/// <summary>
	/// Every object gets a RectTransform from the start, which lets the code below cast any made
	/// object's transform to RectTransform. SetParent with false keeps the new object's local
	/// position, rotation and scale rather than its world placement. With no parent the object
	/// stays at the scene's root. The added component is returned, not the GameObject.
	/// </summary>
	static T Make<T> (string name, Transform parent = null) where T : Component
	{
		var go = new GameObject (name, typeof (RectTransform));
		if (parent != null) go.transform.SetParent (parent, false);
		return go.AddComponent<T> ();
	}

	/// <summary>
	/// Builds a GameObject with a RectTransform followed by the given components in order, inside
	/// the lambda handed to EngineLoop.Asset; Prefab returns whatever Asset returns.
	/// </summary>
	static GameObject Prefab (string name, params Type[] components)
	{
		return EngineLoop.Asset (() => new GameObject (name, new[] { typeof (RectTransform) }.Concat (components).ToArray ()));
	}

	/// <summary>A prefab whose root holds T; <paramref name="setup"/> sets what the editor's wiring does not.</summary>
	static GameObject Prefab<T> (Action<T> setup, params Type[] more) where T : Component
	{
		return EngineLoop.Asset (() => {
			// The root is named after T and holds RectTransform, then T, then the extra types, so
			// GetComponent<T> finds the component that setup works on. For example,
			// Prefab<DialogPanel> builds an object "DialogPanel" with RectTransform and
			// DialogPanel, and setup wires its close button before the prefab is returned.
			GameObject prefab = Prefab (typeof (T).Name, new[] { typeof (T) }.Concat (more).ToArray ());
			setup (prefab.GetComponent<T> ());
			return prefab;
		});
	}

	/// <summary>
	/// Names are numbered from 0. Children&lt;Button&gt;(t, "CaptureToolModeButton", 3) gives
	/// CaptureToolModeButton0, 1 and 2 under t, in that order in the array. A count of 0 gives an
	/// empty array and makes nothing.
	/// </summary>
	static T[] Children<T> (Transform parent, string name, int count) where T : Component
	{
		return Enumerable.Range (0, count).Select (i => Make<T> (name + i, parent)).ToArray ();
	}

	/// <summary>The sprite sheets: a blank sprite for each name in Resources/SpriteManager/SpriteNames.txt.</summary>
	static void RegisterResources ()
	{
		// A missing file makes ReadAllLines throw, so Boot fails. Lines that are empty or hold
		// only whitespace are dropped; the others are kept as read, untrimmed and in file order.
		string[] names = File.ReadAllLines (Path.Combine (Application.dataPath, "Resources", "SpriteManager", "SpriteNames.txt"))
			.Where (n => n.Trim ().Length > 0).ToArray ();
		// Both sheets hold one sprite per name in the same order. The 2X sheet adds "@2x", so
		// "Block" becomes "Block@2x" there.
		foreach (string suffix in new[] { "1X", "2X" }) {
			GameObject sheet = Prefab ("SpriteManager" + suffix, typeof (SpriteManager));
			sheet.GetComponent<SpriteManager> ().sprites = names.Select (n => BlankSprite (suffix == "2X" ? n + "@2x" : n)).ToList ();
			// The sheets are registered under "SpriteManager/SpriteManager1X" and
			// "SpriteManager/SpriteManager2X".
			Resources.Register ("SpriteManager/SpriteManager" + suffix, sheet);
		}
	}

	/// <summary>A loop's width on the 2x sprites: its left bar, room for one block, its right bar and its right whitespace.</summary>
	const int LoopWidth = 60 + 160 + 182 + 30;

	/// <summary>
	/// The checks run in order and the first match wins. A name ending in "Palette" or "Palette@2x"
	/// gets 64 even if it starts with "Block". Otherwise a name starting with Start, Block or Loop
	/// gets 160, one starting with Parameter gets 96, and the rest get 64. This sets the height and
	/// the default width; the width may be replaced below.
	/// </summary>
	static Sprite BlankSprite (string name)
	{
		// Blocks and parameters get room for their whitespace and colliders; every other picture is an icon.
		int size = name.EndsWith ("Palette") || name.EndsWith ("Palette@2x") ? 64 : new[] { "Start", "Block", "Loop" }.Any (name.StartsWith) ? 160 : name.StartsWith ("Parameter") ? 96 : 64;
		// The pattern matches LoopWithPar and LoopWithoutPar, each with an optional HighLight,
		// Liftup or Ghost and an optional "@2x", anchored at both ends. So
		// "LoopWithoutParGhost@2x" is 432 by 160 (60 + 160 + 182 + 30), while "LoopWithParPalette"
		// does not match and stays 64 square. The same width applies to the 1X names.
		int width = System.Text.RegularExpressions.Regex.IsMatch (name, "^LoopWith(out)?Par(HighLight|Liftup|Ghost)?(@2x)?$") ? LoopWidth : size;
		// The rect covers the whole texture and the pivot is its centre.
		Sprite sprite = Sprite.Create (new Texture2D (width, size), new Rect (0, 0, width, size), new Vector2 (0.5f, 0.5f));
		sprite.name = name;
		return sprite;
	}

	static void LoadScene ()
	{
		var sprites = Make<ApplicationSpriteManager> ("ApplicationSpriteManager");
		// The global sprite holder is a child of ApplicationSpriteManager. Both pickers' sprite
		// lists below sit on that one child object.
		sprites.SpritesGlobalGO = Make<SpriteManager> ("SpritesGlobal", sprites.transform).gameObject;
		// The display pane's pictures and the speaker's sounds, as the picture and sound pickers list them.
		sprites.SpritesGlobalGO.AddComponent<DisplayPaneSpriteManager> ().sprites = Enumerable.Range (1, 20).Select (n => BlankSprite (n.ToString ())).ToList ();
		// Enumerable.Range(1, 20) yields 1 to 20, so the sounds get the same names, "1" to "20",
		// as the pictures above.
		sprites.SpritesGlobalGO.AddComponent<AudioPaneSpriteManager> ().sprites = Enumerable.Range (1, 20).Select (n => BlankSprite (n.ToString ())).ToList ();

		var language = Make<LanguageManager> ("LanguageManager");
		language.Languages = new[] {
			Language ("Danish", "Dansk", "da_dk", "da-DK"),
			Language ("German", "Deutsch", "de_de", "de-DE"),
			Language ("Spanish", "Español", "es_es", "es-ES"),
			Language ("French", "Français", "fr_fr", "fr-FR"),
			Language ("English", "English", "en_us", "en-US"),
		};
		// Index 4 is the fifth entry, English with en-US. Reordering the array above changes which
		// language this picks, and fewer than five entries leaves it out of range.
		language.defaultLanguageIndex = 4;

		Make<PrefixManager> ("PrefixManager");
		Make<Splashscreen> ("Splashscreen");

		var killswitch = Make<KillswitchManager> ("KillswitchManager");
		killswitch.Content = Make<RectTransform> ("Content", killswitch.transform).gameObject;
		killswitch.Title = Make<Text> ("Title", killswitch.Content.transform);
		killswitch.Message = Make<Text> ("Message", killswitch.Content.transform);
		// Title and Message are children of Content, so hiding Content hides both until something
		// activates Content again.
		killswitch.Content.SetActive (false);

		// LoadManager is made after every other load-scene object, so they all exist by the time
		// it is created.
		Make<LoadManager> ("LoadManager");
	}

	static TextLocalizer Localized (string name, Transform parent, string key)
	{
		// The Text is added to the localizer's own object and stored in its Text field. The key is
		// set before the localizer is returned.
		var localizer = Make<TextLocalizer> (name, parent);
		localizer.LocalizerKey = key;
		localizer.Text = localizer.gameObject.AddComponent<Text> ();
		return localizer;
	}

	static LanguageNameCodePair Language (string unityName, string name, string code, string iso)
	{
		// Every language made here is marked Released.
		return new LanguageNameCodePair { UnityLanguageName = unityName, LanguageName = name, LanguageCode = code, ISOLanguageCode = iso, Released = true };
	}

	/// <summary>A block: its view, dragging, snapping (where it has a ghost) and a body for its colliders.</summary>
	static GameObject Block<T> (GameObject ghost, Action<T> setup) where T : Views.BlockView
	{
		// The steps run in this order: set the ghost, move the pivot to the top-left corner
		// (Vector2.up is (0, 1)), anchor the existing children at the top-left, point DragAndDrop
		// at the view, add Snap only when a ghost is given, disable the three edge colliders, then
		// run the caller's setup. Because setup runs last it can override the anchors, as
		// InstructionBlock does with its right-side parts.
		return Prefab<T> (block => {
			block.GhostPrefab = ghost;
			((RectTransform)block.transform).pivot = Vector2.up;
			// Only children present at this point are anchored. Parts the caller's setup creates
			// later, such as the static colliders, are anchored where they are made.
			foreach (Transform part in block.transform) Anchor (part, 0);
			block.GetComponent<DragAndDrop> ().BlockView = block;
			// Unity's bool conversion is false for null, so comment blocks, built with no ghost,
			// get no Snap.
			if (ghost) block.gameObject.AddComponent<Snap> ();
			block.LeftCollider.enabled = block.RightCollider.enabled = block.TopCollider.enabled = false;
			setup (block);
		}, typeof (DragAndDrop), typeof (Rigidbody2D));
	}

	/// <summary>Anchors a block's part at its top edge, <paramref name="x"/> of the way from its left: the part keeps its place from there as the block changes size.</summary>
	static T Anchor<T> (T part, float x) where T : Component
	{
		((RectTransform)part.transform).anchorMin = ((RectTransform)part.transform).anchorMax = new Vector2 (x, 1);
		// Returning the part lets calls chain, as in Anchor(collider, 0).transform. Min and max
		// are the same point, so the part keeps its size instead of stretching with the block.
		return part;
	}

	/// <summary>
	/// This is shared by plain and loop instruction blocks. It runs inside Block's setup, after the
	/// anchoring loop, so the anchors at x = 1 set here win.
	/// </summary>
	static void InstructionBlock (Views.InstructionBlockView block, GameObject addressing)
	{
		block.HardwareAddressingViewPrefab = addressing;
		// The code places these from the block's right edge.
		Anchor (block.RightAttachPoint, 1);
		Anchor (block.BottomAttachPoint, 1);
		Anchor (block.RightCollider, 1);
		// Each side collider gets a component that points back to this block view.
		block.LeftCollider.gameObject.AddComponent<Views.LeftCollider> ().ParentBlockView = block;
		block.RightCollider.gameObject.AddComponent<Views.RightCollider> ().ParentBlockView = block;
		block.NormalBackgroundColor = Color.white;
		block.ExecutionHighlightColor = new Color (1f, 0.9f, 0.5f, 1f);
		block.TextInput.fontSize = 20; // the key's size when the block is not highlighted
		// These listeners are added with AddListener each time the prefab's setup runs, not stored
		// as persistent calls.
		block.InputField.onValueChange.AddListener (block.OnInputFieldChange);
		block.InputField.onEndEdit.AddListener (block.OnInputFieldEnd);
	}

	/// <summary>The inside of a loop, right of its left bar (60 units wide on the 2x sprites).</summary>
	static BoxCollider2D Inside (BoxCollider2D collider)
	{
		// The collider object sits 60 units right of the block's top-left, past the left bar. With
		// offset (35, -60) and size (70, 100), the box spans x 0 to 70 and y -10 to -110 from that
		// object. That is 60 to 130 across the block and 10 to 110 below its top.
		Anchor (collider, 0).transform.localPosition = new Vector3 (60, 0, 0);
		collider.offset = new Vector2 (35, -60);
		collider.size = new Vector2 (70, 100);
		return collider;
	}

	static BoxCollider2D StaticCollider (Views.InstructionBlockView block, BoxCollider2D collider, ColliderType type)
	{
		// ColliderInfo ties the collider to its type and its block. The same collider is returned
		// so it can go straight into a StaticColliders2D array.
		var info = collider.gameObject.AddComponent<ColliderInfo> ();
		info.ColliderType = type;
		info.Collider2D = collider;
		info.InstructionBlockView = block;
		return collider;
	}

	static void Pictures (PictureAdornerPanel panel, GameObject picture)
	{
		// This is used for both the picture panel and the audio preview panel, which get the same
		// picture prefab. The scroll content lays its items out in a row.
		panel.DisplayPicture = (RectTransform)picture.transform;
		panel.ScrollRect.content = panel.Content;
		panel.Content.gameObject.AddComponent<HorizontalLayoutGroup> ();
	}

	/// <summary>A click on the control's object calls the handler, as the scene's persistent call would.</summary>
	static T Press<T> (T control, UnityEngine.Events.UnityAction call) where T : Component
	{
		(control.GetComponent<Button> () ?? control.gameObject.AddComponent<Button> ()).onClick.AddListener (call);
		// Returning the control lets a caller chain on it, as in reading .image or .gameObject
		// from the pressed Button.
		return control;
	}

	/// <summary>A group of sub-buttons, shown while its tab is selected: hidden at first, as in the scene.</summary>
	static Transform Group (Transform parent, string name, out GameObject group)
	{
		// The group reaches the caller through the out field, and its transform is returned so
		// children can be parented to it. Those children are hidden with it, since an inactive
		// parent hides its whole hierarchy.
		group = Make<RectTransform> (name, parent).gameObject;
		group.SetActive (false);
		return group.transform;
	}

	static void Trigger (GameObject target, EventTriggerType type, Delegate call)
	{
		// Each call adds a new entry, and an object reuses its one EventTrigger, so the
		// DetectedDevice row keeps PointerDown and PointerUp on the same trigger. The call is
		// taken as a Delegate so that both UnityAction and UnityAction<BaseEventData> handlers
		// fit.
		var entry = new EventTrigger.Entry { eventID = type };
		entry.callback.AddPersistentListener (call);
		(target.GetComponent<EventTrigger> () ?? target.AddComponent<EventTrigger> ()).triggers.Add (entry);
	}

	static void MainScene ()
	{
		// This runs only when "MainScene" is loaded. AppManager is given prefabs, not live
		// objects, for its managers and factories.
		var app = Make<AppManager> ("AppManager");
		app.SnapRuleManagerPrefab = Prefab ("SnapRuleManager", typeof (SnapRuleManager));
		app.ViewManagerPrefab = Prefab ("ViewManager", typeof (ViewManager));
		app.InstructionViewFactoryPrefab = Prefab ("InstructionViewFactory", typeof (Views.InstructionViewFactory));
		// One ghost prefab is shared by every block kind that snaps: instruction, loop and
		// parameter blocks.
		GameObject ghost = Prefab ("Ghost", typeof (Views.Ghosts.GhostView), typeof (Image));
		// One addressing prefab is shared by instruction, loop and parameter blocks.
		GameObject addressing = Prefab<Views.HardwareAddressingView> (grid => {
			Make<VerticalLayoutGroup> ("Grid", grid.transform);
			Trigger (grid.gameObject, EventTriggerType.PointerDown, (UnityEngine.Events.UnityAction<BaseEventData>)grid.OnPointerDown);
		});
		app.InstructionBlockViewFactoryPrefab = Prefab<Views.InstructionBlockViewFactory> (factory => {
			factory.InstructionBlockViewPrefab = Block<Views.InstructionBlockView> (ghost, block => {
				InstructionBlock (block, addressing);
				// The static collider is made inside setup, after Block's anchoring loop, so it is
				// anchored at the top-left here.
				block.StaticColliders2D = new Collider2D[] { StaticCollider (block, Anchor (Make<BoxCollider2D> ("StaticCollider", block.transform), 0), ColliderType.InstructionStatic) };
			});
			factory.LoopInstructionBlockViewPrefab = Block<Views.LoopBlockView> (ghost, loop => {
				InstructionBlock (loop, addressing);
				// Inside places this collider past the left bar. It starts disabled, two lines
				// below.
				loop.InnerCollider = Inside (Make<BoxCollider2D> ("InnerCollider", loop.transform));
				loop.InnerCollider.gameObject.AddComponent<Views.LoopInnerCollider> ().ParentBlockView = loop;
				loop.InnerCollider.enabled = false;
				// The loop is as wide as its sprite (LoopBlockView.OwnBounderySizeX); its top collider spans that width as the loop grows around what it holds.
				float width = LoopWidth - 0.5f;
				((RectTransform)loop.transform).sizeDelta = new Vector2 (width, 160);
				// LoopWidth 432 gives a width of 431.5. The local x of 215.75, half of that, puts
				// the collider at the block's middle measured from its top-left pivot. With offset
				// (0, -62) and size (431.5, 124), the box reaches from the top edge 124 units
				// down.
				Anchor (loop.TopStaticCollider, 0.5f).transform.localPosition = new Vector3 (width / 2, 0, 0);
				loop.TopStaticCollider.offset = new Vector2 (0, -62);
				loop.TopStaticCollider.size = new Vector2 (width, 124);
				// There are two static colliders. The top one is typed LoopRightStatic; the second
				// has the Inside shape and is typed LoopInsideStatic. It is a separate object from
				// the disabled InnerCollider.
				loop.StaticColliders2D = new Collider2D[] { StaticCollider (loop, loop.TopStaticCollider, ColliderType.LoopRightStatic), StaticCollider (loop, Inside (Make<BoxCollider2D> ("InsideCollider", loop.transform)), ColliderType.LoopInsideStatic) };
			});
		});
		// Parameter blocks snap with the shared ghost and use the same addressing prefab. Only
		// their top collider gets a component pointing back to the block.
		app.ParameterBlockViewFactoryPrefab = Prefab<Views.ParameterBlockViewFactory> (factory => factory.ParameterBlockViewPrefab = Block<Views.ParameterBlockView> (ghost, parameter => {
			parameter.HardwareAddressingViewPrefab = addressing;
			parameter.TopCollider.gameObject.AddComponent<Views.TopCollider> ().ParentBlockView = parameter;
			parameter.InputField.onValueChange.AddListener (parameter.OnChangeValue);
			parameter.InputField.onEndEdit.AddListener (parameter.OnInputTextEndEdit);
		}));
		// Passing null gives comment blocks no ghost and so no Snap, though they keep DragAndDrop.
		// The input field's text component is made as its child.
		app.CommentBlockViewFactoryPrefab = Prefab<Views.CommentBlockViewFactory> (factory => factory.CommentBlockViewPrefab = Block<Views.CommentBlockView> (null, comment => {
			comment.InputField.textComponent = Make<Text> ("InputText", comment.InputField.transform);
			comment.InputField.onValueChange.AddListener (comment.OnChangeValue);
			comment.InputField.onEndEdit.AddListener (comment.EndEdit);
		}));
		app.PaletteViewFactoryPrefab = Prefab<Views.PaletteViewFactory> (factory => factory.PaletteViewPrefab = Prefab ("PaletteView", typeof (Views.PaletteView), typeof (LayoutElement)));
		app.GhostViewManagerPrefab = Prefab ("GhostViewManager", typeof (GhostViewManager));
		app.DispatcherPrefab = Prefab ("Dispatcher", typeof (Execution.Dispatcher));
		app.AudioManagerPrefab = Prefab ("AudioManager", typeof (AudioManager));

		var dialogs = Make<DialogManager> ("DialogManager");
		// The close button's click calls CloseDialog on the same panel.
		dialogs.BaseDialogPanelPrefab = Prefab<DialogPanel> (panel => Press (panel.CloseButton, panel.CloseDialog));
		dialogs.UpdateAppDialog = Prefab<UpdateAppDialog> (update => {
			Press (Make<Button> ("UpdateButton", update.transform), update.OpenUpdateAppURL);
			Press (Make<Button> ("OkButton", update.transform), update.OkPressed);
		});
		// The dialog canvas's dimmed background: a tap on it closes what may be closed.
		dialogs.DialogCanvas = Make<Canvas> ("DialogCanvas", dialogs.transform);
		dialogs.BackgroundImage = Make<Image> ("Background", dialogs.DialogCanvas.transform);
		// The closer component sits on the background image, and its OnPointerUp is that object's
		// PointerUp handler.
		Trigger (dialogs.BackgroundImage.gameObject, EventTriggerType.PointerUp, (UnityEngine.Events.UnityAction<BaseEventData>)dialogs.BackgroundImage.gameObject.AddComponent<DialogCanvasCloser> ().OnPointerUp);
		dialogs.CaptureToolPreviewPrefab = Prefab ("CaptureToolPreview", typeof (CaptureToolPreviewDialog));

		var canvas = Make<Canvas> ("Canvas");
		canvas.tag = TagManager.PaletteCanvas;
		// Screen.width / 2 is integer division, so an odd width rounds down: 1025 gives 512.
		canvas.transform.position = new Vector3 (Screen.width / 2, Screen.height / 2, 0);
		((RectTransform)canvas.transform).sizeDelta = new Vector2 (Screen.width, Screen.height);
		Make<ScreenResolutionManager> ("ScreenResolutionManager");

		var topBar = Make<TopBar> ("TopBar", canvas.transform);
		topBar.WebViewManager = topBar.gameObject.AddComponent<WebViewManager> ();
		// Group fills CaptureToolSubButtonGroup through the out argument and returns its
		// transform, so the three mode buttons are made inside the hidden group.
		topBar.CaptureToolModeButtons = Children<Button> (Group (topBar.transform, "CaptureToolSubButtonGroup", out topBar.CaptureToolSubButtonGroup), "CaptureToolModeButton", 3);
		UnityEngine.Events.UnityAction[] modes = { topBar.OnCaptureToolCamera, topBar.OnCaptureToolVideo, topBar.OnCaptureToolCanvas };
		// Button i gets modes[i]: 0 is camera, 1 video and 2 canvas. Both arrays must keep at
		// least three entries.
		for (int i = 0; i < 3; i++) topBar.CaptureToolModeButtons[i].onClick.AddListener (modes[i]);
		topBar.CaptureToolButtonImages = topBar.CaptureToolModeButtons.Select (button => button.image).ToArray ();
		// These three layout elements sit on the top bar itself, not in the group.
		topBar.CaptureToolButtonLayoutElements = Children<LayoutElement> (topBar.transform, "CaptureToolButtonLayout", 3);
		// The documentation tool's lock and toolbar items; an item's name is the message its button sends to the page.
		Transform sdt = Group (topBar.transform, "SDTSubButtonGroup", out topBar.SDTSubButtonGroup);
		// Index 0 is the lock; indices 1 to 4 are the toolbar items that the loop below wires.
		topBar.SDTButtonImages = new[] { "lock", "addPage", "selectTemplate", "deletePage", "export" }.Select (n => Make<Image> (n, sdt)).ToArray ();
		topBar.SDTButtonLayoutElements = topBar.SDTButtonImages.Select (i => i.gameObject.AddComponent<LayoutElement> ()).ToArray ();
		topBar.SDTLockToggle = topBar.SDTButtonImages[0].gameObject.AddComponent<Toggle> ();
		// The toggle passes itself to OnSDTLock whenever its value changes.
		topBar.SDTLockToggle.onValueChanged.AddPersistentListener ((UnityEngine.Events.UnityAction<Toggle>)topBar.OnSDTLock, topBar.SDTLockToggle);
		UnityEngine.Events.UnityAction<GameObject>[] items = { topBar.OnSDTAddPage, topBar.OnSDTTemplateSelector, topBar.OnSDTDeletePage, topBar.OnSDTExport };
		// i runs from 1 to 4 and takes items[i - 1]: addPage gets OnSDTAddPage, selectTemplate
		// OnSDTTemplateSelector, deletePage OnSDTDeletePage and export OnSDTExport. Each call
		// carries the image's own GameObject.
		for (int i = 1; i < 5; i++) topBar.SDTButtonImages[i].gameObject.AddComponent<Button> ().onClick.AddPersistentListener (items[i - 1], topBar.SDTButtonImages[i].gameObject);
		topBar.SDTButtonDividers = Children<Image> (topBar.transform, "SDTButtonDivider", 4);
		topBar.TopBarButtonDividers = Children<Image> (topBar.transform, "TopBarButtonDivider", 5);
		// The assignment inside the call stores the image in the top bar's field and passes it to
		// Press in one step. The image is the only child of its hidden group.
		Press (topBar.ContentLibrarySubButtonImage = Make<Image> ("ContentLibrarySubButton", Group (topBar.transform, "ContentLibrarySubButtonGroup", out topBar.ContentLibrarySubButtonGroup)), topBar.OnSubContentLibrary);
		Transform models = Group (topBar.transform, "ContentModelsSubButtonGroup", out topBar.ContentModelsSubButtonGroup);
		Press (topBar.ContentModelsSubButton1Image = Make<Image> ("ContentModelsSubButton1", models), topBar.OnModelLibraryInspiration);
		Press (topBar.ContentModelsSubButton2Image = Make<Image> ("ContentModelsSubButton2", models), topBar.OnModelLibraryProgramming);
		Press (topBar.GotoLobbyImage = Make<Image> ("GotoLobby", topBar.transform), topBar.OnGotoLobby);
		Press (topBar.ContentLibraryButtonImage = Make<Image> ("ContentLibrary", topBar.transform), topBar.OnContentLibrary);
		Press (topBar.ContentModelsImage = Make<Image> ("ContentModels", topBar.transform), topBar.OnContentModels);
		Press (topBar.SDTImage = Make<Image> ("StudentDocumentationTool", topBar.transform), topBar.OnStudentDocumentationTool);
		Press (topBar.CaptureToolImage = Make<Image> ("CaptureTool", topBar.transform), topBar.OnCaptureTool);
		Press (topBar.DisplayPaneImage = Make<Image> ("DisplayPane", topBar.transform), topBar.OnDisplayPane);
		Press (topBar.HelpImage = Make<Image> ("Help", topBar.transform), topBar.OnHelp);
		// There are eight images in all: the three content sub-buttons and the five
		// documentation-tool images.
		foreach (Image image in new[] { topBar.ContentLibrarySubButtonImage, topBar.ContentModelsSubButton1Image, topBar.ContentModelsSubButton2Image }.Concat (topBar.SDTButtonImages))
			image.gameObject.AddComponent<ButtonSpriteSwapper> ();

		var lobby = Make<LobbyManager> ("LobbyManager", canvas.transform);
		lobby.ProjectPanels = Make<ProjectPanel> ("ProjectPanel", lobby.transform);
		// ProjectPanels is the component and ProjectPanel is its GameObject; both refer to the
		// same object.
		lobby.ProjectPanel = lobby.ProjectPanels.gameObject;
		// The project list: the new-project tile first, then a tile a project, in the scroll view the tiles hand their drags to.
		lobby.ProjectPanelContent = Make<RectTransform> ("Content", lobby.ProjectPanel.transform).gameObject;
		// The scroll rect sits on the project panel itself and scrolls its Content child.
		lobby.ProjectPanel.AddComponent<CustomScrollRect> ().content = (RectTransform)lobby.ProjectPanelContent.transform;
		lobby.LobbyVideo = Make<LobbyVideo> ("LobbyVideo", lobby.transform);
		lobby.VideoRectTransform = (RectTransform)lobby.LobbyVideo.transform;
		Press (lobby.LobbyVideo.ButtonPlay = Make<Image> ("ButtonPlay", lobby.LobbyVideo.transform), lobby.LobbyVideo.ToggleVideo);
		Press (lobby.ImageExitButton = Make<Image> ("ExitButton", lobby.transform), lobby.OnLobbyExitButtonPressed);
		Press (lobby.ImageInfoButton = Make<Image> ("InfoButton", lobby.transform), lobby.OnShowInfo);
		Press (lobby.ExpandButton = Make<Button> ("ExpandButton", lobby.transform), lobby.ExpandContractContent);
		// The info panel, closed until the info button opens it; its page buttons open the guide and the policies and light up.
		lobby.InfoPanelRectTransform = Make<RectTransform> ("InfoPanel", lobby.transform);
		lobby.InfoPanelButtonsRectTransform = Make<RectTransform> ("InfoPanelButtons", lobby.InfoPanelRectTransform);
		UnityEngine.Events.UnityAction[] pages = { lobby.OnShowTeachersGuide, lobby.OnShowPrivacyPolicy, lobby.OnShowCookiePolicy };
		// Each button is named after its handler's method, for example "OnShowTeachersGuide", and
		// Press already attaches that handler. Press returns the Button, so its GameObject is what
		// gets stored.
		lobby.InfoPageButtons = pages.Select (page => Press (Make<Button> (page.Method.Name, lobby.InfoPanelButtonsRectTransform), page).gameObject).ToArray ();
		// The labels follow the buttons' order, so InfoPageTexts[i] belongs to InfoPageButtons[i].
		lobby.InfoPageTexts = lobby.InfoPageButtons.Select (button => Make<Text> ("Label", button.transform)).ToArray ();
		// Each page button also passes itself to OnInfoButtonPressed, in addition to the page
		// handler Press added.
		foreach (GameObject button in lobby.InfoPageButtons)
			button.GetComponent<Button> ().onClick.AddPersistentListener ((UnityEngine.Events.UnityAction<GameObject>)lobby.OnInfoButtonPressed, button);
		// The info panel is hidden only after its buttons are made. The info button's handler is
		// what shows it.
		lobby.InfoPanelRectTransform.gameObject.SetActive (false);

		lobby.LobbyProjectPrefab = Prefab<LobbyProject> (tile => {
			tile.Title = Make<LobbyProjectTitle> ("Title", tile.transform);
			// The title and the button both link back to their tile.
			tile.Title.LobbyProject = tile;
			tile.Title.TitleInput = Make<InputField> ("TitleInput", tile.Title.transform);
			tile.Title.TitleInput.onValueChange.AddListener (tile.Title.OnChangeValue);
			tile.Title.TitleInput.onEndEdit.AddListener (tile.Title.EndEdit);
			var button = Make<LobbyProjectButton> ("Button", tile.transform);
			button.LobbyProject = tile;
			(button.ButtonClose = Make<Button> ("ButtonClose", button.transform)).onClick.AddListener (button.Delete);
			(button.ButtonDuplicate = Make<Button> ("ButtonDuplicate", button.transform)).onClick.AddListener (button.Duplicate);
			// The close and duplicate buttons start hidden.
			button.ButtonClose.gameObject.SetActive (false);
			button.ButtonDuplicate.gameObject.SetActive (false);
		});
		// This is made before any project tile exists, so the new-project button is the content's
		// first child.
		Press (lobby.NewProject = Make<Button> ("NewProject", lobby.ProjectPanelContent.transform), lobby.CreateNewProject);
		Localized ("NewProjectLabel", lobby.NewProject.transform, "LobbyNewProject");

		var eula = Make<StartupManager> ("StartupManager", canvas.transform);
		Press (eula.SubmitButton = Make<Button> ("SubmitButton", eula.transform), eula.OnSubmitButton);
		Localized ("AcceptLabel", eula.SubmitButton.transform, "StartupEulaAccept");
		// VersionText is a separate object, and its localizer is handed to the appender.
		Make<TextVersionAppender> ("VersionLabel", eula.transform).TextLocalizer = Localized ("VersionText", eula.transform, "AppVersion");
		Make<AppUpdateManager> ("AppUpdateManager");

		var languageButtons = Make<LobbyLanguageButtonManager> ("LanguageButtons", lobby.transform);
		languageButtons.LanguageButtonPrefab = Prefab ("LanguageButton", typeof (LanguageButton));

		var programming = Make<ProgrammingCanvas> ("ProgrammingCanvas", canvas.transform);
		programming.Canvas = canvas;
		programming.canvasRectTransform = (RectTransform)canvas.transform;
		((RectTransform)programming.transform).sizeDelta = new Vector2 (Screen.width, Screen.height);
		var scroll = Make<CanvasScrollRect> ("CanvasScrollRect", programming.transform);
		var content = Make<UI.CanvasInput.CanvasContentSizeManager> ("Content", scroll.transform);
		scroll.content = (RectTransform)content.transform;
		content.CanvasScrollRect = scroll;
		// The chained assignment gives Canvas and viewRectTransform both the main canvas's
		// RectTransform.
		content.Canvas = content.viewRectTransform = (RectTransform)canvas.transform;
		// The four edge buttons are children of the canvas, not of the scroll view. Each is stored
		// in its field inside the array, then given the matching scroll method by comparing it
		// with those fields. The cast gives the nested conditional a single delegate type.
		foreach (Button edge in new[] { content.LeftScrollButton = Make<Button> ("LeftScrollButton", canvas.transform), content.RightScrollButton = Make<Button> ("RightScrollButton", canvas.transform), content.TopScrollButton = Make<Button> ("TopScrollButton", canvas.transform), content.BottomScrollButton = Make<Button> ("BottomScrollButton", canvas.transform) })
			edge.onClick.AddListener (edge == content.LeftScrollButton ? content.ScrollLeft : edge == content.RightScrollButton ? (UnityEngine.Events.UnityAction)content.ScrollRight : edge == content.TopScrollButton ? content.ScrollUp : content.ScrollDown);
		programming.Content = content.gameObject;
		// The ghost container lives inside the scrolled content, so it moves with the blocks when
		// the content scrolls.
		programming.GhostContainer = Make<RectTransform> ("GhostContainer", content.transform).gameObject;
		Make<DeletionCanvas> ("DeletionCanvas", canvas.transform);
		Make<Content.DisplayPane> ("DisplayPane", canvas.transform);
		var stop = Make<StopExecutionButton> ("StopExecutionButton", canvas.transform);
		(stop.ButtonStop = Make<Button> ("ButtonStop", stop.transform)).onClick.AddListener (stop.StopExecution);

		// The parameter editors: number keys, colours, pictures, sounds and the text format bar.
		var adorners = Make<AdornerManager> ("AdornerManager", canvas.transform);
		adorners.NumericalKeyboardPrefab = Prefab<NumericalKeyboardPanel> (keyboard => {
			// This makes 13 buttons. Digits are named "Keyboard0" to "Keyboard9", and the three
			// special keys keep their names. Each button passes its key, so a digit sends "7", not
			// "Keyboard7".
			foreach (string key in "0123456789".Select (c => c.ToString ()).Concat (new[] { "KeyboardDelete", "KeyboardDot", "KeyboardAddSubtract" }))
				Make<Button> (key.StartsWith ("Keyboard") ? key : "Keyboard" + key, keyboard.Content).onClick.AddPersistentListener ((UnityEngine.Events.UnityAction<string>)keyboard.ButtonClicked, key);
			// Find looks up the names made above. Renaming either of these keys there breaks these
			// two lookups.
			keyboard.DotButton = keyboard.Content.Find ("KeyboardDot").GetComponent<Button> ().image;
			keyboard.PlusMinusButton = keyboard.Content.Find ("KeyboardAddSubtract").GetComponent<Button> ().image;
		});
		// Each colour button prefab holds a Button and an Image, with a Text child.
		adorners.ColorPalettePrefab = Prefab<ColorKeyboardPanel> (colours => colours.ButtonPrefab = Prefab<Button> (button => Make<Text> ("Text", button.transform), typeof (Image)));
		// The setup is empty; the prefab only needs its view and a LayoutElement.
		GameObject picture = Prefab<DisplayBackgroundPictureView> (view => { }, typeof (LayoutElement));
		adorners.PicturePalettePrefab = Prefab<PictureAdornerPanel> (pictures => Pictures (pictures, picture));
		adorners.AudioPreviewPrefab = Prefab<AudioPreviewAdornerPanel> (sounds => Pictures (sounds, picture));
		// Nine images go under the adorner's Content, named for text size, alignment and colour.
		adorners.FormatAdornerPrefab = Prefab<FormatAdorner> (format => {
			foreach (string button in new[] { "textsizesmall", "textsizemedium", "textsizelarge", "textalignleft", "textaligncenter", "textalignright", "textcolorblack", "textcolorred", "textcolorblue" })
				Make<Image> (button, format.Content);
		}, typeof (Image));
		var capture = Make<CaptureToolPane> ("CaptureToolPane", canvas.transform);
		capture.LivePreviewRawImage = Make<RawImage> ("LivePreview", capture.transform);
		capture.LivePreviewRawImage.gameObject.AddComponent<AspectRatioFitter> ();
		// Press returns the button, so its image is stored as well.
		capture.ButtonCaptureImage = Press (capture.ButtonCapture = Make<Button> ("ButtonCapture", capture.transform), capture.Capture).image;
		capture.ButtonCameraFlipImage = Press (capture.ButtonCameraFlip = Make<Button> ("ButtonCameraFlip", capture.transform), capture.OnFlipCamera).image;
		Press (capture.LastPreviewFrameBackground = Make<Image> ("LastPreview", capture.transform), capture.OnShowPreview);
		Make<ProgrammingCamera> ("ProgrammingCamera").gameObject.AddComponent<Camera> ();
		Make<CaptureToolPluginCallbackReceiver> ("CaptureToolPluginCallbackReceiver");
		// This is registered as a resource under "WebcamCapturePrefab", like the sprite sheets,
		// with its capture component on the root.
		Resources.Register ("WebcamCapturePrefab", Prefab ("WebcamCapturePrefab", typeof (AVProMovieCaptureFromTexture)));
		Make<MicrophoneController> ("MicrophoneController");
		Make<SelectionHighlighter> ("SelectionHighlighter", canvas.transform);

		// The bottom panels: the palette and the connection centre with a panel for each connected hub.
		GameObject detectedDevice = Prefab<DetectedDevice> (row => {
			// Each row wires its name field, disconnect and check buttons, and pointer events to
			// its own handlers.
			row.DeviceNameInput.onValueChange.AddListener (row.OnChangeValue);
			row.DeviceNameInput.onEndEdit.AddListener (row.EndEdit);
			row.DisconnectDeviceButton.onClick.AddListener (row.ConnectDisconnectButtonPressed);
			row.ConnectedCheckButton.onClick.AddListener (row.ConnectedCheckButtonPressed);
			Trigger (row.gameObject, EventTriggerType.PointerDown, (UnityEngine.Events.UnityAction<BaseEventData>)row.PointerDown);
			Trigger (row.gameObject, EventTriggerType.PointerUp, (UnityEngine.Events.UnityAction<BaseEventData>)row.PointerUp);
			// Rows ask their layout for a height of 68.
			row.GetComponent<LayoutElement> ().preferredHeight = 68;
		}, typeof (LayoutElement));
		GameObject hubList = Prefab<HubDialogPanel> (list => {
			list.DetectedDevicePrefab = detectedDevice;
			// The rows hand their drags to the list's scroll rect, of the kind DetectedDevice looks for.
			GameObject rows = list.ScrollRect.gameObject;
			// DestroyImmediate removes the original scroll rect at once rather than at frame end,
			// before its replacement is added to the same object.
			UnityEngine.Object.DestroyImmediate (list.ScrollRect);
			list.ScrollRect = rows.AddComponent<CustomScrollRect> ();
			list.ScrollRect.content = Make<RectTransform> ("Content", list.ScrollRect.transform);
			list.ScrollRect.content.sizeDelta = new Vector2 (100, 210); // three rows of 70 fill the list
		});
		var panels = Make<PanelContainer> ("PanelContainer", canvas.transform);
		// Measured from the canvas's centre, y = 100 - Screen.height / 2 puts the 200-high
		// container along the bottom. For a height of 768, y is -284 and its bottom edge lands at
		// -384.
		panels.transform.localPosition = new Vector3 (0, 100 - Screen.height / 2, 0);
		((RectTransform)panels.transform).sizeDelta = new Vector2 (Screen.width, 200);
		panels.PalettePanel = Prefab<PalettePanel> (palette => {
			// Its pivot is its left edge, where PalettePanel starts the content; it scrolls sideways only.
			((RectTransform)palette.transform).sizeDelta = new Vector2 (Screen.width, 200);
			((RectTransform)palette.transform).pivot = new Vector2 (0, 0.5f);
			// With the left pivot at -Screen.width / 2, the panel's left edge sits on the
			// container's left edge; for a width of 1024 that is -512.
			palette.transform.localPosition = new Vector3 (-Screen.width / 2, 0, 0);
			palette.GetComponent<CustomScrollRect> ().vertical = false;
			palette.GetComponent<CustomScrollRect> ().content.gameObject.AddComponent<HorizontalLayoutGroup> ();
			// These handlers take no event data, unlike the row's.
			Trigger (palette.gameObject, EventTriggerType.PointerDown, (UnityEngine.Events.UnityAction)palette.OnPointerDown);
			Trigger (palette.gameObject, EventTriggerType.PointerUp, (UnityEngine.Events.UnityAction)palette.OnPointerUp);
		}, typeof (CustomScrollRect));
		panels.ConnectionCenterPanel = Prefab<ConnectionCenterPanel> (center => {
			// The prefabs nest: the container holds the hub list prefab, which holds the row
			// prefab.
			center.HubDialogContainer = Prefab<UI.Dialogs.HubDialogContainer> (dialog => dialog.HubDialogPanelPrefab = hubList);
			center.ConnectedHubPanelPrefab = Prefab<ConnectedHubPanel> (hubPanel => { });
			center.ConnectPanelButton.onClick.AddListener (center.DisplayConnectionDialog);
			center.RecordPanelButton.onClick.AddListener (center.DisplayAudioRecordingDialog);
			center.AudioDialogContainer = Prefab<AudioRecordingPanel> (recorder => {
				recorder.Record.onClick.AddListener (recorder.OnRecord);
				recorder.Playback.onClick.AddListener (recorder.OnPlayback);
				recorder.Stop.onClick.AddListener (recorder.OnStop);
				// The slider listeners call their handlers without the slider's value.
				recorder.SliderLeft.onValueChanged.AddPersistentListener ((UnityEngine.Events.UnityAction)recorder.OnSliderLeftChanged);
				recorder.SliderRight.onValueChanged.AddPersistentListener ((UnityEngine.Events.UnityAction)recorder.OnSliderRightChanged);
			});
		});

		// This object is made with new GameObject, not Make, so it has a plain Transform and no
		// parent. The three components share this one object.
		var hub = new GameObject ("LEGODeviceManager");
		hub.AddComponent<LEGODeviceManager> ();
		hub.AddComponent<LEGODeviceCallbacks> ();
		hub.AddComponent<LEGOServiceCallbacks> ();
		Make<DoOnMainThread> ("DoOnMainThread");
		Make<BTKeyboardDetectionManager> ("BTKeyboardDetectionManager");
	}
}
