/*
 * Decides where a dragged block lands when it is dropped. Trigger callbacks add and remove
 * candidate instructions in one list per direction, and every such change clears the validated
 * candidate. The validated candidate, its rule and the four neighbour properties are public; this
 * class reads them on drop, and the neighbour setters also move the ghost container in the draw
 * order. On drop, SnapBasedOnCurrentlyValidatedViews picks a snap method by rule; each animates
 * the dragged view to its target and links the model only in AnimationCompletion, while lists,
 * ghost and dragged-view entry are cleared straight away.
 */
using System;
using Managers;
using Messaging;
using Model;
using UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Views;
using Views.Ghosts;
using System.Linq;

namespace UI
{
    /// <summary>
    /// When a dragable wants to snap, it will check with this class where there are candidates to snap to.
    /// If the snap conditions are valid, it will snap to that particular instance.
    /// </summary>
    public class Snap : MonoBehaviour
    {
        /// <summary>
        /// Gets the dragged view added when a snap is carried out and removed only for an unknown
        /// rule; RemoveGhost is told whether the view is absent from it.
        /// </summary>
        public List<BlockView> SnappingStrips = new List<BlockView>();

        private BlockView draggedView;
        public GhostView Ghost;

        public List<DynamicCollision> TopSnapCandidates = new List<DynamicCollision>();
        public List<DynamicCollision> LoopAroundCandidates = new List<DynamicCollision>();
        public List<DynamicCollision> RightSnapCandidates = new List<DynamicCollision>();
        public List<DynamicCollision> InsideSnapCandidates = new List<DynamicCollision>();
        public List<DynamicCollision> LeftSnapCandidates = new List<DynamicCollision>();

        private Model.IInstruction leftInstruction;
        private Model.IInstruction rightInstruction;
        private Model.IInstruction innerInstruction;
        private Model.IInstruction topInstruction;

        /// <summary>
        /// Moves the ghost container to the sibling index of the view of the strip's leftmost
        /// instruction, so the ghost draws at that strip's place; a null or non-Instruction value,
        /// or a leftmost instruction with no view, leaves it alone.
        /// </summary>
        private void SetGhostSiblingIndex(Model.IInstruction toMimic)
        {
            var leftMostInstructionInStrip = toMimic as Instruction;
            if (leftMostInstructionInStrip != null
                && leftMostInstructionInStrip.GetLeftMostInstructionInStrip().View != null)
            {
                var siblingOfMimicInstruction = leftMostInstructionInStrip.GetLeftMostInstructionInStrip().View.Transform().GetSiblingIndex();
                ProgrammingCanvas.Instance.GhostContainer.transform.SetSiblingIndex(siblingOfMimicInstruction);
            }
        }


        public Model.IInstruction LeftInstruction
        {
            get { return leftInstruction; }
            set
            {
                // The ghost reorder runs before the field is stored, even when the value is null.
                SetGhostSiblingIndex(value);

                leftInstruction = value;
            }
        }


        public Model.IInstruction RightInstruction
        {
            get { return rightInstruction; }
            set
            {
                SetGhostSiblingIndex(value);
                rightInstruction = value;
            }
        }

        public Model.IInstruction InsideInstruction
        {
            get { return innerInstruction; }
            set
            {
                SetGhostSiblingIndex(value);
                innerInstruction = value;
            }
        }

        public Model.IInstruction TopInstruction {
            get { return topInstruction; }
            set
            {
                SetGhostSiblingIndex(value);
                topInstruction = value;
            }
        }

        Model.Instruction currentlyValidatedCandidate;

        public Model.Instruction CurrentlyValidatedCandidate
        {
            get => currentlyValidatedCandidate;

            set
            {
                // Puts the previous candidate's parameter back under that candidate, undoing any
                // push-away made when it was validated.
                if (currentlyValidatedCandidate != null && currentlyValidatedCandidate.Parameter != null)
                {
                    currentlyValidatedCandidate.Parameter.View.SetPositionAndAnimate(currentlyValidatedCandidate.View.BottomAttachPoint.position);
                }

                currentlyValidatedCandidate = value;

                // For a Below snap the new candidate's parameter block moves along the canvas up
                // direction by the candidate's height plus its own height times
                // Consts.ParameterBlockPushOffsetMultiplier, e.g. heights 80 and 40 give 80 + 40 ×
                // multiplier. The rule must be set before the candidate for this push to happen.
                if (CurrentlyValidatedSnapRule == SnapRule.Below && currentlyValidatedCandidate != null && currentlyValidatedCandidate.Parameter != null)
                {
                    float distance = currentlyValidatedCandidate.View.OwnVisualSizeY + currentlyValidatedCandidate.View.InstructionView.ParameterBlockView.OwnVisualSizeY * Consts.ParameterBlockPushOffsetMultiplier;
                    currentlyValidatedCandidate.View.InstructionView.ParameterBlockView.SetPositionAndAnimate(currentlyValidatedCandidate.View.BottomAttachPoint.position + ViewManager.TranslateVectorToCanvasVector(Vector3.up * distance));
                }
            }
        }

