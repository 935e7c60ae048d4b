using Managers;
using Model.Project;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UI;
using UI.Lobby;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lobby manager.
/// </summary>
public class LobbyManager : MonoBehaviour
{
    /// <summary>
    /// The image exit button.
    /// </summary>
    public Image ImageExitButton;

    /// <summary>
    /// The image lobby logo.
    /// </summary>
    public Image ImageLobbyLogo;

    /// <summary>
    /// The image lobby watermark1.
    /// </summary>
    public Image ImageLobbyWatermark1;

    /// <summary>
    /// The image lobby watermark2.
    /// </summary>
    public Image ImageLobbyWatermark2;

    /// <summary>
    /// The image lobby watermark3.
    /// </summary>
    public Image ImageLobbyWatermark3;

    /// <summary>
    /// The image lobby watermark4.
    /// </summary>
    public Image ImageLobbyWatermark4;

    /// <summary>
    /// The image project area background.
    /// </summary>
    public Image ImageProjectAreaBackground;

    /// <summary>
    /// The image info button.
    /// </summary>
    public Image ImageInfoButton;

    /// <summary>
    /// The info panel rect transform.
    /// </summary>
    public RectTransform InfoPanelRectTransform;

    /// <summary>
    /// The info panel content rect transform.
    /// </summary>
    public RectTransform InfoPanelContentRectTransform;

    /// <summary>
    /// The info panel buttons rect transform.
    /// </summary>
    public RectTransform InfoPanelButtonsRectTransform;

    /// <summary>
    /// The langauge buttons grid layout.
    /// </summary>
    public GridLayoutGroup LangaugeButtonsGridLayout;

    /// <summary>
    /// The infoanimation progress.
    /// </summary>
    private float infoAnimationProgress = 1;

    /// <summary>
    /// From.
    /// </summary>
    private float infoFrom;

    /// <summary>
    /// To.
    /// </summary>
    private float infoTo;

    /// <summary>
    /// The Info button.
    /// </summary>
    public Button InfoButton;

    /// <summary>
    /// Is InfoPanel shown?.
    /// </summary>
    private bool isInfoPanelShown;

    /// <summary>
    /// The info page buttons.
    /// </summary>
    public GameObject[] InfoPageButtons;

    /// <summary>
    /// The info page texts.
    /// </summary>
    public Text[] InfoPageTexts;

    /// <summary>
    /// The instance.
    /// </summary>
    public static LobbyManager Instance;

    /// <summary>
    /// The lobby project prefab.
    /// </summary>
    public GameObject LobbyProjectPrefab;

    /// <summary>
    /// The project panel.
    /// </summary>
    public GameObject ProjectPanel;

    /// <summary>
    /// The project panels.
    /// </summary>
    public ProjectPanel ProjectPanels;

    /// <summary>
    /// The project panel content.
    /// </summary>
    public GameObject ProjectPanelContent;

    /// <summary>
    /// The project panel rect transform.
    /// </summary>
    public RectTransform ProjectPanelRectTransform;

    /// <summary>
    /// The lobby video.
    /// </summary>
    public RectTransform VideoRectTransform;

    /// <summary>
    /// The lobby buttons.
    /// </summary>
    public List<LobbyProjectButton> lobbyButtons = new List<LobbyProjectButton>();

    /// <summary>
    /// The lobby projects.
    /// </summary>
    private List<LobbyProject> lobbyProjects = new List<LobbyProject>();

    /// <summary>
    /// The new project.
    /// </summary>
    public Button NewProject;

    /// <summary>
    /// The expand button.
    /// </summary>
    public Button ExpandButton;

    /// <summary>
    /// The content and video animation curve.
    /// </summary>
    public AnimationCurve ContentAndVideoAnimationCurve;

    /// <summary>
    /// The lobby video.
    /// </summary>
    public LobbyVideo LobbyVideo;

    /// <summary>
    /// The is expanded.
    /// </summary>
    private bool isContentExpanded;

    /// <summary>
    /// The is expanded.
    /// </summary>
    private bool restoreExpandedState;

