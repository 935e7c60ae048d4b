/*
 * Abstract base for the view of a draggable code block. It derives the block's sizes from the
 * current background sprite and places its snap colliders. It owns a disabled ghost preview, kept
 * under the canvas ghost container, and runs the snap animation. Initialize must run first: it
 * collects components, adds a CanvasGroup, creates the ghost when a Snap component exists, and
 * registers with the ViewManager. PostFactoryInitialize then sizes the ghost and colliders. During
 * a snap animation, SetPositionAndAnimate moves the block at once and holds child backgrounds at
 * their old world positions. LateUpdate then slides those backgrounds back to local zero.
 * OnDestroy unregisters the block and destroys its ghost.
 */
using System.Collections;
using System.Collections.Generic;
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UI;
using UI.CanvasInput;
using Views.Ghosts;

namespace Views
{
  /// <summary>
  /// Represents the view of a block. Allows to specify Image, collidersizes.
  /// </summary>
  public abstract class BlockView : MonoBehaviour
  {
    [System.NonSerialized]
    public Dictionary<string, Sprite> ModeImages = new Dictionary<string, Sprite>();

    /// <summary>
    /// Sized by ConfigureStaticColliders to cover the visual area. The loop casts each entry to
    /// BoxCollider2D, so any other Collider2D type here throws InvalidCastException.
    /// </summary>
    public Collider2D[] StaticColliders2D = new Collider2D[0];

    [System.NonSerialized]
    public DragAndDrop DragAndDrop;
    [System.NonSerialized]
    public Snap Snap;
    public InputField InputField;
    public BoxCollider2D RightCollider;
    public BoxCollider2D LeftCollider;
    public BoxCollider2D TopCollider;
    public Image IconImage;
    [System.NonSerialized]
    public Sprite IconImageSprite;
    [System.NonSerialized]
    public Sprite HighlightIconImageSprite;
    [System.NonSerialized]
    public Sprite BackgroundImageSprite;
    [System.NonSerialized]
    public Sprite BackgroundHighlightImageSprite;
    [System.NonSerialized]
    public Sprite BackgroundLiftUpImageSprite;
    [System.NonSerialized]
    public RectTransform BlockViewRectTransform;
    [System.NonSerialized]
    public RectTransform BackgroundRectTransform;
    [System.NonSerialized]
    public CanvasGroup BlockCanvasGroup;
    public Image BackgroundImage;
    public GameObject GhostPrefab;

    [System.NonSerialized]
    private GhostView ghost;

    [System.NonSerialized]
    protected RectTransform ghostRectTransform;

    [System.NonSerialized]
    private Image ghostImage;
    private bool faded = false;

    /// <summary>
    /// Shared by every block. Each SetPositionAndAnimate overwrites it, so the latest call also
    /// delays snap animations of other blocks still pending.
    /// </summary>
    protected static int frameToWaitFor;

    public bool CompletingSnappingAnimation;
    private Vector3 backupPosition;
    private Vector3 initialAnimationPosition;
    /// <summary>
    /// Animation progress from 0 to 1, advanced in LateUpdate and reset to 0 when the animation
    /// finishes.
    /// </summary>
    public float newTargetPositionProgress;
    public delegate void SnapCompletionDelegate();
    /// <summary>
    /// Invoked once when a snap animation reaches the end, then cleared.
    /// </summary>
    public SnapCompletionDelegate AnimationCompletion;

    /// <summary>
    /// GetComponentsInChildren includes this block's own BlockView, so the block animates its own
    /// background too.
    /// </summary>
    protected BlockView[] childBlockViews;

    public float PixelMeasureFactor
    {
      // Scales the hard-coded pixel measures below: 1 for double-resolution sprites, 0.5
      // otherwise.
      get { return ApplicationSpriteManager.Use2X ? 1f : 0.5f; }
    }

