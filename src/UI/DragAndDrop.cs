/*
 * Lets a code block be dragged with the pointer, tapped or long-pressed. A press starts a timer
 * that Update turns into a single long press after one second, and a release without a drag or
 * long press counts as a tap. Beginning a drag records what the block was snapped to, lifts and
 * detaches it, stops execution of its strip and switches colliders to drag state. Ending the drag
 * snaps the block to the validated candidate, or back to its old target after a tiny early drag,
 * and deletes it if dropped over the panel container.
 */
using Messaging;
using Model;
using UnityEngine;
using UnityEngine.EventSystems;
using Views;

// Assign this component to a UI object to enable the dragging functionality.
namespace UI
{
    public class DragAndDrop : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
    {
        private const float LongPressTimeout = 1f;

        public bool IsDragging { get; private set; }

        public BlockView BlockView;

        // For calculating the position
        private Vector3 selectedOffset;

        [Tooltip("How far in local unit scale from the viewed top/front 'center' point should the block be dragged.")]
        public Vector2 InitialDragPoint = new Vector3(-1,1);

        private bool mouseDown;
        private float lastPointerDownTime = -1f;
        private bool longPressed;

        private int dragBeginFrameCount;
        /// <summary>
        /// The snap target, edge and position the block had when the drag began, kept so a very
        /// short drag can be put back.
        /// </summary>
        private Instruction UnsnappedFrom;
        private SnapRule UnsnappedFromEdge;
        private Vector3 UnsnappedPosition;

        public void Start()
        {
            this.selectedOffset = InitialDragPoint;
        }

        public void OnDrag(PointerEventData eventData)
        {

            if(this.IsDragging)
            {
                Vector3 worldPoint;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(
                    GetComponent<RectTransform>(),
                    eventData.position,
                    Camera.main,
                    out worldPoint
                );

                // The pointer is projected onto the plane of this RectTransform, and the offset
                // taken in OnBeginDrag keeps the grabbed point under the finger.
                BlockView.SetPositionInstantly(worldPoint + this.selectedOffset);
                // The block fades while the pointer is over the panel container, where dropping it
                // deletes it.
                this.BlockView.Fade(PanelContainer.Instance.AbovePoint(eventData.position));
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            this.lastPointerDownTime = Time.realtimeSinceStartup;
            this.mouseDown = true;
        }

        private void Update()
        {
            if (this.mouseDown && !this.IsDragging)
            {
                // Fires once per press: longPressed stays set until pointer up, and a drag that
                // starts first prevents it.
                if ((Time.realtimeSinceStartup - lastPointerDownTime) > LongPressTimeout && !this.longPressed)
                {
                    this.longPressed = true;
                    this.BlockView.OnLongPress();
                }
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // A press that turned into a drag or a long press is not also reported as a tap.
            if (!this.IsDragging && !this.longPressed)
            {
                this.BlockView.DidSingleTap(eventData);
            }
            this.longPressed = false;
            this.mouseDown = false;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            //Ignore drags while previous drop completion is still in effect
            if(this.BlockView.CompletingSnappingAnimation)
                return;
                    
            this.dragBeginFrameCount = Time.frameCount;
            this.UnsnappedPosition = this.BlockView.Position();
            var p = this.BlockView as ParameterBlockView;
            var b = this.BlockView as InstructionBlockView;
            // A parameter attached to an instruction remembers that instruction with
            // SnapRule.Below. An instruction with a predecessor remembers the predecessor with
            // SnapRule.Right. Any other block has nothing to return to.
            if(p && (p.Parameter.Instruction != null))
            {
                this.UnsnappedFrom = p.Parameter.Instruction;
                this.UnsnappedFromEdge = SnapRule.Below;
            }
            else if(b && (b.Instruction.PreviousInstruction != null))
            {
                this.UnsnappedFrom = b.Instruction.PreviousInstruction as Instruction;
                this.UnsnappedFromEdge = SnapRule.Right;
            }
            else {
                this.UnsnappedFrom = null;
                this.UnsnappedFromEdge = SnapRule.None;
            }
            this.IsDragging = true;
            AdornerManager.Instance.HideOnBlockDrag();
            Managers.ViewManager.CurrentlyDraggedViews.Add(this.BlockView);

            this.HaltInstructionExecutionForDraggedStrip();

            this.BlockView.LiftStrip(true);
            if(this.BlockView.Snap != null)
                this.BlockView.Snap.DisconnectFromPrevious();
            this.SetColliderToDragState(true);
            // Measured once per drag so OnDrag keeps the same relative grip, with the pointer
            // projected onto the block's plane as OnDrag projects it.
            Vector3 pointerWorldPoint;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), eventData.position, Camera.main, out pointerWorldPoint);
            this.selectedOffset = transform.position - pointerWorldPoint;
            
            // Moving the block to the end of its parent's children draws it over its siblings.
            this.BlockView.Transform().SetAsLastSibling();

            Managers.AppManager.Instance.GhostViewManager.RemoveGhost(false, this.BlockView);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            this.IsDragging = false;
            // Treated as an accidental drag and re-snapped to the recorded target and edge: a drag
            // that ends within 5 frames of starting (begun at frame 100, ended by frame 105), on a
            // block with a snap component and no validated candidate, and that moved the block
            // less than 0.5 units.
            if((this.dragBeginFrameCount + 5 >= Time.frameCount) && (this.BlockView.Snap != null) && (this.BlockView.Snap.CurrentlyValidatedCandidate == null))
            {
                if((this.UnsnappedPosition - this.BlockView.Position()).magnitude < 0.5f)
                {
                    Debug.LogError("Drag Race exception - Resnap!");
                    this.BlockView.Snap.CurrentlyValidatedCandidate = this.UnsnappedFrom;
                    this.BlockView.Snap.CurrentlyValidatedSnapRule =this.UnsnappedFromEdge;
                }
            }
            if(this.BlockView.Snap != null)
                this.BlockView.Snap.SnapBasedOnCurrentlyValidatedViews();
            Managers.ViewManager.CurrentlyDraggedViews.Remove(this.BlockView);
            this.SetColliderToDragState(false);
            this.BlockView.LiftStrip(false);
            // Dropping over the panel container deletes the whole block object, after it has been
            // snapped and its colliders restored.
            if(PanelContainer.Instance.AbovePoint(eventData.position))
            {
                Destroy(this.BlockView.Transform().gameObject);
            }
        }

