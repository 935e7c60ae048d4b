/*
 * A horizontal, scrollable picker of named sprites, each shown as a DisplayBackgroundPictureView
 * tile; choosing a tile writes the sprite's name to the active parameter. Init builds one tile per
 * sprite and measures the tile width and layout spacing from the first tile. Two frames after
 * ShowPanel, each tile whose name equals Parameter.Value is marked selected and scrolled into
 * view. Clicks select a tile without scrolling. Tiles are matched to the value by GameObject name,
 * so a repeated sprite name selects every tile that has it.
 */
using System.Collections;
using System.Collections.Generic;
using Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
    public class PictureAdornerPanel : InputPanel
    {
        /// <summary>
        /// Minimum position used for scrolling; any tile before the fourth gets the same scroll as
        /// the fourth.
        /// </summary>
        private const int minAutoScrollElementCount = 4;

        public RectTransform Content;

        public RectTransform DisplayPicture;

        protected List<DisplayBackgroundPictureView> views = new List<DisplayBackgroundPictureView>();

        public ScrollRect ScrollRect;

        private int maxAutoScrollElementCount;

        private float elementSize = -1f;
        private float elementSpacing = -1f;

        public virtual void Init(List<Sprite> sortedSprites, bool destroyPlaybackButton = true)
        {
            // Content width is rebuilt from zero as the sum of the tile prefab widths.
            var newSize = Content.sizeDelta;
            newSize.x = 0;
            foreach (var sortedSprite in sortedSprites)
            {
                var spriteName = sortedSprite.name;
                var rtransform = Instantiate(DisplayPicture);
                // SetParent keeps the world placement by default, so local position and scale are
                // reset right after.
                rtransform.SetParent(Content);
                rtransform.localPosition = Vector3.zero;
                rtransform.localScale = Vector3.one;
                newSize.x += rtransform.sizeDelta.x;
                var backgroundView = rtransform.GetComponent<DisplayBackgroundPictureView>();
                backgroundView.name = spriteName;
                backgroundView.DisplayBackgroundImage.sprite = sortedSprite;
                backgroundView.ImageText.text = spriteName;
                // spriteName and backgroundView are declared inside the loop, so each listener
                // keeps its own tile.
                backgroundView.InteractionButton.onClick.AddListener(() => OnButtonClicked(spriteName, backgroundView));
                if (destroyPlaybackButton)
                {
                    // Destroy takes effect at the end of the frame; afterwards the Unity null
                    // check in SelectWhenDoneFading treats the button as missing.
                    Destroy(backgroundView.PlaybackContentButton.gameObject);
                }

                views.Add(backgroundView);

                // Measured only once, from the first tile of the first Init; later Init calls
                // reuse these values.
                if (elementSize < 0f)
                {
                    elementSize = backgroundView.GetComponent<LayoutElement>().minWidth;
                    elementSpacing = Content.GetComponent<HorizontalLayoutGroup>().spacing;
                }
            }

            Content.sizeDelta = newSize;
        }

        public override void ShowPanel(Views.ParameterBlockView parameterView)
        {
            base.ShowPanel(parameterView);

            // Counts every child of the content; with 10 tiles the limit is 6.
            maxAutoScrollElementCount = ScrollRect.content.childCount - minAutoScrollElementCount;

            StartCoroutine(SelectWhenDoneFading());
        }

        private IEnumerator SelectWhenDoneFading()
        {
            // Waits two frames, one more than each tile's DelayedStart, before setting Selected,
            // which uses the sprites DelayedStart loads.
            yield return null;
            yield return null;

            // Select chosen audio file
            foreach (var view in views)
            {
                if (view.PlaybackContentButton)
                {
                    // Only the selected tile shows its playback button.
                    view.PlaybackContentButton.gameObject.SetActive(view.name == ActiveParameterView.Parameter.Value);
                }

                view.Selected = view.name == ActiveParameterView.Parameter.Value;
                if (view.name == ActiveParameterView.Parameter.Value)
                {
                    SelectView(view, true);
                }
            }
        }

        private void SelectView(DisplayBackgroundPictureView view, bool autoScroll)
        {
            if (autoScroll)
            {
                // Trace with 10 tiles, width 100 and spacing 10: sibling 0 gives index 1, raised
                // to 4, so the scroll is 20; sibling 5 gives 2*110+20 = 240; sibling 8 gives 9,
                // lowered to 7, so the scroll is 350.
                var index = view.transform.GetSiblingIndex() + 1;
                var offset = 0f;
                if (index < minAutoScrollElementCount)
                {
                    index = minAutoScrollElementCount;
                }

                if (index >= minAutoScrollElementCount)
                {
                    // After the clamp above, the index is always at least 4, so the offset is
                    // always twice the spacing.
                    offset = 2 * elementSpacing;
                }

                if (index > maxAutoScrollElementCount + 1)
                {
                    index = maxAutoScrollElementCount + 1;
                    offset = elementSpacing * 2;
                }
              
                var scrollOffset = (index - minAutoScrollElementCount) * (elementSize + elementSpacing) + offset;

                // Moves the content's left edge left by scrollOffset and keeps its bottom offset.
                ScrollRect.content.offsetMin = new Vector2(-scrollOffset, ScrollRect.content.offsetMin.y);
            }
        }

        public virtual void OnButtonClicked(string spriteName, DisplayBackgroundPictureView displayBackgroundPictureView)
        {
            // Stores the chosen sprite name through the parameter view before the tiles are
            // updated.
            ActiveParameterView.SetParameterValue(spriteName);
            foreach (var view in views)
            {
                view.Selected = view == displayBackgroundPictureView;

                if (view == displayBackgroundPictureView)
                {
                    // Clicks pass false, so SelectView does not scroll and the strip stays where
                    // the user left it.
                    SelectView(view, false);
                }
            }
        }
    }
}
