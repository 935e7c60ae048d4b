/*
 * Shows a ghost preview of a dragged block at a candidate snap position by moving the ghost,
 * sliding neighbouring instruction views and resizing loop views to make room. The neighbours it
 * affects are stored in the view's Snap fields. Every Create*Ghost call goes through
 * CreateOrReuseGhost, which first undoes any earlier preview through ResetGhostState, so layout
 * shifts do not stack up. ResetGhostState reads those Snap fields to move views back and then
 * clears them. RemoveGhost also hides the ghost and clears the snap rule and candidate.
 */
using UnityEngine;
using Views;
using Model;

namespace Managers
{
	public class GhostViewManager : Manager
	{
		#region Init		
		public GhostViewManager ()
		{
		}
		
		public override void Initialize ()
		{
		}
		#endregion		
		
		#region Ghost		
		/// <summary>
		/// Places the ghost at the loop's inner attach point, so the dragged block previews as the
		/// first instruction inside the loop. IsEmpty picks between two cases. In a non-empty loop,
		/// the loop is resized to hold the dragged instruction before the existing strip. The
		/// existing leftmost inside view also slides right.
		/// </summary>
		public void CreateInsideGhost (LoopInstruction loopToSnapInto, BlockView viewToValidate)
		{
			CreateOrReuseGhost (viewToValidate);
			viewToValidate.Snap.Ghost.transform.position = (loopToSnapInto.View as LoopBlockView).InnerAttachPoint.position;
			
			//1. need to change loop bounds to include size of viewToValidate
			if (!loopToSnapInto.IsEmpty ()) {
				(loopToSnapInto.View as LoopBlockView).SetSizeFromStrip (((viewToValidate as InstructionBlockView).Instruction), loopToSnapInto.LeftMostInstructionInsideLoop);
			} else {
				(loopToSnapInto.View as LoopBlockView).SetSizeFromStrip (((viewToValidate as InstructionBlockView).Instruction), null);
			}
			
			//2. need to move Instruction to right of loop IF LOOP WAS NOT EMPTY
			if (!loopToSnapInto.IsEmpty ()) {
				InstructionBlockView viewInsideLoop = loopToSnapInto.LeftMostInstructionInsideLoop.View;
				// The shift is the dragged block's visual width, converted to canvas space, so the
				// existing strip starts where the ghost ends.
				viewInsideLoop.SetPositionAndAnimate (viewToValidate.Snap.Ghost.transform.position + ViewManager.TranslateVectorToCanvasVector (Vector3.right * viewToValidate.TotalVisualSizeX ()), LeanTweenType.easeInQuad);
				
				viewToValidate.Snap.RightInstruction = viewInsideLoop.Instruction;
				viewToValidate.Snap.LeftInstruction = loopToSnapInto;
			} else {
				viewToValidate.Snap.LeftInstruction = loopToSnapInto;
				viewToValidate.Snap.RightInstruction = null;
			}
		}
		
		/// <summary>
		/// Previews a dragged loop wrapped around the strip that starts at
		/// firstLeftSnappableInStrip. Both neighbours are looked up before any view moves. The
		/// ghost sits one left side-bar width left of the wrapped instruction.
		/// </summary>
		public void CreateLoopAroundGhost (Instruction firstLeftSnappableInStrip, BlockView viewToValidate)
		{
			CreateOrReuseGhost (viewToValidate);
			
			//Get neighbours which might move
			Instruction instructionLeftOfFirstAttachedToStrip = firstLeftSnappableInStrip.PreviousInstruction as Instruction;
			LoopInstruction loopJustToTheRight = firstLeftSnappableInStrip.GetFirstRightAdjacentLoop ();	
			Vector3 leftMarginOfContainingLoopBorder = (viewToValidate as LoopBlockView).LoopLeftSideBarWidthVector;
			Vector3 rightMarginOfContainingLoopBorder = (viewToValidate as LoopBlockView).LoopRightSideBarWidthVector;
			
			(viewToValidate as LoopBlockView).SetSizeFromStrip (firstLeftSnappableInStrip, null);
			
			//1. move ghost to position
			viewToValidate.Snap.Ghost.transform.position = firstLeftSnappableInStrip.View.Transform().position - leftMarginOfContainingLoopBorder;
			
			//2. move inside instruction right in place
			//3. move left instruction left
			if (instructionLeftOfFirstAttachedToStrip != null) {
				// Runs only when something is attached on the left. The left strip shifts left and
				// the wrapped instruction shifts right, each by the left side-bar width, which
				// makes room for the loop's left bar.
				instructionLeftOfFirstAttachedToStrip.GetLeftMostInstructionInStrip().View.SetPositionAndAnimate (instructionLeftOfFirstAttachedToStrip.GetLeftMostInstructionInStrip().View.Position() - leftMarginOfContainingLoopBorder, LeanTweenType.easeInQuad);
				firstLeftSnappableInStrip.View.SetPositionAndAnimate (firstLeftSnappableInStrip.View.Position() + leftMarginOfContainingLoopBorder, LeanTweenType.easeInQuad);
			}
			
			//4. move right instruction right
			if (loopJustToTheRight != null) {
				// The next loop moves right by the right side-bar width, and again by the width of
				// the dragged loop's next instruction when there is one.
				loopJustToTheRight.View.SetPositionAndAnimate (loopJustToTheRight.View.Position() + rightMarginOfContainingLoopBorder, LeanTweenType.easeInQuad);
				
				if ((viewToValidate as LoopBlockView).Instruction.NextInstruction != null) {
					loopJustToTheRight.View.SetPositionAndAnimate (loopJustToTheRight.View.Position() + ViewManager.TranslateVectorToCanvasVector (Vector3.right * (viewToValidate as LoopBlockView).Instruction.NextInstruction.View.TotalVisualSizeX ()), LeanTweenType.easeInQuad);
				}
			}
			
			//5. set the left / right instructions
			viewToValidate.Snap.LeftInstruction = instructionLeftOfFirstAttachedToStrip;
			viewToValidate.Snap.RightInstruction = loopJustToTheRight;
			// A non-null InsideInstruction is what sends ResetGhostState down its loop-around
			// branch.
			viewToValidate.Snap.InsideInstruction = firstLeftSnappableInStrip;
		}
		
