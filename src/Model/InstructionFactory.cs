/*
 * Hands out block type definitions and ready-made blocks through one lazily created shared
 * instance. The first definition request fills a table with one definition per supported type,
 * choosing category, hardware addressing, parameter format with its default text, and whether a
 * default parameter is attached; later requests only look the type up. CreateInstruction builds a
 * LoopInstruction for Repeat and a plain Instruction otherwise, gives mode-switching blocks their
 * mode list, and attaches a parameter holding the default value when both the definition and the
 * caller allow it.
 */
using System;
using System.Collections.Generic;
using Hardware;
using UnityEngine;

namespace Model {
    public class InstructionFactory
    {
        private static InstructionFactory instance;

        /// <summary>
        /// Null until the first call to CreateInstructionTypeDefinition; each type is added once
        /// there, since Dictionary.Add throws on a repeated key.
        /// </summary>
        public Dictionary<InstructionType, InstructionTypeDefinition> InstructionTypeDefinitions;

        private InstructionFactory() {
        }

        public static InstructionFactory Instance {
            get {
                if(instance == null)
                {
                    instance = new InstructionFactory();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns the shared definition from the table rather than a new one, so all blocks of a
        /// type share one definition object. An unknown type is logged and yields null.
        /// </summary>
        public InstructionTypeDefinition CreateInstructionTypeDefinition(InstructionType instructionType) {
            if (InstructionTypeDefinitions == null) {
                InstructionTypeDefinitions = new Dictionary<InstructionType, InstructionTypeDefinition>();
                AddStartInstruction(InstructionType.Start);
                AddHardwareInstruction(InstructionType.MotorPower, HardwareAddressing.Mode.ByPort, new ParameterFormatDefinition(ParameterFormat.NaturalInteger, "8"));
                AddHardwareInstruction(InstructionType.MotorOnFor, HardwareAddressing.Mode.ByPort, new ParameterFormatDefinition(ParameterFormat.PositiveFloat, "1"));
                AddHardwareInstruction(InstructionType.MotorThisWay, HardwareAddressing.Mode.ByPort, null);
                AddHardwareInstruction(InstructionType.MotorThatWay, HardwareAddressing.Mode.ByPort, null);
                AddHardwareInstruction(InstructionType.MotorOff, HardwareAddressing.Mode.ByPort, null);
                AddHardwareInstruction(InstructionType.Light, HardwareAddressing.Mode.ByHub, new ParameterFormatDefinition(ParameterFormat.NaturalInteger, "1"));
                AddFlowControlInstruction(InstructionType.WaitFor, new ParameterFormatDefinition(ParameterFormat.PositiveFloat, "1"));
                AddFlowControlInstruction(InstructionType.SendMessage, new ParameterFormatDefinition(ParameterFormat.String, "abc"));
                AddStartOnFlowInstruction(InstructionType.StartOnMessage, new ParameterFormatDefinition(ParameterFormat.String, "abc"));
                AddStartOnFlowInstruction(InstructionType.StartOnKeyPress, null);
                AddSoftDeviceInstruction(InstructionType.Display, new ParameterFormatDefinition(ParameterFormat.String, "123"));
                AddSoftDeviceInstruction(InstructionType.PlaySound, new ParameterFormatDefinition(ParameterFormat.NaturalInteger, "1"));
                AddSoftDeviceInstruction(InstructionType.DisplayBackground, new ParameterFormatDefinition(ParameterFormat.NaturalInteger, "10"));
                AddSoftDeviceInstruction(InstructionType.DisplayAdd, new ParameterFormatDefinition(ParameterFormat.Float, "1"));
                AddSoftDeviceInstruction(InstructionType.DisplayResize, null);
                // Repeat carries a NaturalInteger format with default text 10 but does not attach
                // it, so new loops start without a parameter and the snapping rules refuse them a
                // right neighbour until one is given.
                InstructionTypeDefinitions.Add(InstructionType.Repeat, new InstructionTypeDefinition(InstructionType.Repeat, InstructionCategory.FlowControl, HardwareAddressing.Mode.Unsupported, new ParameterFormatDefinition(ParameterFormat.NaturalInteger, "10"), false));
            }

            InstructionTypeDefinition instructionTypeDefinition;
            if (!InstructionTypeDefinitions.TryGetValue(instructionType, out instructionTypeDefinition)) {
                Debug.LogError($"Could not find type definition for {instructionType}");
            }
            return instructionTypeDefinition;
        }

        /// <summary>
        /// Start blocks take no parameter and no hardware addressing.
        /// </summary>
        private void AddStartInstruction(InstructionType instructionType) {
            InstructionTypeDefinitions.Add(instructionType, new InstructionTypeDefinition(instructionType, InstructionCategory.Start, HardwareAddressing.Mode.Unsupported, null, false));
        }

        /// <summary>
        /// This and the helpers below attach a default parameter exactly when a format definition
        /// is given; a null definition means the block takes no parameter.
        /// </summary>
        private void AddStartOnFlowInstruction(InstructionType instructionType, ParameterFormatDefinition paramDefinition) {
            InstructionTypeDefinitions.Add(instructionType, new InstructionTypeDefinition(instructionType, InstructionCategory.Start, HardwareAddressing.Mode.Unsupported, paramDefinition, (paramDefinition != null ? true : false)));
        }

        private void AddHardwareInstruction(InstructionType instructionType, HardwareAddressing.Mode hwAddressing, ParameterFormatDefinition paramDefinition) {
            InstructionTypeDefinitions.Add(instructionType, new InstructionTypeDefinition(instructionType, InstructionCategory.HardwareOutput, hwAddressing, paramDefinition, (paramDefinition != null ? true : false)));
        }

        private void AddFlowControlInstruction(InstructionType instructionType, ParameterFormatDefinition paramDefinition) {
            InstructionTypeDefinitions.Add(instructionType, new InstructionTypeDefinition(instructionType, InstructionCategory.FlowControl, HardwareAddressing.Mode.Unsupported, paramDefinition, (paramDefinition != null ? true : false)));
        }

        private void AddSoftDeviceInstruction(InstructionType instructionType, ParameterFormatDefinition paramDefinition) {
            InstructionTypeDefinitions.Add(instructionType, new InstructionTypeDefinition(instructionType, InstructionCategory.SmartDeviceOutput, HardwareAddressing.Mode.Unsupported, paramDefinition, (paramDefinition != null ? true : false)));
        }

        /// <summary>
        /// Passing false for attachDefaultParameter skips the default parameter even when the
        /// definition asks for one; modes are still assigned.
        /// </summary>
        public Instruction CreateInstruction(InstructionType instructionType, bool attachDefaultParameter = true) {
            InstructionTypeDefinition instructionTypeDefinition = InstructionFactory.Instance.CreateInstructionTypeDefinition(instructionType);
            Instruction instruction = null;
            if (instructionTypeDefinition.InstructionType == InstructionType.Repeat) {
                instruction = new LoopInstruction(instructionTypeDefinition);
            } else {
                instruction = new Instruction(instructionTypeDefinition);
            }

            // Each mode list begins with the definition's default mode, so the block's starting
            // mode index 0 matches and ToggleModes moves to the second entry first. No listeners
            // are registered yet, so setting Mode here notifies nobody.
            switch (instructionTypeDefinition.InstructionType) {
                case InstructionType.DisplayAdd:
                    instruction.Modes = new string[] { "DisplayAdd", "DisplaySubtract", "DisplayMultiplication", "DisplayDivide" };
                    instruction.Mode = instructionTypeDefinition.DefaultInstructionMode;
                    break;
                case InstructionType.DisplayResize:
                    instruction.Modes = new string[] { "DisplaySmaller", "DisplayLarger", "DisplayHide" };
                    instruction.Mode = instructionTypeDefinition.DefaultInstructionMode;
                    break;
                case InstructionType.MotorThisWay:
                    instruction.Modes = new string[] { "MotorCounterClockwise", "MotorClockwise" };
                    instruction.Mode = instructionTypeDefinition.DefaultInstructionMode;
                    break;
                case InstructionType.MotorThatWay:
                    instruction.Modes = new string[] { "MotorClockwise", "MotorCounterClockwise" };
                    instruction.Mode = instructionTypeDefinition.DefaultInstructionMode;
                    break;
                default:
                    break;
            }

            // The parameter type is chosen from the format and its value set to the definition's
            // default text; the Parameter setter then links it back to the block and applies the
            // format.
            if (instructionTypeDefinition.AttachDefaultParameter && attachDefaultParameter) {
                Parameter param = ParameterFactory.Instance.CreateParameter(DetermineDefaultParameterType(instruction));
                param.Value = instruction.InstructionTypeDefinition.ParameterFormatDefinition.DefualtValue;
                instruction.Parameter = param;
            }
            return instruction;
        }


        /// <summary>
        /// Maps the String format to text input and the numeric formats to number input; blocks
        /// without a format, and formats not listed, fall back to number input, the latter with a
        /// warning.
        /// </summary>
        private ParameterType DetermineDefaultParameterType(Instruction instruction) {
            ParameterType tmpParamType = ParameterType.NumberInput;
            if (instruction.InstructionTypeDefinition.MayHaveParameter() && instruction.InstructionTypeDefinition.ParameterFormatDefinition != null) {
                switch (instruction.InstructionTypeDefinition.ParameterFormatDefinition.SupportedFormat) {
                    case ParameterFormat.String:
                        tmpParamType = ParameterType.TextInput;
                        break;
                    case ParameterFormat.NaturalInteger:
                    case ParameterFormat.PositiveFloat:
                    case ParameterFormat.Float:
                        tmpParamType = ParameterType.NumberInput;
                        break;
                    default:
                        Debug.LogWarning("Reached default case when determining parameter type from instruction type definition supported parameter format. Falling back to number input");
                        break;
                }
            }
            return tmpParamType;
        }
    }
}