    /// <summary>
    /// The is expanded or contracting.
    /// </summary>
    private bool isExpandingOrContractingContent;

    /// <summary>
    /// The is expanded or contracting.
    /// </summary>
    private bool isExpandingOrContractingVideo;

    /// <summary>
    /// The animation progress.
    /// </summary>
    private float contentAnimationProgress;

    /// <summary>
    /// The animation progress.
    /// </summary>
    private float videoAnimationProgress;

    /// <summary>
    /// The panel size delta y.
    /// </summary>
    private float fromPanelSizeDeltaY;

    /// <summary>
    /// The panel size delta y.
    /// </summary>
    private float toPanelSizeDeltaY;

    /// <summary>
    /// The rotation angle.
    /// </summary>
    private float fromRotationAngle;

    /// <summary>
    /// The rotation angle.
    /// </summary>
    private float toRotationAngle;

    /// <summary>
    /// The minimum expand y.
    /// </summary>
    private float fromVideoPositionY;

    /// <summary>
    /// The minimum expand y.
    /// </summary>
    private float toVideoPositionY;

    /// <summary>
    /// The is showing first time.
    /// </summary>
    private bool showingFirstTime = true;

    /// <summary>
    /// This function is called when the exit button is pressed.
    /// </summary>
    public void OnLobbyExitButtonPressed()
    {
        Application.Quit();
    }

    /// <summary>
    /// This monobehaviour function is called by unity  when an instance of this class is first loaded in a scene.
    /// </summary>
    public void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// This function is called every time the class needs to update.
    /// </summary>
    private void Update ()
    {
        // Expand video 
        if (this.isExpandingOrContractingVideo)
        {
            this.videoAnimationProgress = Mathf.Clamp01(this.videoAnimationProgress + (Time.deltaTime * 2));
            float value = Mathf.Lerp(this.fromVideoPositionY, this.toVideoPositionY, this.ContentAndVideoAnimationCurve.Evaluate(this.videoAnimationProgress));
            this.VideoRectTransform.anchoredPosition = Vector3.up * value;
            if (this.videoAnimationProgress == 1)
            {
                this.isExpandingOrContractingVideo = false;
            }
        }

        // Expand Content
        if (this.isExpandingOrContractingContent)
        {
            this.contentAnimationProgress = Mathf.Clamp01(this.contentAnimationProgress + (Time.deltaTime * 2));
            float panelSizeDeltaY = Mathf.Lerp(this.fromPanelSizeDeltaY, this.toPanelSizeDeltaY, this.ContentAndVideoAnimationCurve.Evaluate(this.contentAnimationProgress));
            float rotationAngle = Mathf.Lerp(this.fromRotationAngle, this.toRotationAngle, this.ContentAndVideoAnimationCurve.Evaluate(this.contentAnimationProgress));
            this.ProjectPanelRectTransform.sizeDelta = Vector2.up * panelSizeDeltaY;
            this.ExpandButton.transform.eulerAngles = Vector3.forward * rotationAngle;
            if (this.contentAnimationProgress == 1)
            {
                this.isExpandingOrContractingContent = false;
            }
        }
        
        // Info Animation
        if (this.infoAnimationProgress < 1f)
        {
            this.infoAnimationProgress = Mathf.Clamp01(this.infoAnimationProgress + (Time.deltaTime * 3));
            this.InfoPanelRectTransform.offsetMin = new Vector2(Mathf.Lerp(this.infoFrom, this.infoTo, this.infoAnimationProgress), 0);
            if (this.infoAnimationProgress == 1f)
            {
                if (!this.isInfoPanelShown)
                {
                    this.InfoPanelRectTransform.gameObject.SetActive(false);
                    this.ImageInfoButton.sprite = ApplicationSpriteManager.Instance.Load("LobbyInfoButton");
                }
            }
        }
    }

