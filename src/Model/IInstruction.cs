using System.Collections.Generic;
using System;

using UnityEngine;

using Views;

namespace Model
{
    /// <summary>
    ///  Represents a LO instruction model
    /// </summary>
    public interface IInstruction
    {
        
        /// <summary>
        ///  Registers an Instruction Listener
        /// </summary>
        void RegisterInstructionListener(IInstructionListener listener);


        /// <summary>
        ///  Stops delivering messages to an Instruction Listener
        /// </summary>
        void UnregisterInstructionListener(IInstructionListener listener);


        /// <summary>
        ///  Registers an Instruction State Listener
        /// </summary>
        void RegisterInstructionStateListener( IInstructionStateListener listener);


        /// <summary>
        ///  Stops delivering messages to an Instruction State Listener
        /// </summary>
        void UnregisterInstructionStateListener( IInstructionStateListener listener);


        /// <summary>
        /// The Instruction View attached with this Instruction Model.
        /// </summary>
        InstructionBlockView View{ get; set;}

        
        /// <summary>
        ///  The Type Definition of the Instruction (Colors, images, text, params)
        /// </summary>
        InstructionTypeDefinition InstructionTypeDefinition{ get; set;}


        /// <summary>
        ///  The instruction preceding this instruction
        /// </summary>
        IInstruction PreviousInstruction{ get; set;}


        /// <summary>
        ///  The instruction following this instruction
        /// </summary>
        IInstruction NextInstruction{ get; set;}


        /// <summary>
        ///  The left most instruction in the strip
        /// </summary>
        Instruction GetLeftMostInstructionInStrip();


        /// <summary>
        ///  The Right most instruction in the strip
        /// </summary>
        IInstruction GetRightMostInstructionInStrip();


        /// <summary>
        ///  Get all the instructions in the strip
        /// </summary>
        List<IInstruction> GetAllInstructionsInStrip();


        /// <summary>
        ///  The instruction's parameter
        /// </summary>
        IParameter Parameter{ get; set;}

        
        /// <summary>
        ///  The instruction's port if applicable
        /// </summary>
        Hardware.HardwarePort Port{ get; set;}


        /// <summary>
        ///  The instruction's Mode if applicable
        /// </summary>
        string Mode{ get; set;}


        /// <summary>
        ///   Queried for if the strip is currently executing.
        /// </summary>
        bool IsStripExecuting();


        /// <summary>
        /// Adds an executor to be executed on instruction start
        /// </summary>
        void AddExecutor(Execution.Execution execution);


        /// <summary>
        /// Removes a previously added executor 
        /// </summary>
        void RemoveExecutor(Execution.Execution execution);
    }
}
