/*
 * IO type codes, and subtype codes under the Generic type, that identify kinds of LEGO device
 * components.
 */
using System;

namespace ZenvaRio
{
    /// <summary>
    ///  IO Types of a LEGO Device following the LEGO SDK definition
    /// </summary>
    public enum IOType
    {

        /// <summary>
        /// Explicit, non-contiguous codes: a raw value cast to IOType matches a member only for
        /// these numbers, so members must not be renumbered.
        /// </summary>
        LEIOTypeMotor = 0x01,
        LEIOTypeVoltage = 0x14,
        LEIOTypeCurrent = 0x15,
        LEIOTypePiezoTone = 0x16,
        LEIOTypeRGBLight = 0x17,
        LEIOTypeTiltSensor = 0x22,
        LEIOTypeMotionSensor = 0x23,
        LEIOTypeGeneric = 0x24
    }


    /// <summary>
    ///  IO SubTypes of the Generic IO Type of the LEGO Device following the LEGO SDK defintion
    /// </summary>
    public enum IOSubType
    {
        LEGOIOTypeTiltAllSensor = 0x00,
        LEGOIOTypeTiltFWDSensor = 0x01,
        LEGOIOTypeTiltSideSensor = 0x02
    }
}