    /// <summary>
    /// This method make the scenes activate/deactivate depending upon parameter given. 
    /// </summary>
    /// <param name="active">If set to <c>true</c> active.</param>
    public void SetActive(bool active)
    {
        if (active)
        {
            this.gameObject.SetActive(active);
            this.LobbyVideo.ShowVideoPreview();
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// This function is called when the object becomes enabled and active.
    /// </summary>
    private void OnEnable()
    {
        if (ImageExitButton)
        {
            ImageExitButton.sprite = ApplicationSpriteManager.Instance.Load("lobby_btn_exit");
        }
        ProjectPanelRectTransform = ProjectPanel.GetComponent<RectTransform>();
        NewProject.image.sprite = ApplicationSpriteManager.Instance.Load("lobby_project_new");
        ImageLobbyLogo.sprite = ApplicationSpriteManager.Instance.Load("lobbylogo");
        ImageLobbyWatermark1.sprite = ApplicationSpriteManager.Instance.Load("watermark1");
        ImageLobbyWatermark2.sprite = ApplicationSpriteManager.Instance.Load("watermark2");
        ImageLobbyWatermark3.sprite = ApplicationSpriteManager.Instance.Load("watermark3");
        ImageLobbyWatermark4.sprite = ApplicationSpriteManager.Instance.Load("watermark4");
        ImageProjectAreaBackground.sprite = ApplicationSpriteManager.Instance.Load("LobbyProjectBackground");
        ImageInfoButton.sprite = ApplicationSpriteManager.Instance.Load("LobbyInfoButton");
        ExpandButton.image.sprite = ApplicationSpriteManager.Instance.Load("lobby_btn_expand");

        PersisterUtilities.DetermineWritablePaths();
        PersisterUtilities.UpgradeOldProjects();

        try
        {
            string[] projectFilePaths = IOUtil.Directory.GetFiles(PersisterUtilities.ApplicationProjectSavePath(), "*.proj");
            List<Model.Project.Project> loadedProjectFiles = new List<Model.Project.Project>();

            foreach (string projectFilePath in projectFilePaths)
            {
                Model.Project.Project projectToAdd = PersisterUtilities.LoadProjectFile(projectFilePath);
                
                if (projectToAdd != null)
                {
                    // Add the valid project
                    loadedProjectFiles.Add(projectToAdd);
                    continue;
                }

                // This is a corrupted project, so remove it
                if (IOUtil.File.Exists(projectFilePath))
                {
                    IOUtil.File.Delete(projectFilePath);
                }

                string projectFolderPath = projectFilePath.Replace(".proj", "/");
                if (IOUtil.Directory.Exists(projectFolderPath))
                {
                    IOUtil.Directory.DirectoryDelete(projectFolderPath);
                }
            }

            loadedProjectFiles.Sort(delegate (Model.Project.Project p1, Model.Project.Project p2) { return p1.CreationDate.CompareTo(p2.CreationDate); });
         
            foreach (Model.Project.Project loadedProjectFile in loadedProjectFiles)
            {
                this.CreateProjectButton(loadedProjectFile, false);
            }
            this.ProjectPanels.UpdateContentWidthAndHeight();
        }
        catch (Exception e)
        {
            Debug.LogError("Error while loading projects: " + e);
        }
    }

    /// <summary>
    /// This function is called when the behaviour becomes disabled.
    /// </summary>
    private void OnDisable()
    {
        // Clear projects list. 
        foreach (LobbyProject lobbyProject in this.lobbyProjects)
        {
            if (lobbyProject && lobbyProject.gameObject)
            {
                Destroy(lobbyProject.gameObject);
            }
        }

        this.lobbyProjects.Clear();
        this.lobbyButtons.Clear();
    }

    /// <summary>
    /// This method will instantiates lobby project button.
    /// </summary>
    /// <param name="project">Project.</param>
    /// <param name="autoOpened">If set to <c>true</c> auto opened.</param>
    private void CreateProjectButton(Model.Project.Project project, bool autoOpened)
    {
        GameObject prefab = Instantiate<GameObject>(this.LobbyProjectPrefab);
        LobbyProject lobbyProject = prefab.GetComponent<LobbyProject>();
        lobbyProject.ProjectID = project.Id;
        this.lobbyProjects.Add(lobbyProject);

        LobbyProjectButton lobbyProjectButton = prefab.GetComponentInChildren<LobbyProjectButton>();
        
        // Project Background 
        lobbyProjectButton.Image.sprite = ApplicationSpriteManager.Instance.Load("lobby_project_background");

        // Canvas Project Image
        string canvasPreviewPath = PersisterUtilities.GetProjectCanvasLobbyPreviewPath(project.Id);
        if (IOUtil.File.Exists(canvasPreviewPath))
        {
            byte[] canvasFileBytes = IOUtil.File.ReadAllBytes(canvasPreviewPath);
            Texture2D projectPreview = new Texture2D(2, 2, TextureFormat.RGB24, false);

            projectPreview.wrapMode = TextureWrapMode.Clamp;

            projectPreview.LoadImage(canvasFileBytes);
            lobbyProject.CanvasPreview.texture = projectPreview;
            lobbyProject.CanvasAspectRatioFitter.aspectRatio = (float)projectPreview.width / (float)projectPreview.height;
        }
        else
        {
            Debug.Log("Couldnt load preview at " + canvasPreviewPath);
        }

        // SDT Project Image 
        canvasPreviewPath = PersisterUtilities.GetProjectSDTLobbyPreviewPath(project.Id);
        if (IOUtil.File.Exists(canvasPreviewPath))
        {
            Debug.Log("Loading SDT preview");
            byte[] canvasFileBytes = IOUtil.File.ReadAllBytes(canvasPreviewPath);
            Texture2D projectPreview = new Texture2D(2, 2, TextureFormat.RGB24, false);

            projectPreview.wrapMode = TextureWrapMode.Clamp;

            projectPreview.LoadImage(canvasFileBytes);
            lobbyProject.SDTPreview.texture = projectPreview;
            lobbyProject.SDTAspectRatioFitter.aspectRatio = (float)projectPreview.width / (float)projectPreview.height;
        }
        else
        {
            Debug.Log("Couldnt load preview at " + canvasPreviewPath);
        }

        prefab.transform.SetParent(this.ProjectPanelContent.transform, false);

        // If this project where created automatically via the "Add" button, place it at the top
        if (!autoOpened)
        {
            prefab.transform.SetSiblingIndex(1);
        }

        this.lobbyButtons.Add(lobbyProjectButton);
    }

    /// <summary>
    /// This method will update sdt project preview. 
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void SDTPreviewUpdated(System.Guid id)
    {
        // intentional loop because there should not be a lot of projects and it saves a lookup for the particular project
        foreach (LobbyProject lobbyProject in this.lobbyProjects)
        {
            if (id == lobbyProject.ProjectID)
            {
                if (lobbyProject.SDTPreview.texture)
                {
                    DestroyImmediate(lobbyProject.SDTPreview.texture);
                }

                // SDT Project Image 
                string canvasPreviewPath = PersisterUtilities.GetProjectSDTLobbyPreviewPath(lobbyProject.ProjectID);
                if (IOUtil.File.Exists(canvasPreviewPath))
                {
                    Debug.Log("Loading SDT preview");
                    byte[] canvasFileBytes = IOUtil.File.ReadAllBytes(canvasPreviewPath);
                    Texture2D projectPreview = new Texture2D(2, 2, TextureFormat.RGB24, false);

                    projectPreview.wrapMode = TextureWrapMode.Clamp;

                    projectPreview.LoadImage(canvasFileBytes);
                    lobbyProject.SDTPreview.texture = projectPreview;
                }
                else
                {
                    Debug.Log("Couldnt load preview at " + canvasPreviewPath);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Loads the selected project.
    /// </summary>
    /// <param name="projectID">Project ID to load.</param>
    public void LoadProject(Guid projectID)
    {
        AppManager.Instance.LoadProjectDataAndGotoProgramming(projectID);
    }

    /// <summary>
    /// Creates a new project.
    /// </summary>
    public void CreateNewProject()
    {
        this.ResetAllButtonStates();
        this.DuplicateProject(true, PersisterUtilities.GetDefaultProjectFilePath(), PersisterUtilities.GetDefaultProjectDataPath());
    }

    /// <summary>
    /// This message will show teacher guide.
    /// </summary>
    public void OnShowTeachersGuide()
    {
        string siteAssetFolderPrefix = LanguageManager.Instance.GetTeacherGuideAbsolutePathWithPrefix();
        if (!string.IsNullOrEmpty(siteAssetFolderPrefix))
        {
            // Open document root file
            CaptureToolPane.Instance.CurrentCaptureManager.PresentPDFToExternalApp(siteAssetFolderPrefix);
        }
        else
        {
            Debug.LogError("Unable to find Teacher Guide at " + siteAssetFolderPrefix);
        }
    }

    /// <summary>
    /// This method will show privacy policy.
    /// </summary>
    public void OnShowPrivacyPolicy()
    {
        string privacyPolicyURL = LanguageManager.Instance.GetPolicyURLFromBackend(LanguageManager.BackendPolicyType.Privacy);

        // Open policy file
        if (!string.IsNullOrEmpty(privacyPolicyURL))
        {
            Application.OpenURL(privacyPolicyURL);
        }
    }

    /// <summary>
    /// This method will show cookie policy.
    /// </summary>
    public void OnShowCookiePolicy()
    {
        string cookiePolicyURL = LanguageManager.Instance.GetPolicyURLFromBackend(LanguageManager.BackendPolicyType.Cookie);

        // Open policy file
        if (!string.IsNullOrEmpty(cookiePolicyURL))
        {
            Application.OpenURL(cookiePolicyURL);
        }
    }

    /// <summary>
    /// This method will show the application's info.
    /// </summary>
    public void OnShowInfo()
    {
        if (this.isExpandingOrContractingContent)
        {
            return;
        }

        if (this.isInfoPanelShown)
        {
            if (this.restoreExpandedState)
            {
                this.ExpandContent();
            }
            else
            {
                this.ShowVideo();
            }

            infoFrom = this.InfoPanelRectTransform.offsetMin.x;
            infoTo = ProgrammingCanvas.Instance.CanvasScaler.referenceResolution.x;
        }
        else
        {
            if (this.isContentExpanded)
            {
                this.restoreExpandedState = true;
                this.ContractContent();
            }
            else
            {
                this.restoreExpandedState = false;
                this.HideVideo();
            }

            this.InfoPanelRectTransform.gameObject.SetActive(true);
            float parentWidth = this.transform.parent.GetComponent<RectTransform>().sizeDelta.x;
            float parentAnchorLeftMargin = this.InfoPanelContentRectTransform.anchoredPosition.x;
            float parentAnchorRightmargin = this.InfoPanelButtonsRectTransform.anchoredPosition.x;

            this.InfoPanelContentRectTransform.sizeDelta = new Vector2(parentWidth - parentAnchorLeftMargin - parentAnchorRightmargin, this.InfoPanelContentRectTransform.sizeDelta.y);

            float anchorWidth = this.InfoPanelContentRectTransform.sizeDelta.x;
            float buttonWidth = anchorWidth * 0.45f;
            float horizontalSpacing = anchorWidth * 0.075f;
            this.LangaugeButtonsGridLayout.cellSize = new Vector2(buttonWidth, this.LangaugeButtonsGridLayout.cellSize.y);
            this.LangaugeButtonsGridLayout.spacing = new Vector2(horizontalSpacing, this.LangaugeButtonsGridLayout.spacing.y);
            
            this.infoFrom = this.showingFirstTime ? ProgrammingCanvas.Instance.CanvasScaler.referenceResolution.x : this.InfoPanelRectTransform.offsetMin.x;
            this.infoTo = 0;

            this.ImageInfoButton.sprite = ApplicationSpriteManager.Instance.Load("LobbyInfoButtonSelected");

            this.showingFirstTime = false;
        }

        this.infoAnimationProgress = 0;
        this.isInfoPanelShown = !this.isInfoPanelShown;
    }

    /// <summary>
    /// This method will expand or contract content. 
    /// </summary>
    public void ExpandContractContent()
    {
        if (this.infoAnimationProgress < 1)
        {
            return;
        }

        if (this.isContentExpanded)
        {
            this.ContractContent();
            this.ShowVideo();
        }
        else
        {
            this.ExpandContent();
            this.HideVideo();
        }
    }

    /// <summary>
    /// This method will expand the content.
    /// </summary>
    private void ExpandContent()
    {
        // Expand content animation
        fromPanelSizeDeltaY = this.ProjectPanelRectTransform.sizeDelta.y;
        toPanelSizeDeltaY = -90;
        fromRotationAngle = 0;
        toRotationAngle = -180;
        isExpandingOrContractingContent = true;
        this.contentAnimationProgress = 0;
        isContentExpanded = true;
    }

    /// <summary>
    /// This method will contract the content.
    /// </summary>
    private void ContractContent()
    {
        // Contrac content animation
        fromPanelSizeDeltaY = this.ProjectPanelRectTransform.sizeDelta.y;
        toPanelSizeDeltaY = -384;
        fromRotationAngle = -180;
        toRotationAngle = 0;
        isExpandingOrContractingContent = true;
        contentAnimationProgress = 0;
        isContentExpanded = false;
    }

    /// <summary>
    /// This method will show video.
    /// </summary>
    private void ShowVideo()
    {
        this.fromVideoPositionY = -400;
        this.toVideoPositionY = -26;
        this.isExpandingOrContractingVideo = true;
        this.videoAnimationProgress = 0;
    }

    /// <summary>
    /// This method will hide video.
    /// </summary>
    private void HideVideo()
    {
        this.fromVideoPositionY = -26;
        this.toVideoPositionY = -400;
        this.isExpandingOrContractingVideo = true;
        this.videoAnimationProgress = 0;
    }

    /// <summary>
    /// This lookup preserves the user's creative name choice without arbitrary increment numbering
    /// e.g. "ProjectName", "ProjectName-1", "ProjectName-3" etc.
    /// </summary>
    private int FindLowestClonedProjectIndex(string originalProjectName)
    {
        List<int> projectVariantIndicesFound = new List<int>();
        foreach (LobbyProject lobbyProject in this.lobbyProjects)
        {
            Model.Project.Project projectFile = PersisterUtilities.LoadProjectFile(lobbyProject.ProjectID);
            if (projectFile.Name.StartsWith(originalProjectName) && projectFile.Name != originalProjectName)
            {
                string nameSuffix = Regex.Match(projectFile.Name, @"\d+", RegexOptions.RightToLeft).Value;
                int suffixNumberOnly = -1;
                if (Int32.TryParse(nameSuffix, out suffixNumberOnly))
                {
                    projectVariantIndicesFound.Add(suffixNumberOnly);
                }
            }
        }

        int variantIndexToUse = 1;
        while (projectVariantIndicesFound.Contains(variantIndexToUse))
        {
            variantIndexToUse++;
        }
        return variantIndexToUse;
    }

    private int FindLowestNewProjectIndex()
    {
        List<int> newProjectIndicesFound = new List<int>();
        foreach (LobbyProject lobbyProject in this.lobbyProjects)
        {
            Model.Project.Project projectFile = PersisterUtilities.LoadProjectFile(lobbyProject.ProjectID);

            // only consider our own (auto added) projects, otherwise if the user has a project named TestProject4 it would never count
            if (projectFile.Name.StartsWith(Consts.DefaultProjectName))
            {
                string nameSuffix = Regex.Match(projectFile.Name, @"\d+", RegexOptions.RightToLeft).Value;
                int suffixNumberOnly = -1;
                if (Int32.TryParse(nameSuffix, out suffixNumberOnly))
                {
                    newProjectIndicesFound.Add(suffixNumberOnly);
                }
            }
        }

        int newProjectIndexToUse = 1;
        while (newProjectIndicesFound.Contains(newProjectIndexToUse))
        {
            newProjectIndexToUse++;
        }
        return newProjectIndexToUse;
    }

    /// <summary>
    /// This method will be called when the project button is clicked.
    /// </summary>
    /// <param name="sender">Button sender.</param>
    public void LobbyProjectButtonClicked(LobbyProjectButton sender)
    {
        // If project button is clicked reset all other buttons into unselected state. 
        foreach (LobbyProjectButton lobbyProjectButton in this.lobbyButtons)
        {
            // Prevent from changing sender's state. 
            if (lobbyProjectButton != sender)
            {
                lobbyProjectButton.SetLongPressState(false);
            }
        }
    }

    /// <summary>
    /// Resets all button states.
    /// </summary>
    public void ResetAllButtonStates()
    {
        // If project button is clicked reset all other buttons into unselected state. 
        foreach (LobbyProjectButton lobbyProjectButton in this.lobbyButtons)
        {
            lobbyProjectButton.SetLongPressState(false);
        }
    }

    /// <summary>
    /// This method will dublicate project and open on programming mode.
    /// </summary>
    /// <param name="newProject">If set to <c>true</c> then it will make new project.</param>
    /// <param name="originalProjectFilePath">Original project folder path.</param>
    /// <param name="originalProjectDataPath">Original project data path.</param>
    public void DuplicateProject(bool newProject, string originalProjectFilePath, string originalProjectDataPath)
    {
        Model.Project.Project project = PersisterUtilities.ReadFromJsonFile<Model.Project.Project>(originalProjectFilePath);
        project.CreationDate = DateTime.Now;
        project.LastOpenDate = DateTime.Now;
        project.Id = System.Guid.NewGuid();
        if (newProject)
        {
            project.Name = Consts.DefaultProjectName + this.FindLowestNewProjectIndex();
        }
        else
        {
            project.Name = project.Name + "-" + this.FindLowestClonedProjectIndex(project.Name);
        }
        PersisterUtilities.SaveProjectFile(project);

        string projectDataPath = PersisterUtilities.GetProjectDataDirectoryPath(project.Id, false);
        if (IOUtil.Directory.Exists(originalProjectDataPath))
        {
            foreach (string dirPath in Directory.GetDirectories(originalProjectDataPath, "*", SearchOption.AllDirectories))
            {
                IOUtil.Directory.CreateDirectory(dirPath.Replace(originalProjectDataPath, projectDataPath));
            }

            foreach (string filePath in Directory.GetFiles(originalProjectDataPath, "*", SearchOption.AllDirectories))
            {
                IOUtil.File.Copy(filePath, filePath.Replace(originalProjectDataPath, projectDataPath));
            }
        }

        // Add Lobby Button into Lobby Project List. 
        this.CreateProjectButton(project, newProject);

        // Create a new project and open in programming. 
        if (newProject)
        {
            this.LoadProject(project.Id);
        }

        this.ProjectPanels.UpdateContentWidthAndHeight();
    }

    /// <summary>
    /// This method will delete project and remove from list.
    /// </summary>
    /// <param name="projectToDelete">Project to delete.</param>
    /// <param name="projectButton">Project button.</param>
    public void DeleteProject(LobbyProject projectToDelete, LobbyProjectButton projectButton)
    {
        this.lobbyProjects.Remove(projectToDelete);
        this.lobbyButtons.Remove(projectButton);
        Destroy(projectToDelete.gameObject);

        string projectJsonFilepath = PersisterUtilities.GetProjectFilePath(projectToDelete.ProjectID);
        if (IOUtil.File.Exists(projectJsonFilepath))
        {
            IOUtil.File.Delete(projectJsonFilepath);
        }

        string projectDataPath = PersisterUtilities.GetProjectDataDirectoryPath(projectToDelete.ProjectID, false);
        if (IOUtil.Directory.Exists(projectDataPath))
        {
            IOUtil.Directory.DirectoryDelete(projectDataPath);
        }

        this.ProjectPanels.UpdateContentWidthAndHeight();
    }

    /// <summary>
    /// This method will be called when one of the info buttons is pressed. 
    /// </summary>
    /// <param name="buttonGO">Button game object.</param>
    public void OnInfoButtonPressed(GameObject buttonGO)
    {
        // Button text color
        for (int buttonIndex = 0; buttonIndex < this.InfoPageButtons.Length; ++buttonIndex)
        {
            this.InfoPageTexts[buttonIndex].color = buttonGO == this.InfoPageButtons[buttonIndex] ? Consts.BlueTextColor : Consts.DarkGrayTextColor;
        }
    }
}