		/// <summary>
		/// No views move here, only the ghost. For example, a target at x 300 and a canvas width of
		/// 100 put the ghost at x 200.
		/// </summary>
		public void CreateLeftGhost (Instruction instructionToBeLeftOf, BlockView viewToValidate)
		{
			CreateOrReuseGhost (viewToValidate);
			
			viewToValidate.Snap.Ghost.transform.position = instructionToBeLeftOf.View.Position() - ViewManager.TranslateVectorToCanvasVector (Vector3.right * viewToValidate.TotalVisualSizeX ());
			viewToValidate.Snap.LeftInstruction = null;
			viewToValidate.Snap.RightInstruction = instructionToBeLeftOf;
		}
		
		public void CreateRightGhost (Instruction instructionToBeRightOf, BlockView viewToValidate)
		{
			// If the target's strip is the first strip in a loop, that loop is resized to include
			// the dragged instruction.
			CreateOrReuseGhost (viewToValidate);
			
			//move containing loop if applicable.
			if (instructionToBeRightOf.GetLeftMostInstructionInStrip().IsFirstInLoop ()) {
				(instructionToBeRightOf.GetLeftMostInstructionInStrip().ContainingLoopInstruction.View as LoopBlockView).SetSizeFromStrip (instructionToBeRightOf.GetLeftMostInstructionInStrip(), (viewToValidate as InstructionBlockView).Instruction);
			}
			
			if (instructionToBeRightOf.NextInstruction != null) {
				// The target's next instruction slides right by the dragged width and becomes the
				// recorded right neighbour.
				instructionToBeRightOf.NextInstruction.View.SetPositionAndAnimate (instructionToBeRightOf.NextInstruction.View.Position() + ViewManager.TranslateVectorToCanvasVector (Vector3.right * viewToValidate.TotalVisualSizeX ()), LeanTweenType.easeInQuad);
				viewToValidate.Snap.RightInstruction = instructionToBeRightOf.NextInstruction;
			} else {
				viewToValidate.Snap.RightInstruction = null;
			}
			
			viewToValidate.Snap.Ghost.transform.position = instructionToBeRightOf.View.RightAttachPoint.position;
			viewToValidate.Snap.LeftInstruction = instructionToBeRightOf;
		}
		
		/// <summary>
		/// Attaches below Snap.CurrentlyValidatedCandidate, so that candidate must be set before
		/// this call. The candidate's view must be an InstructionBlockView.
		/// </summary>
		public void CreateBottomGhost (BlockView viewToValidate)
		{
			CreateOrReuseGhost (viewToValidate);
			viewToValidate.Snap.Ghost.transform.position = (viewToValidate.Snap.CurrentlyValidatedCandidate.View as InstructionBlockView).BottomAttachPoint.position;
			viewToValidate.Snap.LeftInstruction = null;
			viewToValidate.Snap.RightInstruction = null;
			viewToValidate.Snap.TopInstruction = viewToValidate.Snap.CurrentlyValidatedCandidate;
		}
		
		/// <summary>
		/// The ghost is created only on first use. On reuse, ResetGhostState(true) first moves
		/// neighbours back and restores loop sizes from the previous preview. Without it the next
		/// preview would shift views a second time. The images are enabled again because
		/// RemoveGhost disables them.
		/// </summary>
		private void CreateOrReuseGhost (BlockView viewToValidate)
		{
			if (viewToValidate.Snap.Ghost == null) {
				viewToValidate.Snap.Ghost = viewToValidate.GetGhostRepresentation ();
			} else {
				//if ghost already exist, we need to put the previous snap state back in place
				ResetGhostState (true, viewToValidate);
			}
			
			var images = viewToValidate.Snap.Ghost.GetComponentsInChildren<UnityEngine.UI.Image>();
			foreach (var img in images)
			{
				img.enabled = true;
			}
		}
		
