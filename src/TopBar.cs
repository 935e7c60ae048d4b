/*
 * Drives a singleton top toolbar of expandable button groups and the web view frame that opens
 * under some of them. Button handlers never change the selection directly. They enqueue a group,
 * and LateUpdate later applies at most one queued group per frame through SetActiveGroupSelection,
 * which sets each group's selected property. On a real change, each property setter stores a
 * per-frame animation closure and a completion closure under its group key. LateUpdate steps these
 * closures until they return false, then runs the completion and clears both entries. Init must
 * run first: it loads sprites, subscribes to events and builds the dictionaries, and LateUpdate
 * does nothing until then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Content;
using Model.Project;
using Managers;
using Messaging;
using Model;
using UI;
using Newtonsoft.Json.Linq;

public class TopBar : MonoBehaviour
{
    /// <summary>
    /// Progress goes up by Time.deltaTime * 3 each frame, so a group animation runs from 0 to 1 in
    /// about a third of a second. At 60 fps that is about 0.05 per frame, or roughly 20 frames. The
    /// SDT lock animation multiplies by a further 3.
    /// </summary>
    private const float animationSpeed = 3;

    /// <summary>
    /// Assigned in Init rather than Awake, so Instance returns null until Init has been called.
    /// </summary>
    private static TopBar instance;

    public RectTransform WebViewFrameRectTransform;
    public RectTransform WebViewContentRectTransform;
    public Image WebViewFrameImage;

    public Image GotoLobbyImage;

    [Header("Content Library")]
    public Image ContentLibraryButtonImage;
    /// <summary>
    /// Divider images to the left and right of the group's button. They are hidden while the group
    /// is expanded, and the group's completion closure shows them again based on the neighbouring
    /// groups' states.
    /// </summary>
    public ButtonImageDiveders ContentLibraryDividerImages;
    public LayoutElement ContentLibraryLayoutGroup;
    public Image ContentLibraryGroupBackgroundImage;
    public Image ContentLibrarySubButtonImage;
    public LayoutElement ContentLibrarySubButtonLayout;
    public GameObject ContentLibrarySubButtonGroup;
    public HorizontalLayoutGroup ContentLibraryGroupHorizontalLayout;

    [Header("Content Models")]
    public Image ContentModelsImage;
    public ButtonImageDiveders ContentModelsDividerImages;
    public LayoutElement ContentModelsLayoutGroup;
    public Image ContentModelsGroupBackgroundImage;
    public Image ContentModelsSubButton1Image;
    public Image ContentModelsSubButton2Image;
    public GameObject ContentModelsSubButtonGroup;
    public LayoutElement ContentModelsSubButton1Layout;
    public LayoutElement ContentModelsSubButton2Layout;
    public HorizontalLayoutGroup ContentModelsGroupHorizontalLayout;

    [Header("Capture")]
    public RectTransform CaptureToolBackground;
    public Image CaptureToolImage;
    public ButtonImageDiveders CaptureToolDividerImages;
    public Button[] CaptureToolModeButtons;
    public LayoutElement CaptureToolLayoutGroup;
    public Image CaptureToolGroupBackgroundImage;
    /// <summary>
    /// Init and SelectCaptureModeButton use index 0 for picture, 1 for video and 2 for screenshot,
    /// so the array needs at least three entries in that order.
    /// </summary>
    public Image[] CaptureToolButtonImages;
    public GameObject CaptureToolSubButtonGroup;
    public LayoutElement[] CaptureToolButtonLayoutElements;
    public HorizontalLayoutGroup CaptureToolGroupHorizontalLayout;

    [Header("SDT")]
    bool sdtLocked = false;
    public Image SDTImage;
    public ButtonImageDiveders SDTDividerImages;
    public LayoutElement SDTLayoutGroup;
    public Image SDTGroupBackgroundImage;
    /// <summary>
    /// Index 0 is the lock icon and indexes 1 to 4 are add, tabs, remove and export. Init touches
    /// index 4, so at least five entries are needed. The lock animation fades only indexes 1 to 3.
    /// </summary>
    public Image[] SDTButtonImages;
    public GameObject SDTSubButtonGroup;
    /// <summary>
    /// Indexes 1 to 3 are shown, resized and hidden by the lock animation, and index 0's minWidth
    /// is its starting button size. ResetWebViewState registers each element that has a Button into
    /// SDTButtons.
    /// </summary>
    public LayoutElement[] SDTButtonLayoutElements;
    /// <summary>
    /// Keyed by GameObject name, so web view messages can switch buttons by name. It is rebuilt in
    /// ResetWebViewState, where Dictionary.Add throws if two elements share a name.
    /// </summary>
    Dictionary<string, Button> SDTButtons = new Dictionary<string, Button>();
    public Image[] SDTButtonDividers;
    public HorizontalLayoutGroup SDTGroupHorizontalLayout;
    public Toggle SDTLockToggle;

    [Header("DisplayPane")]
    public Image DisplayPaneImage;
    public ButtonImageDiveders DisplayPaneDividerImages;
    public LayoutElement DisplayPaneLayoutGroup;
    public Image DisplayPaneGroupBackgroundImage;

    [Header("HelpPane")]
    public Image HelpImage;
    public ButtonImageDiveders HelpDividerImages;
    public LayoutElement HelpLayoutGroup;
    public Image HelpGroupBackgroundImage;

    [Header("Left Side Variables")]
    public Image[] TopBarButtonDividers;

    [Header("Right Side Variables")]
    public Image HaltExecutionImage;


    public WebViewManager WebViewManager;


    /// <summary>
    /// Each entry is one frame step for a group. It returns true while still animating, and null
    /// means the group is idle. The string argument is ignored everywhere, and LateUpdate passes
    /// string.Empty. A group holds only one closure, so a new setter change replaces an animation
    /// in progress, and the replacement restarts from its own fixed starting values at progress 0.
    /// </summary>
    public Dictionary<TopBarGroups, Func<string, bool>> Animations = new Dictionary<TopBarGroups, Func<string, bool>>();

    /// <summary>
    /// Runs once after the matching Animations entry returns false. LateUpdate then nulls both
    /// entries.
    /// </summary>
    public Dictionary<TopBarGroups, Func<string, bool>> AnimationCompletions = new Dictionary<TopBarGroups, Func<string, bool>>();

    /// <summary>
    /// Holds the last URL reported for each group, with its prefix removed. Null means the tab
    /// handler falls back to the configured default URL.
    /// </summary>
    public Dictionary<TopBarGroups, string> returnURLs = new Dictionary<TopBarGroups, string>();

    /// <summary>
    /// Null until ResetWebViewState fills it. LateUpdate treats null as not initialised. Its enum
    /// order is the order in which LateUpdate steps the animations.
    /// </summary>
    System.Array TopBarGroupValues;


    private bool webFrameShown;
    private bool contentLibraryGroupSelected;
    private bool contentModelsGroupSelected;
    private bool captureToolGroupSelected;
    private bool sdtGroupSelected;
    private bool displayPaneGroupSelected;

    /// <summary>
    /// Measured on Time.realtimeSinceStartup, so the delays between queued selections ignore
    /// Time.timeScale.
    /// </summary>
    private float nextEventTime;
    /// <summary>
    /// Selections waiting to be applied by LateUpdate. QueueActiveGroupSelection skips a group that
    /// is already waiting, so the queue holds each group at most once. For example, after
    /// CaptureTool and None are queued, a second CaptureTool click is dropped until the first has
    /// been applied.
    /// </summary>
    private Queue<TopBarGroups> topBarStateEvents = new Queue<TopBarGroups>();

    /// <summary>
    /// Seconds to wait after applying a group before the next queued group may be applied.
    /// LateUpdate looks up the group being applied now, so CaptureTool applied at t=10 holds the
    /// next selection until after t=11. There is an entry for each of the nine enum values, so the
    /// lookup cannot miss for any of them.
    /// </summary>
    Dictionary<TopBarGroups, float> topbarGroupActivationDelays = new Dictionary<TopBarGroups, float>
    {
        { TopBarGroups.None, 0f },
        { TopBarGroups.ContentLibrary, 0 },
        { TopBarGroups.ContentModels, 0 },
        { TopBarGroups.CaptureTool, 1 },
        { TopBarGroups.StudentDocumentationTool, 0 },
        { TopBarGroups.DisplayPane, 0 },
        { TopBarGroups.WebFrame, 0 },
        { TopBarGroups.Help, 0 },
        { TopBarGroups.LockSDT, 0 }
    };

    /// <summary>
    /// The group most recently applied by SetActiveGroupSelection, not a queued one.
    /// CurrentlyCapturing relies on it.
    /// </summary>
    public TopBarGroups CurrentActiveSelection = TopBarGroups.None;
    /// <summary>
    /// The last group other than None that was applied. The tab handlers compare against it to skip
    /// reloading the page when the same tab is reopened after being closed.
    /// </summary>
    public TopBarGroups LastActiveSelection = TopBarGroups.None;

    /// <summary>
    /// Prefixes that RecordReturnURL matches against incoming URLs, for example "CM:page/2" stores
    /// "page/2" under ContentModels. None of them is a prefix of another, so dictionary order
    /// cannot change which one matches. CaptureTool and DisplayPane have no prefix, so their return
    /// URLs stay null.
    /// </summary>
    Dictionary<string, TopBarGroups> returnURLPrefixes = new Dictionary<string, TopBarGroups>
    {
        { "CL:", TopBarGroups.ContentLibrary },
        { "CM:", TopBarGroups.ContentModels },
        { "SDT:", TopBarGroups.StudentDocumentationTool },
        { "HELP:", TopBarGroups.Help },
    };

    private bool helpGroupSelected;

    public static TopBar Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Must run before any other member. It assumes that ApplicationSpriteManager,
    /// NotificationCenter and ScreenResolutionManager already have instances. Each image it reads a
    /// ButtonSpriteSwapper from must carry that component, or GetComponent returns null and the
    /// assignment throws.
    /// </summary>
    public void Init()
    {
        instance = this;


        WebViewFrameImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarWebBG_PointFiltering");
        GotoLobbyImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarHome");
        ContentLibraryButtonImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarBooks");
        ContentLibraryGroupBackgroundImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarBG_PointFiltering");

        ContentLibrarySubButtonImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarBookNormal");
        // The image's sprite is set as well as the swapper's Normal and Hover sprites, so the
        // button looks right before the first hover event.
        ContentLibrarySubButtonImage.GetComponent<ButtonSpriteSwapper>().Normal = ApplicationSpriteManager.Instance.Load("TopBarBookNormal");
        ContentLibrarySubButtonImage.GetComponent<ButtonSpriteSwapper>().Hover = ApplicationSpriteManager.Instance.Load("TopBarBookActive");

        ContentModelsImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarSettings");
        ContentModelsGroupBackgroundImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarBG_PointFiltering");

        ContentModelsSubButton1Image.sprite = ApplicationSpriteManager.Instance.Load("TopBarBlockNormal");
        ContentModelsSubButton1Image.GetComponent<ButtonSpriteSwapper>().Normal = ApplicationSpriteManager.Instance.Load("TopBarBlockNormal");
        ContentModelsSubButton1Image.GetComponent<ButtonSpriteSwapper>().Hover = ApplicationSpriteManager.Instance.Load("TopBarBlockActive");

        ContentModelsSubButton2Image.sprite = ApplicationSpriteManager.Instance.Load("TopBarPlayNormal");
        ContentModelsSubButton2Image.GetComponent<ButtonSpriteSwapper>().Normal = ApplicationSpriteManager.Instance.Load("TopBarPlayNormal");
        ContentModelsSubButton2Image.GetComponent<ButtonSpriteSwapper>().Hover = ApplicationSpriteManager.Instance.Load("TopBarPlayActive");

        CaptureToolImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarCamera");
        CaptureToolGroupBackgroundImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarBG_PointFiltering");

        // The plain icons are loaded here. SelectCaptureModeButton swaps in the "_on" variant for
        // the current mode.
        CaptureToolButtonImages[0].sprite = ApplicationSpriteManager.Instance.Load("capture_toggle_icn_picture");
        CaptureToolButtonImages[1].sprite = ApplicationSpriteManager.Instance.Load("capture_toggle_icn_video");
        CaptureToolButtonImages[2].sprite = ApplicationSpriteManager.Instance.Load("capture_toggle_icn_screenshot");

        SDTImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarNote");
        SDTGroupBackgroundImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarBG_PointFiltering");

        // The lock button has no swapper. HandleSDTLock switches this sprite between the Lock and
        // Unlock sprites.
        SDTButtonImages[0].sprite = ApplicationSpriteManager.Instance.Load("Unlock");

        SDTButtonImages[1].sprite = ApplicationSpriteManager.Instance.Load("AddDefault");
        SDTButtonImages[1].GetComponent<ButtonSpriteSwapper>().Normal = ApplicationSpriteManager.Instance.Load("AddDefault");
        SDTButtonImages[1].GetComponent<ButtonSpriteSwapper>().Hover = ApplicationSpriteManager.Instance.Load("AddSelect");

        SDTButtonImages[2].sprite = ApplicationSpriteManager.Instance.Load("TabsDefault");

        SDTButtonImages[2].GetComponent<ButtonSpriteSwapper>().Normal = ApplicationSpriteManager.Instance.Load("TabsDefault");
        SDTButtonImages[2].GetComponent<ButtonSpriteSwapper>().Hover = ApplicationSpriteManager.Instance.Load("TabsSelect");

        SDTButtonImages[3].sprite = ApplicationSpriteManager.Instance.Load("Remove");
        SDTButtonImages[3].GetComponent<ButtonSpriteSwapper>().Normal = ApplicationSpriteManager.Instance.Load("Remove");
        SDTButtonImages[3].GetComponent<ButtonSpriteSwapper>().Hover = ApplicationSpriteManager.Instance.Load("RemoveSelect");

        SDTButtonImages[4].sprite = ApplicationSpriteManager.Instance.Load("Export");
        SDTButtonImages[4].GetComponent<ButtonSpriteSwapper>().Normal = ApplicationSpriteManager.Instance.Load("Export");
        SDTButtonImages[4].GetComponent<ButtonSpriteSwapper>().Hover = ApplicationSpriteManager.Instance.Load("ExportSelect");

        DisplayPaneImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarDisplay");
        // Uses a different background sprite from the other groups, matching a group that has no
        // sub buttons.
        DisplayPaneGroupBackgroundImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarBG_PointFilteringNoSubMenu");

        foreach (var divider in SDTButtonDividers)
        {
            divider.sprite = ApplicationSpriteManager.Instance.Load("TopBarButtonDivider_PointFiltering");
        }
        foreach (var divider in TopBarButtonDividers)
        {
            divider.sprite = ApplicationSpriteManager.Instance.Load("DividerIndent_PointFiltering");
        }

        HaltExecutionImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarStop");
        HelpImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarHelp");

        // OnDestroy removes the display pane subscription.
        NotificationCenter.Instance.DisplayPaneViewChangeNotification += OnDisplayPaneViewChange;
        ScreenResolutionManager.Instance.OnScreenResolutionChanged += OnScreenResolutionChanged;

        // Called last because its ResetWebViewState call fills TopBarGroupValues and the
        // dictionaries, which switches LateUpdate on.
        InitWebViewManager();
    }


    /// <summary>
    /// Takes the WebViewManager from this same GameObject, replacing any value set in the
    /// inspector. It then wires the resize, return URL and button state events from the page to
    /// this class before loading the start URL.
    /// </summary>
    private void InitWebViewManager()
    {
        WebViewManager = GetComponent<WebViewManager>();
        WebViewManager.Initialize();

        WebViewManager.OnBackgroundResizeMessage += UpdateBackgroundSize;
        WebViewManager.OnReturnURLUpdated += RecordReturnURL;
        WebViewManager.OnUpdateApplicationButton += SetSDTButtonInteractable;
        WebViewManager.ActivelyRequestMessages = true;

        ResetWebViewState();
    }

    /// <summary>
    /// Runs only while a web tab is shown and no frame animation is running. It redraws the frame
    /// fully open for the new resolution, whereas a running frame animation recomputes the insets
    /// on each of its own frames.
    /// </summary>
    void OnScreenResolutionChanged(int width, int height)
    {
        if (TabRequiringBackgroundShown && Animations[TopBarGroups.WebFrame] == null)
        {
            AnimateWebFrame(true, 1f);
        }
    }

    /// <summary>
    /// Loads the configured start URL. It then rebuilds the three per-group dictionaries with a
    /// null entry for every enum value, so later indexer lookups never throw KeyNotFoundException.
    /// Both selection markers are reset to None.
    /// </summary>
    void ResetWebViewState()
    {
        WebViewManager.LoadURL(WebViewConfigurationController.CurrentConfiguration.InitURL);
        TopBarGroupValues = Enum.GetValues(typeof(TopBarGroups));
        Animations.Clear();
        AnimationCompletions.Clear();
        returnURLs.Clear();
        LastActiveSelection = TopBarGroups.None;
        CurrentActiveSelection = TopBarGroups.None;
        foreach (TopBarGroups knownGroup in TopBarGroupValues)
        {
            Animations.Add(knownGroup, null);
            AnimationCompletions.Add(knownGroup, null);
            returnURLs.Add(knownGroup, null);
        }
        // Replaced with a new dictionary instead of cleared, then refilled only from layout
        // elements that actually have a Button.
        SDTButtons = new Dictionary<string, Button>();
        foreach (var item in SDTButtonLayoutElements)
        {
            var button = item.GetComponent<Button>();
            if (button != null)
            {
                SDTButtons.Add(item.name, button);
            }
        }
    }

    /// <summary>
    /// Removes only the display pane handler that Init added to NotificationCenter.
    /// </summary>
    void OnDestroy()
    {
        NotificationCenter.Instance.DisplayPaneViewChangeNotification -= OnDisplayPaneViewChange;
    }

    /// <summary>
    /// Keeps the Display Pane group in step with the pane's visibility reported by
    /// NotificationCenter. It queues None when the pane hides while selected, and DisplayPane when
    /// it shows while not selected. It is ignored during a capture, so the capture group stays
    /// open.
    /// </summary>
    void OnDisplayPaneViewChange(System.Object sender, NotificationCenter.DisplayPaneViewChangeEventArgs eventArgs)
    {
        if (CurrentlyCapturing())
        {
            return;
        }

        if (!eventArgs.IsVisible)
        {
            if (DisplayPaneGroupSelected)
            {
                QueueActiveGroupSelection(TopBarGroups.None);
            }
        }
        else
        {
            if (!DisplayPaneGroupSelected)
            {
                QueueActiveGroupSelection(TopBarGroups.DisplayPane);
            }
        }
    }

    public void OnGotoLobby()
    {
        GoToLobby();
    }

    /// <summary>
    /// Queues None for the toolbar but hides the web view at once, without the frame animation,
    /// before saving and moving to the lobby.
    /// </summary>
    void GoToLobby()
    {
        QueueActiveGroupSelection(TopBarGroups.None);
        HideWebview();
        AppManager.Instance.SaveProjectFileAndDataAndGotoLobby();
    }

    /// <summary>
    /// Sets one frame of the open or close animation for a progress value from 0 to 1. The Unity
    /// frame keeps the normalised left and top position, while its height moves between 0 and the
    /// normalised height. The native web view insets and the grey overlay alpha are then set for
    /// the same progress.
    /// </summary>
    void AnimateWebFrame(bool show, float animationProgress)
    {
        float initialHeight = show ? 0 : WebViewManager.NormalizedResolutionInsets.Height;
        float finalHeight = show ? WebViewManager.NormalizedResolutionInsets.Height : 0;

        WebViewFrameRectTransform.anchoredPosition =
            new Vector2(
                WebViewManager.NormalizedResolutionInsets.Left,
                -WebViewManager.NormalizedResolutionInsets.Top);
        WebViewFrameRectTransform.sizeDelta =
            new Vector2(
                WebViewManager.NormalizedResolutionInsets.Width,
                Mathf.Lerp(initialHeight, finalHeight, animationProgress));

        WebViewInsets currentResolutionInsets = WebViewManager.CurrentResolutionInsets;
        int initialInteriorHeight = show ? currentResolutionInsets.Bottom : currentResolutionInsets.Bottom + currentResolutionInsets.Height;
        int finalInteriorHeight = show ? currentResolutionInsets.Bottom + currentResolutionInsets.Height : currentResolutionInsets.Bottom;
        float currentInteriorHeight = Mathf.Lerp(finalInteriorHeight, initialInteriorHeight, animationProgress);
        // The clamp stops the bottom inset from going negative when the top inset plus the
        // interior height is taller than the screen.
        int bottomInset = Mathf.Clamp(Screen.height - currentResolutionInsets.Top - (int)currentInteriorHeight, 0, int.MaxValue);
        WebViewManager.WebView.SetInsets(
            new WebViewInsets(currentResolutionInsets.Top,
                currentResolutionInsets.Left,
                (int)currentInteriorHeight,
                currentResolutionInsets.Right,
                currentResolutionInsets.Width,
                bottomInset));


        // 102 out of 255 is the full overlay strength. Opening at Full size fades in, for example
        // to 51 at progress 0.5. Every other case fades out as 1 - progress.
        byte alphaChannel = (byte)(102f * ((show && WebViewManager.CurrentWebViewSize == WebViewManager.WebViewSize.Full) ? animationProgress : (1f - animationProgress)));
        WebViewManager.BackgroundGreyoutSolidColor.color = new Color32(0, 0, 0, alphaChannel);
    }

    /// <summary>
    /// Handles the background resize message from WebViewManager. It sets the overlay and frame
    /// straight to their final state with no animation: alpha 102 and enabled only for a showing
    /// Full-size view, otherwise disabled with alpha 0.
    /// </summary>
    public void UpdateBackgroundSize()
    {
        bool isFull = WebViewManager.IsShowing && WebViewManager.CurrentWebViewSize == WebViewManager.WebViewSize.Full;
        WebViewManager.BackgroundGreyoutSolidColor.enabled = isFull;
        byte alphaChannel = (byte)(102 * (isFull ? 1 : 0));
        WebViewManager.BackgroundGreyoutSolidColor.color = new Color32(0, 0, 0, alphaChannel);    // Gray overlay.

        WebViewFrameRectTransform.sizeDelta = new Vector2(WebViewManager.NormalizedResolutionInsets.Width, WebViewManager.NormalizedResolutionInsets.Height);
    }

    /// <summary>
    /// The overlay is enabled only for Full size. AnimateWebFrame then sets its alpha frame by
    /// frame.
    /// </summary>
    public void ShowWebView()
    {
        WebViewManager.Show();
        WebViewFrameImage.enabled = true;
        WebViewManager.BackgroundGreyoutSolidColor.enabled = (WebViewManager.CurrentWebViewSize == WebViewManager.WebViewSize.Full);
    }

    /// <summary>
    /// Hides the view and overlay at once and also calls AppManager.MovieFinished. Both the frame
    /// close completion and GoToLobby arrive here.
    /// </summary>
    public void HideWebview()
    {
        WebViewManager.Hide();
        WebViewFrameImage.enabled = false;
        WebViewManager.BackgroundGreyoutSolidColor.enabled = false;
        AppManager.Instance.MovieFinished();
    }

    /// <summary>
    /// True while any group that shows web content is selected. On a change it shows the web view
    /// at once when opening. Hiding happens only in the completion closure, so the view stays
    /// visible while the frame closes. Both closures read webFrameShown when they run, not when
    /// they are created.
    /// </summary>
    bool TabRequiringBackgroundShown
    {
        get
        {
            return webFrameShown;
        }
        set
        {
            if (value != webFrameShown)
            {
                webFrameShown = value;

                if (webFrameShown)
                {
                    ShowWebView();
                }

                // A new local for each change, captured by the closure, so each animation has its
                // own progress counter.
                float progress = 0;
                Animations[TopBarGroups.WebFrame] =
                    (string nothing) =>
                {
                    if (progress < 1f)
                    {
                        progress = Mathf.Clamp01(progress + Time.deltaTime * animationSpeed);
                        AnimateWebFrame(webFrameShown, progress);
                        return true;
                    }
                    return false;
                };

                AnimationCompletions[TopBarGroups.WebFrame] =
                    (string nothing) =>
                {
                    if (!webFrameShown)
                    {
                        HideWebview();
                    }
                    return true;
                };
            }
        }
    }

    /// <summary>
    /// On selection, the background and sub button group are enabled at once so they can fade in.
    /// On deselection they stay visible through the fade out and are disabled in the completion.
    /// The group moves from 60 to 120 wide, the sub button from 0 to 34 and the left padding from
    /// -3 to 2. At progress 0.5 that gives 90, 17 and (int)-0.5 = 0, because the cast truncates
    /// toward zero.
    /// </summary>
    bool ContentLibraryGroupSelected
    {
        get
        {
            return contentLibraryGroupSelected;
        }
        set
        {
            if (value != contentLibraryGroupSelected)
            {
                contentLibraryGroupSelected = value;

                if (contentLibraryGroupSelected)
                {
                    ContentLibraryGroupBackgroundImage.enabled = contentLibraryGroupSelected;
                    ContentLibrarySubButtonGroup.SetActive(contentLibraryGroupSelected);
                    ContentLibraryDividerImages.SetVisible(false, false);
                }

                float progress = 0;
                float targetWidth = contentLibraryGroupSelected ? 120 : 60;
                float initialWidth = contentLibraryGroupSelected ? 60 : 120;
                float initialButtonWidth = contentLibraryGroupSelected ? 0 : 34;
                float targetButtonWidth = contentLibraryGroupSelected ? 34 : 0;
                int initialLeftPadding = contentLibraryGroupSelected ? -3 : 2;
                int targetLeftPadding = contentLibraryGroupSelected ? 2 : -3;
                Animations[TopBarGroups.ContentLibrary] =
                    (string nothing) =>
                {
                    if (progress < 1f)
                    {
                        progress = Mathf.Clamp01(progress + Time.deltaTime * animationSpeed);
                        ContentLibraryLayoutGroup.preferredWidth = Mathf.Lerp(initialWidth, targetWidth, progress);
                        // The height follows the width, so the layout element stays square as it
                        // grows.
                        ContentLibraryLayoutGroup.preferredHeight = ContentLibraryLayoutGroup.preferredWidth;
                        ContentLibrarySubButtonLayout.preferredWidth = Mathf.Lerp(initialButtonWidth, targetButtonWidth, progress);
                        ContentLibrarySubButtonLayout.preferredHeight = ContentLibrarySubButtonLayout.preferredWidth;
                        // The byte cast truncates, for example 255 * 0.5 = 127.5 becomes 127. It
                        // fades in when selected and out when deselected.
                        byte alphaChannel = (byte)(255f * (contentLibraryGroupSelected ? progress : 1f - progress));
                        ContentLibraryGroupBackgroundImage.color = new Color32(255, 255, 255, alphaChannel);
                        ContentLibrarySubButtonImage.color = new Color32(255, 255, 255, alphaChannel);
                        ContentLibraryGroupHorizontalLayout.padding.left = (int)Mathf.Lerp(initialLeftPadding, targetLeftPadding, progress);
                        return true;
                    }
                    return false;
                };

                AnimationCompletions[TopBarGroups.ContentLibrary] =
                    (string nothing) =>
                {
                    if (!contentLibraryGroupSelected)
                    {
                        ContentLibraryGroupBackgroundImage.enabled = false;
                        ContentLibrarySubButtonGroup.SetActive(false);
                        // The left divider always comes back. The right one stays hidden while
                        // Content Models is selected.
                        ContentLibraryDividerImages.SetVisible(true, !ContentModelsGroupSelected);
                    }
                    return true;
                };
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as Content Library, but the group grows from 60 to 162 wide and two
    /// sub buttons grow from 0 to 34 together.
    /// </summary>
    bool ContentModelsGroupSelected
    {
        get
        {
            return contentModelsGroupSelected;
        }
        set
        {
            if (value != contentModelsGroupSelected)
            {
                contentModelsGroupSelected = value;

                if (contentModelsGroupSelected)
                {
                    ContentModelsGroupBackgroundImage.enabled = contentModelsGroupSelected;
                    ContentModelsSubButtonGroup.SetActive(contentModelsGroupSelected);
                    ContentModelsDividerImages.SetVisible(false, false);
                }

                float progress = 0;
                float targetWidth = contentModelsGroupSelected ? 162 : 60;
                float initialWidth = contentModelsGroupSelected ? 60 : 162;
                float initialButtonWidth = contentModelsGroupSelected ? 0 : 34;
                float targetButtonWidth = contentModelsGroupSelected ? 34 : 0;
                int initialLeftPadding = contentModelsGroupSelected ? -3 : 2;
                int targetLeftPadding = contentModelsGroupSelected ? 2 : -3;
                Animations[TopBarGroups.ContentModels] =
                    (string nothing) =>
                {
                    if (progress < 1f)
                    {
                        progress = Mathf.Clamp01(progress + Time.deltaTime * animationSpeed);
                        ContentModelsLayoutGroup.preferredWidth = Mathf.Lerp(initialWidth, targetWidth, progress);
                        ContentModelsLayoutGroup.preferredHeight = ContentModelsLayoutGroup.preferredWidth;
                        ContentModelsSubButton1Layout.preferredWidth = Mathf.Lerp(initialButtonWidth, targetButtonWidth, progress);
                        ContentModelsSubButton1Layout.preferredHeight = ContentModelsSubButton1Layout.preferredWidth;
                        ContentModelsSubButton2Layout.preferredWidth = Mathf.Lerp(initialButtonWidth, targetButtonWidth, progress);
                        ContentModelsSubButton2Layout.preferredHeight = ContentModelsSubButton2Layout.preferredWidth;
                        byte alphaChannel = (byte)(255f * (contentModelsGroupSelected ? progress : 1f - progress));
                        ContentModelsGroupBackgroundImage.color = new Color32(255, 255, 255, alphaChannel);
                        ContentModelsSubButton1Image.color = new Color32(255, 255, 255, alphaChannel);
                        ContentModelsSubButton2Image.color = new Color32(255, 255, 255, alphaChannel);
                        ContentModelsGroupHorizontalLayout.padding.left = (int)Mathf.Lerp(initialLeftPadding, targetLeftPadding, progress);
                        return true;
                    }
                    return false;
                };

                AnimationCompletions[TopBarGroups.ContentModels] =
                    (string nothing) =>
                {
                    if (!contentModelsGroupSelected)
                    {
                        ContentModelsGroupBackgroundImage.enabled = contentModelsGroupSelected;
                        ContentModelsSubButtonGroup.SetActive(contentModelsGroupSelected);
                        // Each divider comes back only if the neighbouring group on that side,
                        // Content Library on the left or Capture Tool on the right, is not
                        // selected.
                        ContentModelsDividerImages.SetVisible(!ContentLibraryGroupSelected, !CaptureToolGroupSelected);
                    }
                    return true;
                };
            }
        }
    }

    /// <summary>
    /// Ignored during a capture. Opening shows the capture pane and updates the mode icons at once,
    /// before the queued selection is applied. Closing goes only through the queue, and then the
    /// setter hides the pane.
    /// </summary>
    public void OnCaptureTool()
    {
        if (CurrentlyCapturing())
        {
            return;
        }

        if (!CaptureToolGroupSelected)
        {
            QueueActiveGroupSelection(TopBarGroups.CaptureTool);
            CaptureToolPane.Instance.Show(true);
            SelectCaptureModeButton();
        }
        else
        {
            QueueActiveGroupSelection(TopBarGroups.None);
        }
    }

    /// <summary>
    /// Converts the pane's mode to an int and subtracts 1 to get the button index. A mode value of
    /// 2 gives index 1, which turns on the video icon. A value outside 1 to 3 leaves all three
    /// icons off.
    /// </summary>
    void SelectCaptureModeButton()
    {
        int index = (int)CaptureToolPane.Instance.CurrentCaptureMode - 1;
        CaptureToolButtonImages[0].sprite = ApplicationSpriteManager.Instance.Load(index == 0 ? "capture_toggle_icn_picture_on" : "capture_toggle_icn_picture");
        CaptureToolButtonImages[1].sprite = ApplicationSpriteManager.Instance.Load(index == 1 ? "capture_toggle_icn_video_on" : "capture_toggle_icn_video");
        CaptureToolButtonImages[2].sprite = ApplicationSpriteManager.Instance.Load(index == 2 ? "capture_toggle_icn_screenshot_on" : "capture_toggle_icn_screenshot");
    }

    /// <summary>
    /// Each capture mode handler passes the request to the pane first, then redraws the icons from
    /// the pane's resulting mode.
    /// </summary>
    public void OnCaptureToolCamera()
    {
        CaptureToolPane.Instance.OnCaptureToolCamera();
        SelectCaptureModeButton();
    }

    public void OnCaptureToolVideo()
    {
        CaptureToolPane.Instance.OnCaptureToolVideo();
        SelectCaptureModeButton();
    }

    public void OnCaptureToolCanvas()
    {
        CaptureToolPane.Instance.OnCaptureToolCanvas();
        SelectCaptureModeButton();
    }

    /// <summary>
    /// Selecting enables the background and sub buttons at once. Deselecting hides the capture pane
    /// at once. The group grows from 60 to 204 wide, each of the three buttons from 0 to 34, the
    /// capture background from zero to 485 by 270, and the left padding from -3 to 1.
    /// </summary>
    bool CaptureToolGroupSelected
    {
        get
        {
            return captureToolGroupSelected;
        }
        set
        {
            if (value != captureToolGroupSelected)
            {
                captureToolGroupSelected = value;

                if (captureToolGroupSelected)
                {
                    CaptureToolGroupBackgroundImage.enabled = captureToolGroupSelected;
                    CaptureToolSubButtonGroup.SetActive(captureToolGroupSelected);
                    CaptureToolDividerImages.SetVisible(false, false);
                }
                else
                {
                    // Only the false case reaches here, so this hides the pane before the collapse
                    // animation starts.
                    CaptureToolPane.Instance.Show(captureToolGroupSelected);
                }

                float progress = 0;
                float targetWidth = captureToolGroupSelected ? 204 : 60;
                float initialWidth = captureToolGroupSelected ? 60 : 204;
                float initialButtonWidth = captureToolGroupSelected ? 0 : 34;
                float targetButtonWidth = captureToolGroupSelected ? 34 : 0;
                Vector2 captureTabInitialSize = captureToolGroupSelected ? Vector2.zero : new Vector2(485f, 270f);
                Vector2 captureTabTargetSize = captureToolGroupSelected ? new Vector2(485f, 270f) : Vector2.zero;
                int initialLeftPadding = captureToolGroupSelected ? -3 : 1;
                int targetLeftPadding = captureToolGroupSelected ? 1 : -3;

                Animations[TopBarGroups.CaptureTool] =
                    (string nothing) =>
                {
                    if (progress < 1f)
                    {
                        progress = Mathf.Clamp01(progress + Time.deltaTime * animationSpeed);
                        CaptureToolLayoutGroup.preferredWidth = Mathf.Lerp(initialWidth, targetWidth, progress);
                        CaptureToolLayoutGroup.preferredHeight = CaptureToolLayoutGroup.preferredWidth;
                        foreach (var layoutElement in CaptureToolButtonLayoutElements)
                        {
                            layoutElement.preferredWidth = Mathf.Lerp(initialButtonWidth, targetButtonWidth, progress);
                            layoutElement.preferredHeight = layoutElement.preferredWidth;
                        }
                        byte alphaChannel = (byte)(255f * (captureToolGroupSelected ? progress : 1f - progress));
                        CaptureToolGroupBackgroundImage.color = new Color32(255, 255, 255, alphaChannel);
                        foreach (var buttonImage in CaptureToolButtonImages)
                        {
                            buttonImage.color = new Color32(255, 255, 255, alphaChannel);
                        }
                        // The capture background RectTransform is sized along with the toolbar
                        // group, from nothing to its full 485 by 270.
                        CaptureToolBackground.sizeDelta = Vector2.Lerp(captureTabInitialSize, captureTabTargetSize, progress);
                        CaptureToolGroupHorizontalLayout.padding.left = (int)Mathf.Lerp(initialLeftPadding, targetLeftPadding, progress);
                        return true;
                    }
                    return false;
                };

                AnimationCompletions[TopBarGroups.CaptureTool] =
                    (string nothing) =>
                {
                    if (!captureToolGroupSelected)
                    {
                        CaptureToolGroupBackgroundImage.enabled = captureToolGroupSelected;
                        CaptureToolSubButtonGroup.SetActive(captureToolGroupSelected);
                        // The left divider depends on Content Models and the right one on the SDT
                        // group, following the same neighbour rule as the other groups.
                        CaptureToolDividerImages.SetVisible(!ContentModelsGroupSelected, !SDTGroupSelected);
                    }
                    // Runs in both directions with the final state, so the pane learns when
                    // opening or closing has finished.
                    CaptureToolPane.Instance.AnimationComplete(captureToolGroupSelected);
                    return true;
                };
            }
        }
    }

    /// <summary>
    /// The group's width comes from the lock animation. SetSDTLock is called after the field
    /// changes, so SetSDTLockedAnimation sees the new selection. The StudentDocumentationTool
    /// closure only counts progress up to 1, so its completion runs after the same length of time
    /// as the other groups.
    /// </summary>
    bool SDTGroupSelected
    {
        get
        {
            return sdtGroupSelected;
        }
        set
        {
            if (value != sdtGroupSelected)
            {
                sdtGroupSelected = value;
                // Reapplies the current lock state on every open and close. This updates the
                // toggle, sends lock or unlock to the page and starts the LockSDT resize.
                SetSDTLock(sdtLocked);

                if (sdtGroupSelected)
                {
                    SDTGroupBackgroundImage.enabled = sdtGroupSelected;
                    SDTSubButtonGroup.SetActive(sdtGroupSelected);
                    SDTDividerImages.SetVisible(false, false);
                }

                float progress = 0;
                Animations[TopBarGroups.StudentDocumentationTool] =
                    (string nothing) =>
                {
                    if (progress < 1f)
                    {
                        progress = Mathf.Clamp01(progress + Time.deltaTime * animationSpeed);
                        return true;
                    }
                    return false;
                };

                AnimationCompletions[TopBarGroups.StudentDocumentationTool] =
                    (string nothing) =>
                {
                    if (!sdtGroupSelected)
                    {
                        SDTGroupBackgroundImage.enabled = sdtGroupSelected;
                        SDTSubButtonGroup.SetActive(sdtGroupSelected);
                        // The right divider is always shown again. The left one stays hidden while
                        // Capture Tool is selected.
                        SDTDividerImages.SetVisible(!CaptureToolGroupSelected, true);
                    }
                    return true;
                };
            }
        }
    }

    /// <summary>
    /// Animates the SDT group width and the three middle buttons to match the lock and selection
    /// state. The group starts from its current preferred width. The target is 305 when open and
    /// unlocked, 175 when open and locked, and 0 when closed. The button target is 34 only when
    /// open and unlocked. Unlocking while open, for example, grows the group from 175 to 305 and
    /// the buttons from 0 to 34.
    /// </summary>
    void SetSDTLockedAnimation()
    {
        AppManager.Instance.MovieFinished();
        float progress = 0;
        float initialButtonWidth = SDTButtonLayoutElements[0].minWidth;
        float targetButtonWidth = SDTGroupSelected ? (sdtLocked == false) ? 34 : 0 : 0;

        float targetWidth = SDTGroupSelected ? (sdtLocked == false) ? 305 : 175 : 0;
        float initialWidth = SDTLayoutGroup.preferredWidth;

        // The middle buttons are activated before the animation so they are visible while they
        // grow. They are deactivated only in the completion, and only when locked.
        if (sdtLocked == false)
        {
            for (int i = 1; i < 4; i++)
            {
                SDTButtonLayoutElements[i].gameObject.SetActive(true);
            }
        }

        Animations[TopBarGroups.LockSDT] =
                    (string nothing) =>
                    {
                        if (progress < 1f)
                        {
                            // Runs three times faster than the group animations, so it finishes in
                            // about a ninth of a second.
                            progress = Mathf.Clamp01(progress + Time.deltaTime * animationSpeed * 3);
                            SDTLayoutGroup.preferredWidth = Mathf.Lerp(initialWidth, targetWidth, progress);
                            SDTLayoutGroup.preferredHeight = SDTLayoutGroup.preferredWidth;
                            // Fades in when unlocked and out when locked, whether or not the group
                            // is selected.
                            byte alphaChannel = (byte)(255f * (sdtLocked == false ? progress : 1f - progress));
                            SDTGroupBackgroundImage.color = new Color32(255, 255, 255, alphaChannel);

                            for (int i = 1; i < 4; i++)
                            {
                                SDTButtonLayoutElements[i].minWidth = Mathf.Lerp(initialButtonWidth, targetButtonWidth, progress);
                                SDTButtonLayoutElements[i].minHeight = Mathf.Lerp(initialButtonWidth, targetButtonWidth, progress);
                                SDTButtonImages[i].color = new Color32(255, 255, 255, alphaChannel);
                            }
                            return true;
                        }
                        return false;
                    };
        AnimationCompletions[TopBarGroups.LockSDT] =
        (string nothing) =>
        {
            if (sdtLocked)
            {
                for (int i = 1; i < 4; i++)
                {
                    SDTButtonLayoutElements[i].gameObject.SetActive(false);
                }
            }
            return true;
        };
    }

    /// <summary>
    /// Only fades the background, with no width change or sub buttons. When deselected, its
    /// completion also sets the display pane model to the "DisplayHide" mode.
    /// </summary>
    bool DisplayPaneGroupSelected
    {
        get
        {
            return displayPaneGroupSelected;
        }
        set
        {
            if (value != displayPaneGroupSelected)
            {
                displayPaneGroupSelected = value;

                if (displayPaneGroupSelected)
                {
                    DisplayPaneGroupBackgroundImage.enabled = displayPaneGroupSelected;
                    DisplayPaneDividerImages.SetVisible(false, false);
                }

                float progress = 0;
                Animations[TopBarGroups.DisplayPane] =
                    (string nothing) =>
                {
                    if (progress < 1f)
                    {
                        progress = Mathf.Clamp01(progress + Time.deltaTime * animationSpeed);
                        byte alphaChannel = (byte)(255f * (displayPaneGroupSelected ? progress : 1f - progress));
                        DisplayPaneGroupBackgroundImage.color = new Color32(255, 255, 255, alphaChannel);
                        return true;
                    }
                    return false;
                };

                AnimationCompletions[TopBarGroups.DisplayPane] =
                    (string nothing) =>
                {
                    if (!displayPaneGroupSelected)
                    {
                        DisplayPaneGroupBackgroundImage.enabled = displayPaneGroupSelected;
                        // The left divider stays hidden while Help is selected. The right one
                        // always comes back.
                        DisplayPaneDividerImages.SetVisible(!HelpGroupSelected, true);
                        DisplayPaneModel.Instance.SetMode("DisplayHide");
                    }
                    return true;
                };
            }
        }
    }

    /// <summary>
    /// First steps every running animation once. A closure that returns false has its completion
    /// run, and both entries are cleared in the same frame. After that, at most one queued
    /// selection is applied, and only once its delay has passed. Closures created by that selection
    /// take their first step on the next frame.
    /// </summary>
    private void LateUpdate()
    {
        if (TopBarGroupValues == null)
        {
            return;
        }


        foreach (TopBarGroups knownGroup in TopBarGroupValues)
        {
            if (Animations[knownGroup] != null)
            {
                if (Animations[knownGroup](string.Empty))
                {
                    continue;
                }

                if (AnimationCompletions[knownGroup] != null)
                {
                    AnimationCompletions[knownGroup](string.Empty);
                    Animations[knownGroup] = null;
                    AnimationCompletions[knownGroup] = null;
                }
            }
        }

        if (topBarStateEvents.Count > 0 && Time.realtimeSinceStartup > nextEventTime)
        {
            // The delay comes from the group being applied now, read with Peek before Dequeue. A 0
            // delay still allows only one selection per frame, because the comparison is strict
            // and the loop runs once per call.
            nextEventTime = Time.realtimeSinceStartup + topbarGroupActivationDelays[topBarStateEvents.Peek()];
            SetActiveGroupSelection(topBarStateEvents.Dequeue());
        }
    }

    /// <summary>
    /// The public way to change the selection, used by every handler here. A group already waiting
    /// in the queue is not added again.
    /// </summary>
    public void QueueActiveGroupSelection(TopBarGroups selectedGroup)
    {
        if (!topBarStateEvents.Contains(selectedGroup))
        {
            topBarStateEvents.Enqueue(selectedGroup);
        }
    }

    /// <summary>
    /// Handles OnReturnURLUpdated. The first matching prefix is removed and the rest is stored for
    /// that group. A URL with no known prefix is logged and nothing is stored. The url must not be
    /// null, because StartsWith is called on it.
    /// </summary>
    public void RecordReturnURL(string url)
    {
        foreach (KeyValuePair<string, TopBarGroups> prefix in returnURLPrefixes)
        {
            if (url.StartsWith(prefix.Key))
            {
                returnURLs[prefix.Value] = url.Substring(prefix.Key.Length);
                return;
            }
        }
        Debug.LogError("Failed to set ReturnUrl for " + url);
    }

    /// <summary>
    /// Makes the same page request that SetActiveGroupSelection sends when leaving the SDT group,
    /// for the current project.
    /// </summary>
    public void SaveSDTData()
    {
        GetProjectFromSDT(AppManager.Instance.CurrentProjectID);
    }

    /// <summary>
    /// True only when the capture group is the applied selection and the pane reports that a
    /// capture is running. Every tab handler except the model library links returns early when it
    /// is true.
    /// </summary>
    bool CurrentlyCapturing()
    {
        return CurrentActiveSelection == TopBarGroups.CaptureTool && CaptureToolPane.Instance.CurrentlyCapturing;
    }

    /// <summary>
    /// Sets every group flag from one target, so at most one group ends up selected. The SDT flag
    /// is read before it is overwritten, so the page is asked for the project exactly when leaving
    /// SDT. Switching between two web tabs leaves TabRequiringBackgroundShown true, so its setter
    /// does nothing. AnimateWebFrame(true, 1) then redraws the open frame for the new tab.
    /// </summary>
    private void SetActiveGroupSelection(TopBarGroups selectedGroup)
    {
        AppManager.Instance.MovieFinished();

        if (selectedGroup != TopBarGroups.None)
        {
            LastActiveSelection = selectedGroup;
        }
        CurrentActiveSelection = selectedGroup;

        ContentLibraryGroupSelected = selectedGroup == TopBarGroups.ContentLibrary;
        ContentModelsGroupSelected = selectedGroup == TopBarGroups.ContentModels;
        CaptureToolGroupSelected = selectedGroup == TopBarGroups.CaptureTool;
        DisplayPaneGroupSelected = selectedGroup == TopBarGroups.DisplayPane;
        HelpGroupSelected = selectedGroup == TopBarGroups.Help;

        // Must come before the SDT assignment below. Moving it after would mean this check never
        // sees SDT as selected while switching away from it.
        if (SDTGroupSelected && selectedGroup != TopBarGroups.StudentDocumentationTool)
        {
            GetProjectFromSDT(AppManager.Instance.CurrentProjectID);

        }
        SDTGroupSelected = selectedGroup == TopBarGroups.StudentDocumentationTool;

        bool previousTabRequiringBackgroundShown = TabRequiringBackgroundShown;
        TabRequiringBackgroundShown = ContentLibraryGroupSelected || ContentModelsGroupSelected || SDTGroupSelected || HelpGroupSelected;
        if (previousTabRequiringBackgroundShown && TabRequiringBackgroundShown)
        {
            AnimateWebFrame(true, 1f);
        }
    }

    /// <summary>
    /// Ignored during a capture. When opening, the page navigates at once and the selection is
    /// queued. The navigation is skipped when this was also the last tab applied, so reopening a
    /// closed tab keeps its page. A stored return URL is used in place of the configured default.
    /// Clicking while selected queues None.
    /// </summary>
    public void OnContentLibrary()
    {
        if (CurrentlyCapturing())
        {
            return;
        }

        if (!ContentLibraryGroupSelected)
        {
            if (LastActiveSelection != TopBarGroups.ContentLibrary)
            {
                var returnPath = returnURLs[TopBarGroups.ContentLibrary] ?? WebViewConfigurationController.CurrentConfiguration.ContentLibraryURL;
                LoadURLViaInternalNavigation(returnPath);
            }
            QueueActiveGroupSelection(TopBarGroups.ContentLibrary);
        }
        else
        {
            QueueActiveGroupSelection(TopBarGroups.None);
        }
    }

    /// <summary>
    /// Always goes to the configured Content Library URL, ignoring any stored return URL.
    /// </summary>
    public void OnSubContentLibrary()
    {
        if (CurrentlyCapturing())
        {
            return;
        }

        LoadURLViaInternalNavigation(WebViewConfigurationController.CurrentConfiguration.ContentLibraryURL);
    }

    public void OnContentModels()
    {
        if (CurrentlyCapturing())
        {
            return;
        }

        if (!ContentModelsGroupSelected)
        {
            if (LastActiveSelection != TopBarGroups.ContentModels)
            {
                var returnPath = returnURLs[TopBarGroups.ContentModels] ?? WebViewConfigurationController.CurrentConfiguration.ModelLibraryInspirationURL;
                LoadURLViaInternalNavigation(returnPath);
            }
            QueueActiveGroupSelection(TopBarGroups.ContentModels);
        }
        else
        {
            QueueActiveGroupSelection(TopBarGroups.None);
        }
    }

    /// <summary>
    /// Goes straight to the configured inspiration page. Neither model library link checks
    /// CurrentlyCapturing or changes the selection.
    /// </summary>
    public void OnModelLibraryInspiration()
    {
        LoadURLViaInternalNavigation(WebViewConfigurationController.CurrentConfiguration.ModelLibraryInspirationURL);
    }

    public void OnModelLibraryProgramming()
    {
        LoadURLViaInternalNavigation(WebViewConfigurationController.CurrentConfiguration.ModelLibraryProgrammingURL);
    }

    public bool GetSDTLockStatus()
    {
        return sdtLocked;
    }

    /// <summary>
    /// Handles OnUpdateApplicationButton from the page. Names not registered in SDTButtons are
    /// ignored.
    /// </summary>
    public void SetSDTButtonInteractable(bool isInteractable, string buttonName)
    {
        if (SDTButtons.ContainsKey(buttonName))
            SDTButtons[buttonName].interactable = isInteractable;
    }

    /// <summary>
    /// The lock state is loaded from the saved project before the group is queued. When the setter
    /// later calls SetSDTLock(sdtLocked), it applies the saved state.
    /// </summary>
    public void OnStudentDocumentationTool()
    {
        if (CurrentlyCapturing())
        {
            return;
        }

        if (!SDTGroupSelected)
        {
            sdtLocked = PersisterUtilities.LoadProjectFile(AppManager.Instance.CurrentProjectID).SDTLockedState;
            if (LastActiveSelection != TopBarGroups.StudentDocumentationTool)
            {
                var returnPath = returnURLs[TopBarGroups.StudentDocumentationTool] ?? WebViewConfigurationController.CurrentConfiguration.ContentToolURL;
                LoadURLViaInternalNavigation(returnPath);
            }
            QueueActiveGroupSelection(TopBarGroups.StudentDocumentationTool);
        }
        else
        {
            QueueActiveGroupSelection(TopBarGroups.None);
        }
    }

    /// <summary>
    /// The clicked button's GameObject name is the message posted to the page through
    /// window.unityEmitMessage. Renaming the object changes both the message and its SDTButtons
    /// key. The other three SDT handlers below work the same way.
    /// </summary>
    public void OnSDTAddPage(GameObject buttonNameUsedAsMessageAsWell)
    {
        AppManager.Instance.MovieFinished();

        WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('" + buttonNameUsedAsMessageAsWell.name + "')");
    }

    public void OnSDTTemplateSelector(GameObject buttonNameUsedAsMessageAsWell)
    {
        AppManager.Instance.MovieFinished();

        WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('" + buttonNameUsedAsMessageAsWell.name + "')");
    }

    public void OnSDTDeletePage(GameObject buttonNameUsedAsMessageAsWell)
    {
        AppManager.Instance.MovieFinished();

        WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('" + buttonNameUsedAsMessageAsWell.name + "')");
    }

    public void OnSDTExport(GameObject buttonNameUsedAsMessageAsWell)
    {
        AppManager.Instance.MovieFinished();

        WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('" + buttonNameUsedAsMessageAsWell.name + "')");
    }

    /// <summary>
    /// Drives the state from code: it sets the toggle, the field and then the icon, the page
    /// message and the animation.
    /// </summary>
    public void SetSDTLock(bool state)
    {
        SDTLockToggle.isOn = state;
        sdtLocked = state;
        HandleSDTLock();
    }

    /// <summary>
    /// Toggle callback. The field is taken from the toggle, which is not written back.
    /// </summary>
    public void OnSDTLock(Toggle toggleButton)
    {
        sdtLocked = toggleButton.isOn;
        HandleSDTLock();
    }

    /// <summary>
    /// Swaps the lock icon, sends "lock" or "unlock" to the page and resizes the group to match.
    /// </summary>
    void HandleSDTLock()
    {
        SDTButtonImages[0].sprite = sdtLocked == true ? ApplicationSpriteManager.Instance.Load("Lock") : ApplicationSpriteManager.Instance.Load("Unlock");
        WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('" + (sdtLocked == true ? "lock" : "unlock") + "')");
        SetSDTLockedAnimation();
    }

    /// <summary>
    /// The Guid is written in its default hyphenated form inside a single-quoted window.getProject
    /// call.
    /// </summary>
    public void GetProjectFromSDT(Guid Id)
    {
        WebViewManager.EvaluatingJavaScript("window.getProject('" + Id + "')", true);
    }

    /// <summary>
    /// Backslashes are escaped before quotes, so the backslash added in front of a quote is not
    /// doubled. For example, a'b\c becomes a'b\\c and then a\'b\\c. A null url concatenates as an
    /// empty string, which sends window.goto('').
    /// </summary>
    void LoadURLViaInternalNavigation(string url)
    {
        string escapedUrl = url == null ? null : url.Replace("\\", "\\\\").Replace("'", "\\'");
        WebViewManager.EvaluatingJavaScript("window.goto('" + escapedUrl + "')");
    }

    /// <summary>
    /// Ignored during a capture. When not selected, it queues DisplayPane. When selected and
    /// fullscreen, it queues None. When selected but not fullscreen, the selection stays. The
    /// model's mode is toggled in every case that gets past the capture check.
    /// </summary>
    public void OnDisplayPane()
    {
        if (CurrentlyCapturing())
        {
            return;
        }

        if (!DisplayPaneGroupSelected)
        {
            QueueActiveGroupSelection(TopBarGroups.DisplayPane);
        }
        else if (DisplayPaneModel.Instance.IsFullscreen)
        {
            QueueActiveGroupSelection(TopBarGroups.None);
        }

        DisplayPaneModel.Instance.ToggleModes();
    }

    /// <summary>
    /// Follows the same open and close pattern as Content Library, falling back to the configured
    /// Help URL when no return URL is stored.
    /// </summary>
    public void OnHelp()
    {
        if (CurrentlyCapturing())
        {
            return;
        }

        if (!HelpGroupSelected)
        {
            if (LastActiveSelection != TopBarGroups.Help)
            {
                var returnPath = returnURLs[TopBarGroups.Help] ?? WebViewConfigurationController.CurrentConfiguration.HelpURL;
                LoadURLViaInternalNavigation(returnPath);
            }
            QueueActiveGroupSelection(TopBarGroups.Help);
        }
        else
        {
            QueueActiveGroupSelection(TopBarGroups.None);
        }
    }

    /// <summary>
    /// Only fades the background. When deselected, its completion shows the left divider again, and
    /// shows the right one only while Display Pane is not selected.
    /// </summary>
    bool HelpGroupSelected
    {
        get
        {
            return helpGroupSelected;
        }
        set
        {
            if (value != helpGroupSelected)
            {
                helpGroupSelected = value;

                if (helpGroupSelected)
                {
                    HelpGroupBackgroundImage.enabled = helpGroupSelected;
                    HelpDividerImages.SetVisible(false, false);
                }

                float progress = 0;
                Animations[TopBarGroups.Help] =
                    (string nothing) =>
                {
                    if (progress < 1f)
                    {
                        progress = Mathf.Clamp01(progress + Time.deltaTime * animationSpeed);
                        byte alphaChannel = (byte)(255f * (helpGroupSelected ? progress : 1f - progress));
                        HelpGroupBackgroundImage.color = new Color32(255, 255, 255, alphaChannel);
                        return true;
                    }
                    return false;
                };

                AnimationCompletions[TopBarGroups.Help] =
                    (string nothing) =>
                {
                    if (!helpGroupSelected)
                    {
                        HelpGroupBackgroundImage.enabled = helpGroupSelected;
                        HelpDividerImages.SetVisible(true, !DisplayPaneGroupSelected);
                    }
                    return true;
                };
            }
        }
    }

    /// <summary>
    /// Serializable, so both images can be set in the inspector. SetVisible switches Image.enabled
    /// on each one and needs both to be assigned.
    /// </summary>
    [Serializable]
    public struct ButtonImageDiveders
    {
        public Image Left;
        public Image Right;
        public void SetVisible(bool left, bool right)
        {
            Left.enabled = left;
            Right.enabled = right;
        }
    }

    /// <summary>
    /// A coroutine that yields a frame before each check, and keeps looping until every Animations
    /// and AnimationCompletions entry is null. It then resets the web view state, so no running
    /// closure refers to the old dictionaries. It needs Init to have run, because it enumerates
    /// TopBarGroupValues.
    /// </summary>
    public IEnumerator Reset()
    {
        bool somethingAnimating = true;
        while (somethingAnimating)
        {
            somethingAnimating = false;
            yield return null;
            foreach (TopBarGroups knownGroup in TopBarGroupValues)
            {
                if (Animations[knownGroup] != null || AnimationCompletions[knownGroup] != null)
                {
                    somethingAnimating = true;
                }
            }
        }

        ResetWebViewState();
    }

    /// <summary>
    /// Also the keys of the per-group dictionaries, and the order in which LateUpdate steps their
    /// animations. Here WebFrame and LockSDT serve as keys for the frame and lock animations rather
    /// than as groups the handlers select.
    /// </summary>
    public enum TopBarGroups
    {
        None,
        ContentLibrary,
        ContentModels,
        CaptureTool,
        StudentDocumentationTool,
        DisplayPane,
        WebFrame,
        Help,
        LockSDT,
    }
}
