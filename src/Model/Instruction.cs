/*
 * Models one program block as a node in a doubly linked strip, keeping next and previous links
 * consistent on every reassignment and splicing whole strips into each other. Blocks inside a
 * repeat loop form their own strip whose leftmost node points back to the loop, so loop membership
 * is found by walking left to the strip head. Predicates decide whether blocks may snap together
 * or be wrapped by a loop. Changes to links, loop, parameter, port, mode and execution are pushed
 * to registered listeners, and port and execution changes also go to the global
 * NotificationCenter. The block writes itself as JSON through a Newtonsoft JsonWriter.
 */
using System;
using System.Collections.Generic;
using Hardware;
using UnityEngine;
using Managers;
using Messaging;
using Newtonsoft.Json;

namespace Model {
    public class Instruction : IInstruction {
        private IInstruction nextInstruction;
        private IInstruction previousInstruction;
        /// <summary>
        /// Only the leftmost block of a loop's inner strip holds this link; the other inner blocks
        /// reach the loop by walking left.
        /// </summary>
        private LoopInstruction containingLoopInstruction;
        /// <summary>
        /// Instruction listeners hear port, mode and execution changes, while state listeners hear
        /// link, loop and parameter changes.
        /// </summary>
        private List<IInstructionListener> InstructionListeners = new List<IInstructionListener>();
        private List<IInstructionStateListener> InstructionStateListeners = new List<IInstructionStateListener>();

        private IParameter parameter;
        /// <summary>
        /// Only used by StartOnKeyPress blocks: compared with each pressed key and written to JSON
        /// for that type.
        /// </summary>
        public string OnKeyCharacter = "A";

        public Instruction(InstructionTypeDefinition instructionTypeDefinition) {
            InstructionTypeDefinition = instructionTypeDefinition;
        }

        public void RegisterInstructionListener(IInstructionListener listener) {
            InstructionListeners.Add(listener);
        }

        public void UnregisterInstructionListener(IInstructionListener listener) {
            InstructionListeners.Remove(listener);
        }

        public void RegisterInstructionStateListener(IInstructionStateListener listener) {
            InstructionStateListeners.Add(listener);
        }

        public void UnregisterInstructionStateListener(IInstructionStateListener listener) {
            InstructionStateListeners.Remove(listener);
        }

        public string Name { get { return InstructionTypeDefinition.DisplayNameEnglish; } }

        public Views.InstructionBlockView View { get; set; }
        public Model.InstructionTypeDefinition InstructionTypeDefinition { get; set; }

        public IInstruction NextInstruction {
            get {
                return nextInstruction;
            }
            // Assigning a non-null strip inserts it between this block and the current next block:
            // with A->B, setting A.NextInstruction to X where X->Y already exists gives
            // A->X->Y->B. Assigning null only cuts the link, leaving the old next block as the
            // head of its own strip.
            set {
                if (value != null) {
                    // Cuts the incoming strip from whatever preceded it; the old neighbour's
                    // setter, given null, also clears value.PreviousInstruction.
                    if (value.PreviousInstruction != null) {
                        value.PreviousInstruction.NextInstruction = null;
                    }
                    // Detaches the old right-hand part and hangs it off the right end of the
                    // incoming strip; that recursive assignment sets its previous link to the
                    // strip's last block.
                    if (nextInstruction != null) {
                        nextInstruction.PreviousInstruction = null;
                        value.GetRightMostInstructionInStrip().NextInstruction = nextInstruction;
                    }
                    // Setting this link fires the gain notifications on the incoming block's state
                    // listeners.
                    value.PreviousInstruction = this;
                } else if (nextInstruction != null) {
                    nextInstruction.PreviousInstruction = null;
                }
                nextInstruction = value;
                // Any relinking inside a loop's inner strip is reported to the owning loop, found
                // through the strip's leftmost block, so the loop can refresh its view.
                if (IsInsideLoop()) {
                    GetLeftMostInstructionInStrip().ContainingLoopInstruction.InnerInstructionsChanged();
                }
            }
        }