        /// <summary>
        /// Walks from the instruction of the parent InstructionView's block through each
        /// NextInstruction. It posts an execution-stopped notification for every instruction, the
        /// first one included.
        /// </summary>
        private void HaltInstructionExecutionForDraggedStrip()
        {
            if (this.BlockView is InstructionBlockView instructionBlockView)
            {
                var strip = instructionBlockView.transform.parent.GetComponent<InstructionView>().InstructionBlockView.Instruction;
                Instruction next;
                do
                {
                    NotificationCenter.Instance.OnExecutionWasStoppedForStrip(new NotificationCenter.ExecutionStoppedForStripEventArgs(strip));
                    next = strip.NextInstruction as Instruction;
                    strip = next;
                } while (next != null);

            }
        }

        /// <summary>
        /// A parameter's top collider follows dragState only when the parameter is not attached to
        /// an instruction. A loop's inner collider follows it only when the loop is empty and first
        /// in its strip. An instruction's left or right collider follows it only when the
        /// instruction is first or last in its strip and not inside a loop. Every other case
        /// disables the collider. The call recurses down the strip: from a loop into its left-most
        /// inner instruction, and from an instruction into its parameter and its next instruction.
        /// </summary>
        private void SetColliderToDragState(bool dragState)
        {
            var p = this.BlockView as ParameterBlockView;
            if (p && p.TopCollider)
            {
                if(p.Parameter.Instruction == null)
                {
                    p.TopCollider.enabled = dragState;
                }
                else
                {
                    p.TopCollider.enabled = false;
                }
            }
            var l = this.BlockView as LoopBlockView;
            if (l)
            {
                var loopInstruction = l.Instruction as LoopInstruction;
                if (!loopInstruction.IsEmpty())
                {
                    loopInstruction.LeftMostInstructionInsideLoop.View.DragAndDrop.SetColliderToDragState(dragState);
                }
                if (l.InnerCollider)
                {
                    if (loopInstruction.IsFirstInstructionInStrip() && loopInstruction.IsEmpty())
                    {
                        l.InnerCollider.enabled = dragState;
                    }
                    else
                    {
                        l.InnerCollider.enabled = false;
                    }

                }

            }
            var i = this.BlockView as InstructionBlockView;

            if (i)
            {
                if (i.LeftCollider)
                {
                    if (i.Instruction.IsFirstInstructionInStrip() && !i.Instruction.IsInsideLoop())
                    {
                        i.LeftCollider.enabled = dragState;
                    } else
                    {
                        i.LeftCollider.enabled = false;
                    }
                }
                if (i.RightCollider)
                {
                    if (i.Instruction.IsLastInstructionInStrip() && !i.Instruction.IsInsideLoop())
                    {
                        i.RightCollider.enabled = dragState;
                    } else
                    {
                        i.RightCollider.enabled = false;
                    }

                }
                if (i.Instruction.Parameter != null)
                {
                    i.Instruction.Parameter.View.DragAndDrop.SetColliderToDragState(dragState);
                }
                if (!i.Instruction.IsLastInstructionInStrip())
                {
                    i.Instruction.NextInstruction.View.DragAndDrop.SetColliderToDragState(dragState);
                }
            }
        }
    }
}
