// Stand-in for the Arabic text shaping plug-in: it lays the text out right to left by reversing it;
// letters keep their isolated forms (no contextual shaping).
using System;

namespace ArabicSupport
{
	public static class ArabicFixer
	{
		public static string Fix (string str, bool showTashkeel, bool useHinduNumbers)
		{
			char[] chars = str.ToCharArray ();
			Array.Reverse (chars);
			return new string (chars);
		}
	}
}
