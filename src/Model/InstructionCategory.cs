/*
 * Groups instructions into hardware output, smart-device output, start and flow-control
 * categories.
 */
namespace Model
{
    /// <summary>
    ///  Category an instruction belongs to
    /// </summary>
    public enum InstructionCategory
    {
        HardwareOutput = 0,
        SmartDeviceOutput = 1,
        Start = 2,
        FlowControl = 3
    }
}
