/*
 * Parameters come from hardware inputs or smart-device inputs.
 */
namespace Model
{
    /// <summary>
    ///  Category a parameter belongs to
    /// </summary>
    public enum ParameterCategory
    {
        HardwareInput = 0,
        SmartDeviceInput = 1
    }
}
