using System.Globalization;

namespace MTD
{
	/// <summary>
	/// The number and time texts the views show.
	/// </summary>
	public static class Converters
	{
		private static readonly string[] _suffixes = { "", "K", "M", "B", "T" };

		/// <summary>
		/// Currency amounts: below 10000 in full, then one decimal with K, M, B or T, cut rather
		/// than rounded so an amount never shows more than it is (12345 gives "12.3K").
		/// </summary>
		public static string ShortenNumberText(long number)
		{
			return number > -10000 && number < 10000 ? number.ToString(CultureInfo.InvariantCulture) : Shorten(number, 1);
		}

		/// <summary>
		/// Damage totals: from 1000 on, two decimals with K, M, B or T (1234567 gives "1.23M").
		/// </summary>
		public static string ShortDamageNumber(long number)
		{
			return Shorten(number, 2);
		}

		private static string Shorten(long number, int decimals)
		{
			decimal value = number;
			int index = 0;
			while ((value >= 1000 || value <= -1000) && index < _suffixes.Length - 1)
			{
				value /= 1000;
				index++;
			}
			decimal scale = decimals == 1 ? 10m : 100m;
			value = decimal.Truncate(value * scale) / scale;
			return value.ToString(decimals == 1 ? "0.#" : "0.##", CultureInfo.InvariantCulture) + _suffixes[index];
		}

		/// <summary>
		/// Up to two decimals, without trailing zeros (25.0001 gives "25", 12.5 gives "12.5").
		/// </summary>
		public static string FloatText(float value)
		{
			return value.ToString("0.##", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A remaining time as days, hours, minutes and seconds ("1d 2h 5m"), showing at most
		/// maxUnits units. With skipLeadingZero the first unit shown is the largest one that is
		/// not zero (125 seconds gives "2m 5s"); without it the count starts at days.
		/// </summary>
		public static string UnitTimerText(int seconds, bool skipLeadingZero, int maxUnits)
		{
			if (seconds < 0)
			{
				seconds = 0;
			}
			int[] values = { seconds / 86400, seconds / 3600 % 24, seconds / 60 % 60, seconds % 60 };
			string[] units = { "d", "h", "m", "s" };
			int first = 0;
			while (skipLeadingZero && first < values.Length - 1 && values[first] == 0)
			{
				first++;
			}
			var parts = new System.Collections.Generic.List<string>();
			for (int i = first; i < values.Length && parts.Count < maxUnits; i++)
			{
				parts.Add(values[i] + units[i]);
			}
			return string.Join(" ", parts);
		}
	}
}
