/*
 * Gives scene code one access point for sprites: Load chooses a sprite-set manager and looks up
 * the name with a resolution suffix. The global set and its display-pane and audio-pane managers
 * come from components on SpritesGlobalGO. Each manager is fetched and initialized lazily the
 * first time a property is read. Instance is valid only after Awake has run.
 */
using UnityEngine;

public class ApplicationSpriteManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and null until then; a later Awake on another object replaces it.
    /// </summary>
    private static ApplicationSpriteManager instance = null;
    public GameObject Sprites1xGO;
    private SpriteManager sprites1X = null;
    public GameObject Sprites2xGO;
    private SpriteManager sprites2X = null;
    public GameObject SpritesGlobalGO;
    private SpriteManager spritesGlobal = null;
    private DisplayPaneSpriteManager displayPaneSpriteManager;
    private AudioPaneSpriteManager audioPaneSpriteManager;

    private void Awake()
    {
        instance = this;
    }

    public static ApplicationSpriteManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// On first use, loads the SpriteManager1X prefab from Resources and initializes its
    /// SpriteManager component directly on the loaded asset, without instantiating it. Later calls
    /// return the cached manager.
    /// </summary>
    public SpriteManager Sprites1X
    {
        get
        {
            if (sprites1X == null)
            {
                Sprites1xGO = Resources.Load<GameObject>("SpriteManager/SpriteManager1X");
                sprites1X = Sprites1xGO.GetComponent<SpriteManager>();
                sprites1X.Initialize();
            }
            return sprites1X;
        }
    }

    /// <summary>
    /// Same lazy load as Sprites1X, using the SpriteManager2X prefab.
    /// </summary>
    public SpriteManager Sprites2X
    {
        get
        {
            if (sprites2X == null)
            {
                Sprites2xGO = Resources.Load<GameObject>("SpriteManager/SpriteManager2X");
                sprites2X = Sprites2xGO.GetComponent<SpriteManager>();
                sprites2X.Initialize();
            }
            return sprites2X;
        }
    }

    public SpriteManager SpritesGlobal
    {
        get
        {
            if (spritesGlobal == null)
            {
                ConfigureGlobalSprites();
            }
            return spritesGlobal;
        }
    }

    /// <summary>
    /// Reads all three managers from SpritesGlobalGO, which must be assigned in the inspector
    /// because nothing here loads it. Whichever of the three getters runs first initializes all
    /// three together. Because Use2X is true, the log reads "Using 2x Sprites"; the DPI text
    /// belongs only to the 1X branch of the ternary.
    /// </summary>
    private void ConfigureGlobalSprites()
    {
        spritesGlobal = SpritesGlobalGO.GetComponent<SpriteManager>();
        spritesGlobal.Initialize();

        displayPaneSpriteManager = SpritesGlobalGO.GetComponent<DisplayPaneSpriteManager>();
        displayPaneSpriteManager.Initialize();

        audioPaneSpriteManager = SpritesGlobalGO.GetComponent<AudioPaneSpriteManager>();
        audioPaneSpriteManager.Initialize();

        Debug.Log("Using " + (Use2X ? "2x Sprites" : "1X Sprites for DPI of " + Screen.dpi));
    }

    public DisplayPaneSpriteManager DisplayPaneSpriteManager
    {
        get
        {
            if (displayPaneSpriteManager == null)
            {
                ConfigureGlobalSprites();
            }
            return displayPaneSpriteManager;
        }
    }
    public AudioPaneSpriteManager AudioPaneSpriteManager
    {
        get
        {
            if (audioPaneSpriteManager == null)
            {
                ConfigureGlobalSprites();
            }
            return audioPaneSpriteManager;
        }
    }
    private string currentTexturePostFix
    {
        get
        {
            return Use2X ? "@2x" : string.Empty;
        }
    }

    public static bool Use2X
    {
        get
        {
            bool result = true;

            return result;
        }
    }

    private SpriteManager GetCorrectSpriteManager()
    {
        return Use2X ? Sprites2X : Sprites1X;
    }

    /// <summary>
    /// Appends the suffix before the lookup: Load("Play") searches Sprites2X for "Play@2x" and
    /// returns null, with a logged error, if that name is absent.
    /// </summary>
    public Sprite Load(string spriteName)
    {
        return GetCorrectSpriteManager().FindSpriteByName(spriteName + currentTexturePostFix);
    }
}
