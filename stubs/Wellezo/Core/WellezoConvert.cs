// Stands in for the maker's SDK conversions (WellezoConvert): culture-independent text for values
// and lenient number parsing.
using System;
using System.Globalization;

public static class WellezoConvert
{
	public static string ToStringInvariant(object value)
	{
		if (value == null)
		{
			return string.Empty;
		}
		if (value is bool)
		{
			return (bool)value ? "true" : "false";
		}
		IFormattable formattable = value as IFormattable;
		return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
	}

	// Reads a number written with either '.' or ',' as the decimal mark, with an optional trailing '%'.
	public static bool TryParseFlexible(string text, out float result)
	{
		double d;
		bool ok = TryParseFlexible(text, out d);
		result = (float)d;
		return ok;
	}

	public static bool TryParseFlexible(string text, out int result)
	{
		double d;
		result = 0;
		if (!TryParseFlexible(text, out d) || d < int.MinValue || d > int.MaxValue)
		{
			return false;
		}
		result = (int)d;
		return true;
	}

	public static bool TryParseFlexible(string text, out double result)
	{
		result = 0;
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}
		string s = text.Trim().TrimEnd('%').Trim();
		if (s.IndexOf('.') < 0)
		{
			s = s.Replace(',', '.');
		}
		return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
	}
}
