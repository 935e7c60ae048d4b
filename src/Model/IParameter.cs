using System;

using UnityEngine;

using Views;
using Hardware;

namespace Model
{
    /// <summary>
    ///  Represents a LO parameter model
    /// </summary>
    public interface IParameter
    {
        /// <summary>
        ///  The parameter's view
        /// </summary>
        ParameterBlockView View { get; set; }


        /// <summary>
        ///  The ParameterType of this Instruction 
        /// </summary>
        ParameterType Type { get; set; }


        /// <summary>
        ///  The parameter's format
        /// </summary>
        ParameterFormat ParameterFormat { get; set; }


        /// <summary>
        ///  The parameter's value
        /// </summary>
        string Value { get; set; }


        /// <summary>
        ///  The instruction the parameter is attached with
        /// </summary>
        Instruction Instruction { get; set; }

        /// <summary>
        ///  The parameter listener
        /// </summary>
        IParameterListener ParameterListener { get; set; }


        /// <summary>
        ///  The Parameter state listener
        /// </summary>
        IParameterStateListener ParameterStateListener { get; set; }


        /// <summary>
        ///  The parameter's mode
        /// </summary>
        string Mode{ get; set;}


        /// <summary>
        ///  The parameter modes
        /// </summary>
        string[] Modes{ get; set;}


        /// <summary>
        ///  The parameter's port
        /// </summary>
        HardwarePort Port{ get; set;}


        /// <summary>
        ///  Tells the parameter that the containing instruction was dragged away
        /// </summary>
        void DetachedAndDestroy();
        
    }
}