        public IInstruction PreviousInstruction {
            get {
                return previousInstruction;
            }
            // Listeners hear a loss only on a change from non-null to null, and a gain on every
            // non-null assignment, including re-assigning the same block. This setter only stores
            // the link; keeping the neighbour's NextInstruction in step is done by the
            // NextInstruction setter, which calls this one.
            set {
                if (previousInstruction != null && value == null) {
                    foreach (IInstructionStateListener listener in InstructionStateListeners) {
                        listener.InstructionDidLoosePreviousInstruction();
                    }
                }

                previousInstruction = value;

                if (previousInstruction != null) {
                    foreach (IInstructionStateListener listener in InstructionStateListeners) {
                        listener.InstructionDidGainPreviousInstruction();
                    }
                }
            }
        }

        public LoopInstruction ContainingLoopInstruction {
            get {
                return containingLoopInstruction;
            }
            // Same notification rule as PreviousInstruction; the link is set by
            // LoopInstruction.SnapInsideAsLeftmostInstruction and cleared by
            // DisconnectFromPrevious.
            set {
                if (containingLoopInstruction != null && value == null) {
                    foreach (IInstructionStateListener listener in InstructionStateListeners) {
                        listener.InstructionDidLooseContainingLoopInstruction();
                    }
                }
                containingLoopInstruction = value;
                if (containingLoopInstruction != null) {
                    foreach (IInstructionStateListener listener in InstructionStateListeners) {
                        listener.InstructionDidGainContainingLoopInstruction();
                    }
                }
            }
        }

        public IParameter Parameter {
            get {
                return parameter;
            }
            // A new parameter is tied back to this block and given the format the type definition
            // supports before listeners hear of it. Clearing the parameter unlinks the old one and
            // resets its format to String.
            set {
                if (value != null) {
                    value.Instruction = this;
                    value.ParameterFormat = InstructionTypeDefinition.ParameterFormatDefinition.SupportedFormat;
                    foreach (IInstructionStateListener listener in InstructionStateListeners) {
                        listener.InstructionDidGainParameter(this);
                    }
                } else if (value == null) {
                    // A loop without a parameter may not keep a block on its right (see
                    // CanInstructionSnapTo), so removing a loop's parameter also cuts off the
                    // following block, telling its view first.
                    if (IsLoop()) {
                        if (NextInstruction != null && NextInstruction.View != null) {
                            NextInstruction.View.DisconnectedFromLeftSideLoop();
                        }
                        NextInstruction = null;
                    }

                    if (parameter != null) {
                        parameter.ParameterFormat = ParameterFormat.String;
                        parameter.Instruction = null;
                    }
                    // Walks the listeners from the end so one that unregisters itself during the
                    // callback does not make the loop skip the next listener.
                    for (int i = InstructionStateListeners.Count - 1; i > -1; i--) {
                        InstructionStateListeners[i].InstructionDidLooseParameter(this);
                    }
                }
                parameter = value;
                                
            }
        }

        public bool IsFirstInstructionInStrip() {
            return PreviousInstruction == null;
        }

        public bool IsLastInstructionInStrip() {
            return NextInstruction == null;
        }

        /// <summary>
        /// True only for the block linked to a loop as its first inner block; later blocks in that
        /// inner strip report false here and are found by IsInsideLoop.
        /// </summary>
        public bool IsFirstInLoop() {
            return ContainingLoopInstruction != null;
        }

        public bool IsLastInLoop() {
            return IsLastInstructionInStrip() && IsInsideLoop();
        }

        /// <summary>
        /// Walks left to the strip head, one step per preceding block, and asks whether that head
        /// is a loop's first inner block.
        /// </summary>
        public bool IsInsideLoop() {
            return GetLeftMostInstructionInStrip().IsFirstInLoop();
        }

        public bool IsLoop() {
            return InstructionTypeDefinition.InstructionType == InstructionType.Repeat;
        }