        public SnapRule CurrentlyValidatedSnapRule = SnapRule.None;

        /// <summary>
        /// Pairs a candidate instruction with the collider transform that reported it.
        /// </summary>
        [Serializable]
        public class DynamicCollision
        {
            public Instruction Candidate;

            public Transform colliderTransform;

            public DynamicCollision(Instruction v, Transform cT)
            {
                Candidate = v;
                colliderTransform = cT;
            }
        }

        void Start()
        {
            // The dragged view lives on the same GameObject; every snap method relies on Start
            // having run.
            draggedView = GetComponent<BlockView>();
        }


        /// <summary>
        /// Add a collider when something enters its trigger
        /// </summary>
        public void SetTopSnapCandidate(Instruction candidate, Transform colliderTransform)
        {
            AddCandidateFromList(candidate, colliderTransform, TopSnapCandidates);
        }

        /// <summary>
        /// Remove a collider that left this trigger
        /// </summary>
        public void RemoveTopSnapCandidate(Instruction candidate)
        {
            RemoveCandidateFromList(candidate, TopSnapCandidates);
        }

        /// <summary>
        /// Add a collider when something enters its trigger
        /// </summary>
        public void SetLeftSnapCandidate(Instruction candidate, Transform colliderTransform)
        {
            AddCandidateFromList(candidate, colliderTransform, LeftSnapCandidates);
        }

        /// <summary>
        /// Remove a collider that left this trigger
        /// </summary>
        public void RemoveLeftSnapCandidate(Instruction candidate)
        {
            RemoveCandidateFromList(candidate, LeftSnapCandidates);
        }

        /// <summary>
        /// Add a collider when something enters its trigger
        /// </summary>
        public void SetInsideSnapCandidate(Instruction candidate, Transform colliderTransform)
        {
            AddCandidateFromList(candidate, colliderTransform, InsideSnapCandidates);
        }

        /// <summary>
        /// Remove a collider that left this trigger
        /// </summary>
        public void RemoveInsideSnapCandidate(Instruction candidate)
        {
            RemoveCandidateFromList(candidate, InsideSnapCandidates);
        }

        /// <summary>
        /// Add a collider when something enters its trigger
        /// </summary>
        public void SetRightSnapCandidate(Instruction candidate, Transform colliderTransform)
        {
            AddCandidateFromList(candidate, colliderTransform, RightSnapCandidates);
        }

        /// <summary>
        /// Remove a collider that left this trigger
        /// </summary>
        public void RemoveRightSnapCandidateView(Instruction candidate)
        {
            RemoveCandidateFromList(candidate, RightSnapCandidates);
        }

        /// <summary>
        /// Add a collider when something enters its trigger
        /// </summary>
        public void SetInnerSnapCandidate(Instruction candidate, Transform colliderTransform)
        {
            AddCandidateFromList(candidate, colliderTransform, LoopAroundCandidates);
        }

        /// <summary>
        /// Remove a collider when it leaves
        /// </summary>
        public void RemoveInnerSnapCandidate(Instruction candidate)
        {
            RemoveCandidateFromList(candidate, LoopAroundCandidates);
        }

        /// <summary>
        /// No duplicate check: the same candidate can be listed twice, and a later removal drops
        /// only one entry. Any new candidate clears the current validation, which also returns a
        /// pushed parameter.
        /// </summary>
        private void AddCandidateFromList(Instruction candidate, Transform colliderTransform, IList<DynamicCollision> list)
        {
            list.Add(new DynamicCollision(candidate, colliderTransform));
            CurrentlyValidatedCandidate = null;
        }

