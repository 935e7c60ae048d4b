/*
 * Describes one block type with values fixed at construction: type, category, hardware addressing
 * mode, parameter format and whether a default parameter is attached. The constructor also picks
 * an English display name and, for mode-switching types, the starting mode, based on the type.
 * InstructionFactory builds one instance per type and shares it among all blocks of that type, and
 * Instruction reads its name, parameter format and addressing from it.
 */
using UnityEngine;

namespace Model
{
    public class InstructionTypeDefinition
    {
        public readonly InstructionType InstructionType;
        public readonly InstructionCategory InstructionCategory;
        public readonly Hardware.HardwareAddressing.Mode SupportedHardwareAddressingMode;
        public readonly ParameterFormatDefinition ParameterFormatDefinition;
        /// <summary>
        /// Null for types without modes; otherwise it equals the first entry of the mode list
        /// InstructionFactory assigns to that type.
        /// </summary>
        public readonly string DefaultInstructionMode;
        /// <summary>
        /// Stays null for any type without a case in the constructor's switch.
        /// </summary>
        public readonly string DisplayNameEnglish;
        public readonly bool AttachDefaultParameter;


        public InstructionTypeDefinition(InstructionType type, InstructionCategory category, Hardware.HardwareAddressing.Mode supportedHardwareAddressingType, ParameterFormatDefinition parameterFormatDefinition, bool attachDefaultParameter)
        {
            this.InstructionType = type;
            this.InstructionCategory = category;
            SupportedHardwareAddressingMode = supportedHardwareAddressingType;
            this.ParameterFormatDefinition = parameterFormatDefinition;
            this.AttachDefaultParameter = attachDefaultParameter;

            // Types without a case here keep null for both the display name and the default mode.
            switch (this.InstructionType)
            {
				case InstructionType.Start:
					DisplayNameEnglish = "Start Block";
					break;
				case InstructionType.MotorPower:
                    DisplayNameEnglish = "Motor Power Block";
                    break;
                case InstructionType.MotorOnFor:
                    DisplayNameEnglish = "Motor On For Block";
                    break;
                case InstructionType.MotorOff:
                    DisplayNameEnglish = "Motor Off Block";
                    break;
                case InstructionType.MotorThisWay:
                    DefaultInstructionMode = "MotorCounterClockwise";
                    DisplayNameEnglish = "Motor This Way Block";
                    break;
                case InstructionType.MotorThatWay:
                    DefaultInstructionMode = "MotorClockwise";
                    DisplayNameEnglish = "Motor That Way Block";
                    break;
                case InstructionType.Light:
                    DisplayNameEnglish = "Light Block";
                    break;
                case InstructionType.PlaySound:
                    DisplayNameEnglish = "Play Sound Block";
                    break;
                case InstructionType.Display:
                    DisplayNameEnglish = "Display Block";
                    break;
                case InstructionType.WaitFor:
                    DisplayNameEnglish = "Wait For Block";
                    break;
                case InstructionType.SendMessage:
                    DisplayNameEnglish = "Send Message Block";
                    break;
				case InstructionType.StartOnMessage:
					DisplayNameEnglish = "Start On Message Block";
					break;
				case InstructionType.StartOnKeyPress:
					DisplayNameEnglish = "Start On Key Press Block";
					break;
				case InstructionType.DisplayBackground:
                    DisplayNameEnglish = "Display Background Block";
                    break;
                case InstructionType.DisplayAdd:
                    DefaultInstructionMode = "DisplayAdd";
                    DisplayNameEnglish = "Add To Display Block";
                    break;
                case InstructionType.DisplayResize:
                    DefaultInstructionMode = "DisplaySmaller";
                    DisplayNameEnglish = "Display Medium Size Block";
                    break;
                case InstructionType.Repeat:
                    DisplayNameEnglish = "Repeat Block";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A block may take a parameter exactly when its type has a format definition; Repeat
        /// counts, even though it attaches no default.
        /// </summary>
        public bool MayHaveParameter()
        {
            return this.ParameterFormatDefinition == null ? false : true;
        }
    }
}
