/*
 * Left or right side of an instruction, numbered 0 and 1.
 */
namespace Model
{
    /// <summary>
    ///  Side of an instruction
    /// </summary>
    public enum InstructionSide
    {
        LeftSide = 0,
        RightSide = 1
    }
}