    public float PPUScale
    {
      // Converts sprite pixels to canvas units. For example, a sprite at 200 pixels per unit with
      // a reference of 100 gives 2, halving every size derived from sprite pixels.
      // BackgroundImageSprite must be set before this is read.
      get { return BackgroundImageSprite.pixelsPerUnit / ProgrammingCanvas.Instance.CanvasScaler.referencePixelsPerUnit;}
    }

    // x- and y-size of the background
    // bounderies do not have to equal the visual size
    #region Bounderies
    public virtual float OwnBounderySizeX
    {
      get
      {
        // The size comes from the sprite currently shown, not BackgroundImageSprite, and is 0
        // without one. A 300-pixel-wide sprite with PPUScale 2 gives 150.
        return CurrentBackgroundSprite ? CurrentBackgroundSprite.rect.width / PPUScale : 0f;
      }
    }

    public virtual float OwnBounderySizeY
    {
      get
      {
        return CurrentBackgroundSprite ? CurrentBackgroundSprite.rect.height / PPUScale : 0f;
      }
    }
    #endregion

    #region Visual sizes
    // these sizes represent the visual size of the block
    public float OwnInitialVisualSizeX
    {
      get { return OwnBounderySizeX - RightSideWhitespace; }
    }
    public float OwnInitialVisualSizeY
    {
      // For example, a boundary height of 200 with factor 1 and PPUScale 1 loses 36 of bottom
      // whitespace, leaving a visual height of 164.
      get { return OwnBounderySizeY - BottomWhitespace - TopWhiteSpace; }
    }

    public virtual float OwnVisualSizeX
    {
      get
      {
        return OwnInitialVisualSizeX;
      }
    }
    public virtual float OwnVisualSizeY
    {
      get
      {
        return OwnInitialVisualSizeY;
      }
    }

    public abstract float TotalVisualSizeX ();
    #endregion

    public abstract GhostView GetGhostRepresentation();

    #region Whitespaces
    /// <summary>
    /// Defines the anchor point of the BottomCollider from the right edge of the visual object
    /// </summary>
    public virtual float BottomAnchorFromRightVisualEdge
    {
      get
      {
        // With factor 0.5, PPUScale 1 and no right whitespace this is 45.5 units from the right
        // edge.
        return PixelMeasureFactor * 91f / PPUScale - RightSideWhitespace;
      }
    }
    public virtual float BottomWhitespace
    {
      get { return PixelMeasureFactor * 36f / PPUScale; }
    }
    public virtual float TopWhiteSpace
    {
      get { return 0f / PPUScale; }
    }

    public virtual float RightSideWhitespace
    {
      get { return 0f; }
    }

    #endregion

    public Sprite CurrentBackgroundSprite
    {
      get
      {
        // Highlight and lift-up swap this sprite, so the sizes above follow whichever variant is
        // displayed.
        return BackgroundImage.sprite;
      }
      set
      {
        BackgroundImage.sprite = value;
      }
    }
      

    /// <summary>
    /// Sets the size of BlockView according to own visual sizes derived from background image
    /// </summary>
    public virtual void SetBackgroundSize ()
    {
      // Does nothing before Initialize has set the RectTransform or before a background sprite is
      // assigned.
      if (BlockViewRectTransform && BackgroundImageSprite)
      {
        BlockViewRectTransform.sizeDelta = new Vector2 (OwnBounderySizeX, OwnBounderySizeY);
      }
    }

    public Sprite CurrentIconImageSprite
    {
      get
      {
        return IconImage.sprite;
      }
      set
      {
        IconImage.sprite = value;
      }
    }

    public Ghosts.GhostView Ghost
    {
      get
      {
        // Each read moves the ghost onto the block first, so callers always get a ghost at the
        // block's current position.
        UpdateGhostPosition ();
        return this.ghost;
      }
      set { this.ghost = value; }
    }

