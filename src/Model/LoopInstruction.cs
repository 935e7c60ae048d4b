/*
 * Extends a block into a Repeat loop that owns a separate inner strip of blocks. The loop keeps a
 * reference to the inner strip's leftmost block, which points back through
 * ContainingLoopInstruction, and the rest of the inner strip is reached by NextInstruction links.
 * Snapping checks keep nested loops and start blocks out, every change to the inner strip asks the
 * loop view to refresh, and serialization writes the inner blocks as a JSON array.
 */
using System.Collections.Generic;
using UnityEngine;
using Views;
using Messaging;


namespace Model
{
	public class LoopInstruction : Instruction
    {
        private Instruction leftMostInstructionInsideLoop;

        public LoopInstruction(InstructionTypeDefinition instructionTypeDefinition) : base(instructionTypeDefinition) { }

        public Instruction LeftMostInstructionInsideLoop
        {
            get
            {
                return leftMostInstructionInsideLoop;
            }

            // Every assignment, including null from DisconnectFromPrevious, triggers a view
            // refresh.
            set
            {
                leftMostInstructionInsideLoop = value;
                InnerInstructionsChanged();
            }
        }

        /// <summary>
        /// Refreshes only when a view is attached; the view is treated as a LoopBlockView.
        /// </summary>
        public void InnerInstructionsChanged()
        {
            if (View) {
                (View as LoopBlockView).OnInnerInstructionsChanged();
            }
        }

        public bool IsEmpty()
        {
            return LeftMostInstructionInsideLoop == null;
        }

        /// <summary>
        /// A block may become the first inner block only if it heads its own strip, is neither a
        /// loop nor a start block, is not already inside a loop, and has no loop anywhere to its
        /// right, so loops never nest.
        /// </summary>
        public bool CanSnapInsideAsLeftMostInstruction(Instruction instruction)
        {

            if (instruction == this)
            {
                return false;
            }
            if (instruction.IsLoop())
            {
                return false;
            }
            if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.Start
						|| instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnMessage
						|| instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress)
            {
                return false;
            }
            if (instruction.IsInsideLoop())
            {
                return false;
            }
            if (instruction.PreviousInstruction != null)
            {
                return false;
            }
            if (instruction.GetFirstRightAdjacentLoop() != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Existing inner blocks are moved to follow the new strip: with inner A-&gt;B and incoming
        /// X-&gt;Y the result is X-&gt;Y-&gt;A-&gt;B. A loses its back link first because only the
        /// leftmost inner block may carry it.
        /// </summary>
        public void SnapInsideAsLeftmostInstruction(Instruction instruction)
        {
            if (LeftMostInstructionInsideLoop != null)
            {
                LeftMostInstructionInsideLoop.ContainingLoopInstruction = null;
                instruction.GetRightMostInstructionInStrip().NextInstruction = LeftMostInstructionInsideLoop;
            }

            // Detaches the incoming block from any left neighbour before it becomes the inner
            // head.
            if (instruction.PreviousInstruction != null)
            {
                instruction.PreviousInstruction.NextInstruction = null;
            }

            // The loop's reference is set first, so the view refresh it fires runs before the new
            // head gets its back link.
            LeftMostInstructionInsideLoop = instruction;
            instruction.ContainingLoopInstruction = this;
        }

        /// <summary>
        /// Walks the inner strip from its head along NextInstruction links; an empty loop gives an
        /// empty list.
        /// </summary>
        public List<IInstruction> GetInnerInstructions()
        {
            List<IInstruction> list = new List<IInstruction>();
            for (IInstruction instruction = LeftMostInstructionInsideLoop; instruction != null; instruction = instruction.NextInstruction)
            {
                list.Add(instruction);
            }
            return list;
        }

        /// <summary>
        /// Unlike the base, writes no mode or port. Inner blocks go into a "Loop Inner
        /// Instructions" array, each wrapped in its own object because the base ToJson writes a
        /// property and needs an open object around it.
        /// </summary>
        public override void ToJson(Newtonsoft.Json.JsonWriter writer) {
            writer.WritePropertyName("Instruction");
            writer.WriteStartObject();
            writer.WritePropertyName("InstructionType");
            writer.WriteValue((int)InstructionTypeDefinition.InstructionType);
            if (Parameter != null) {
                (Parameter as Parameter).ToJson(writer);
            }
            if (LeftMostInstructionInsideLoop != null) {
                writer.WritePropertyName("Loop Inner Instructions");
                writer.WriteStartArray();
                Instruction innerInstr = LeftMostInstructionInsideLoop;
                while (innerInstr != null) {
                    writer.WriteStartObject();
                    innerInstr.ToJson(writer);
                    innerInstr = innerInstr.NextInstruction as Instruction;
                    writer.WriteEndObject();
                }
                writer.WriteEndArray();
            }
            writer.WriteEndObject();
        }
    }
}
