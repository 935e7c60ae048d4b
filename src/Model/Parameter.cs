/*
 * Models one placed parameter: its mode, its typed value, an optional hardware port and the
 * instruction it is attached to, sharing one ParameterTypeDefinition with every other parameter of
 * the same type. Text written through Value is stored raw, and a corrected copy is derived from it
 * according to ParameterFormat; only the corrected copy is read back and handed to listeners.
 * Changes to value, mode, port and format are pushed to two optional listeners, and port changes
 * are also broadcast through the NotificationCenter singleton. Attaching or detaching an
 * instruction calls hooks on the view, and ToJson writes type, mode, raw text and port so
 * Persister can rebuild the parameter.
 */
using Hardware;
using Newtonsoft.Json;
using System;
using System.Globalization;
using UnityEngine;
using Views;

namespace Model
{
    /// <summary>
    /// This class represents an instance of a given parameter type, e.g. the "Hardware Port Number Input"
    /// </summary>
    public class Parameter : IParameter
    {
        private const string PortChangeNotificationPortKey = "Port change notification port key";

        /// <summary>
        /// Both listeners are optional, and every notification checks each for null before calling
        /// it. Only ParameterListener also receives DidChangeParameterFormat.
        /// </summary>
        private IParameterListener parameterListener;
        private IParameterStateListener parameterStateListener;

        /// <summary>
        /// Position of the current mode within Modes, advanced only by ToggleModes. It starts at 0,
        /// which matches the factory setting Mode to the first entry, and it is not updated when
        /// Mode is assigned directly.
        /// </summary>
        private int currentModeIndex;

        /// <summary>
        /// The text exactly as entered. This is what ToJson saves, so a reload reapplies the format
        /// to the original input rather than to the corrected text.
        /// </summary>
        private string rawValue = string.Empty;
        /// <summary>
        /// Format-corrected form of rawValue, recomputed whenever rawValue or ParameterFormat
        /// changes, and the only form exposed through Value.
        /// </summary>
        private string privateValue = string.Empty;
        private string mode = string.Empty;

        private HardwarePort port;
        private Instruction instruction;
        private ParameterFormat parameterFormat;

        /// <summary>
        /// Construcotr of the Parameter object
        /// </summary>
        /// <param name="parameterTypeDefinition">Definition of the given parameter type that can be shared by many instances of the parameter.</param>
        public Parameter(ParameterTypeDefinition parameterTypeDefinition)
        {
            this.ParameterTypeDefinition = parameterTypeDefinition;
            this.Type = parameterTypeDefinition.ParameterType;
        }

        public IParameterListener ParameterListener { get { return this.parameterListener; } set { this.parameterListener = value; } }

        public IParameterStateListener ParameterStateListener { get { return this.parameterStateListener; } set { this.parameterStateListener = value; } }

        public ParameterBlockView View { get; set; }

        public ParameterType Type { get; set; }

