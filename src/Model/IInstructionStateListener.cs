using System;

using UnityEngine;

namespace Model
{
    /// <summary>
    ///  Delegate from the Instruction Model, messages are sent on state states that affect the instruction model
    /// </summary>
    public interface IInstructionStateListener
    {
        
        /// <summary>
        ///  The Instruction Model looses a parameter 
        /// </summary>
        void InstructionDidLooseParameter( Instruction instruction);


        /// <summary>
        ///  The instruction Mode gains a parameter
        /// </summary>
        void InstructionDidGainParameter( Instruction instruction);


        /// <summary>
        ///  The instruction model looses a previous instruction.
        /// </summary>
        void InstructionDidLoosePreviousInstruction();


        /// <summary>
        ///  The instruction model gains a previous instruction
        /// </summary>
        void InstructionDidGainPreviousInstruction();


        /// <summary>
        ///  The instruction model looses its containing loop instruction
        /// </summary>
        void InstructionDidLooseContainingLoopInstruction();


        /// <summary>
        ///  The instruction model gains a containing loop instruction
        /// </summary>
        void InstructionDidGainContainingLoopInstruction();
    }
}
