using System;

using UnityEngine;

using Hardware;

namespace Model
{
    /// A delegate of the parameter supplies the
    /// delegate implementor with messages about the state of the parameter
    public interface IParameterStateListener{
        /// <summary>
        /// Sent by parameter when value has changed,
        /// </summary>
        /// <param name="value">Value.</param>
        void DidChangeValue(string value);

        /// Sent by the Instruction to the Parameter when the Instruction's send port value has changed. Used to update
        /// the String panel
        void DidChangePort(HardwarePort port);

        /// <summary>
        /// Indicates whether the parameter has changed to a new mode.
        /// </summary>
        void DidChangeMode(string mode);
    }
}
