/*
 * Display text helpers: comma-grouped numbers, a capitalized first letter, and seconds shown as
 * m:ss.
 */
using System.Globalization;

namespace TALNETRO
{
	public static class Conversion
	{
		// 12500 -> "12,500"
		public static string AddCommas(this long value)
		{
			return value.ToString("#,0", CultureInfo.InvariantCulture);
		}

		public static string FirstCapLetter(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;

			return text.Substring(0, 1).ToUpper() + text.Substring(1);
		}

		// 75.4 -> "1:15"
		public static string TimeSecToMinNoMilisec(float seconds)
		{
			// Negative input gives "0:00"; fractions are dropped and minutes are not padded, so
			// 605.9 gives "10:05".
			int total = seconds > 0f ? (int)seconds : 0;
			return (total / 60) + ":" + (total % 60).ToString("00");
		}
	}
}
