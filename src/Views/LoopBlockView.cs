/*
 * Sizes and skins the view of a loop block whose background stretches to enclose the instructions
 * placed inside it. SetSizeFromStrip computes a target width from the loop's own sprite and the
 * inner strip, and resizes the ghost and the top collider at once. It then hands the background to
 * LateUpdate, which eases it to the target after a shared frame delay. OnInnerInstructionsChanged
 * and SetBackgroundSize both lead into SetSizeFromStrip, while gaining or losing a parameter swaps
 * the whole sprite set.
 */
using UnityEngine;
using Managers;
using Model;
using Hardware;
using UI;
using UnityEngine.UI;

namespace Views {
	public class LoopBlockView : InstructionBlockView {
			
		public BoxCollider2D TopStaticCollider;
		public Collider2D InnerCollider;
		public Transform InnerAttachPoint;

		/// <summary>
		/// These hold the background resize animation: progress runs from 0 to 1 while
		/// animateBackgroundSize is set, lerping from initialBackgroundSize to
		/// targetBackgroundSize.
		/// </summary>
		private float newSizeProgress;
		private bool animateBackgroundSize;
		private Vector2 initialBackgroundSize;
		private Vector2 targetBackgroundSize;
		
		//--------------------------------------------------
		// PUBLIC PROPERTIES
		//--------------------------------------------------
		
		private float loopLeftSideBarWidth { get { return PixelMeasureFactor * 60f / PPUScale; } }
		/// <summary>
		/// Converts the 60-pixel side bar width, scaled by PixelMeasureFactor and PPUScale, into a
		/// canvas-space offset. The right-side vector does the same with 182 pixels.
		/// </summary>
		public Vector3 LoopLeftSideBarWidthVector { get { return ViewManager.TranslateVectorToCanvasVector (Vector3.right * loopLeftSideBarWidth); } }
		public Vector3 LoopRightSideBarWidthVector { get { return ViewManager.TranslateVectorToCanvasVector(Vector3.right * (PixelMeasureFactor * 182f / PPUScale)); } }
		
		public override float OwnVisualSizeX { get { return BlockViewRectTransform.sizeDelta.x - RightSideWhitespace; } }
		public override float OwnVisualSizeY { get { return BlockViewRectTransform.sizeDelta.y - BottomWhitespace; } }

		public override float OwnBounderySizeX {
			get {
				// This is the width of the current background sprite in units, less half a pixel,
				// or 0 when no sprite is set. For example, a 200.5-pixel sprite with a PPUScale of
				// 2 gives 100.
				return CurrentBackgroundSprite ? (CurrentBackgroundSprite.rect.width - 0.5f) / PPUScale : 0f;
			}
		}
		
		/// <summary>
		/// The 2x sprite set has different pixel margins, so each value is chosen by Use2X and
		/// divided by PPUScale.
		/// </summary>
		public override float BottomAnchorFromRightVisualEdge { get { return ApplicationSpriteManager.Use2X ? 121f / PPUScale - RightSideWhitespace : 61f / PPUScale - RightSideWhitespace; } }
		public override float BottomWhitespace { get { return ApplicationSpriteManager.Use2X ? 37f / PPUScale : 18f / PPUScale; } }
		public override float RightSideWhitespace { get { return ApplicationSpriteManager.Use2X ? 30f / PPUScale : 15.5f / PPUScale; } }

		//--------------------------------------------------
		// PUBLIC API
		//--------------------------------------------------

		public override void SetBackgroundSize () {
			// Resets the loop to its empty size. OnInnerInstructionsChanged passes the inner strip
			// instead.
			SetSizeFromStrip(null);
		}
		
		//--------------------------------------------------
		// PROTECTED OVERRIDES
		//--------------------------------------------------
		
		protected override void ConfigureStaticColliders () {
		}

		protected override void ConfigureDynamicColliders () {
			base.ConfigureDynamicColliders();

			if (LeftCollider) {
				// Shifts the inherited left trigger 10 units left of where the base class placed
				// it.
				LeftCollider.offset = LeftCollider.offset - Vector2.right * 10f;
			}
		}
		
		protected override void LateUpdate () {
			base.LateUpdate();
			
			// frameToWaitFor is static on BlockView, so the delay set by any
			// SetBackgroundSizeAnimated call holds back this animation until that frame.
			if (animateBackgroundSize && BlockView.frameToWaitFor <= Time.frameCount) {
				// Progress reaches 1 after SnapSpeedInSeconds of frame time. Clamp01 makes it
				// exactly 1, so the equality check below can end the animation.
				newSizeProgress = Mathf.Clamp01(newSizeProgress + Time.deltaTime / Consts.SnapSpeedInSeconds);
				BlockViewRectTransform.sizeDelta = Vector2.Lerp(initialBackgroundSize, targetBackgroundSize, newSizeProgress);
				if (newSizeProgress == 1) {
					newSizeProgress = 0;
					animateBackgroundSize = false;
				}
			}
		}
		
