/*
 * Severity levels plus a logger that sets the lowest level logged.
 */
namespace ZenvaRio
{
    /// <summary>
    ///  Available Log levels
    /// </summary>
    public enum LEGOLogLevel
    {
        /// <summary>
        /// Ordered least to most severe with implicit values 0 to 5, so order matters for
        /// thresholds.
        /// </summary>
        Verbose,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    /// <summary>
    ///  Logger of the LEGO device SDK
    /// </summary>
    public interface ILEGOLogger
    {
        /// <summary>
        ///  Sets the level from which messages are logged
        /// </summary>
        void SetLogLevel(LEGOLogLevel level);
    }
}
