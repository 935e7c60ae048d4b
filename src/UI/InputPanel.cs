/*
 * Base class for panels that slide up or down over about a quarter second while editing a
 * ParameterBlockView. ShowPanel activates the panel, moves the selection highlight, records the
 * frame and slides the panel to fadeInTargetYPosition. HidePanel slides it to
 * fadeOutTargetYPosition and then deactivates it. Both methods first stop every coroutine on this
 * component, so a show that interrupts a hide, or the reverse, starts from the current position.
 * Hidden becomes false when a slide-in starts and true only when a slide-out finishes.
 */
using System.Collections;
using Managers;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Views;

namespace UI
{
    public class InputPanel : BaseUIElement
    {
        public int HeightIncreasePrStep = 5;

        private bool hidden = true;
        public bool Hidden
        {
            get { return hidden; }
            protected set { hidden = value; }
        }

        private ParameterBlockView activeParameterView;
        public ParameterBlockView ActiveParameterView
        {
            get { return activeParameterView; }
            set
            {
                // Assigning a view also caches the first Text under it and clears the edit buffer,
                // so typing replaces the old value; assigning null keeps both.
                activeParameterView = value;

                if (activeParameterView != null)
                {
                    activeText = activeParameterView.GetComponentInChildren<Text>();
                    currentEditedText = string.Empty;
                }
            }
        }

        private Text activeText;
        public Text ActiveText
        {
            get { return activeText; }
            set { activeText = value; }
        }

        public int LastShowRequestFrameCount;

        private RectTransform rectTransform;

        public bool CloseOnMouseClickOutside = true;

        /// <summary>
        /// "0" applies only until the first view is assigned, which resets it to empty.
        /// </summary>
        protected string currentEditedText = "0";
        public int fadeInTargetYPosition = 60;
        public int fadeOutTargetYPosition = -60;

        public override void InitializeFromAwake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        public virtual void ShowPanel(ParameterBlockView parameterView)
        {
            // Also stops coroutines that subclasses started, such as a pending slide-out.
            StopAllCoroutines();

            gameObject.SetActive(true);

            // Without a view, the previous ActiveParameterView and the highlight stay as they are.
            if (parameterView)
            {
                SelectionHighlighter.Instance.SetPosition(this, parameterView);
                ActiveParameterView = parameterView;
            }

            LastShowRequestFrameCount = Time.frameCount;
            StartCoroutine(SlideIn());
        }

        private IEnumerator SlideIn()
        {
            Hidden = false;
            // Moves the panel last among its siblings so it draws on top of them.
            transform.SetAsLastSibling();
            // The start height is read once, so the slide runs from wherever the panel was when it
            // was called.
            var yFrom = rectTransform.anchoredPosition3D.y;
            var yTo = fadeInTargetYPosition;
            var progress = 0f;
            while (progress < 1f)
            {
                // Progress grows by four per second; at 60 frames per second each frame adds about
                // 0.067, so the slide ends after 15 frames.
                progress = Mathf.Clamp01(progress + Time.deltaTime * 4);
                rectTransform.anchoredPosition3D = Vector3.Lerp(
                    new Vector3(rectTransform.anchoredPosition3D.x, yFrom, rectTransform.anchoredPosition3D.z),
                    new Vector3(rectTransform.anchoredPosition3D.x, yTo, rectTransform.anchoredPosition3D.z),
                    progress);
                yield return null;
            }
        }

        public virtual void HidePanel()
        {
            StopAllCoroutines();
            // If the panel is already hidden, only the coroutines are stopped and the highlight is
            // left alone.
            if (!Hidden)
            {
                SelectionHighlighter.Instance.Hide(this);
                StartCoroutine(SlideOut());
            }
        }

        private IEnumerator SlideOut()
        {
            var yFrom = rectTransform.anchoredPosition3D.y;
            var yTo = fadeOutTargetYPosition;
            var progress = 0f;
            while (progress < 1f)
            {
                progress = Mathf.Clamp01(progress + Time.deltaTime * 4);
                rectTransform.anchoredPosition3D = Vector3.Lerp(
                    new Vector3(rectTransform.anchoredPosition3D.x, yFrom, rectTransform.anchoredPosition3D.z),
                    new Vector3(rectTransform.anchoredPosition3D.x, yTo, rectTransform.anchoredPosition3D.z),
                    progress);
                yield return null;
            }

            // The panel is deactivated only after the slide ends; a ShowPanel during the slide
            // stops it, so the panel stays active and Hidden stays false.
            gameObject.SetActive(false);
            Hidden = true;
        }
    }
}
