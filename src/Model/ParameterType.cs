/*
 * Kinds of parameter input: tilt and motion sensors, number, text, random, sound and display
 * input.
 */
namespace Model
{
    /// <summary>
    ///  Available parameter types
    /// </summary>
    public enum ParameterType
    {
        Unknown = 0,
        TiltSensorNeutral = 1,
        MotionSensor = 2,
        NumberInput = 3,
        TextInput = 4,
        RandomInput = 5,
        SoundSensorInput = 6,
        DisplayInput = 7
    }
}
