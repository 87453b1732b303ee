// Stands in for the maker's SDK extension methods on plain types: invariant text, string emptiness
// and in-place shuffling.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public static class WellezoExtensions
{
	public static string ToStringInvariant(this int value) { return value.ToString(CultureInfo.InvariantCulture); }
	public static string ToStringInvariant(this long value) { return value.ToString(CultureInfo.InvariantCulture); }
	public static string ToStringInvariant(this bool value) { return WellezoConvert.ToStringInvariant(value); }
	public static string ToStringInvariant(this string value) { return value ?? string.Empty; }
	public static string ToStringInvariant(this DateTime value) { return value.ToString(CultureInfo.InvariantCulture); }
	public static string ToStringInvariant(this Exception value) { return value == null ? string.Empty : value.ToString(); }
	public static string ToStringInvariant(this StringBuilder value) { return value == null ? string.Empty : value.ToString(); }
	public static string ToStringInvariant(this Enum value) { return value == null ? string.Empty : value.ToString(); }

	public static bool IsNullOrEmpty(this string value) { return string.IsNullOrEmpty(value); }
	public static bool IsNotNullOrEmpty(this string value) { return !string.IsNullOrEmpty(value); }

	static readonly Random shuffleRandom = new Random();

	public static void InPlaceShuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = shuffleRandom.Next(i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}
}