        private void RemoveCandidateFromList(Instruction candidate, List<DynamicCollision> list)
        {
            CurrentlyValidatedCandidate = null; // reset validation

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Candidate == candidate)
                {
                    // Only the first matching entry is removed; returning at once also avoids
                    // iterating a list that just changed.
                    list.Remove(list[i]);
                    return;
                }
            }

            // Reached when no entry matches, e.g. a remove without a matching add or one remove
            // too many.
            Debug.LogError("Trying to remove collider that was never added!");
        }

        /// <summary>
        /// Returns the validated candidate's view when the dragged view is a parameter, instruction
        /// or loop block view; with no candidate or another view type it returns null.
        /// </summary>
        public BlockView FindCandidateOwner()
        {
            if (CurrentlyValidatedCandidate != null)
            {
                if (draggedView is ParameterBlockView)
                {
                    return CurrentlyValidatedCandidate.View;
                }

                if (draggedView is InstructionBlockView)
                {
                    return CurrentlyValidatedCandidate.View;
                }

                if (draggedView is LoopBlockView)
                {
                    return CurrentlyValidatedCandidate.View;
                }
            }

            return null;
        }

        public void SnapBasedOnCurrentlyValidatedViews()
        {
            // Without a candidate owner, SnapRuleManager is asked to validate now, and the owner
            // is looked up again below.
            if (FindCandidateOwner() == null)
            {
                //Force Snap
                SnapRuleManager.Instance.ForceSnapValidation();
            }

            // Snaps only when there is an owner whose view is not already in SnappingStrips;
            // otherwise the block stays where it was dropped and only the cleanup below runs.
            if (FindCandidateOwner() != null && !SnappingStrips.Contains(FindCandidateOwner())) // if it has no owner it means it is not suppposed to snap and is just floating (ie. adder) or maybe there was a bug in the placement
            {
                SnappingStrips.Add(draggedView);

                switch (CurrentlyValidatedSnapRule)
                {
                    case SnapRule.Inside:
                        SetToFirstLeftInLoop(CurrentlyValidatedCandidate as LoopInstruction);
                        break;

                    case SnapRule.Around:
                        // Around uses the neighbour properties instead of the candidate:
                        // InsideInstruction is what the loop goes around, and Left and Right are
                        // the instructions before and after it.
                        SnapAroundWithLoop(InsideInstruction as Instruction, LeftInstruction as Instruction, RightInstruction as Instruction);
                        break;

                    case SnapRule.Left:
                        SetToPreviousOf(CurrentlyValidatedCandidate);
                        break;

                    case SnapRule.Right:
                        SetToNextOf(CurrentlyValidatedCandidate);
                        break;

                    case SnapRule.Below:
                        SetToParameterOf(CurrentlyValidatedCandidate);
                        break;

                    default:
                        SnappingStrips.Remove(draggedView);
                        Debug.LogError("Unable to snap based on snapping rule " + CurrentlyValidatedSnapRule);
                        break;
                }
            }

            // Model links are made later in AnimationCompletion, so lists and validation are
            // cleared before the model changes; the ghost is removed as unsnapped only when no
            // snap was started.
            ResetAllCandidateStates();

            AppManager.Instance.GhostViewManager.RemoveGhost(!SnappingStrips.Contains(draggedView), draggedView);

            ViewManager.CurrentlyDraggedViews.Remove(draggedView);
        }

        // Resets the variables used in the current drag and drop.
        private void ResetAllCandidateStates()
        {
            LeftSnapCandidates.Clear();
            RightSnapCandidates.Clear();
            TopSnapCandidates.Clear();
            LoopAroundCandidates.Clear();
            InsideSnapCandidates.Clear();

            // Cleared while the old rule is still set, so the setter returns any pushed parameter
            // before the rule becomes None.
            CurrentlyValidatedCandidate = null;
            CurrentlyValidatedSnapRule = SnapRule.None;
        }

        /// <summary>
        /// Should be used when dragging instructions to avoid chain-dragging
        /// </summary>
        public void DisconnectFromPrevious()
        {
            // A dragged instruction is unlinked from the one before it; a dragged parameter is
            // taken off its owning instruction, leaving that instruction with no parameter.
            var draggingInstruction = draggedView as InstructionBlockView;
            if (draggingInstruction != null)
                draggingInstruction.Instruction.DisconnectFromPrevious();

            var parameterBlockObject = draggedView as ParameterBlockView;
            if (parameterBlockObject != null && parameterBlockObject.Parameter.Instruction != null)
            {
                parameterBlockObject.Parameter.Instruction.Parameter = null;
            }
        }

        /// <summary>
        /// Snap the dragable to the right of an InstructionView
        /// </summary>
        /// <param name="instructionToBeNextOf"></param>
        private void SetToNextOf(Instruction instructionToBeNextOf)
        {
            // The dragged view must be an InstructionBlockView; its instruction becomes the
            // candidate's next one only after the move animation finishes.
            draggedView.SetPositionAndAnimate(instructionToBeNextOf.View.RightAttachPoint.position);
            draggedView.AnimationCompletion = () =>
            {
                instructionToBeNextOf.NextInstruction = (draggedView as InstructionBlockView).Instruction;
            };
        }

        /// <summary>
        /// Snap the dragable to the first left in a LoopInstructionView.
        /// </summary>
        /// <param name="loopInstruction"></param>
        private void SetToFirstLeftInLoop(LoopInstruction loopInstruction)
        {
            // The candidate must be a LoopInstruction whose view is a LoopBlockView; the dragged
            // instruction becomes the loop's leftmost inner instruction after the animation.
            draggedView.SetPositionAndAnimate((loopInstruction.View as LoopBlockView).InnerAttachPoint.position);
            draggedView.AnimationCompletion = () =>
            {
                loopInstruction.SnapInsideAsLeftmostInstruction((draggedView as InstructionBlockView).Instruction);
            };
        }

        private void SnapAroundWithLoop(Instruction bePreviousOf, Instruction instructionToBePreviousAfterSnap = null, Instruction instructionToBeNextAfterSnap = null)
        {
            draggedView.SetPositionAndAnimate(Ghost.transform.position);
            draggedView.AnimationCompletion = () =>
            {
                // A dropped loop wraps bePreviousOf as its first inner instruction, is linked
                // after the left neighbour and has its strip's last instruction linked to the
                // right neighbour; any other block puts bePreviousOf after the end of its own
                // strip.
                if (draggedView is LoopBlockView)
                {
                    (((draggedView as InstructionBlockView).Instruction) as LoopInstruction).SnapInsideAsLeftmostInstruction(bePreviousOf);

                    if (instructionToBePreviousAfterSnap != null)
                    {
                        instructionToBePreviousAfterSnap.NextInstruction = (draggedView as InstructionBlockView).Instruction;
                    }

                    if (instructionToBeNextAfterSnap != null)
                    {
                        (draggedView as InstructionBlockView).Instruction.GetRightMostInstructionInStrip().NextInstruction = instructionToBeNextAfterSnap;
                    }
                }
                else
                {
                    (draggedView as InstructionBlockView).Instruction.GetRightMostInstructionInStrip().NextInstruction = bePreviousOf;
                }
            };
        }

        private void SetToPreviousOf(Instruction bePreviousOf)
        {
            // The block lands on the ghost, and the whole dragged strip goes in front of the
            // candidate by linking its rightmost instruction to it.
            draggedView.SetPositionAndAnimate(Ghost.transform.position);
            draggedView.AnimationCompletion = () =>
            {
                (draggedView as InstructionBlockView).Instruction.GetRightMostInstructionInStrip().NextInstruction = bePreviousOf;
            };
        }

        /// <summary>
        /// Snap the dragable parameter below an instruction
        /// </summary>
        /// <param name="candidate"></param>
        private void SetToParameterOf(Instruction candidate)
        {
            draggedView.SetPositionAndAnimate(candidate.View.BottomAttachPoint.position);
            // Any existing parameter is detached and destroyed at once, before the animation
            // starts, not on completion.
            if (candidate.Parameter != null) candidate.Parameter.DetachedAndDestroy();
            draggedView.AnimationCompletion = () =>
            {
                // Reports when the view being dragged is already the parameter view of this target.
                if (candidate.Parameter != null && candidate.Parameter.View == draggedView)
                    Debug.LogError("Parameter trying to replace itself - Critical error - Data loss");

                // The dragged view must be a ParameterBlockView; its parameter becomes the
                // candidate's parameter once the move finishes.
                candidate.Parameter = (draggedView as ParameterBlockView).Parameter;
            };
        }
    }
}
