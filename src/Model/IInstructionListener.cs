/*
 * Callbacks an instruction sends to listeners when it starts or finishes running and when its port
 * or mode changes.
 */
using System;

using UnityEngine;

using Hardware;
using Views;

namespace Model
{
    /// <summary>
    ///  Delegate from the Instruction Model messages are sent to when certain model properties are changed
    /// </summary>
    public interface IInstructionListener
    {
        /// <summary>
        /// Counterpart of InstructionDidEndExecution; both pass the instruction itself, so one
        /// listener can track several instructions.
        /// </summary>
        void InstructionDidBeginExecution(Instruction instruction);
        void InstructionDidEndExecution(Instruction instruction);

        /// <summary>
        ///  The instruction model changed ports
        /// </summary>
        void DidChangePort(HardwarePort port);


        /// <summary>
        ///  The instruction model changed modes 
        /// </summary>
        void DidChangeMode(string mode);
    }
}