        /// <summary>
        /// The setter keeps privateValue in step with rawValue and passes the corrected value to
        /// both listeners, so a listener never sees the raw text. Assigning the text already stored
        /// returns at once and notifies no one.
        /// </summary>
        private string RawValue
        {
            get
            {
                return this.rawValue;
            }

            set
            {
                // Do not call on same value.
                if (this.rawValue == value)
                {
                    return;
                }

                var oldRawValue = rawValue;
                rawValue = value;
                // Correction uses whatever ParameterFormat is set at this moment; changing the
                // format later recomputes the value from the stored raw text.
                privateValue = CorrectValueAccordingToParameterFormat(rawValue);

                if (oldRawValue != rawValue)
                {
                    if (this.ParameterListener != null)
                    {
                        this.ParameterListener.DidChangeValue(this.Value);
                    }

                    if (this.ParameterStateListener != null)
                    {
                        this.ParameterStateListener.DidChangeValue(this.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Reads return corrected text while writes store raw text. With the positive-float format,
        /// writing "-2" reads back as "0".
        /// </summary>
        public string Value
        {
            get
            {
                return this.privateValue;
            }

            set
            {
                this.RawValue = value;
            }
        }

        /// <summary>
        /// The setter notifies both listeners only when the new string differs from the old one,
        /// and it does not check that the string is one of Modes.
        /// </summary>
        public string Mode
        {
            get
            {
                return this.mode;
            }

            set
            {
                var oldValue = this.mode;
                this.mode = value;
                if (oldValue != this.mode)
                {
                    if (this.ParameterListener != null)
                    {
                        this.ParameterListener.DidChangeMode(this.mode);
                    }

                    if (this.ParameterStateListener != null)
                    {
                        this.ParameterStateListener.DidChangeMode(this.mode);
                    }
                }
            }
        }

        public string[] Modes { get; set; }

        /// <summary>
        /// Cycles Mode through Modes and wraps from the last entry back to the first; a null Modes
        /// does nothing. Example with the six tilt modes: the upper bound is 5, so from index 5 the
        /// index resets to 0, while from index 2 it is pre-incremented to 3 and Mode becomes
        /// Modes[3].
        /// </summary>
        public void ToggleModes()
        {
            if (this.Modes == null)
            {
                return;
            }

            if (this.currentModeIndex == (this.Modes.GetUpperBound(0)))
            {
                this.currentModeIndex = 0;
                this.Mode = this.Modes[this.currentModeIndex];
            }
            else
            {
                this.Mode = this.Modes[++this.currentModeIndex];
            }
        }

        /// <summary>
        /// The setter notifies both listeners and posts a PortChangeEventArgs before storing the
        /// new port, so a listener that reads Port during the callback still sees the old one.
        /// </summary>
        public HardwarePort Port
        {
            get
            {
                return this.port;
            }

            set
            {
                // When a port is already set, Equals decides whether anything changed. With no
                // port yet, every assignment notifies, including an assignment of null.
                if (this.port != null)
                {
                    if (!this.port.Equals(value))
                    {
                        if (this.ParameterListener != null)
                        {
                            this.ParameterListener.DidChangePort(value);
                        }

                        if (this.ParameterStateListener != null)
                        {
                            this.ParameterStateListener.DidChangePort(value);
                        }

                        Messaging.NotificationCenter.Instance.OnPortChangeNotification(new Messaging.NotificationCenter.PortChangeEventArgs(value));
                    }
                }
                else
                {
                    if (this.ParameterListener != null)
                    {
                        this.ParameterListener.DidChangePort(value);
                    }

                    if (this.ParameterStateListener != null)
                    {
                        this.ParameterStateListener.DidChangePort(value);
                    }

                    Messaging.NotificationCenter.Instance.OnPortChangeNotification(new Messaging.NotificationCenter.PortChangeEventArgs(value));
                }

                this.port = value;
            }
        }

        public Instruction Instruction
        {
            get
            {
                return this.instruction;
            }

            set
            {
                // Just removed from here:
                if (this.instruction != null && this.View != null && value == null)
                {
                    this.View.OnPreInstructionRemove();
                }

                this.instruction = value;

                // Just inserted in:
                if (this.instruction != null && this.View != null)
                {
                    this.View.OnPostInstructionAdded();
                }
            }
        }

        public ParameterTypeDefinition ParameterTypeDefinition { get; private set; }

        // Indicates if parameter can be drawn upon using the hardware.
        public bool IsHardwareSensible { get; set; }

        /// <summary>
        /// The setter recomputes the corrected value from the stored raw text and always sends
        /// DidChangeValue to both listeners, even when the format is unchanged.
        /// DidChangeParameterFormat goes only to ParameterListener, and only on an actual change.
        /// </summary>
        public ParameterFormat ParameterFormat
        {
            get
            {
                return this.parameterFormat;
            }
                
            set
            {
                var oldValue = this.parameterFormat;
                this.parameterFormat = value;
                privateValue = CorrectValueAccordingToParameterFormat(RawValue);

                if (this.ParameterListener != null)
                {
                    this.ParameterListener.DidChangeValue(this.Value);
                    if (oldValue != this.parameterFormat)
                    {
                        this.ParameterListener.DidChangeParameterFormat(this.parameterFormat);
                    }
                }

                if (this.ParameterStateListener != null)
                {
                    this.ParameterStateListener.DidChangeValue(this.Value);
                }
            }
        }

        /// <summary>
        /// Derives the displayed value from raw text. The number of digits after the current
        /// culture's decimal separator sets NumberDecimalDigits, so "N" formatting keeps as many
        /// decimals as were typed. A trailing separator is appended back so partial input survives,
        /// and unparsable text becomes 0 because TryParse writes 0 on failure.
        /// </summary>
        private string CorrectValueAccordingToParameterFormat(string rawValueToCorrect)
        {
            string correctedValue = rawValueToCorrect;
            var indexOfDecimalPoint = rawValueToCorrect.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
            // A freshly constructed NumberFormatInfo carries invariant symbols, so the "N" output
            // uses "." for decimals and "," for grouping whatever culture parsed the text; 1234.5
            // formats as "1,234.5".
            var format = new NumberFormatInfo();
            // Example with "." as the separator: in "3.25" the separator is at index 1 and the
            // length is 4, so 4 - 1 - 1 = 2 decimal digits. Text without a separator keeps no
            // decimals.
            format.NumberDecimalDigits = indexOfDecimalPoint != -1 ? rawValueToCorrect.Length - indexOfDecimalPoint - 1 : 0;
            var endsWithDecimalSeparator = rawValueToCorrect.EndsWith(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator) ? NumberFormatInfo.CurrentInfo.NumberDecimalSeparator : string.Empty;

            // A format outside these four cases leaves the raw text unchanged.
            switch (this.ParameterFormat)
            {
                case ParameterFormat.String:
                    {
                        correctedValue = rawValueToCorrect;
                        break;
                    }

                case ParameterFormat.PositiveFloat:
                    {
                        float rawValue = 0;
                        float.TryParse(rawValueToCorrect, out rawValue);
                        // Negative input is clamped to zero but keeps the typed decimals, so
                        // "-1.5" gives "0.0". "12." parses to 12 with zero decimals, and the kept
                        // separator turns "12" back into "12.".
                        correctedValue = (rawValue < 0 ? 0.ToString("N", format) : Math.Abs(rawValue).ToString("N", format)) + endsWithDecimalSeparator;
                        break;
                    }

                case ParameterFormat.NaturalInteger:
                    {
                        // Float can be: "", " ", "  ", "1 ", "1 .", "1 .5", etc.
                        float rawValue = 0;
                        float.TryParse(rawValueToCorrect, out rawValue);
                        // Math.Round uses its default midpoint-to-even rule and "0" prints no
                        // separator: "2.5" gives "2", "3.7" gives "4", and "-3" gives "0".
                        correctedValue = rawValue < 0 ? 0.ToString("0") : Math.Round(rawValue).ToString("0");
                        break;
                    }

                case ParameterFormat.Float:
                    {
                        // Float can be: "", " ", "  ", "1 ", "1 .", "1 .5", etc.
                        float rawValue = 0;
                        float.TryParse(rawValueToCorrect, out rawValue);
                        // Keeps the sign and the typed decimals: "-1.50" gives "-1.50", and
                        // unparsable text such as "abc" gives "0".
                        correctedValue = rawValue.ToString("N", format) + endsWithDecimalSeparator;
                        break;
                    }
            }

            return correctedValue;
        }

        // Called before data entity is traslated into a JSON string to be sent to PC for example. 
        // After this call is finish, all references to View and Model instances should be removed to allow Garbage Collector
        // to cleanup as well as be removed from the in-memory instance manager on the upper layer.
        // The message is sent from the upperer layer downwards: Data Entity -> View -> UI Elements. 
        public void DetachedAndDestroy()
        {
            // Instruction is dereferenced without a check, so it must be set before this is
            // called. Only ParameterListener is cleared here.
            this.Instruction.Parameter = null;
            this.ParameterListener = null;

            // Unity's implicit bool on the view is false both for null and for a destroyed object.
            if (this.View)
            {
                this.View.OnDetachedAndDestroy();
            }
        }

        /// <summary>
        /// Steps Port through the by-port list: no port moves to the first entry, the last entry
        /// moves back to no port, and any other port moves to the next entry, so A, B, C cycle as
        /// null, A, B, C, null. A port missing from the list gives IndexOf -1 and lands on the
        /// first entry. Each step goes through the Port setter and therefore notifies.
        /// </summary>
        public void TogglePort()
        {
            var allPorts = HardwareAddressing.ListOfAllHardwarePortsForAddressingMode(HardwareAddressing.Mode.ByPort);

            if (allPorts.Count == 0)
            {
                Debug.LogError(string.Format("Cannot toggle ports - no HardwarePorts for addressing mode {0}", HardwareAddressing.Mode.ByPort));
                return;
            }

            if (this.Port == null)
            {
                this.Port = allPorts[0];
            }
            else if (this.Port.Equals(allPorts[allPorts.Count - 1]))
            {
                this.Port = null;
            }
            else 
            {
                var portIndex = allPorts.IndexOf(this.Port);
                this.Port = allPorts[portIndex + 1];
            }
        }

        /// <summary>
        /// Writes a "Parameter" property holding the type as an integer, the mode, the raw text and
        /// an optional port; the format and the corrected value are not stored.
        /// Persister.CreateParameterView reads this shape back and needs ParameterType first, which
        /// this order provides.
        /// </summary>
        public void ToJson(JsonWriter writer)
        {
            writer.WritePropertyName("Parameter");
            writer.WriteStartObject();

            writer.WritePropertyName("ParameterType");
            writer.WriteValue((int)this.ParameterTypeDefinition.ParameterType);

            writer.WritePropertyName("Mode");
            writer.WriteValue(this.mode);

            writer.WritePropertyName("RawValue");
            writer.WriteValue(this.rawValue);

            if (this.Port != null)
            {
                writer.WritePropertyName("Port");
                this.Port.ToJson(writer);
            }

            writer.WriteEndObject();
        }
    }
}
