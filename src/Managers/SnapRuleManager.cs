/*
 * For each view being dragged that has a snap component but no validated candidate yet, tries five
 * snap rules in a fixed order: loop-around, inside a loop, right of a candidate, left of a
 * candidate, and below. The first rule that succeeds records its rule and candidate on the view's
 * snap and asks the ghost view manager for a matching ghost. If no rule succeeds and a ghost
 * exists, the ghost is removed. Each rule sorts its candidates by collider x position and skips
 * candidates whose strip is itself being dragged. Instance is set only in Initialize.
 */
using System;

using Model;
using Views;

using UnityEngine;
using Messaging;
using BTKeyboardDetection;

namespace Managers
{
	public class SnapRuleManager : Manager
	{
		public static SnapRuleManager Instance;

		public SnapRuleManager()
		{

		}

		public override void Initialize()
		{
			Instance = this;
		}

		public void ForceSnapValidation()
		{
			Update ();
		}

		private void Update()
		{
			foreach (var draggedView in ViewManager.CurrentlyDraggedViews)
			{
				// Views that already hold a validated candidate are skipped, so a chosen snap
				// stays until something else clears CurrentlyValidatedCandidate; a view without a
				// Snap is ignored.
				if (draggedView.Snap != null && draggedView.Snap.CurrentlyValidatedCandidate == null)
				{
					// If not validated nothing else to do.
					if (!ValidateLoopAround(draggedView) && !ValidateLoopInner(draggedView) && !ValidateLeft(draggedView) && !ValidateRight(draggedView) && !ValidateTop(draggedView))
					{
						// Reached only when all five rules returned false; the && chain
						// short-circuits, so the rules are tried in that order, the first match
						// wins and later rules go unchecked.
						if (draggedView.Snap.Ghost != null)
						{
							AppManager.Instance.GhostViewManager.RemoveGhost(true, draggedView);
							GhostRuleDebugMessager("Removing Ghost");
						}
					}
				}
			}
		}

		private void GhostRuleDebugMessager(string message, bool error=false)
		{
		}

		/// <summary>
		/// Comparison for List.Sort that orders candidates by the world x of their collider,
		/// ascending: candidates at x 3 and x 1 are sorted as 1, 3, so each rule tries the leftmost
		/// candidate first.
		/// </summary>
		private static int SortCollisionsBasedOnX(UI.Snap.DynamicCollision a, UI.Snap.DynamicCollision b)
		{
			Vector3 posA = a.colliderTransform.position;
			Vector3 posB = b.colliderTransform.position;

			return posA.x.CompareTo(posB.x);
		}

		private bool ValidateLoopAround(BlockView draggedView)
		{
			// Sorts the snap's own list in place, so its order stays changed after this call.
			draggedView.Snap.LoopAroundCandidates.Sort(SortCollisionsBasedOnX);

			foreach (var candidate in draggedView.Snap.LoopAroundCandidates)
			{
				// A candidate is passed over when the leftmost instruction of its strip is being
				// dragged.
				if (!candidate.Candidate.GetLeftMostInstructionInStrip().View.DragAndDrop.IsDragging)
				{
					// Requires the dragged view to be an InstructionBlockView; otherwise the as
					// cast yields null and reading Instruction throws.
					Instruction loopAroundCandidate = candidate.Candidate.GetLeftMostLoopSnappable((draggedView as InstructionBlockView).Instruction as LoopInstruction);

					if (loopAroundCandidate != null)
					{
						GhostRuleDebugMessager("Loop go around Instruction candidate " + loopAroundCandidate.Name);
						draggedView.Snap.CurrentlyValidatedSnapRule = SnapRule.Around;
						draggedView.Snap.CurrentlyValidatedCandidate = candidate.Candidate;
						// The ghost is placed at the leftmost loop-snappable instruction, while
						// the stored candidate is the colliding one.
						AppManager.Instance.GhostViewManager.CreateLoopAroundGhost(loopAroundCandidate, draggedView);
						return true;
					}
				}
			}
			return false;
		}

