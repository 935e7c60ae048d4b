/*
 * Pairs a ParameterFormat with a default value string that is fixed at construction, while the
 * format field stays assignable.
 */
namespace Model
{
    public class ParameterFormatDefinition
    {
        public ParameterFormat SupportedFormat;
        public readonly string DefualtValue;

        public ParameterFormatDefinition(ParameterFormat format, string defaultValue)
        {
            SupportedFormat = format;
            DefualtValue = defaultValue;
        }
    }
}