        /// <summary>
        /// Walks left from this block and returns the first one, this block included, that the loop
        /// may wrap; returns null when none qualifies or a left neighbour is not an Instruction.
        /// </summary>
        public Instruction GetLeftMostLoopSnappable(LoopInstruction loop) {
            Instruction tmp = this;
            while (tmp != null && !tmp.CanSnapAroundWithLoop(loop)) {
                tmp = tmp.PreviousInstruction as Instruction;
            }
            return tmp;
        }

        /// <summary>
        /// Recursive walk to the strip head; a block with no previous link is its own head.
        /// </summary>
        public Instruction GetLeftMostInstructionInStrip() {
            if (!IsFirstInstructionInStrip()) {
                return PreviousInstruction.GetLeftMostInstructionInStrip();
            } else {
                return this;
            }
        }

        public IInstruction GetRightMostInstructionInStrip() {
            if (NextInstruction != null) {
                return NextInstruction.GetRightMostInstructionInStrip();
            } else {
                return this;
            }
        }

        /// <summary>
        /// Collects this block and everything to its right, never the blocks to its left. Each loop
        /// is followed directly by its inner blocks, so S-&gt;L-&gt;M with L holding X-&gt;Y yields
        /// S, L, X, Y, M.
        /// </summary>
        public List<IInstruction> GetAllInstructionsInStrip() {
            List<IInstruction> list = new List<IInstruction>();
            IInstruction current = this;
            list.Add(current);
            if (current is LoopInstruction first) list.AddRange(first.GetInnerInstructions());

            while (current.NextInstruction != null) {
                list.Add(current.NextInstruction);
                current = current.NextInstruction;
                var loop = current as LoopInstruction;
                if (loop != null) {
                    list.AddRange(loop.GetInnerInstructions());
                }
            }
            return list;
        }

        /// <summary>
        /// Checks this block first, then walks right; returns null if the strip ends without a
        /// Repeat block.
        /// </summary>
        public LoopInstruction GetFirstRightAdjacentLoop() {
            Instruction current = this;
            while (current != null) {
                if (current.IsLoop()) {
                    return current as LoopInstruction;
                } else {
                    current = current.NextInstruction as Instruction;
                }
            }
            return null;
        }

        /// <summary>
        /// Cuts this block from either kind of left attachment: a plain left neighbour, or the loop
        /// whose inner strip it heads, which then becomes empty.
        /// </summary>
        public void DisconnectFromPrevious() {
            if (PreviousInstruction != null) {
                PreviousInstruction.NextInstruction = null;
            }
            if (ContainingLoopInstruction != null) {
                ContainingLoopInstruction.LeftMostInstructionInsideLoop = null;
                ContainingLoopInstruction = null;
            }
        }

        public bool CanParameterSnapTo() {
            return InstructionTypeDefinition.MayHaveParameter();
        }

