// Stands in for the maker's SDK extension methods on plain types: invariant text, string emptiness,
// safe list ranges, in-place shuffling and invoking a reflected getter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

public static class WellezoExtensions
{
	public static string ToStringInvariant(this int value) { return value.ToString(CultureInfo.InvariantCulture); }
	public static string ToStringInvariant(this long value) { return value.ToString(CultureInfo.InvariantCulture); }
	public static string ToStringInvariant(this float value) { return value.ToString(CultureInfo.InvariantCulture); }
	public static string ToStringInvariant(this double value) { return value.ToString(CultureInfo.InvariantCulture); }
	public static string ToStringInvariant(this bool value) { return WellezoConvert.ToStringInvariant(value); }
	public static string ToStringInvariant(this string value) { return value ?? string.Empty; }
	public static string ToStringInvariant(this DateTime value) { return value.ToString(CultureInfo.InvariantCulture); }
	public static string ToStringInvariant(this Exception value) { return value == null ? string.Empty : value.ToString(); }
	public static string ToStringInvariant(this StringBuilder value) { return value == null ? string.Empty : value.ToString(); }

	public static bool IsNullOrEmpty(this string value) { return string.IsNullOrEmpty(value); }
	public static bool IsNotNullOrEmpty(this string value) { return !string.IsNullOrEmpty(value); }

	// The part of list from index on, at most count items; empty where index is past the end.
	public static List<T> GetRangeSafe<T>(this List<T> list, int index, int count)
	{
		if (list == null)
		{
			return new List<T>();
		}
		index = Math.Max(0, index);
		count = Math.Max(0, Math.Min(count, list.Count - index));
		return list.GetRange(Math.Min(index, list.Count), count);
	}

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

	public static object FastInvoke(this MethodInfo method, object target, params object[] args)
	{
		return method.Invoke(target, args != null && args.Length == 0 ? null : args);
	}
}
