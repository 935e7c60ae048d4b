/*
 * Holds the single long-lived app controller. Awake creates the manager prefabs, Start initializes
 * them in a fixed order, and the ExecutionEngine is built on top of the spawned Dispatcher. The
 * controller switches between Lobby and Programming modes. Entering Programming loads a project
 * file, the user's recorded clip and the canvas. Leaving, pausing or quitting runs the
 * ProjectSaver coroutine, which writes them back. It also plays videos through AVPro components
 * added to its own GameObject.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ZenvaRio;
using BTKeyboardDetection;
using Views;
using Utils;
using Messaging;

namespace Managers
{
    public class AppManager : MonoBehaviour
    {
        /// <summary>
        /// Each of these prefabs is instantiated once in SpawnPrefabs and parented under this
        /// object.
        /// </summary>
        public GameObject SnapRuleManagerPrefab;
        public GameObject ViewManagerPrefab;
        public GameObject InstructionViewFactoryPrefab;
        public GameObject InstructionBlockViewFactoryPrefab;
        public GameObject ParameterBlockViewFactoryPrefab;
        public GameObject CommentBlockViewFactoryPrefab;
        public GameObject PaletteViewFactoryPrefab;
        public GameObject GhostViewManagerPrefab;
        public GameObject DispatcherPrefab;
        public GameObject AudioManagerPrefab;

        /// <summary>
        /// Assigned in Awake and again by InitWithLEGODeviceManager and InitWithExecutionEngine.
        /// </summary>
        public static AppManager Instance { get; private set; }

        public SnapRuleManager SnapRuleManager { get; private set; }
        public ViewManager ViewManager { get; private set; }
        public InstructionViewFactory InstructionViewFactory { get; private set; }
        public InstructionBlockViewFactory InstructionBlockViewFactory { get; private set; }
        public ParameterBlockViewFactory ParameterBlockViewFactory { get; private set; }
        public CommentBlockViewFactory CommentBlockViewFactory { get; private set; }
        public PaletteViewFactory PaletteViewFactory { get; private set; }
        public GhostViewManager GhostViewManager { get; private set; }
        public Execution.Dispatcher Dispatcher { get; private set; }
        public AudioManager AudioManager { get; private set; }

        public ILEGODeviceManager LEGODeviceManager { get; private set; }
        public IBTKeyboardDetectionManager BTKeyboardDetectionManager { get; private set; }

        public Execution.ExecutionEngine ExecutionEngine { get; private set; }

        public string Version { get; private set; }

        /// <summary>
        /// Set on pause when the web view was showing; OnApplicationFocus or the resume branch of
        /// OnApplicationPause shows the view again and clears the flag.
        /// </summary>
        private bool ShowWebViewOnFocusChange { get; set; }

        private ApplicationMode applicationMode;
        /// <summary>
        /// The setter acts only when the value changes, so assigning the current mode logs nothing
        /// and leaves the lobby untouched. Lobby and Programming each log an arrival event, and the
        /// lobby is active exactly when the new mode is Lobby.
        /// </summary>
        public ApplicationMode ApplicationMode
        {
            get
            {
                return applicationMode;
            }
            set
            {
                if (applicationMode != value)
                {
                    switch (value)
                    {
                        case ApplicationMode.Lobby:
                            AnalyticsLogger.Instance.LogArrival("Lobby");
                            break;
                        case ApplicationMode.Programming:
                            AnalyticsLogger.Instance.LogArrival("Programming Canvas");
                            break;
                    }
                    applicationMode = value;
                    LobbyManager.Instance.SetActive(applicationMode == ApplicationMode.Lobby);
                }
            }
        }

        /// <summary>
        /// With no project open (Guid.Empty), each read builds the path for a fresh random GUID, so
        /// two reads return different directories.
        /// </summary>
        public string CurrentProjectSavePath
        {
            get
            {
                return (CurrentProjectID != System.Guid.Empty) ? Model.Project.PersisterUtilities.GetProjectDataDirectoryPath(CurrentProjectID, relative: false) : Model.Project.PersisterUtilities.GetProjectDataDirectoryPath(System.Guid.NewGuid(), relative: false);
            }
        }

        public string CurrentProjectSavePathRelative
        {
            get
            {
                return (CurrentProjectID != System.Guid.Empty) ? Model.Project.PersisterUtilities.GetProjectDataDirectoryPath(CurrentProjectID, relative: true) : Model.Project.PersisterUtilities.GetProjectDataDirectoryPath(System.Guid.NewGuid(), relative: true);
            }
        }

        /// <summary>
        /// Guid.Empty means no project has been opened yet.
        /// </summary>
        public System.Guid CurrentProjectID = System.Guid.Empty;

        /// <summary>
        /// Does nothing while a plugin movie or display component is present, or within 2 seconds
        /// of the last MovieFinished. Otherwise it adds a movie component to this GameObject and
        /// loads the file. If the load yields no MovieInstance, the component is destroyed again.
        /// On success, a display component is added and sized to fit the video inside the web view
        /// area, or the whole screen when useWebViewSize is false.
        /// </summary>
        public void PlayVideoInFullscreen(string path, bool useWebViewSize = true)
        {
            if (!PlayingMovieThroughPlugin())
            {
                // The plugin takes a folder and a file name separately, so the converted path is
                // split into its directory (with a trailing slash) and its name.
                path = PrefixManager.FileURIToPath(path);
                AVProWindowsMediaMovie movie = gameObject.AddComponent<AVProWindowsMediaMovie>();
                movie._folder = Path.GetDirectoryName(path) + "/";
                movie._filename = Path.GetFileName(path);
                movie._loop = false;
                movie._loadOnStart = false;
                movie._playOnStart = false;
                movie.LoadMovie(showErrors: true);
                if (movie.MovieInstance != null)
                {
                    Content.WebViewInsets webViewInsets = TopBar.Instance.WebViewManager.CurrentResolutionInsets;
                    if (!useWebViewSize)
                    {
                        // The full-screen region starts at 0,0 and covers the whole screen;
                        // blackoutBackground is set only in this case.
                        webViewInsets = new Content.WebViewInsets(0, 0, 0, 0, Screen.width, Screen.height);
                    }
                    AVProWindowsMediaGUIDisplayExtension display = gameObject.AddComponent<AVProWindowsMediaGUIDisplayExtension>();
                    float wvAspectRatio = webViewInsets.Width / (float)webViewInsets.Height;
                    float videoAspectRatio = movie.MovieInstance.Width / (float)movie.MovieInstance.Height;
                    // When the area is narrower, relative to its height, than the video, the first
                    // branch fills the area's width and centres vertically; otherwise the second
                    // fills its height and centres horizontally.
                    bool fitToHeight = wvAspectRatio < videoAspectRatio;
                    display._movie = movie;
                    display._scaleMode = ScaleMode.StretchToFill;
                    display._fullScreen = false;
                    display.blackoutBackground = !useWebViewSize;
                    display._alphaBlend = false;
                    display._depth = 0;
                    display._color = Color.white;
                    if (fitToHeight)
                    {
                        // Display values are fractions of the screen. For example, on a 2000x1000
                        // screen with a 1000x1000 area at 0,0 and a 16:9 video: _x=0, _width=0.5,
                        // _height=0.5*(9/16)*2=0.5625 (562.5 px), and _y=0+0.5-0.28125=0.21875.
                        display._x = (float)webViewInsets.Left / (float)Screen.width;
                        display._width = (float)webViewInsets.Width / (float)Screen.width;
                        float wvActualViewHeight = ((float)webViewInsets.Height / (float)Screen.height);
                        // Multiplying by screen width over height turns the width fraction into a
                        // height fraction, so the video keeps its aspect ratio in pixels.
                        display._height = display._width * ((float)movie.MovieInstance.Height / (float)movie.MovieInstance.Width) * ((float)Screen.width / (float)Screen.height);
                        display._y = ((float)webViewInsets.Top / (float)Screen.height) + (wvActualViewHeight * 0.5f) - (display._height * 0.5f);
                    }
                    else
                    {
                        display._y = (float)webViewInsets.Top / (float)Screen.height;
                        display._height = (float)webViewInsets.Height / (float)Screen.height;
                        float wvActualViewWidth = ((float)webViewInsets.Width / (float)Screen.width);
                        // Mirror of the height formula: the height fraction times the video's
                        // aspect ratio times screen height over width gives the width fraction.
                        display._width = display._height * ((float)movie.MovieInstance.Width / (float)movie.MovieInstance.Height) * ((float)Screen.height / (float)Screen.width);
                        display._x = ((float)webViewInsets.Left / (float)Screen.width) + (wvActualViewWidth * 0.5f) - (display._width * 0.5f);
                    }
                    movie.MovieInstance.Play();
                }
                else
                {
                    Destroy(movie);
                }
            }
        }
        /// <summary>
        /// Also returns true for 2 seconds after MovieFinished. Because lastPlaybackEnd starts at
        /// 0, the same holds during the first 2 seconds after startup.
        /// </summary>
        public bool PlayingMovieThroughPlugin()
        {
            AVProWindowsMediaGUIDisplayExtension display = GetComponent<AVProWindowsMediaGUIDisplayExtension>();
            AVProWindowsMediaMovie movie = GetComponent<AVProWindowsMediaMovie>();
            return (movie != null || display != null || lastPlaybackEnd + 2.0f > Time.realtimeSinceStartup);
        }

        /// <summary>
        /// The parameter is ignored. Removes the movie and display components and records the end
        /// time that PlayingMovieThroughPlugin uses for its 2-second block on new playback.
        /// </summary>
        public void MovieFinished(AVProWindowsMediaMovie Unused = null)
        {
            AVProWindowsMediaMovie movie = GetComponent<AVProWindowsMediaMovie>();
            if (movie != null)
            {
                Destroy(movie);
            }
            AVProWindowsMediaGUIDisplay display = GetComponent<AVProWindowsMediaGUIDisplay>();
            if (display != null)
            {
                Destroy(display);
            }
            lastPlaybackEnd = Time.realtimeSinceStartup;
        }

        private float lastPlaybackEnd = 0;

        /// <summary>
        /// Only a gain of focus acts here; losing focus leaves the flag set for later.
        /// </summary>
        void OnApplicationFocus(bool focusStatus)
        {
            if (focusStatus && ShowWebViewOnFocusChange)
            {
                if (ShowWebViewOnFocusChange)
                {
                    TopBar.Instance.WebViewManager.Show();
                    ShowWebViewOnFocusChange = false;
                }
            }
        }

        /// <summary>
        /// Sets the project ID and switches to Programming before anything is loaded. The project
        /// file is then reloaded and saved with a fresh LastOpenDate. The microphone is reset, and
        /// the recorded clip is restored only when both its JSON file and its samples file exist.
        /// The canvas is rebuilt only if the project holds canvas JSON. After freeing unused
        /// assets, a coroutine opens the content library once the web view is ready.
        /// </summary>
        public void LoadProjectDataAndGotoProgramming(System.Guid projectID)
        {
            CurrentProjectID = projectID;
            ApplicationMode = ApplicationMode.Programming;
            Model.Project.Project project = Model.Project.PersisterUtilities.LoadProjectFile(CurrentProjectID);
            project.LastOpenDate = DateTime.Now;
            Model.Project.PersisterUtilities.SaveProjectFile(project);

            UI.MicrophoneController.Instance.Reset();
            if (IOUtil.File.Exists(Model.Project.PersisterUtilities.GetUserClipPathForProjectID(CurrentProjectID)) &&
                IOUtil.File.Exists(Model.Project.PersisterUtilities.GetUserClipDataPathForProjectID(CurrentProjectID)))
            {
                // Samples live in a separate binary file because ProjectSaver empties them from
                // the JSON before writing it; they are joined back onto the clip here.
                float[] samples = Model.Project.PersisterUtilities.ReadSamplesFromBinaryFile(Model.Project.PersisterUtilities.GetUserClipDataPathForProjectID(CurrentProjectID));
                if (samples != null)
                {
                    Model.Project.SerializedUserClip clip = Model.Project.PersisterUtilities.ReadFromJsonFile<Model.Project.SerializedUserClip>(Model.Project.PersisterUtilities.GetUserClipPathForProjectID(CurrentProjectID));
                    if (clip != null)
                    {
                        clip.Samples = samples;
                        UI.MicrophoneController.Instance.SetUserRecordedClip(clip);
                    }
                    else
                    {
                        Debug.Log("Failed to load User Clip from existing file");
                    }
                }
                else
                {
                    Debug.Log("Filed to load user clip camples from existing file");
                }
            }
            else
            {
                Debug.Log("Failed to load UserClip Files");
            }
            if (!string.IsNullOrEmpty(project.CanvasJson))
            {
                Model.Persistence.Persister.ReadSceneFromJson(project.CanvasJson, ProgrammingCanvas.Instance);
            }

            // Runs after the canvas is rebuilt, so assets left over from the lobby or a previous
            // project can be released.
            Resources.UnloadUnusedAssets();
            GC.Collect();

            StartCoroutine(ShowContentLibraryDelayed());
        }

        /// <summary>
        /// Waits at least one frame, then polls once per frame until the web view reports loaded.
        /// It gives up with an error after 5 seconds, and stops quietly if the mode leaves
        /// Programming. The library opens only if the mode is still Programming at the end.
        /// </summary>
        private IEnumerator ShowContentLibraryDelayed()
        {
            float startTime = Time.realtimeSinceStartup;
            yield return null;
            while (!TopBar.Instance.WebViewManager.WebView.Loaded() && ApplicationMode == ApplicationMode.Programming)
            {
                if (Time.realtimeSinceStartup - startTime > 5.0f)
                {
                    Debug.LogError("Content wasnt loaded after 5 seconds - aborting auto open");
                    yield break;
                }
                yield return null;
            }
            if (ApplicationMode == ApplicationMode.Programming)
            {
                TopBar.Instance.OnContentLibrary();
            }
        }
        /// <summary>
        /// The saving flag drops requests that arrive while a save is running; ProjectSaver clears
        /// it when it finishes.
        /// </summary>
        public void SaveProjectFileAndDataAndGotoLobby()
        {
            if (!saving)
            {
                saving = true;
                StartCoroutine(ProjectSaver());
            }
        }

        bool saving = false;

        /// <summary>
        /// Saves only the first instruction of each top-level strip (no previous instruction, not
        /// inside a loop), every parameter not attached to an instruction, and every comment block.
        /// The project file is reloaded from disk and only CanvasJson is replaced, so its other
        /// fields are kept.
        /// </summary>
        private void SaveCanvas()
        {
            List<Model.Instruction> strips = new List<Model.Instruction>();
            foreach (InstructionBlockView view in FindObjectsOfType<InstructionBlockView>())
            {
                if (view.Instruction.PreviousInstruction == null && view.Instruction.ContainingLoopInstruction == null)
                {
                    strips.Add(view.Instruction);
                }
            }
            List<Model.Parameter> detachedParameters = new List<Model.Parameter>();
            foreach (ParameterBlockView view in FindObjectsOfType<ParameterBlockView>())
            {
                if (view.Parameter.Instruction == null)
                {
                    detachedParameters.Add(view.Parameter);
                }
            }
            List<CommentBlockView> comments = new List<CommentBlockView>();
            foreach (CommentBlockView commentBlock in FindObjectsOfType<CommentBlockView>())
            {
                comments.Add(commentBlock);
            }
            Model.Project.Project project = Model.Project.PersisterUtilities.LoadProjectFile(CurrentProjectID);
            project.CanvasJson = Model.Persistence.Persister.WriteViewsToJson(strips, detachedParameters, comments);
            Model.Project.PersisterUtilities.SaveProjectFile(project);
        }

        /// <summary>
        /// Does nothing but clear the saving flag when no LobbyManager exists. Otherwise it stops
        /// execution, waits for the lobby thumbnail capture, saves the canvas and then writes the
        /// user clip. With gotoLobby false (used on pause) it also saves the documentation-tool
        /// data and stays on the canvas. With gotoLobby true it resets the UI, destroys the canvas
        /// content and switches to Lobby.
        /// </summary>
        private IEnumerator ProjectSaver(bool gotoLobby = true)
        {
            if (LobbyManager.Instance)
            {
                Messaging.NotificationCenter.Instance.OnExecutionWasStopped(EventArgs.Empty);
                yield return StartCoroutine(UI.CaptureToolPane.Instance.CaptureCanvasLobbyImage());
                SaveCanvas();

                if (!gotoLobby) { TopBar.Instance.SaveSDTData(); }
                else { TopBar.Instance.QueueActiveGroupSelection(TopBar.TopBarGroups.None); }
                Model.Project.SerializedUserClip clip = UI.MicrophoneController.Instance.GetSerializedUserClip();
                // Samples are written to their own binary file, then emptied on the clip before
                // its JSON is written; LoadProjectDataAndGotoProgramming joins the two again.
                Model.Project.PersisterUtilities.WriteSamplesToBinaryFile(Model.Project.PersisterUtilities.GetUserClipDataPathForProjectID(CurrentProjectID), clip.Samples);
                clip.Samples = new float[0];
                Model.Project.PersisterUtilities.WriteToJsonFile(Model.Project.PersisterUtilities.GetUserClipPathForProjectID(CurrentProjectID), clip);
                UI.MicrophoneController.Instance.StopListening();
                if (gotoLobby)
                {
                    SelectionHighlighter.Instance.ResetAndHide();
                    UI.CaptureToolPane.Instance.Reset();
                    pausedCaptureMode = UI.CaptureToolPane.CaptureMode.None;
                    Model.DisplayPaneModel.Instance.ResetProperties();
                    ApplicationSpriteManager.Instance.DisplayPaneSpriteManager.UnloadAllHighresImages();

                    StartCoroutine(TopBar.Instance.Reset());

                    // The ghost container is a child of Content and is skipped so it survives;
                    // only its children are destroyed in the next loop. Unity's Destroy takes
                    // effect at the end of the frame, so destroying while iterating the transform
                    // is allowed.
                    foreach (Transform transformToDestroy in ProgrammingCanvas.Instance.Content.transform)
                    {
                        if (ProgrammingCanvas.Instance.GhostContainer.transform != transformToDestroy)
                        {
                            Destroy(transformToDestroy.gameObject);
                        }
                    }
                    foreach (Transform transformToDestroy in ProgrammingCanvas.Instance.GhostContainer.transform)
                    {
                        Destroy(transformToDestroy.gameObject);
                    }
                    // Setting Lobby here is what CloseWhenInLobby waits for during a quit.
                    ApplicationMode = ApplicationMode.Lobby;

                    Resources.UnloadUnusedAssets();
                    GC.Collect();
                }
            }
            // Runs on every path, so a later save request can start.
            saving = false;
        }

        /// <summary>
        /// Loads the project by the given ID rather than CurrentProjectID, and stores the data
        /// together with the top bar's current lock status.
        /// </summary>
        public void ReceiveSaveDataforProjectID(System.Guid id, string data)
        {
            Model.Project.Project project = Model.Project.PersisterUtilities.LoadProjectFile(id);
            project.SDTLockedState = TopBar.Instance.GetSDTLockStatus();
            project.StudentDocumentationToolProject = data;
            Model.Project.PersisterUtilities.SaveProjectFile(project);
        }

        /// <summary>
        /// Lets the second quit attempt (made by CloseWhenInLobby) go through instead of being
        /// cancelled again.
        /// </summary>
        bool autoQuitEnabled = false;

        /// <summary>
        /// In Lobby, or on the second attempt, the quit proceeds at once. On the first quit from
        /// Programming, the quit is cancelled, the save-to-lobby path runs, and CloseWhenInLobby
        /// quits once the lobby is reached.
        /// </summary>
        public void OnApplicationQuit()
        {
            if (ApplicationMode == ApplicationMode.Programming &&
                (autoQuitEnabled == false))
            {
                autoQuitEnabled = true;
                Application.CancelQuit();
                SaveProjectFileAndDataAndGotoLobby();
                StartCoroutine(CloseWhenInLobby());
            }
        }

        /// <summary>
        /// Polls once per frame until the mode is Lobby, then waits 0.5 seconds before quitting.
        /// </summary>
        private IEnumerator CloseWhenInLobby()
        {
            while (ApplicationMode != ApplicationMode.Lobby)
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.5f);
            Application.Quit();
        }


        /// <summary>
        /// Holds the capture mode across a pause so resume can restore it; going to the lobby
        /// resets it to None.
        /// </summary>
        UI.CaptureToolPane.CaptureMode pausedCaptureMode = UI.CaptureToolPane.CaptureMode.None;
        /// <summary>
        /// On pause in Programming, remembers and turns off the capture mode, notes whether the web
        /// view was showing, hides it and saves without leaving the canvas. On resume, restores the
        /// view and the capture mode. LAN is paused on every pause and re-initialized on every
        /// resume, whatever the mode.
        /// </summary>
        public IEnumerator OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                LANController.Instance.Pause();
                if (ApplicationMode == ApplicationMode.Programming)
                {
                    pausedCaptureMode = UI.CaptureToolPane.Instance.CurrentCaptureMode;
                    UI.CaptureToolPane.Instance.CurrentCaptureMode = UI.CaptureToolPane.CaptureMode.None;
                    if (TopBar.Instance.WebViewManager.IsShowing)
                    {
                        ShowWebViewOnFocusChange = true;
                    }
                    TopBar.Instance.WebViewManager.Hide();
                    yield return StartCoroutine(ProjectSaver(false));
                }
                AnalyticsLogger.Instance.LogApplicationEvent("Application Paused");
            }
            else
            {
                if (ApplicationMode == ApplicationMode.Programming)
                {
                    if (ShowWebViewOnFocusChange)
                    {
                        TopBar.Instance.WebViewManager.Show();
                        ShowWebViewOnFocusChange = false;
                    }
                    UI.CaptureToolPane.Instance.CurrentCaptureMode = pausedCaptureMode;
                }
                AnalyticsLogger.Instance.LogApplicationEvent("Application Resumed");
                LANController.Instance.Initialize();
            }
        }

        /// <summary>
        /// Replaces the device manager that Initialize found with FindObjectOfType, and claims
        /// Instance.
        /// </summary>
        public void InitWithLEGODeviceManager(ILEGODeviceManager deviceManager)
        {
            Instance = this;
            LEGODeviceManager = deviceManager;
        }

        /// <summary>
        /// Replaces the engine that Initialize built, and claims Instance.
        /// </summary>
        public void InitWithExecutionEngine(Execution.ExecutionEngine executionEngine)
        {
            Instance = this;
            ExecutionEngine = executionEngine;
        }

        public enum WeDoPlatform
        {
            Unknown,
            WindowsStoreApp,
            UniveralWindowsPackage,
            Windows7Desktop,
            Android,
            iOS,
            OSX,
            ChromeOS
        }

        /// <summary>
        /// An inspector entry; Initialize instantiates Prefab when CompatiblePlatforms contains the
        /// current platform.
        /// </summary>
        [Serializable]
        public struct PrefabPlatformSetting
        {
            public string Name;
            public GameObject Prefab;
            public List<WeDoPlatform> CompatiblePlatforms;
        }

        public List<PrefabPlatformSetting> PrefabPlatformSettings = new List<PrefabPlatformSetting>();

        /// <summary>
        /// A second AppManager destroys its own GameObject and returns before any setup, leaving
        /// the first as Instance. The surviving one persists across scene loads, reads Version from
        /// the "Version" text asset and builds its managers.
        /// </summary>
        public void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;

            DontDestroyOnLoad(this);

            TextAsset versionDoc = (Resources.Load("Version") as TextAsset);
            Version = versionDoc.text;
            Debug.Log("WeDo version: " + Version);
            Initialize();
        }

        /// <summary>
        /// Runs after every Awake, so all spawned managers exist. They are initialized in a fixed
        /// order, ending with the TopBar in the scene.
        /// </summary>
        public void Start()
        {
            Application.targetFrameRate = 60;
            this.AudioManager.Initialize();
            PaletteViewFactory.Initialize();
            InstructionViewFactory.Initialize();
            InstructionBlockViewFactory.Initialize();
            ParameterBlockViewFactory.Initialize();
            CommentBlockViewFactory.Initialize();
            this.ViewManager.Initialize();
            this.GhostViewManager.Initialize();
            Dispatcher.Initialize();
            this.SnapRuleManager.Initialize();
            FindObjectOfType<TopBar>().Init();
        }

        /// <summary>
        /// The platform is fixed to Windows7Desktop, so only prefabs listing that platform are
        /// created. SpawnPrefabs must run before the ExecutionEngine is built, because the engine
        /// takes the spawned Dispatcher. The device and keyboard managers are found in the scene
        /// and may be null; the keyboard manager is activated only when found.
        /// </summary>
        private void Initialize()
        {
            WeDoPlatform platform = WeDoPlatform.Windows7Desktop;

            foreach (var platformPrefab in PrefabPlatformSettings)
            {
                if (platformPrefab.CompatiblePlatforms.Contains(platform))
                {
                    GameObject prefab = UnityEngine.Object.Instantiate<GameObject>(platformPrefab.Prefab);
                    prefab.transform.SetParent(this.transform);
                }
            }

            SpawnPrefabs();

            ITimer timerForCurrentPlatform = new MonoTimer(Execution.ExecutionEngine.TimeIntervalToWaitBeforeSignallingExecutionStopped);
            ExecutionEngine = new Execution.ExecutionEngine(Instance.Dispatcher, timerForCurrentPlatform);

            LEGODeviceManager = FindObjectOfType<ZenvaRio.LEGODeviceManager>();
            BTKeyboardDetectionManager = FindObjectOfType<BTKeyboardDetection.BTKeyboardDetectionManager>();
            if (BTKeyboardDetectionManager != null)
            {
                BTKeyboardDetectionManager.Activate(true);
            }
        }

        /// <summary>
        /// Each prefab is instantiated, parented under this object, and its manager component
        /// fetched; GetComponent returns null for a prefab lacking that component.
        /// </summary>
        private void SpawnPrefabs()
        {
            GameObject instructionFactory = ConfigureManagerGameObject(Instantiate<GameObject>(InstructionViewFactoryPrefab));
            InstructionViewFactory = instructionFactory.GetComponent<InstructionViewFactory>();
            GameObject instructionBlockFactory = ConfigureManagerGameObject(Instantiate<GameObject>(InstructionBlockViewFactoryPrefab));
            InstructionBlockViewFactory = instructionBlockFactory.GetComponent<InstructionBlockViewFactory>();
            GameObject parameterBlockFactory = ConfigureManagerGameObject(Instantiate<GameObject>(ParameterBlockViewFactoryPrefab));
            ParameterBlockViewFactory = parameterBlockFactory.GetComponent<ParameterBlockViewFactory>();
            GameObject commentBlockFactory = ConfigureManagerGameObject(Instantiate<GameObject>(CommentBlockViewFactoryPrefab));
            CommentBlockViewFactory = commentBlockFactory.GetComponent<CommentBlockViewFactory>();
            GameObject paletteViewFactory = ConfigureManagerGameObject(Instantiate<GameObject>(PaletteViewFactoryPrefab));
            PaletteViewFactory = paletteViewFactory.GetComponent<PaletteViewFactory>();
            GameObject viewManager = ConfigureManagerGameObject(Instantiate<GameObject>(ViewManagerPrefab));
            this.ViewManager = viewManager.GetComponent<ViewManager>();
            GameObject ghostViewManager = ConfigureManagerGameObject(Instantiate<GameObject>(GhostViewManagerPrefab));
            this.GhostViewManager = ghostViewManager.GetComponent<GhostViewManager>();
            GameObject dispatcher = ConfigureManagerGameObject(Instantiate<GameObject>(DispatcherPrefab));
            Dispatcher = dispatcher.GetComponent<Execution.Dispatcher>();
            GameObject audioManager = ConfigureManagerGameObject(Instantiate<GameObject>(AudioManagerPrefab));
            this.AudioManager = audioManager.GetComponent<AudioManager>();
            GameObject snapRuleManager = ConfigureManagerGameObject(Instantiate<GameObject>(SnapRuleManagerPrefab));
            this.SnapRuleManager = snapRuleManager.GetComponent<SnapRuleManager>();
        }

        /// <summary>
        /// A child of a DontDestroyOnLoad object shares its lifetime, so the managers survive scene
        /// loads with this one.
        /// </summary>
        private GameObject ConfigureManagerGameObject(GameObject go)
        {
            go.transform.parent = this.transform;
            return go;
        }

    }
}