    /// <summary>
    /// Updates the Position of ghost object by instantly moving ghost to current position of block - ghost move orientation depends on anchor value
    /// </summary>
    public virtual void UpdateGhostPosition ()
    {
      if (ghostRectTransform)
      {
        ghostRectTransform.position = this.transform.position;
      }
    }

    public Sprite GhostSprite
    {
      get
      {
        // ghostImage stays null until CreateInitialDisabledGhost has run, which happens only for
        // blocks with a Snap component.
        if (this.ghostImage != null)
        {
          return this.ghostImage.sprite;
        }
        else
        {
          Debug.LogError ("Need to initialize Blockview before getting Ghost Sprite");
          return null;
        }
      }
      set
      {
        if (this.ghostImage != null)
        {
          this.ghostImage.sprite = value;
        }
        else
        {
          Debug.LogError ("Need to initialize Blockview before setting Ghost Sprite");
        }
      }
    }

    #region Initialization

    private void CreateInitialDisabledGhost ()
    {
      GameObject ghostObj = Instantiate (GhostPrefab, this.transform.position, this.transform.rotation) as GameObject;
      ghostObj.name = "Ghost: " + transform.name;
      this.ghost = ghostObj.GetComponent<GhostView> ();
      // With false, the instantiated world position is not preserved under the container. The
      // ghost is placed properly later, when it is read through Ghost.
      this.ghost.transform.SetParent (ProgrammingCanvas.Instance.GhostContainer.transform, false);
      this.ghostRectTransform = this.ghost.GetComponent<RectTransform> ();
      this.ghostImage = this.ghost.GetComponent<Image> ();
      // The ghost starts invisible; its image must be enabled elsewhere to show it.
      this.ghostImage.enabled = false;
    }

    public virtual void PostFactoryInitialize ()
    {
      // ConfigureGhostSize reads the ghost's sprite, so the ghost must exist and have a sprite
      // before this call.
      ConfigureGhostSize ();
      ConfigureDynamicColliders ();
      ConfigureStaticColliders ();
    }

    protected virtual void ConfigureStaticColliders()
    {
      RectTransform rectTransform = this.GetComponent<RectTransform>();
      foreach (BoxCollider2D collider in StaticColliders2D)
      {
        // The x offset shifts the box centre by the pivot. For example, with a visual width of
        // 100, pivot 0 gives an offset of 50 and pivot 0.5 gives 0. The y offset of minus half the
        // height puts the box under the top edge.
        collider.offset = new Vector2(OwnVisualSizeX * 0.5f + OwnVisualSizeX * (-rectTransform.pivot.x), -OwnVisualSizeY * 0.5f);
        collider.size = new Vector2(OwnVisualSizeX, OwnVisualSizeY);
      }
    }

    protected virtual void ConfigureDynamicColliders ()
    {
      RectTransform rectTransform = this.GetComponent<RectTransform>();
      if (this.LeftCollider)
      {
        this.LeftCollider.transform.position = this.transform.position;
        // Centres the side collider on the visual height, correcting for the vertical pivot. With
        // pivot y 1 the offset is minus half the visual height.
        this.LeftCollider.offset = -Vector2.up * OwnVisualSizeY * 0.5f + (1f - rectTransform.pivot.y) * OwnBounderySizeY * Vector2.up;
        // The width is 60 percent of the visual height and the height 95 percent; the right
        // collider below uses 90 percent.
        this.LeftCollider.size = new Vector2 (OwnVisualSizeY * 0.6f, OwnVisualSizeY * 0.95f);
      }
      if (this.RightCollider)
      {
        // Placed at the right visual edge, one visual width from the block's origin.
        this.RightCollider.transform.position = this.transform.position + Vector3.right * OwnVisualSizeX;
        this.RightCollider.offset = -Vector2.up * OwnVisualSizeY * 0.5f + (1f - rectTransform.pivot.y) * OwnBounderySizeY * Vector2.up;
        this.RightCollider.size = new Vector2 (OwnVisualSizeY * 0.6f, OwnVisualSizeY * 0.9f);
      }

      if (this.TopCollider)
      {
        this.TopCollider.offset = this.TopCollider.transform.InverseTransformPoint(this.transform.position);
        // A square whose side is half the visual width.
        this.TopCollider.size = Vector2.one * OwnVisualSizeX * 0.5f;
      }
    }

