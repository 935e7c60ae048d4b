/*
 * Holds per-type metadata that never changes after construction and is shared by every parameter
 * of a type: the type itself, its category, an English display name and, for the two sensor types,
 * a default mode.
 */
using System;
using UnityEngine;

namespace Model
{
    public class ParameterTypeDefinition
    {
        public readonly ParameterType ParameterType;
        public readonly ParameterCategory ParameterCategory;
        public readonly string DefaultParameterMode;
        public readonly string DisplayNameEnglish;

        public ParameterTypeDefinition(ParameterType type, ParameterCategory category)
        {
            this.ParameterType = type;
            this.ParameterCategory = category;

            // Only the tilt and distance sensor types get a DefaultParameterMode, and each is the
            // first of the modes ParameterFactory assigns to that type. Every other type leaves
            // the mode null, and a type outside these cases leaves the display name null as well.
            switch (this.ParameterType)
            {
                case ParameterType.TiltSensorNeutral:
                    DefaultParameterMode = "TiltSensorChange";
                    DisplayNameEnglish = "Tilt Sensor Input";
                    break;
                case ParameterType.MotionSensor:
                    DefaultParameterMode = "DistanceSensorChange";
                    DisplayNameEnglish = "Distance Sensor Input";
                    break;
                case ParameterType.NumberInput:
                    DisplayNameEnglish = "Number Input";
                    break;
                case ParameterType.TextInput:
                    DisplayNameEnglish = "Text Input";
                    break;
                case ParameterType.RandomInput:
                    DisplayNameEnglish = "Random Input";
                    break;
                case ParameterType.SoundSensorInput:
                    DisplayNameEnglish = "Sound Sensor Input";
                    break;
                case ParameterType.DisplayInput:
                    DisplayNameEnglish = "Display Input";
                    break;
            }
        }
    }
}