		private bool ValidateLoopInner(BlockView draggedView)
		{
			draggedView.Snap.InsideSnapCandidates.Sort(SortCollisionsBasedOnX);

			foreach (var candidate in draggedView.Snap.InsideSnapCandidates)
			{
				// Inside candidates are cast to LoopInstruction and asked whether the dragged
				// instruction may become the leftmost one within them.
				if (!candidate.Candidate.GetLeftMostInstructionInStrip().View.DragAndDrop.IsDragging && (candidate.Candidate as LoopInstruction).CanSnapInsideAsLeftMostInstruction((draggedView as InstructionBlockView).Instruction))
				{
					GhostRuleDebugMessager("snap inside loop " + draggedView.Snap.CurrentlyValidatedSnapRule + " " + candidate.Candidate.Name);
					draggedView.Snap.CurrentlyValidatedSnapRule = SnapRule.Inside;
					draggedView.Snap.CurrentlyValidatedCandidate = candidate.Candidate;
					AppManager.Instance.GhostViewManager.CreateInsideGhost(candidate.Candidate as LoopInstruction, draggedView);
					return true;
				}
			}
			return false;
		}

		private bool ValidateLeft(BlockView draggedView)
		{
			draggedView.Snap.LeftSnapCandidates.Sort(SortCollisionsBasedOnX);

			foreach (var candidate in draggedView.Snap.LeftSnapCandidates)
			{
				if (!candidate.Candidate.GetLeftMostInstructionInStrip().View.DragAndDrop.IsDragging && candidate.Candidate.CanInstructionSnapTo((draggedView as InstructionBlockView).Instruction, InstructionSide.RightSide))
				{
					GhostRuleDebugMessager("Create Ghost on right side of candidate " + candidate.Candidate.Name);
					// A candidate from the left list takes the dragged strip on its own right
					// side, so the rule recorded is SnapRule.Right.
					draggedView.Snap.CurrentlyValidatedSnapRule = SnapRule.Right;
					draggedView.Snap.CurrentlyValidatedCandidate = candidate.Candidate;
					AppManager.Instance.GhostViewManager.CreateRightGhost(candidate.Candidate, draggedView);
					return true;
				}
			}
			return false;
		}

		private bool ValidateRight(BlockView draggedView)
		{
			draggedView.Snap.RightSnapCandidates.Sort(SortCollisionsBasedOnX);

			foreach (var candidate in draggedView.Snap.RightSnapCandidates)
			{
				// The dragged strip's rightmost instruction is tested against the candidate's left
				// side, since that end is the one that will meet the candidate.
				if (!candidate.Candidate.GetLeftMostInstructionInStrip().View.DragAndDrop.IsDragging && candidate.Candidate.CanInstructionSnapTo((Instruction)(draggedView as InstructionBlockView).Instruction.GetRightMostInstructionInStrip(),InstructionSide.LeftSide))
				{
					GhostRuleDebugMessager("Create Ghost on left side of candidate");
					draggedView.Snap.CurrentlyValidatedSnapRule = SnapRule.Left;
					draggedView.Snap.CurrentlyValidatedCandidate = candidate.Candidate;
					AppManager.Instance.GhostViewManager.CreateLeftGhost(candidate.Candidate, draggedView);
					return true;
				}
			}
			return false;
		}

		private bool ValidateTop(BlockView draggedView)
		{
			draggedView.Snap.TopSnapCandidates.Sort(SortCollisionsBasedOnX);

			foreach (var candidate in draggedView.Snap.TopSnapCandidates)
			{
				// Only the candidate's CanParameterSnapTo is checked, without the dragged
				// instruction, and the bottom ghost is built from the dragged view alone.
				if (!candidate.Candidate.GetLeftMostInstructionInStrip().View.DragAndDrop.IsDragging && candidate.Candidate.CanParameterSnapTo())
				{
					GhostRuleDebugMessager("Create Ghost Below of candidate");
					draggedView.Snap.CurrentlyValidatedSnapRule = SnapRule.Below;
					draggedView.Snap.CurrentlyValidatedCandidate = candidate.Candidate;
					AppManager.Instance.GhostViewManager.CreateBottomGhost(draggedView);
					return true;
				}
			}
			return false;
		}

	}
}
