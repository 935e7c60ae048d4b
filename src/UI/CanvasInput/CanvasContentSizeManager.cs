/*
 * Tracks how far the blocks on the canvas reach past the visible view on each side, recomputing
 * this every 0.1 seconds in a coroutine. A scroll button is shown only on sides where blocks lie
 * beyond the view. A move changes the content's anchoredPosition, whether it comes from a drag
 * end, a button or a direct call. Once the move completes, the offset is shifted into every child
 * and the content returns to zero, so only the children's positions carry scroll state. LateUpdate
 * lerps toward targetLocalPosition while AnimationProgress is below 1. The scroll rect is switched
 * to Unrestricted during drags and animations and back to Elastic otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Managers;
using System;

namespace UI.CanvasInput
{
	/// <summary>
	/// Canvas content size manager. Manager for Scroll when on edge of canvas
	/// </summary>
	public class CanvasContentSizeManager : MonoBehaviour {
		/// <summary>
		/// Extra distance added to a side's scroll space when a scroll or drag-end target is
		/// computed, so a move reveals that side's blocks plus 50 units.
		/// </summary>
		private const float contentMargin = 50.0f;
		private const float epsilonOverride = 0.01f;
		private const float canvasLerpMovementspeed = 7.5f;
		/// <summary>
		/// Cap that the Scroll methods use once space plus margin reaches 373.32.
		/// </summary>
		private const float maxSideCanvasMovementPrClick = 186.66f; 

		public static CanvasContentSizeManager Instance;
		public RectTransform Canvas;
		public RectTransform viewRectTransform;

		public Button TopScrollButton;
		public Button BottomScrollButton;
		public Button LeftScrollButton;
		public Button RightScrollButton;

		/// <summary>
		/// The current left side scroll space. How far away from the left in the pen is away from the left of your screen.
		/// </summary>
		private float currentLeftSideScrollSpace;
		/// <summary>
		/// The current right side scroll space.
		/// </summary>
		private float currentRightSideScrollSpace;
		/// <summary>
		/// The current top side scroll space.
		/// </summary>
		private float currentTopSideScrollSpace;
		/// <summary>
		/// The current bottom side scroll space.
		/// </summary>
		private float currentBottomSideScrollSpace;
		private RectTransform contentRectTransform;

		public CanvasScrollRect CanvasScrollRect;
		/// <summary>
		/// The anchoredPosition that LateUpdate lerps toward; since the content is reset to zero
		/// after every completed move, targets act as offsets from the origin.
		/// </summary>
		public Vector2 targetLocalPosition;
		/// <summary>
		/// Lerp parameter: below 1 means a move is pending, and setting it to 0 starts one.
		/// </summary>
		public float AnimationProgress = 1; 
		public float AdditionalMovementSpacing = 1;

		// Use this for initialization
		void Start () 
		{
			Instance = this;
			contentRectTransform = this.GetComponent<RectTransform>();
			// Matches the view width to the canvas width and the content width to the view width;
			// heights are left unchanged.
			viewRectTransform.sizeDelta = new Vector2 (Canvas.sizeDelta.x, viewRectTransform.sizeDelta.y);
			contentRectTransform.sizeDelta = new Vector2 (viewRectTransform.sizeDelta.x , contentRectTransform.sizeDelta.y );
			this.targetLocalPosition = this.contentRectTransform.position;

			// The drag callbacks are hooked here, so drag-end settling works only after Start has
			// run.
			this.CanvasScrollRect.OnDragBegin = this.OnDragBegin;
			this.CanvasScrollRect.OnDragEnd = this.OnDragEnd;
			// Calculate content size
			StartCoroutine (this.CalculateContentSizeAndEnableButtons ());
		}
			
		public void OnDragBegin()
		{
			// Unrestricted lets the user drag the content past its edges; OnDragEnd then decides
			// how far it may stay.
			this.CanvasScrollRect.movementType = ScrollRect.MovementType.Unrestricted;
		}

		public void OnDragEnd()
		{
			this.CanvasScrollRect.movementType = ScrollRect.MovementType.Elastic;
			// Each axis keeps a target of zero unless the content was dragged toward a side that
			// still has hidden blocks. In that case the target is clamped to that side's space
			// plus margin: x of -400 with 200 right space gives -min(400, 250) = -250.
			this.targetLocalPosition = Vector2.zero;

            if ((currentRightSideScrollSpace > 0 && contentRectTransform.anchoredPosition.x < 0) ||
				(currentLeftSideScrollSpace > 0 && contentRectTransform.anchoredPosition.x > 0))
            {
                float xOverlapSign = Mathf.Sign(contentRectTransform.anchoredPosition.x);
                float overlapXAbs = System.Math.Abs(contentRectTransform.anchoredPosition.x);

                if (contentRectTransform.anchoredPosition.x > 0)
                {
                    float xTargetWithoutOverlap = xOverlapSign * Mathf.Min(overlapXAbs, currentLeftSideScrollSpace + contentMargin);
                    this.targetLocalPosition = new Vector2(xTargetWithoutOverlap, this.targetLocalPosition.y);
                }
                else
                {
					float xTargetWithoutOverlap = xOverlapSign * Mathf.Min(overlapXAbs, currentRightSideScrollSpace + contentMargin);
                    this.targetLocalPosition = new Vector2(xTargetWithoutOverlap, this.targetLocalPosition.y);
                }
                // The animation lerps both axes. Once either axis starts it, the other axis is
                // also pulled toward its target, which is zero unless set.
                this.AnimationProgress = 0;
            }

            if ((currentTopSideScrollSpace > 0 && contentRectTransform.anchoredPosition.y < 0) ||
                (currentBottomSideScrollSpace > 0 && contentRectTransform.anchoredPosition.y > 0))
            {
                float yOverlapSign = Mathf.Sign(contentRectTransform.anchoredPosition.y);
                float overlapYAbs = System.Math.Abs(contentRectTransform.anchoredPosition.y);

                if (contentRectTransform.anchoredPosition.y > 0)
                {
                    float yTargetWithoutOverlap = yOverlapSign * Mathf.Min(overlapYAbs, currentBottomSideScrollSpace + contentMargin);
                    this.targetLocalPosition = new Vector2(this.targetLocalPosition.x, yTargetWithoutOverlap);
                }
                else
                {
                    float yTargetWithoutOverlap = yOverlapSign * Mathf.Min(overlapYAbs, currentTopSideScrollSpace + contentMargin);
                    this.targetLocalPosition = new Vector2(this.targetLocalPosition.x, yTargetWithoutOverlap);
                }

                this.AnimationProgress = 0;
            }
        }

        void LateUpdate ()
		{
			// Paused while the user drags. The lerp restarts from the current position each frame,
			// so motion slows near the target. Progress grows by deltaTime times 7.5 and reaches 1
			// after about 0.13 seconds.
			if (this.AnimationProgress < 1 && !this.CanvasScrollRect.IsDragging) 
			{
				this.CanvasScrollRect.movementType = ScrollRect.MovementType.Unrestricted;
                this.AnimationProgress += Time.deltaTime * canvasLerpMovementspeed;
                contentRectTransform.anchoredPosition = Vector2.Lerp(contentRectTransform.anchoredPosition, this.targetLocalPosition, Mathf.Clamp01(this.AnimationProgress));
                // Once progress is within 0.01 of 1, the remaining offset is moved into the
                // children, the content returns to zero, and Elastic is restored.
                if (System.Math.Abs(Mathf.Clamp01(this.AnimationProgress) - 1) < epsilonOverride)
                {
                    // Snap animation to 1.
                    this.AnimationProgress = 1;
                    this.ResetAllChildrenHorizontal(contentRectTransform.anchoredPosition.x);
                    this.ResetAllChildrenVertical(contentRectTransform.anchoredPosition.y);
                    this.CanvasScrollRect.movementType = ScrollRect.MovementType.Elastic;
                }
            }
		}

		public void ScrollCanvasInstantly(Vector2 input)
		{
			// Needed to avoid Scroll rect chanching affect of on end drag
			this.CanvasScrollRect.movementType = ScrollRect.MovementType.Unrestricted;

			// The offset is applied and then moved at once into the children, leaving the content
			// at zero with every child shifted by input.
			contentRectTransform.anchoredPosition = input;
			this.ResetAllChildrenHorizontal (contentRectTransform.anchoredPosition.x);
			this.ResetAllChildrenVertical(contentRectTransform.anchoredPosition.y);

			this.CanvasScrollRect.movementType = ScrollRect.MovementType.Elastic;
		}

		public void ScrollCanvasAnimated(Vector2 input)
		{
			// Only records the target; LateUpdate performs the move over the following frames.
			this.targetLocalPosition = input;
			this.AnimationProgress = 0;
		}

		/// <summary>
		/// Hands the content's x offset to its direct children and zeroes the content's x; for
		/// example, an offset of -250 moves each child's local x by -250.
		/// </summary>
		private void ResetAllChildrenHorizontal(float offsetToUse)
		{
			foreach(Transform child in contentRectTransform){
				child.localPosition += Vector3.right * offsetToUse;
			}

			contentRectTransform.anchoredPosition = new Vector2(0 , contentRectTransform.anchoredPosition.y);
		}

		private void ResetAllChildrenVertical(float offsetToUse)
		{
			foreach(Transform child in contentRectTransform){
				child.localPosition += Vector3.up * offsetToUse;
			}

			contentRectTransform.anchoredPosition = new Vector2(contentRectTransform.anchoredPosition.x, 0);
		}

		public void ScrollLeft()
		{
			// Does nothing when no blocks lie beyond the left edge. Space 200 gives a target of
			// 250, which is below 373.32, so the move is the full 250. Space 400 gives 450, so the
			// move is capped at 186.66. Content moves toward +x to reveal the left.
			if (currentLeftSideScrollSpace > 0) {
				float target = currentLeftSideScrollSpace + contentMargin;
				if (target < 373.32f) {
					this.targetLocalPosition = Vector2.right * Mathf.Clamp (target, 0, 373.32f);
				} else {
					this.targetLocalPosition = Vector2.right * Mathf.Clamp (target, 0, maxSideCanvasMovementPrClick);
				}

			
				this.AnimationProgress = 0;
			}
		}

		public void ScrollRight()
		{
			if (currentRightSideScrollSpace > 0) {
				float target = currentRightSideScrollSpace + contentMargin;
				if (target < 373.32f) {
					// Same rule as ScrollLeft, moving the content toward -x to reveal the right
					// side.
					this.targetLocalPosition = -Vector2.right * Mathf.Clamp(target , 0 , 373.32f);
				} else {
					this.targetLocalPosition = -Vector2.right * Mathf.Clamp (target, 0, maxSideCanvasMovementPrClick);
				}

				this.AnimationProgress = 0;
			}
		}

		public void ScrollUp()
		{
			if (currentTopSideScrollSpace > 0) {
				float target = currentTopSideScrollSpace + contentMargin;
				if (target < 373.32f) {
					// Reveals the top space by moving the content toward -y; ScrollDown mirrors
					// this toward +y.
					this.targetLocalPosition = -Vector2.up * Mathf.Clamp(target, 0, 373.32f);
				} else {
					this.targetLocalPosition = -Vector2.up * Mathf.Clamp(target, 0, maxSideCanvasMovementPrClick);
				}
				this.AnimationProgress = 0;
			}
		}

		public void ScrollDown()
		{
			if (currentBottomSideScrollSpace > 0) {
				float target =  currentBottomSideScrollSpace + contentMargin;
				if (target < 373.32f) {
					this.targetLocalPosition = Vector2.up * Mathf.Clamp(target, 0, 373.32f );
				} else {
					this.targetLocalPosition = Vector2.up * Mathf.Clamp(target, 0, maxSideCanvasMovementPrClick);
				}

				this.AnimationProgress = 0;
			}
		}

		private IEnumerator CalculateContentSizeAndEnableButtons()
		{
			// Loops until the coroutine stops, so the spaces and buttons can lag a content change
			// by up to 0.1 seconds.
			while (true) {
                float halfWidth = viewRectTransform.sizeDelta.x * 0.5f;
                Bounds contentBounds = GetContentBoundsInLocalSpace(contentRectTransform);

                // The bounds always contain the origin, so min.x is never positive and each space
                // is never below 0. For example, view width 1000 with bounds x from -700 to 300
                // gives left space 200 and right space 0.
                float minX = Mathf.Max(Mathf.Abs(contentBounds.min.x), halfWidth);
                float maxX = halfWidth < contentBounds.max.x ? contentBounds.max.x : halfWidth;

                currentRightSideScrollSpace = maxX - halfWidth;
                currentLeftSideScrollSpace = minX - halfWidth;

                float halfHeight = viewRectTransform.sizeDelta.y * 0.5f;
                float minY = Mathf.Max(Mathf.Abs(contentBounds.min.y), halfHeight);
                float maxY = halfHeight < contentBounds.max.y ? contentBounds.max.y : halfHeight;

                currentTopSideScrollSpace = maxY - halfHeight;
                currentBottomSideScrollSpace = minY - halfHeight;

                // A side's button is shown only while that side's space is above 0.
                if (currentLeftSideScrollSpace <= 0)
                {
                    this.LeftScrollButton.gameObject.SetActive(false);
                }
                else
                {
                    this.LeftScrollButton.gameObject.SetActive(true);
                }

                if (currentRightSideScrollSpace <= 0)
                {
                    this.RightScrollButton.gameObject.SetActive(false);
                }
                else
                {
                    this.RightScrollButton.gameObject.SetActive(true);
                }

                if (currentBottomSideScrollSpace <= 0)
                {
                    this.BottomScrollButton.gameObject.SetActive(false);
                }
                else
                {
                    this.BottomScrollButton.gameObject.SetActive(true);
                }

                if (currentTopSideScrollSpace <= 0)
                {
                    this.TopScrollButton.gameObject.SetActive(false);
                }
                else
                {
                    this.TopScrollButton.gameObject.SetActive(true);
                }
                yield return new WaitForSeconds(0.1f);
            }
		}

		private Bounds GetContentBoundsInLocalSpace(RectTransform rectTransform)
		{
			// Starting from a zero-size box at the origin keeps the origin inside the result; with
			// no views the box stays empty, and every space computes to 0.
			Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
			Vector3[] corners = new Vector3[4];
			//NOTE: This might require optimization
			foreach (var view in Managers.AppManager.Instance.ViewManager.ViewOnCanvas) {
				// Each view's four world corners are converted into the content's local space, so
				// the bounds reflect the views' rotation and scale.
				view.GetComponent<RectTransform> ().GetWorldCorners (corners);
				foreach (var corner in corners) {
					bounds.Encapsulate(rectTransform.InverseTransformPoint(corner));
				}
			}
			return bounds;
		}
	}
}
