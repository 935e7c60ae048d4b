using System;

using UnityEngine;

using Hardware;

namespace Model
{
    /// <summary>
    ///  Delegate from the Parameter Model, messages are sent to when certain model properties are changed
    /// </summary>
    public interface IParameterListener
    {
        /// <summary>
        ///  The parameter changed String and/or Int values  
        /// </summary>
        void DidChangeValue(string value);


        /// <summary>
        ///  The parameter changed Parameter Format
        /// </summary>
        void DidChangeParameterFormat(ParameterFormat parameterFormat);


        /// <summary>
        ///  The parameter changed ports
        /// </summary>
        void DidChangePort(HardwarePort port);


        /// <summary>
        ///  The parameter changed modes 
        /// </summary>
        void DidChangeMode(string mode);
    }
}
