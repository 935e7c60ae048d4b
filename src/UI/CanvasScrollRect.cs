/*
 * A ScrollRect that pans its content only during a two-finger touch drag, or during any drag in
 * the editor. It reports drag start and end through IsDragging and two callbacks. OnDrag replaces
 * the base drag handling and converts screen-pixel deltas into the parent canvas's units with
 * ratios computed in Start. No panning happens while ViewManager lists any dragged views.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Input = UnityEngine.Input;

namespace UI
{
    public class CanvasScrollRect : ScrollRect
    {
        public bool IsDragging;
        public Action OnDragBegin;
        public Action OnDragEnd;

        public RectTransform canvas;

        /// <summary>
        /// Canvas units per screen pixel; a canvas 1920 wide on a 960-pixel screen gives 2.
        /// </summary>
        private float xMeterPerPixel;
        private float yMeterPerPixel;

        protected override void Start()
        {
            base.Start();

            canvas = transform.parent.GetComponent<RectTransform>();
            // The ratios are taken once, so a later change to the screen or canvas size does not
            // update them.
            xMeterPerPixel = canvas.sizeDelta.x / Screen.width;
            yMeterPerPixel = canvas.sizeDelta.y / Screen.height;
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            // The base OnBeginDrag is not called, so ScrollRect's own drag state never starts
            // here; only the flag and the callback are set.
            IsDragging = true;
            OnDragBegin?.Invoke();
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            IsDragging = false;
            base.OnEndDrag(eventData);
            OnDragEnd?.Invoke();
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (Input.touchCount == 2 || Application.isEditor)
            {
                if (Managers.ViewManager.CurrentlyDraggedViews.Count == 0)
                {
                    if (Application.isEditor)
                    {
                        // In the editor the raw pointer delta is applied without scaling to canvas
                        // units.
                        content.anchoredPosition += eventData.delta;
                    }
                    else
                    {
                        // Divides the delta by the touch count; with two touches, a delta of
                        // (10,4) becomes (5,2).
                        var averageTouchCount = eventData.delta / Input.touchCount;
                        // Scales the delta to canvas units and turns it into the content's local
                        // space before moving the content.
                        var newMovement = content.InverseTransformDirection(new Vector3(averageTouchCount.x * xMeterPerPixel,
                            averageTouchCount.y * yMeterPerPixel, 0));

                        content.anchoredPosition += new Vector2(newMovement.x, newMovement.y);
                    }
                }
            }
        }
    }
}
