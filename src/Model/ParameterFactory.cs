/*
 * A lazily created singleton that builds parameters, each with its shared type definition and its
 * per-type starting state. CreateParameterTypeDefinition fills the definition table once on first
 * use and hands out the same definition object for a type on every later call. CreateParameter
 * then gives the two sensor types their mode list and default mode and marks them
 * hardware-sensible, while the number and text inputs get a starting value.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Model
{
    public class ParameterFactory
    {
        // Singleton pattern
        private static ParameterFactory instance;

        /// <summary>
        /// Maps each registered type to its single shared definition. It stays null until the first
        /// CreateParameterTypeDefinition call fills it.
        /// </summary>
        public Dictionary<ParameterType, ParameterTypeDefinition> ParameterTypeDefinitions;

        private ParameterFactory()
        {
        }

        public static ParameterFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ParameterFactory();
                }

                return instance;
            }
        }

        /// <summary>
        /// A type not registered below logs an error and returns null, because TryGetValue leaves
        /// the out value null when the key is missing.
        /// </summary>
        public ParameterTypeDefinition CreateParameterTypeDefinition(ParameterType parameterType)
        {
            // It's OK to create all of them from the beginning ONCE 
            if (this.ParameterTypeDefinitions == null)
            {
                this.ParameterTypeDefinitions = new Dictionary<ParameterType, ParameterTypeDefinition>();

                // Seven types are registered here: two hardware inputs and five smart-device
                // inputs. Dictionary.Add would throw if a type were added twice.
                this.AddHardwareParameter(ParameterType.TiltSensorNeutral);
                this.AddHardwareParameter(ParameterType.MotionSensor);

                this.AddSmartDeviceParameter(ParameterType.NumberInput);
                this.AddSmartDeviceParameter(ParameterType.TextInput);
                this.AddSmartDeviceParameter(ParameterType.RandomInput);
                this.AddSmartDeviceParameter(ParameterType.SoundSensorInput);
                this.AddSmartDeviceParameter(ParameterType.DisplayInput);
            }

            ParameterTypeDefinition parameterTypeDefinition;
            if (!this.ParameterTypeDefinitions.TryGetValue(parameterType, out parameterTypeDefinition))
            {
                Debug.LogError("Could not find type definition for " + parameterType);
            }

            return parameterTypeDefinition;
        }

        private void AddSmartDeviceParameter(ParameterType parameterType)
        {
            this.ParameterTypeDefinitions.Add(parameterType, new ParameterTypeDefinition(parameterType, ParameterCategory.SmartDeviceInput));
        }

        private void AddHardwareParameter(ParameterType parameterType)
        {
            this.ParameterTypeDefinitions.Add(parameterType, new ParameterTypeDefinition(parameterType, ParameterCategory.HardwareInput));
        }

        /// <summary>
        /// Mode is assigned after Modes and equals the first entry, so ToggleModes starts from
        /// index 0. Starting values go through the Value setter and are formatted, but no listener
        /// is attached yet, so nothing is notified. An unregistered type passes a null definition
        /// to the Parameter constructor, which throws when it reads the type.
        /// </summary>
        public Parameter CreateParameter(ParameterType parameterType)
        {
            var definition = Instance.CreateParameterTypeDefinition(parameterType);

            var parameter = new Parameter(definition);
            parameter.IsHardwareSensible = false;

            if (definition.ParameterType == ParameterType.TiltSensorNeutral)
            {
                parameter.Modes = new string[] 
                    {
                        "TiltSensorChange",
                        "TiltSensorLeft",
                        "TiltSensorRight",
                        "TiltSensorBackward",
                        "TiltSensorForward",
                        "TiltSensorNeutral"
                    };

                parameter.Mode = parameter.ParameterTypeDefinition.DefaultParameterMode;
                parameter.IsHardwareSensible = true;
                return parameter;
            }

            if (definition.ParameterType == ParameterType.MotionSensor)
            {
                parameter.Modes = new string[] 
                    {
                        "DistanceSensorChange",
                        "DistanceSensorDefault",
                        "DistanceSensorCloser",
                        "DistanceSensorFurther"
                    };

                parameter.Mode = parameter.ParameterTypeDefinition.DefaultParameterMode;
                parameter.IsHardwareSensible = true;
                return parameter;
            }

            if (definition.ParameterType == ParameterType.NumberInput)
            {
                parameter.Value = "123";
                return parameter;
            }

            if (definition.ParameterType == ParameterType.TextInput)
            {
                parameter.Value = "abc";
                return parameter;
            }

            return parameter;
        }
    }
}