		//--------------------------------------------------
		// NOTIFICATION CENTER RECEIVE METHODS
		//--------------------------------------------------
		
		public void OnInnerInstructionsChanged() {
			// Resizes around the first instruction inside the loop. A null result there gives the
			// empty size.
			SetSizeFromStrip((Instruction as LoopInstruction).LeftMostInstructionInsideLoop);
		}
		
		//--------------------------------------------------
		// PRIVATE METHODS
		//--------------------------------------------------
		
		private void SetBackgroundSizeAnimated(Vector2 currentSize, Vector2 sizeToSet) {
			// The start is delayed by SnapFrameWaitDelay frames, and the resize itself runs in
			// LateUpdate.
			BlockView.frameToWaitFor = Time.frameCount + Consts.SnapFrameWaitDelay;

			initialBackgroundSize = currentSize;
			targetBackgroundSize = sizeToSet;
			newSizeProgress = 0;
			animateBackgroundSize = true;
		}
		
		public void SetSizeFromStrip(Instruction stripMostLeft, Instruction potentialGhostStrip = null) {
			// With no inner strip the loop takes its own sprite size. Otherwise its width grows by
			// how far the strip reaches beyond its first block.
			if (stripMostLeft != null) {
				var stripSize = BlockViewRectTransform.sizeDelta;
				// For example, a boundary of 100, a first inner block with own width 40 and a
				// strip total of 160 give 100 − 40 + 160 = 220.
				stripSize.x = OwnBounderySizeX - stripMostLeft.View.OwnVisualSizeX + stripMostLeft.View.TotalVisualSizeX ();
				
				if (potentialGhostStrip != null) {
					// A ghost strip passed in widens the target by its total visual width.
					stripSize.x += potentialGhostStrip.View.TotalVisualSizeX ();
				}
				
				LoopInstruction rightLoop = stripMostLeft.GetFirstRightAdjacentLoop();
				// The first loop found to the right of the strip's start has its total visual
				// width taken off the target.
				if (rightLoop != null) {
					stripSize.x -= rightLoop.View.TotalVisualSizeX();
				}
				
				SetBackgroundSizeAnimated(BlockViewRectTransform.sizeDelta, stripSize);
				// The ghost and the top collider take the target size at once; only the background
				// animates toward it.
				ghostRectTransform.sizeDelta = stripSize;
				
				// set toplevel loop
				TopStaticCollider.size = new Vector2 (stripSize.x, TopStaticCollider.size.y);
			} else {
				var emptySize = new Vector2(OwnBounderySizeX, OwnBounderySizeY);
				SetBackgroundSizeAnimated(BlockViewRectTransform.sizeDelta, emptySize);
				ghostRectTransform.sizeDelta = emptySize;
				
				// set toplevel loop
				TopStaticCollider.size = new Vector2 (emptySize.x, TopStaticCollider.size.y);
			}
		}
		
		public void AddIcon()
		{
			IconImage.sprite = ApplicationSpriteManager.Instance.Load("LoopWithoutParameter");	
		}
		
		public void SetAllowRightSideSnap(bool allowRightSideSnap) {
			// Selects the sprite family. For example, true loads LoopWithPar,
			// LoopWithParHighLight, LoopWithParLiftup and LoopWithParGhost.
			string nameBasePart = allowRightSideSnap ? "WithPar" : "WithoutPar";
			
			BackgroundImageSprite = ApplicationSpriteManager.Instance.Load("Loop" + nameBasePart);
			// The current sprite is reset to the plain background of the new family.
			CurrentBackgroundSprite = BackgroundImageSprite;
			BackgroundHighlightImageSprite = ApplicationSpriteManager.Instance.Load("Loop" + nameBasePart + "HighLight");
			BackgroundLiftUpImageSprite = ApplicationSpriteManager.Instance.Load("Loop" + nameBasePart + "Liftup");
			
			GhostSprite = ApplicationSpriteManager.Instance.Load("Loop" + nameBasePart + "Ghost");
		}
		
		public override void PostFactoryInitialize () {
			base.PostFactoryInitialize();
						
			// Uses the raw side bar width in world units, not the canvas-translated
			// LoopLeftSideBarWidthVector.
			InnerAttachPoint.position = transform.position + Vector3.right * loopLeftSideBarWidth;
		}

		public override void InstructionDidLooseParameter(Instruction instruction) {
			SetAllowRightSideSnap(false);
		}
		
		public override void InstructionDidGainParameter(Instruction instruction) {
			SetAllowRightSideSnap(true);
		}
	}
}
