/*
 * Value formats for parameters.
 */
using System;

namespace Model
{
    /// <summary>
    ///  Available parameter value formats
    /// </summary>
    public enum ParameterFormat
    {
        String = 0,
        /// <summary>
        /// Numbering skips 1, so an int 1 matches no named member.
        /// </summary>
        NaturalInteger = 2,
        PositiveFloat = 3,
        Float = 4,
        Unknown = 5
    }
}
