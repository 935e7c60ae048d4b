/*
 * Hosts the horizontally scrolling palette. On Start, it asks the palette view factory for its
 * views and parents each one under the scroll rect's content. One frame later, it sizes each view
 * and stretches the content to fit all of them. Pointer down makes the view under the touch the
 * scroll rect's selection, and pointer up clears its InstantiatedView flag. Awake must run first,
 * because every method relies on the cached scroll rect and layout group.
 */
using System.Collections;
using System.Collections.Generic;
using Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;

namespace UI
{
    public class PalettePanel : BaseUIElement
    {
        private HorizontalLayoutGroup horizontalLayoutGroup;
        private CustomScrollRect customScrollRect;
        private List<PaletteView> paletteViews = new List<PaletteView>();
        public RectTransform MirrorFade;

        protected override void Awake()
        {
            base.Awake();
            this.customScrollRect = this.GetComponent<CustomScrollRect>();
            // Requires a CustomScrollRect on this object and a HorizontalLayoutGroup on its
            // content.
            this.horizontalLayoutGroup = this.customScrollRect.content.GetComponent<HorizontalLayoutGroup>();
        }

        public override void InitializeFromAwake()
        {
        }

        void Start ()
        {
            var paletteViews = Managers.AppManager.Instance.PaletteViewFactory.CreateViews();
            
            foreach (var paletteView in paletteViews)
            {
                AddView(paletteView);
                // Moving MirrorFade to the last sibling after each add keeps it drawn above the
                // palette views.
                MirrorFade.SetAsLastSibling();
            }
        }

        public void AddView(PaletteView paletteView)
        {
            paletteViews.Add(paletteView);

            paletteView.transform.SetParent(customScrollRect.content.transform, false);
            paletteView.transform.localPosition = Vector3.zero;
            paletteView.transform.localScale = Vector3.one;
            StartCoroutine(SetView(paletteView));
        }

        private IEnumerator SetView(PaletteView view)
        {
            // Sizing waits one frame after the view has been parented.
            yield return null;
            view.SetSizes();
            SizeToFitContent();
        }

        public void OnPointerDown()
        {
            var touchPosition = PositionHelper.GetTouchPosition();
            
            foreach (var paletteView in paletteViews)
            {
                var paletteViewRectTransform = paletteView.transform as RectTransform;
                // The first view in list order whose rectangle contains the touch is selected; if
                // none does, the selection is left unchanged.
                if (RectTransformUtility.RectangleContainsScreenPoint(paletteViewRectTransform, new Vector2(touchPosition.x, touchPosition.y), Camera.main))
                {
                    customScrollRect.SelectedPaletteView = paletteView as PaletteView;
                    break;
                }
            }
        }

        public void OnPointerUp()
        {
            customScrollRect.InstantiatedView = false;
        }

        public void SizeToFitContent()
        {
            UpdateScrollRectUI();
        }

        private void UpdateScrollRectUI()
        {
            var contentWidth = 0f;
            
            foreach (var paletteView in paletteViews)
            {
                contentWidth += paletteView.GetComponent<RectTransform>().sizeDelta.x;
            }

            // Example: three views 100 wide, with spacing 10 and padding 5 and 5, give 300 + 20 +
            // 10 = 330.
            contentWidth += (paletteViews.Count - 1) * horizontalLayoutGroup.spacing + horizontalLayoutGroup.padding.left + horizontalLayoutGroup.padding.right;

            foreach (var paletteView in paletteViews)
            {
                // Every view is shown again each time any single view finishes sizing.
                paletteView.Show(Consts.PaletteViewSmoothTime);
            }


            customScrollRect.content.sizeDelta = new Vector2(contentWidth, customScrollRect.content.sizeDelta.y);
            var position = customScrollRect.content.transform.localPosition;
            // Offsets the content by half its width, which is 165 for the example above.
            position.x = contentWidth * 0.5f;
            customScrollRect.content.transform.localPosition = position;
        }
    }
}
