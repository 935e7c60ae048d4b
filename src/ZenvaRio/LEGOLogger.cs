/*
 * Passes the chosen log level to the native SDK logger as its integer value.
 */
namespace ZenvaRio
{
	public class LEGOLogger : ILEGOLogger
	{
		private static void LEGOLogger_setLogLevel(int level) { LEGOPlatformUtils.Windows.SDK.LoggerWrapper.SetLogLevel (level); }

		public void SetLogLevel(LEGOLogLevel level)
		{
			LEGOLogger_setLogLevel((int)level);
		}
	}
}