    protected void ConfigureGhostSize ()
    {
      // The ghost is sized from its own sprite's pixels, but with the block background's PPUScale.
      this.ghostRectTransform.sizeDelta = new Vector2 (this.ghostImage.sprite.rect.width / PPUScale, this.ghostImage.sprite.rect.height / PPUScale);
    }
    #endregion

    /// <summary>
    /// Gets called early for all blocks. Used to do stuff that should be consistent between all blocks.
    /// </summary>
    public void Initialize ()
    {
      DragAndDrop = this.GetComponent<DragAndDrop>();
      Snap = this.GetComponent<Snap> ();
      BlockViewRectTransform = this.GetComponent<RectTransform>();
      // Each call adds another CanvasGroup, so call this once per block.
      BlockCanvasGroup = BlockViewRectTransform.gameObject.AddComponent<CanvasGroup>();
      BackgroundRectTransform = this.BackgroundImage.gameObject.GetComponent<RectTransform> ();
      if (Snap != null)
      {
        CreateInitialDisabledGhost ();
      }

      AppManager.Instance.ViewManager.AddView (this);
    }

    public virtual void OnDestroy()
    {
      // The ghost lives under the ghost container rather than under this block, so it must be
      // destroyed here explicitly.
      AppManager.Instance.ViewManager.RemoveView (this);
      if (this.ghost != null)
      {
        Destroy (this.ghost.gameObject);
      }
    }

    public virtual void OnLongPress()
    {
    }

    public virtual void DidSingleTap (BaseEventData eventData)
    {
    }

    public virtual void LiftStrip (bool showLiftUp)
    {
      // In the base class, lifting a strip only swaps this block's background sprite.
      this.SetLiftup (showLiftUp);
    }

    public virtual void SetLiftup(bool showLiftUp)
    {
      // Switching lift-up off restores the plain background and also drops any highlight sprite.
      this.CurrentBackgroundSprite = showLiftUp ? BackgroundLiftUpImageSprite : BackgroundImageSprite;
    }

    public virtual void SetHighlight (bool highlight)
    {
      this.CurrentBackgroundSprite = highlight ? BackgroundHighlightImageSprite : BackgroundImageSprite;
      // The icon changes only when a highlight icon sprite has been assigned.
      if (HighlightIconImageSprite != null)
      {
        this.CurrentIconImageSprite = highlight ? HighlightIconImageSprite : IconImageSprite;
      }
    }

    public void Fade(bool fade)
    {
      // The faded flag makes repeated calls with the same value do nothing. Fading makes the block
      // translucent and moves it under the deletion canvas; unfading returns it to the programming
      // content. World position is kept in both directions.
      if (fade && !faded)
      {
        faded = true;
        BlockCanvasGroup.alpha = fade ? 0.7f : 1;
        Transform().SetParent(DeletionCanvas.Instance.transform, true);
      }
      else if (!fade && faded)
      {
        faded = false;
        BlockCanvasGroup.alpha = fade ? 0.7f : 1;
        Transform().SetParent(ProgrammingCanvas.Instance.Content.transform, true);
      }
    }

    protected IEnumerator WaitForKeyboardAndAnimateBlockIntoView()
    {
      // Scrolling is requested only where a touch keyboard is supported, or in the editor. The
      // coroutine ends in the frame it starts.
      if (TouchScreenKeyboard.isSupported || Application.isEditor)
      {
        float appliedOffset = 0f;
        CanvasContentSizeManager.Instance.ScrollCanvasAnimated(Vector2.up * appliedOffset);
      }
      yield break;
    }

