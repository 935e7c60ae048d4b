/*
 * Every instruction block kind, from motor and light output to display, messaging, waiting and
 * repeat.
 */
namespace Model
{
    /// <summary>
    ///  Available instruction types
    /// </summary>
    public enum InstructionType
    {
        /// <summary>
        /// Value 0, so an unset InstructionType reads as Unknown.
        /// </summary>
        Unknown = 0,
        Start = 1,
        MotorPower = 2,
        MotorOnFor = 3,
        MotorOff = 4,
        MotorThisWay = 5,
        MotorThatWay = 6,
        Light = 7,
        PlaySound = 8,
        Display = 9,
        WaitFor = 10,
        SendMessage = 11,
        StartOnMessage = 12,
        StartOnKeyPress = 13,
        DisplayBackground = 14,
        DisplayAdd = 15,
        DisplayResize = 16,
        Repeat = 17
    }
}
