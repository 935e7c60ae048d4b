/*
 * Shows one program instruction as a draggable block on the programming canvas and passes taps,
 * long presses and key input on to the Instruction model. Initialize binds the block to its
 * InstructionView and Instruction, registers it for instruction state callbacks and creates a
 * hidden hardware addressing view. PostFactoryInitialize must run after that to place the attach
 * points and remove parts the instruction type does not use. The block is a child of its
 * InstructionView's GameObject, so the position and transform overrides act on that parent. The
 * state callbacks re-parent the block under a previous block's right attach point, under a loop's
 * inner attach point, or back onto the canvas content.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Managers;
using Model;
using Views.Ghosts;
using Messaging;
using Hardware;

namespace Views
{
    /// <summary>
    /// The _BlockView_ of an instruction.
    /// </summary>
    public class InstructionBlockView : BlockView, IInstructionStateListener
    {
        #region Visual

        /// <summary>
        /// The point at the bottom of the block where the parameter for this instruction can attach.
        /// </summary>
        public RectTransform BottomAttachPoint;
        /// <summary>
        /// The next block in a strip is parented here and snapped to this position when it gains
        /// this block's instruction as its previous instruction. PostFactoryInitialize places it at
        /// the block's right edge.
        /// </summary>
        public Transform RightAttachPoint;
        /// <summary>
        /// Instantiated once for each block in Initialize. The copy stays hidden until a long press
        /// activates it.
        /// </summary>
        public GameObject HardwareAddressingViewPrefab;
        /// <summary>
        /// Parent of the hardware addressing view. PostFactoryInitialize centres it horizontally
        /// and raises it by that view's height.
        /// </summary>
        public Transform HardwareAddressingTouchPoint;
        /// <summary>
        /// Only used by StartOnKeyPress blocks: SetHighlight shrinks this text and moves it down
        /// while the block is highlighted.
        /// </summary>
        public Text TextInput;

        #endregion

        #region Execution feedback

        /// <summary>
        /// While a WaitFor instruction executes, Update pulses the background between this colour
        /// and ExecutionHighlightColor.
        /// </summary>
        public Color NormalBackgroundColor;
        public Color ExecutionHighlightColor;
        /// <summary>
        /// Sampled with the fractional part of timer. A curve value of 0 gives the highlight colour
        /// and 1 gives the normal colour.
        /// </summary>
        public AnimationCurve ExecutionCurve;
        /// <summary>
        /// Seconds since the current WaitFor execution began. It is reset on each new start.
        /// </summary>
        private float timer = 0;
        /// <summary>
        /// Executing state seen on the previous frame. Comparing it with the current state detects
        /// when execution starts and stops.
        /// </summary>
        private Boolean running = false;

        #endregion

        #region Model properties

        /// <summary>
        /// Set in Initialize. TotalVisualSizeX, GetGhostRepresentation and LiftStrip all delegate
        /// to it.
        /// </summary>
        public InstructionView InstructionView { get; private set; }

        public Instruction Instruction { get; private set; }

        /// <summary>
        /// Set in Initialize, and stays null if the prefab fails to instantiate.
        /// PostFactoryInitialize and OnLongPress read it without a null check.
        /// </summary>
        public HardwareAddressingView HardwareAddressingView { get; set; }

        #endregion

        /// <summary>
        /// Each key event's character is forwarded to the instruction as a one-character string.
        /// Non-key events are ignored.
        /// </summary>
        void OnGUI()
        {
            Event currentEvent = Event.current;
            if (currentEvent.isKey)
                Instruction.OnKeyboardKeyPressed(currentEvent.character.ToString());
        }

        /// <summary>
        /// Only WaitFor blocks animate. Any other instruction type leaves the background colour as
        /// it is.
        /// </summary>
        private void Update()
        {
            if (Instruction.InstructionTypeDefinition.InstructionType == InstructionType.WaitFor)
            {
                bool executing = Instruction.IsExecuting();
                if (executing && !running)
                {
                    // Rising edge: restart the pulse so each execution begins at the start of the
                    // curve.
                    timer = 0;
                }
                else if (!executing && running)
                {
                    // Falling edge: without this reset, the block would keep whatever blended
                    // colour the last frame left.
                    BackgroundImage.color = NormalBackgroundColor;
                }
                running = executing;
                if (running)
                {
                    timer += Time.deltaTime;
                    // The timer modulo 1 repeats the curve every second. For example, timer 2.25
                    // samples the curve at 0.25.
                    float factor = ExecutionCurve.Evaluate(timer % 1);
                    BackgroundImage.color = Color.Lerp(ExecutionHighlightColor, NormalBackgroundColor, factor);
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Remove port before deleting block view
            Instruction.Port = null;
        }

        /// <summary>
        /// Called by the factory after the block is decorated, sized and parented under its
        /// InstructionView. Positions are computed in world space from the block's current
        /// transform.
        /// </summary>
        public override void PostFactoryInitialize()
        {
            base.PostFactoryInitialize();
            
            // Set correct position for attach points
            HardwareAddressingTouchPoint.position = transform.position + Vector3.right * OwnInitialVisualSizeX * 0.5f + Vector3.up * HardwareAddressingView.GetComponent<RectTransform>().sizeDelta.y;
            RightAttachPoint.position = transform.position + Vector3.right * OwnInitialVisualSizeX;
            if (Instruction.InstructionTypeDefinition.MayHaveParameter())
            {
               var position = BottomAttachPoint.position;
               var corners = new Vector3[4];
               GetComponent<RectTransform>().GetWorldCorners(corners);
               // GetWorldCorners fills corners[1] with the top-left corner. The attach point sits
               // one block height below it and a fixed inset in from the right edge. Example:
               // top-left (0,10), size 4x2, inset 0.5 gives (3.5, 8).
               position.y = corners[1].y - OwnInitialVisualSizeY;
               position.x = corners[1].x + OwnInitialVisualSizeX - BottomAnchorFromRightVisualEdge;
               BottomAttachPoint.position = position;
            }
            else
            {
                // Instruction types that cannot take a parameter lose the bottom attach point
                // entirely.
                Destroy(BottomAttachPoint.gameObject);
            }

            if (InputField != null)
            {
                // Only key-press start blocks keep the input field, which is filled with the key
                // currently bound to the instruction.
                if (Instruction.InstructionTypeDefinition.InstructionType != InstructionType.StartOnKeyPress)
                {
                    Destroy(InputField.gameObject);
                }
                else
                {
                    InputField.text = Instruction.OnKeyCharacter;
                }
            }

        }

        /// <summary>
        /// Start-category blocks lose their left collider, and every instruction block loses its
        /// top collider.
        /// </summary>
        protected override void ConfigureDynamicColliders()
        {
            base.ConfigureDynamicColliders();

            if (LeftCollider != null)
            { 
                if (Instruction.InstructionTypeDefinition.InstructionCategory == InstructionCategory.Start)
                {
                    Destroy(LeftCollider.gameObject);
                }
            }
            if (TopCollider != null)
            {
                Destroy(TopCollider.gameObject);
            }
        }

        /// <summary>
        /// Initialize this InstructionBlockView with the corresponding InstructionView and Instruction.
        /// </summary>
        /// <param name="instructionView">The InstructionView that this InstructionBlockView represents.</param>
        /// <param name="instruction">The Instruction from which the local instruction type will be derived.</param>
        public void Initialize(InstructionView instructionView, Instruction instruction)
        {
            // The base initialization runs before the model is bound.
            Initialize();

            InstructionView = instructionView;
            Instruction = instruction;
            // Registering here is what makes the InstructionDid... callbacks below reach this
            // block.
            Instruction.RegisterInstructionStateListener(this);

            // Created at the block's pose and kept inactive until
            // ActivateInstructionHardwareAddressingView shows it.
            GameObject hardwareAddressingView = Instantiate(HardwareAddressingViewPrefab, transform.position, transform.rotation) as GameObject;
            if (hardwareAddressingView)
            {
                hardwareAddressingView.SetActive(false);
                HardwareAddressingView = hardwareAddressingView.GetComponent<HardwareAddressingView>();
                HardwareAddressingView.transform.SetParent(HardwareAddressingTouchPoint.transform);
                HardwareAddressingView.transform.localPosition = Vector3.zero;
                // The port may still be null at this point. A default port is assigned on first
                // activation.
                HardwareAddressingView.Port = Instruction.Port;
                HardwareAddressingView.DidSingleTap += HardwareAddressingViewWasSingleTapped;
            }
            else
            {
                Debug.LogError("Failed to instantiate HardwareAddressingView");
            }
        }
        
        #region Life cycle

        /// <summary>
        /// Return the total length (in content coordinates) of the instruction strip that starts at the instruction represented by this view.
        /// </summary>
        /// <returns>the total width of the instruction strip.</returns>
        public override float TotalVisualSizeX()
        {
            return InstructionView.TotalVisualSizeX();
        }

        public override GhostView GetGhostRepresentation()
        {
            return InstructionView.GetGhostRepresentation();
        }

        /// <summary>
        /// The block itself is a child of the InstructionView object, so position, transform and
        /// parent all refer to that parent. Moving it moves the whole holder.
        /// </summary>
        public override Vector3 Position()
        {
            return transform.parent.position;
        }

        public override void SetPositionInstantly(Vector2 position)
        {
            // Depth is pinned to the canvas plane distance, so only x and y come from the
            // argument.
            transform.parent.position = new Vector3(position.x, position.y, ProgrammingCanvas.Instance.Canvas.planeDistance);
        }

        public override Transform Transform()
        {
            return transform.parent;
        }

        public override Transform ParentTransform()
        {
            return transform.parent.parent;
        }

        public override void SetParentTransform(Transform newTransform)
        {
            transform.parent.SetParent(newTransform);
        }

        public override void LiftStrip(bool showLiftUp)
        {
            InstructionView.LiftStrip(showLiftUp);
        }

        public override void SetHighlight(bool highlight)
        {
            base.SetHighlight(highlight);

            // The font-size check makes the 0.35 shift happen once per state change. Two
            // SetHighlight(true) calls in a row do not move the text twice.
            if (Instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress && TextInput.fontSize != (highlight ? 16 : 20))
            {
                TextInput.fontSize = highlight ? 16 : 20;
                TextInput.transform.position = highlight ? TextInput.transform.position + Vector3.down * 0.35f : TextInput.transform.position + Vector3.up * 0.35f;
            }
        }

        #endregion

        #region Input

        public override void DidSingleTap(BaseEventData eventData)
        {
            switch (Instruction.InstructionTypeDefinition.InstructionType)
            {
                case (InstructionType.Start):
                    // Tapping a start block whose strip is already running does nothing. Execution
                    // is never started twice.
                    if (!Instruction.IsStripExecuting())
                    {
                        AnalyticsLogger.Instance.LogApplicationEvent("Execution Started");
                        AppManager.Instance.ExecutionEngine.StartStripExecution(Instruction);
                    }
                    break;
                case (InstructionType.StartOnKeyPress):
                    if (!Instruction.IsStripExecuting())
                    {
                        AnalyticsLogger.Instance.LogApplicationEvent("Execution Started");
                        // A key-press start block is triggered through the view manager with its
                        // own key, as if that key had been pressed.
                        AppManager.Instance.ViewManager.OnKeyPressed(Instruction.OnKeyCharacter);
                    }
                    break;
                case (InstructionType.MotorThisWay):
                case (InstructionType.MotorThatWay):
                    // Motor direction and display add/resize blocks cycle their modes. Taps on
                    // other types are ignored.
                    Instruction.ToggleModes();
                    break;
                case (InstructionType.DisplayAdd):
                   Instruction.ToggleModes();
                   break;
                case (InstructionType.DisplayResize):
                   Instruction.ToggleModes();
                   break;
            }
        }

        /// <summary>
        /// React to a long press on the block view. Some block show the hardware addressing view whereas others may prompt
        /// the user to enter a key for the current block.
        /// </summary>
        public override void OnLongPress()
        {
            // The addressing view opens only if the type supports addressing and the view is not
            // already showing.
            if (Instruction.InstructionTypeDefinition.SupportedHardwareAddressingMode != HardwareAddressing.Mode.Unsupported && !HardwareAddressingView.gameObject.activeSelf)
            {
                ActivateInstructionHardwareAddressingView();
            }

            if (Instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress)
            {
                // Highlights the block, shows the current key and focuses the input field. The
                // rest of the entry flow continues in OnInputFieldChange and OnInputFieldEnd.
                SelectionHighlighter.Instance.SetPosition(this);
                UpdateInputFieldText(Instruction.OnKeyCharacter);
                InputField.enabled = true;
                InputField.ActivateInputField();
                SetHighlight(true);
                StartCoroutine(WaitForKeyboardAndAnimateBlockIntoView());
            }
        }

        /// <summary>
        /// Any non-empty value closes the field after it is normalized, so a single keystroke
        /// completes the entry.
        /// </summary>
        public void OnInputFieldChange(string value)
        {
            UpdateInputFieldText(value); 

            // if letter has been entered, close the input field
            if (value != string.Empty)
            {
                // Deactivation is deferred until the end of the current frame by the DisableField
                // coroutine.
                StartCoroutine(DisableField());
            }            
        }

        /// <summary>
        /// Normalizes the input to at most one character and writes it to both the field and the
        /// instruction. For example, "" or " " clears the key, "a" keeps "a", "ab" keeps the last
        /// character "b", and "abc" falls back to "A".
        /// </summary>
        private void UpdateInputFieldText(string value) {

            // if it is empty
            if (value == string.Empty || value == " ")
            {
                InputField.text = Instruction.OnKeyCharacter = string.Empty;
            }
            
            // start to replace key
            else if (value.Length < 3 && value.Length > 0)
            {
                var newCharacter = value.Substring(value.Length - 1, 1);
                InputField.text = Instruction.OnKeyCharacter = newCharacter;
            }

            // clip text after more than 2 characters
            else
            {
                InputField.text = Instruction.OnKeyCharacter = "A";        
            }
        }

        private System.Collections.IEnumerator DisableField()
        {
            yield return new WaitForEndOfFrame();
            InputField.DeactivateInputField();
        }

        /// <summary>
        /// Ends key entry by undoing what OnLongPress set up. Keyboard focus is then handed back to
        /// the Bluetooth keyboard detection manager when one exists.
        /// </summary>
        public void OnInputFieldEnd(string value)
        {
            SelectionHighlighter.Instance.Hide(this);
            SetHighlight(false);
            InputField.enabled = false;
            
            if (AppManager.Instance.BTKeyboardDetectionManager != null)
            {
                AppManager.Instance.BTKeyboardDetectionManager.BecomeFirstResponder(true);
            }
        }

        /// <summary>
        /// Force display of the corresponding HardwareAddressingView.
        /// </summary>
        private void ActivateInstructionHardwareAddressingView()
        {
            if (Instruction.InstructionTypeDefinition.SupportedHardwareAddressingMode == HardwareAddressing.Mode.Unsupported)
            {
                Debug.LogWarning("Cannot add hardware addressing view for mode HardwarePortAddressingModeAll");
                return;
            }

            // A default port is chosen only when none is set: ByPort uses hub one, left side;
            // ByHub uses hub one, internal. Any other mode leaves the port null.
            if (Instruction.Port == null)
            {
                if (Instruction.InstructionTypeDefinition.SupportedHardwareAddressingMode == HardwareAddressing.Mode.ByPort)
                {
                    Instruction.Port = new HardwarePort(HardwarePort.HardwarePortHub.One, HardwarePort.HardwarePortHubConnectorSide.Left);
                } 
                else if (Instruction.InstructionTypeDefinition.SupportedHardwareAddressingMode == HardwareAddressing.Mode.ByHub)
                {
                    Instruction.Port = new HardwarePort(HardwarePort.HardwarePortHub.One, HardwarePort.HardwarePortHubConnectorSide.Internal);
                }
            }

            HardwareAddressingView.Port = Instruction.Port;
            HardwareAddressingView.gameObject.SetActive(true);
            // Broadcasts that an addressing view is now visible. InstructionView.DidChangePort
            // broadcasts false when the port is cleared.
            NotificationCenter.Instance.OnHardwareAddressingViewChange(new NotificationCenter.HardwareAddressingViewChangeEventArgs(true));
        }

        #endregion

        #region Events

        /// <summary>
        /// React to a single tap on the current HardwareAddressingView by toggling port.
        /// </summary>
        /// <param name="sender">The GameObject that reported the event. Assumed to be a HardwareAddressingView.</param>
        /// <param name="e">The event that triggered the notification.</param>
        private void HardwareAddressingViewWasSingleTapped(object sender, EventArgs e)
        {
            HardwareAddressingView hardwareAddressingView = sender as HardwareAddressingView;
            // Only taps from this block's own addressing view toggle the instruction's port.
            if (hardwareAddressingView != null && hardwareAddressingView.Equals(HardwareAddressingView))
            {
                Instruction.TogglePort();
            }
        }

        #endregion

        #region Override

        /// <summary>
        /// ModeImages is filled by the factory from the instruction's modes. An unknown mode leaves
        /// the icon unchanged.
        /// </summary>
        public void UpdateIconImageFromMode(string mode)
        {
            if (ModeImages != null && ModeImages.ContainsKey(mode))
            {
                IconImage.sprite = ModeImages[mode];
            }
        }

        #endregion

        #region IInstructionStateListener
        public virtual void InstructionDidLooseParameter(Instruction instruction)
        {
        }

        public virtual void InstructionDidGainParameter(Instruction instruction)
        {
        }

        public void InstructionDidLoosePreviousInstruction()
        {
            // Once detached, the block returns to the canvas content and its ghost returns to the
            // shared ghost container.
            SetParentTransform(ProgrammingCanvas.Instance.Content.transform);
            Ghost.transform.SetParent(ProgrammingCanvas.Instance.GhostContainer.transform);
        }

        public void InstructionDidGainPreviousInstruction()
        {
            if(Instruction != null && Instruction.PreviousInstruction != null && Instruction.PreviousInstruction.View) {
                // The block is parented to the previous block's right attach point and animated
                // into place there, and its ghost joins the previous strip's ghost.
                SetParentTransform(Instruction.PreviousInstruction.View.RightAttachPoint);
                SetPositionAndAnimate(Instruction.PreviousInstruction.View.RightAttachPoint.position);
                Ghost.transform.SetParent(Instruction.PreviousInstruction.View.InstructionView.GetGhostRepresentation().transform);
            }
        }

        public void InstructionDidLooseContainingLoopInstruction()
        {
            SetParentTransform(ProgrammingCanvas.Instance.Content.transform);
            Ghost.transform.SetParent(ProgrammingCanvas.Instance.GhostContainer.transform);
        }

        public void InstructionDidGainContainingLoopInstruction()
        {
            if (Instruction.ContainingLoopInstruction != null && Instruction.ContainingLoopInstruction.View)
            { 
                // The containing loop's view is cast to LoopBlockView so the block can use that
                // loop's inner attach point.
                SetParentTransform(((LoopBlockView) Instruction.ContainingLoopInstruction.View).InnerAttachPoint);
                SetPositionAndAnimate(((LoopBlockView) Instruction.ContainingLoopInstruction.View).InnerAttachPoint.position);
                Ghost.transform.SetParent(Instruction.ContainingLoopInstruction.View.GetGhostRepresentation().transform);
            }
        }

        public virtual void DisconnectedFromLeftSideLoop()
        {
            // Shifts the block one unit to the right of its current position.
            SetPositionAndAnimate(Position() + new Vector3(1.0f, 0.0f));
        }

        #endregion

    }
}