        /// <summary>
        /// Decides whether instruction may attach on the given side of this block; a block never
        /// snaps to itself, and every check for the chosen side must pass.
        /// </summary>
        public bool CanInstructionSnapTo(Instruction instruction, InstructionSide side) {
            if (this == instruction) {
                return false;
            }
            if (side == InstructionSide.LeftSide) {
                // Left side: this block needs a free left link, must not be a start block and must
                // not sit inside a loop, and the other block may not be a loop without a
                // parameter.
                if (PreviousInstruction != null) {
                    return false;
                }
                if (InstructionTypeDefinition.InstructionType == InstructionType.Start 
                        || InstructionTypeDefinition.InstructionType == InstructionType.StartOnMessage 
                        || InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress) {
                    return false;
                }
                if (IsInsideLoop()) {
                    return false;
                }
                if (instruction.IsLoop() && instruction.Parameter == null) {
                    return false;
                }
            }
            if (side == InstructionSide.RightSide) {
                // Right side: a loop may go in front of an existing next block only when it has a
                // parameter and inner blocks.
                if (NextInstruction != null && instruction.IsLoop()) {
                    if (instruction.Parameter == null || (instruction as LoopInstruction).IsEmpty()) {
                        return false;
                    }
                }
                // A parameterless loop accepts nothing on its right.
                if (IsLoop() && this.Parameter == null) {
                    return false;
                }
                // Inside a loop, an incoming block that is or is followed by a loop is refused,
                // which keeps loops one level deep.
                if (IsInsideLoop()) {
                    if (instruction.IsLoop() || instruction.GetFirstRightAdjacentLoop() != null) {
                        return false;
                    }
                }
                // Start blocks never attach to the right of anything.
                if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.Start 
                        || instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnMessage 
                        || instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Decides whether loop may be wrapped around the strip starting at this block: the loop
        /// must be empty, and this block must be a plain non-start, non-loop block outside any
        /// loop.
        /// </summary>
        public bool CanSnapAroundWithLoop(LoopInstruction loop) {
            if (IsInsideLoop()) {
                return false;
            }
            if (IsLoop()) {
                return false;
            }
            if (loop.IsEmpty() == false) { // can only attach loop to empty loop
                return false;
            }
            if (InstructionTypeDefinition.InstructionType == InstructionType.Start
                        || InstructionTypeDefinition.InstructionType == InstructionType.StartOnMessage
                        || InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress) {
                return false;
            }
            if (PreviousInstruction != null &&
                    (PreviousInstruction as Instruction).InstructionTypeDefinition.InstructionType != InstructionType.Start
                    && (PreviousInstruction as Instruction).InstructionTypeDefinition.InstructionType != InstructionType.StartOnMessage
                    && (PreviousInstruction as Instruction).InstructionTypeDefinition.InstructionType != InstructionType.StartOnKeyPress
                    && (PreviousInstruction as Instruction).IsLoop() == false) {
                // cannot attach to instruction with another instruction left of it (except start instructions and loops)
                return false;
            }
            // With no parameter on the loop, a strip that has a loop further right is refused.
            if (loop.Parameter == null && GetFirstRightAdjacentLoop() != null) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes an "Instruction" property holding the type as its integer enum value, the key
        /// character for key-press starts, the mode (empty string when the type has no modes), then
        /// the port and parameter when set. The caller must already have an object open;
        /// LoopInstruction overrides this with its own layout.
        /// </summary>
        public virtual void ToJson(Newtonsoft.Json.JsonWriter writer) {
            writer.WritePropertyName("Instruction");
            writer.WriteStartObject();
            writer.WritePropertyName("InstructionType");
            writer.WriteValue((int)InstructionTypeDefinition.InstructionType);
            if (InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress) {
                writer.WritePropertyName("InstructionOnKey");
                writer.WriteValue(OnKeyCharacter);
            }
            writer.WritePropertyName("Mode");
            writer.WriteValue(mode);
            if (Port != null) {
                writer.WritePropertyName("Port");
                Port.ToJson(writer);
            }
            if (Parameter != null) {
                (Parameter as Parameter).ToJson(writer);
            }
            writer.WriteEndObject();
        }

        private HardwarePort port;
        /// <summary>
        /// Listeners and the NotificationCenter hear of the change before the field is stored. The
        /// first assignment always notifies, even of null; later ones only when Equals reports a
        /// different port, so setting an equal port again is silent.
        /// </summary>
        public HardwarePort Port {
            get => port;
            set {
                if (port != null) {
                    if (!port.Equals(value)) {
                        foreach (IInstructionListener listener in InstructionListeners) {
                            listener.DidChangePort(value);
                        }
                        NotificationCenter.Instance.OnPortChangeNotification(new NotificationCenter.PortChangeEventArgs(value));
                    }
                } else {
                    foreach (IInstructionListener listener in InstructionListeners) {
                        listener.DidChangePort(value);
                    }
                    NotificationCenter.Instance.OnPortChangeNotification(new NotificationCenter.PortChangeEventArgs(value));
                }
                port = value;
            }
        }

        /// <summary>
        /// Modes is null for types without modes, which makes ToggleModes do nothing. The index
        /// starts at 0 because the factory sets Mode to the type's default, which is the first
        /// entry of each list.
        /// </summary>
        public string[] Modes;
        private int currentModeIndex;
        string mode = string.Empty;
        /// <summary>
        /// Listeners are told only when the value actually changes under string equality.
        /// </summary>
        public string Mode {
            get => mode;
            set {
                string oldValue = mode;
                mode = value;
                if (oldValue != mode) {
                    foreach (IInstructionListener listener in InstructionListeners) {
                        listener.DidChangeMode(mode);
                    }
                }
            }
        }

        /// <summary>
        /// Advances to the next mode and wraps after the last: with three modes, index 2 goes back
        /// to 0.
        /// </summary>
        public void ToggleModes() {
            if (Modes == null) {
                return;
            }
            if (currentModeIndex == Modes.GetUpperBound(0)) {
                currentModeIndex = 0;
                Mode = Modes[currentModeIndex];
            } else {
                Mode = Modes[++currentModeIndex];
            }
        }

        /// <summary>
        /// Cycles through the ports for this type's addressing mode and then through no port: with
        /// ports P1 and P2 the sequence is null, P1, P2, null, P1. A current port missing from the
        /// list gives IndexOf -1, so the first port is chosen.
        /// </summary>
        public void TogglePort() {
            var portsForCurrentMode = HardwareAddressing.ListOfAllHardwarePortsForAddressingMode(InstructionTypeDefinition.SupportedHardwareAddressingMode);
            if (portsForCurrentMode.Count == 0) {
                Debug.LogError($"Cannot toggle ports - no HardwarePorts for addressing mode {InstructionTypeDefinition.SupportedHardwareAddressingMode}");
                return;
            }
            if (port == null) {
                Port = portsForCurrentMode[0];
            } else if (port.Equals(portsForCurrentMode[portsForCurrentMode.Count - 1])) {
                Port = null;
            } else {
                int index = portsForCurrentMode.IndexOf(port);
                Port = portsForCurrentMode[index + 1];
            }
        }

        #region Tracking of execution
        /// <summary>
        /// Executions currently running this block; additions and removals lock on the list itself.
        /// </summary>
        private List<Execution.Execution> currentExecutors = new List<Execution.Execution>();

        public bool IsStripExecuting() {
            var instructions = GetAllInstructionsInStrip();
            foreach (Instruction instruction in instructions) {
                if (instruction.IsExecuting()) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every add raises the global execution-started notification, while block listeners hear
        /// only the change from zero executors to one. Adding the same executor twice counts twice.
        /// </summary>
        public void AddExecutor(Execution.Execution executor) {
            lock (currentExecutors) {
                int oldCount = currentExecutors.Count;
                currentExecutors.Add(executor);

                if (oldCount < currentExecutors.Count) {
                    NotificationCenter.Instance.OnInstructionExecutionWasStarted(EventArgs.Empty);
                }

                if (oldCount == 0 && currentExecutors.Count > 0) {
                    foreach (IInstructionListener instructionListener in InstructionListeners) {
                        instructionListener.InstructionDidBeginExecution(this);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the stopped notification only when an executor was actually removed, and tells
        /// block listeners once the last one is gone.
        /// </summary>
        public void RemoveExecutor(Execution.Execution executor) {
            lock (currentExecutors) {
                int oldCount = currentExecutors.Count;
                currentExecutors.Remove(executor);

                if (oldCount > currentExecutors.Count) {
                    NotificationCenter.Instance.OnInstructionExecutionWasStopped(EventArgs.Empty);
                }

                if (oldCount > 0 && currentExecutors.Count == 0) {
                    foreach (IInstructionListener instructionListener in InstructionListeners) {
                        instructionListener.InstructionDidEndExecution(this);
                    }
                }
            }
        }

        public bool IsExecuting() {
            return currentExecutors.Count > 0;
        }
        #endregion

        #region Events
        /// <summary>
        /// Starts the strip at this block only for key-press start blocks whose key matches
        /// exactly; the string comparison is case sensitive.
        /// </summary>
        public void OnKeyboardKeyPressed(string character) {
            if (InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress && character.Equals(OnKeyCharacter)) {
                AppManager.Instance.ExecutionEngine.StartStripExecution(this);
            }
        }
        #endregion
    }
}