    protected virtual void LateUpdate()
    {
      // Waits until the shared target frame is reached, so the new layout settles before the
      // animation begins.
      if(CompletingSnappingAnimation && frameToWaitFor <= Time.frameCount)
      {
        // Progress grows by the frame time over the snap duration, clamped to 1. If
        // SnapSpeedInSeconds were 0.2, at 60 fps the slide would take about 12 frames.
        newTargetPositionProgress = Mathf.Clamp01 (newTargetPositionProgress + Time.deltaTime / Consts.SnapSpeedInSeconds);

        // A zero start offset means the background is already in place, so only the timing runs.
        if(initialAnimationPosition != Vector3.zero)
        {
          BackgroundRectTransform.anchoredPosition3D = Vector3.Lerp (initialAnimationPosition, Vector3.zero,
              newTargetPositionProgress);
        }
        // Clamp01 makes exactly 1 reachable, so this end check always fires.
        if(newTargetPositionProgress == 1)
        {
          if(AnimationCompletion != null)
          {
            AnimationCompletion();
            AnimationCompletion = null;
          }
          initialAnimationPosition = Vector3.zero;
          newTargetPositionProgress = 0;
          CompletingSnappingAnimation = false;
          Snap.SnappingStrips.Remove (this);
        }
      }
    }

    protected void UpdateChildHeirachy()
    {
      childBlockViews = this.gameObject.GetComponentsInChildren<BlockView>();
    }

    public void BackupBackgroundPosition()
    {
      backupPosition = BackgroundRectTransform.position;
    }

    /// <summary>
    /// Animates the block to the position after the default delay; the tween type names the easing.
    /// </summary>
    public void SetPositionAndAnimate(Vector3 positionToSet, LeanTweenType tweenType)
    {
      SetPositionAndAnimate(positionToSet);
    }

    public void SetPositionAndAnimate(Vector3 positionToSet, int frameDelay = Consts.SnapFrameWaitDelay)
    {
      // If the target equals the current position nothing moves. Only the flag is set, so
      // LateUpdate still runs and calls AnimationCompletion.
      if(positionToSet != this.transform.position)
      {
  
        // Moving the block carries its children's backgrounds along. Each child's background world
        // position is backed up before the move and restored after it, which leaves an anchored
        // offset. For example, a block moved 50 units right leaves its background at about -50,
        // and the animation slides that offset back to zero.
        UpdateChildHeirachy();
        // The default waits 3 frames before the slide starts.
        frameToWaitFor = Time.frameCount + frameDelay;

        foreach(BlockView view in childBlockViews)
        {
          view.BackupBackgroundPosition();
        }
        this.SetPositionInstantly(positionToSet);

        foreach(BlockView view in childBlockViews)
        {
          view.RestoreBackgroundPosition();
        }
        
      }
      else
      {
        CompletingSnappingAnimation = true;
      }

    }

    public void RestoreBackgroundPosition()
    {
      BackgroundRectTransform.position = backupPosition;
      CompletingSnappingAnimation = true;
      initialAnimationPosition = BackgroundRectTransform.anchoredPosition3D;
      newTargetPositionProgress = 0;
    }

    #region Methods to access transform
    public virtual Vector3 Position()
    {
      return this.transform.position;
    }

    public virtual void SetPositionInstantly(Vector2 position)
    {
      // Only x and y of the argument are used; z always comes from the canvas plane distance.
      this.transform.position = new Vector3(position.x, position.y, ProgrammingCanvas.Instance.Canvas.planeDistance);
    }

    public virtual Transform Transform()
    {
      return this.transform;
    }

    public virtual Transform ParentTransform()
    {
      return this.transform.parent;
    }

    public virtual void SetParentTransform(Transform newTransform)
    {
      // SetParent with one argument keeps the world position.
      this.transform.SetParent(newTransform);
    }

    #endregion
  }
}
