/*
 * Draws a dimming frame around one block: four edge strips darken the canvas around a clear centre
 * rectangle that fades in and out. Callers register requests through the public SetPosition
 * overloads, and the latest request decides the frame. Hide drops every request of one owner and
 * falls back to the most recent one left. Show turns the images on at once, while Update fades
 * alpha and SetHighlightAlpha switches everything off once a hidden highlight reaches zero alpha.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Views;

public class SelectionHighlighter : MonoBehaviour
{
    [Serializable]
    class HighLightRequest
    {
        public Transform OriginalParent;
        public UnityEngine.Object Owner; //can either be an InputPanel, or a BlockView
        public BlockView Focus;


        public HighLightRequest(UnityEngine.Object owner, BlockView focus)
        {
            Owner = owner;
            Focus = focus;
            OriginalParent = Focus.Transform().parent;
        }
    }

    public static SelectionHighlighter Instance;

    public RectTransform RectTransform;
    public RectTransform Canvas;
    public RectTransform Center;
    public RectTransform Left;
    public RectTransform Top;
    public RectTransform Right;
    public RectTransform Bottom;

    public Image[] EdgeImages;
    public Image CenterImage;

    List<HighLightRequest> activeObjectsRegisteredForhighlight = new List<HighLightRequest>();

    private bool show;

    public bool Show
    {
        get
        {
            return show;
        }
        set
        {
            show = value;
            // Only turning on has an immediate effect; setting false just stores the flag and
            // leaves the fade-out in Update to disable the images and the component at alpha 0.
            if (show)
            {
                foreach (Image image in EdgeImages)
                {
                    image.enabled = true;
                }

                CenterImage.enabled = true;
                enabled = true;
            }
        }
    }


    void Start()
    {
        Instance = this;
    }

    public void SetPosition(BlockView instructionBlockView)
    {
        SetPosition(new HighLightRequest(instructionBlockView, instructionBlockView));
    }

    public void SetPosition(InputPanel adornerPanel, ParameterBlockView parameterBlockView)
    {
        SetPosition(new HighLightRequest(adornerPanel, parameterBlockView));
    }

    void SetPosition(HighLightRequest objectRequestedHighlight)
    {
        Show = true;

        // The frame centre is the focus position offset by the x and y of its
        // DragAndDrop.InitialDragPoint.
        Vector3 realtivePosition = objectRequestedHighlight.Focus.Position() - new Vector3(objectRequestedHighlight.Focus.DragAndDrop.InitialDragPoint.x, objectRequestedHighlight.Focus.DragAndDrop.InitialDragPoint.y, 0);

        // Requests built by the public overloads are always new objects, so they are appended;
        // only a request passed back from Hide is already present.
        if (!activeObjectsRegisteredForhighlight.Contains(objectRequestedHighlight))
        {
            activeObjectsRegisteredForhighlight.Add(objectRequestedHighlight);
        }

        // Layout is recomputed only when the centre moves, except that a CommentBlockView focus
        // recomputes every time.
        if (Center.position != realtivePosition || objectRequestedHighlight.Focus is CommentBlockView)
        {
            Center.position = realtivePosition;

            float targetSize = objectRequestedHighlight.Focus.OwnInitialVisualSizeX * 5;
            float heightSize = objectRequestedHighlight.Focus.OwnInitialVisualSizeY * 5;
            // Width is five times the block's initial width, and height is five times its initial
            // height but never less than that width; e.g. 20 by 10 gives 100 by 100, and 20 by 30
            // gives 100 by 150.
            Center.sizeDelta = new Vector2(targetSize, heightSize < targetSize ? targetSize : heightSize);

            float centerHorizontalRadius = Center.sizeDelta.x * 0.5f;
            float centerVerticalRadius = Center.sizeDelta.y * 0.5f;

            float canvasHorzRadius = Canvas.sizeDelta.x / 2;
            float canvaVertRadius = Canvas.sizeDelta.y / 2;

            // Each side strip takes the canvas space left or right of the centre, clamped at 0;
            // e.g. canvas width 1000, centre x 100 and width 100 give left 500 + 100 - 50 = 550
            // and right 500 - 100 - 50 = 350, which with the centre fill 1000.
            Left.sizeDelta = new Vector2(Mathf.Clamp((canvasHorzRadius + Center.anchoredPosition3D.x) - centerHorizontalRadius, 0, float.MaxValue), Left.sizeDelta.y);
            Right.sizeDelta = new Vector2(Mathf.Clamp((canvasHorzRadius - Center.anchoredPosition3D.x) - centerHorizontalRadius, 0, float.MaxValue), Left.sizeDelta.y);
            Top.anchoredPosition3D = new Vector3(Center.anchoredPosition3D.x, 0, 0);
            // Top and bottom strips sit at the centre's x, are as wide as the centre, and take the
            // vertical space above and below it in the same way.
            Top.sizeDelta = new Vector2(Center.sizeDelta.x, Mathf.Clamp((canvaVertRadius - Center.anchoredPosition3D.y) - centerVerticalRadius, 0, float.MaxValue));
            Bottom.anchoredPosition3D = new Vector3(Center.anchoredPosition3D.x, 0, 0);
            Bottom.sizeDelta = new Vector2(Center.sizeDelta.x, Mathf.Clamp((canvaVertRadius + Center.anchoredPosition3D.y) - centerVerticalRadius, 0, float.MaxValue));

        }

        if (currentlyHighlightedBlockView != null && objectRequestedHighlight.Focus != currentlyHighlightedBlockView.Focus)
        {
            currentlyHighlightedBlockView = null;
        }

        currentlyHighlightedBlockView = objectRequestedHighlight;
    }

    HighLightRequest currentlyHighlightedBlockView;

    public void Hide(UnityEngine.Object objectRequestedHighlight)
    {
        //Reverse iterate to remove duplicates and get last in registered request
        for (int i = activeObjectsRegisteredForhighlight.Count - 1; i > -1; i--)
        {
            if (activeObjectsRegisteredForhighlight[i].Owner == objectRequestedHighlight)
            {
                {
                    activeObjectsRegisteredForhighlight.Remove(activeObjectsRegisteredForhighlight[i]);
                }
            }
        }

        if (activeObjectsRegisteredForhighlight.Count > 0)
        {
            SetPosition(activeObjectsRegisteredForhighlight[activeObjectsRegisteredForhighlight.Count - 1]);
        }
        else if (activeObjectsRegisteredForhighlight.Count == 0)
        {
            Show = false;
            currentlyHighlightedBlockView = null;
        }
    }

    public void ResetAndHide()
    {
        activeObjectsRegisteredForhighlight.Clear();
        Show = false;
        currentlyHighlightedBlockView = null;

        // With show now false, alpha 0 makes SetHighlightAlpha disable the images and the
        // component at once instead of fading.
        SetHighlightAlpha(0);
    }

    float targetAlpha;


    public void Update()
    {
        if (Show)
        {
            // Alpha moves by 4 per second, so a full fade in or out takes a quarter of a second.
            targetAlpha = Mathf.Clamp01(targetAlpha + Time.deltaTime * 4);
        }
        else if (!Show)
        {
            targetAlpha = Mathf.Clamp01(targetAlpha - Time.deltaTime * 4);
        }
        SetHighlightAlpha(targetAlpha);
    }

    void SetHighlightAlpha(float targetAlpha)
    {
        foreach (Image image in EdgeImages)
        {
            image.color = new Color(0, 0, 0, targetAlpha * 0.4f);
        }
        CenterImage.color = new Color(1, 1, 1, targetAlpha);

        if (!show)
        {
            if (CenterImage.color.a == 0)
            {
                foreach (Image image in EdgeImages)
                {
                    image.enabled = false;
                }
                CenterImage.enabled = false;
                enabled = show;
            }
        }
    }

    public void HideInstantly()
    {
        // Hides for now without changing Show or targetAlpha; while show is true the images stay
        // enabled, so RestoreCurrentAlpha can bring the highlight back.
        SetHighlightAlpha(0);
    }

    public void RestoreCurrentAlpha()
    {
        SetHighlightAlpha(targetAlpha);
    }
}