		/// <summary>
		/// The ghost is hidden, not destroyed. When resetGhostPositions is false, the neighbours
		/// keep their shifted positions and loop sizes.
		/// </summary>
		public void RemoveGhost (bool resetGhostPositions, BlockView viewToValidate)
		{		
			if (viewToValidate.Ghost) {		
				ResetGhostState (resetGhostPositions, viewToValidate);
				var images = viewToValidate.Ghost.GetComponentsInChildren<UnityEngine.UI.Image>();
				foreach (var img in images)
				{
					img.enabled = false;
				}
				viewToValidate.Snap.Ghost = null;
				viewToValidate.Snap.CurrentlyValidatedSnapRule = SnapRule.None;
				viewToValidate.Snap.CurrentlyValidatedCandidate = null;
			}
		}
		
		/// <summary>
		/// Undoes the layout changes of the last Create*Ghost call, using the Snap neighbour
		/// fields. With resetRightViewPosition false, nothing moves or resizes and only the fields
		/// are cleared.
		/// </summary>
		public void ResetGhostState (bool resetRightViewPosition, BlockView viewToValidate)
		{	
			if (viewToValidate.Snap.InsideInstruction != null) {
				//reset inside instruction
				if (viewToValidate.Snap.LeftInstruction != null && resetRightViewPosition) {
					
					// This reverses CreateLoopAroundGhost: the left strip moves back right and the
					// wrapped instruction moves back left, each by the left side-bar width.
					viewToValidate.Snap.LeftInstruction.GetLeftMostInstructionInStrip().View.SetPositionAndAnimate (viewToValidate.Snap.LeftInstruction.GetLeftMostInstructionInStrip().View.Position() + ((viewToValidate as LoopBlockView)).LoopLeftSideBarWidthVector, LeanTweenType.easeInQuad);
					viewToValidate.Snap.InsideInstruction.View.SetPositionAndAnimate (viewToValidate.Snap.InsideInstruction.View.Position() + -((viewToValidate as LoopBlockView)).LoopLeftSideBarWidthVector, LeanTweenType.easeInQuad);
				}
				
				//reset right
				if (viewToValidate.Snap.RightInstruction != null && resetRightViewPosition) {
					// The right neighbour returns to the right attach point of the instruction
					// before it.
					viewToValidate.Snap.RightInstruction.View.SetPositionAndAnimate (viewToValidate.Snap.RightInstruction.PreviousInstruction.View.RightAttachPoint.position, LeanTweenType.easeInQuad);
				}
				
				//reset loop bounds
				if (resetRightViewPosition && viewToValidate is LoopBlockView) {
					(viewToValidate as LoopBlockView).SetSizeFromStrip (null, null);
				}
			} else {
				if (viewToValidate.Snap.LeftInstruction != null && viewToValidate.Snap.RightInstruction != null) {
					//reset the right view
					if ((viewToValidate.Snap.LeftInstruction as Instruction).IsLoop () && (viewToValidate.Snap.RightInstruction as Instruction).IsInsideLoop ()) {
						if (resetRightViewPosition) {
							viewToValidate.Snap.RightInstruction.View.SetPositionAndAnimate ((viewToValidate.Snap.LeftInstruction.View as LoopBlockView).InnerAttachPoint.position, LeanTweenType.easeInQuad);
						}
					} else {
						if (resetRightViewPosition) {
							viewToValidate.Snap.RightInstruction.View.SetPositionAndAnimate (viewToValidate.Snap.LeftInstruction.View.RightAttachPoint.position, LeanTweenType.easeInQuad);
						}
					}
				}
				
				//reset left instructions width
				if (viewToValidate.Snap.LeftInstruction != null && resetRightViewPosition) {
					// Resizing each loop from its current strip with a null extra drops the
					// dragged instruction from its size. This covers the loop holding the left
					// strip and the left instruction itself when it is a loop, which falls back to
					// empty size if nothing is inside.
					if (viewToValidate.Snap.LeftInstruction.GetLeftMostInstructionInStrip().IsFirstInLoop ()) {
						(viewToValidate.Snap.LeftInstruction.GetLeftMostInstructionInStrip().ContainingLoopInstruction.View as LoopBlockView).SetSizeFromStrip ((viewToValidate.Snap.LeftInstruction as Instruction).GetLeftMostInstructionInStrip (), null);
					}
					if (viewToValidate.Snap.LeftInstruction as LoopInstruction != null) {
						if ((viewToValidate.Snap.LeftInstruction as LoopInstruction).LeftMostInstructionInsideLoop != null) {
							(viewToValidate.Snap.LeftInstruction.View as LoopBlockView).SetSizeFromStrip ((viewToValidate.Snap.LeftInstruction as LoopInstruction).LeftMostInstructionInsideLoop, null);
						} else {
							(viewToValidate.Snap.LeftInstruction.View as LoopBlockView).SetSizeFromStrip (null, null);
						}
					}
				}
			}
			
			// These are cleared on every path, so the next preview starts with no recorded
			// neighbours.
			viewToValidate.Snap.LeftInstruction = null;
			viewToValidate.Snap.RightInstruction = null;
			viewToValidate.Snap.InsideInstruction = null;
		}		
		#endregion
	}
}
