/*
 * A thumbnail tile for a horizontal picture strip. It draws a background sprite with a mirrored
 * reflection and a fade under it, and switches between an unselected look and a larger selected
 * look. Start waits one frame in DelayedStart, then loads the selection, playback and corner
 * sprites from ApplicationSpriteManager and sizes the picture, reflection, fade and selection
 * images from the LayoutElement it finds. The Selected setter only swaps sprites and sizes, so it
 * shows the loaded sprites only once DelayedStart has run.
 */
using System.Collections;
using Managers;
using UnityEngine;
using UnityEngine.UI;

public class DisplayBackgroundPictureView : MonoBehaviour
{
    public static AudioSource PlayingSource;

    public Image Mirror;
    public Image Fade;
    public Image SelectionImage;
    public Image Outline;
    public Button InteractionButton;
    public Button PlaybackContentButton;
    public Image PlaybackContentButtonImage;
    public Image DisplayBackgroundImage;
    private Sprite SelectedSprite;
    private Sprite UnselectedSprite;
    public Sprite PlaybackButton;
    public Sprite StopButton;
    public LayoutElement LayoutElement;
    public Text ImageText;
    public Image SelectionOverlayImage;

    /// <summary>
    /// Each size is half of the listed pixel values; for example, the unselected 253x155 becomes
    /// 126.5x77.5.
    /// </summary>
    private readonly Vector2 unselectedSize = new Vector2(253, 155) / 2;
    private readonly Vector2 selectedBackgroundSize = new Vector2(360, 239) / 2;
    private readonly Vector2 selectedImageSize = new Vector2(326, 201) / 2;
    /// <summary>
    /// Gap between the bottom of the picture and the top of its reflection.
    /// </summary>
    private int mirrorDistanceFromPictureBottom = 3;

    public bool Selected
    {
        set
        {
            // Selecting hides the outline, reflection and fade and shows the corner overlay, and
            // deselecting reverses this.
            Outline.enabled = !value;
            Mirror.enabled = !value;
            Fade.enabled = !value;
            SelectionOverlayImage.gameObject.SetActive(value);
            if (value)
            {
                // The layout minimums change together with the picture size, so the surrounding
                // layout gives the tile more room when it is selected.
                LayoutElement.minWidth = selectedBackgroundSize.x;
                LayoutElement.minHeight = selectedBackgroundSize.y;
                SelectionImage.sprite = SelectedSprite;
                // The selected picture is 163x100.5 inside a 180x119.5 tile, which leaves a margin
                // around it.
                DisplayBackgroundImage.rectTransform.sizeDelta = selectedImageSize;
            }
            else
            {
                LayoutElement.minWidth = unselectedSize.x;
                LayoutElement.minHeight = unselectedSize.y;
                SelectionImage.sprite = UnselectedSprite;
                DisplayBackgroundImage.rectTransform.sizeDelta = unselectedSize;
            }
        }
    }

    private void Start()
    {
        StartCoroutine(DelayedStart());
    }

    private IEnumerator DelayedStart()
    {
        // Resumes on the next frame, after every object's Start for the current frame has run.
        yield return null;

        SelectedSprite = ApplicationSpriteManager.Instance.Load("SelectedPics");
        UnselectedSprite = ApplicationSpriteManager.Instance.Load("UnselectedPics");

        // Play and stop sprites are loaded only for tiles that have a playback image, and the
        // button starts hidden.
        if (PlaybackContentButtonImage)
        {
            PlaybackButton = ApplicationSpriteManager.Instance.Load("AudioPlay");
            StopButton = ApplicationSpriteManager.Instance.Load("AudioStop");
            PlaybackContentButtonImage.sprite = PlaybackButton;
            PlaybackContentButton.gameObject.SetActive(false);
        }

        // GetComponentInParent checks this GameObject before its parents, so the tile's own
        // LayoutElement is used if it has one.
        var layoutElement = GetComponentInParent<LayoutElement>();
        var size = new Vector2(layoutElement.minWidth, layoutElement.minHeight);
        DisplayBackgroundImage.rectTransform.sizeDelta = size;
        Mirror.sprite = DisplayBackgroundImage.sprite;
        Mirror.rectTransform.sizeDelta = size;
        // Puts the reflection below the picture, offset by its own height plus the gap; a height
        // of 77.5 gives y = -80.5.
        Mirror.rectTransform.anchoredPosition = new Vector2(0, -Mirror.rectTransform.sizeDelta.y - mirrorDistanceFromPictureBottom);
        Fade.rectTransform.sizeDelta = size;
        // The fade lies exactly over the reflection.
        Fade.rectTransform.anchoredPosition = Mirror.rectTransform.anchoredPosition;
        SelectionImage.rectTransform.sizeDelta = size;
        SelectionOverlayImage.sprite = ApplicationSpriteManager.Instance.Load("CornerTriangle");
    }
}
