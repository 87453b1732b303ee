using System;
using System.Globalization;
using System.Text;

/// <summary>
/// Unix time helpers: the current time in seconds, days in UTC, conversions and durations
/// written out as text. A feature's clock can be shifted by the runtime setting
/// "&lt;feature&gt;_time_offset" (seconds).
/// </summary>
public static class SVTime
{
	public const int MINUTE_SECONDS = 60;
	public const int HOUR_SECONDS = 60 * MINUTE_SECONDS;
	public const int DAY_SECONDS = 24 * HOUR_SECONDS;

	public static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static long CurrentUnix()
	{
		return UnixTimestampFromDateTime(SVDateTime.Now);
	}

	public static long CurrentUnixMS()
	{
		return (long)(SVDateTime.Now.ToUniversalTime() - Epoch).TotalMilliseconds;
	}

	public static long CurrentUnixWithFeatureOffset(string feature)
	{
		return CurrentUnix() + FeatureOffset(feature);
	}

	/// <summary>
	/// Seconds from now until the timestamp; negative once it has passed. A float, as its callers
	/// divide it into fractions of a wait.
	/// </summary>
	public static float SecondsUntil(long timestamp)
	{
		return timestamp - CurrentUnix();
	}

	public static long SecondsUntilWithFeatureOffset(string feature, long timestamp)
	{
		return timestamp - CurrentUnixWithFeatureOffset(feature);
	}

	/// <summary>Seconds until the next UTC midnight on the feature's clock (null for none).</summary>
	public static long SecondsUntilTomorrow(string feature = null)
	{
		long now = CurrentUnix() + FeatureOffset(feature);
		return DAY_SECONDS - Mod(now, DAY_SECONDS);
	}

	/// <summary>The timestamp of the start of today (UTC).</summary>
	public static long DayStartSeconds()
	{
		long now = CurrentUnix();
		return now - Mod(now, DAY_SECONDS);
	}

	/// <summary>The timestamp of the end of today (UTC), which is the start of tomorrow.</summary>
	public static long DayEndSeconds()
	{
		return DayStartSeconds() + DAY_SECONDS;
	}

	public static DateTime UnixTimeStampToDateTime(long timestamp)
	{
		return Epoch.AddSeconds(timestamp);
	}

	public static DateTime ToLocalDateTime(long timestamp)
	{
		return UnixTimeStampToDateTime(timestamp).ToLocalTime();
	}

	public static long UnixTimestampFromDateTime(DateTime dateTime)
	{
		return (long)Math.Floor((dateTime.ToUniversalTime() - Epoch).TotalSeconds);
	}

	/// <summary>
	/// A timestamp from text: a number of seconds, or a date and time read as UTC unless it names
	/// its own offset ("2019-05-01 10:00"). Throws when the text is neither.
	/// </summary>
	public static long getTimestamp(string text)
	{
		long seconds;
		if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds))
		{
			return seconds;
		}
		DateTime parsed = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		return UnixTimestampFromDateTime(parsed);
	}

	/// <summary>A timestamp from Facebook's ISO 8601 form, such as "2013-05-01T12:00:00+0000".</summary>
	public static long FromFacebookTime(string text)
	{
		string iso = text;
		// .NET wants the offset as +hh:mm.
		if (iso.Length > 5 && (iso[iso.Length - 5] == '+' || iso[iso.Length - 5] == '-') && iso.IndexOf(':', iso.Length - 5) < 0)
		{
			iso = iso.Insert(iso.Length - 2, ":");
		}
		DateTimeOffset parsed = DateTimeOffset.Parse(iso, CultureInfo.InvariantCulture);
		return parsed.ToUnixTimeSeconds();
	}

	/// <summary>
	/// A duration as text such as "1d 2h": the format lists the units that may be shown (d, h, m,
	/// s) and maxParts caps how many units appear, largest first. Nothing left to show gives the
	/// smallest unit with 0.
	/// </summary>
	public static string SecondsAsFormattedString(int seconds, int maxParts = int.MaxValue, string format = "dhms%")
	{
		if (seconds < 0)
		{
			seconds = 0;
		}
		char[] units = { 'd', 'h', 'm', 's' };
		int[] sizes = { DAY_SECONDS, HOUR_SECONDS, MINUTE_SECONDS, 1 };
		StringBuilder text = new StringBuilder();
		int parts = 0;
		int remaining = seconds;
		char smallest = 's';
		for (int i = 0; i < units.Length; i++)
		{
			if (format.IndexOf(units[i]) < 0)
			{
				continue;
			}
			smallest = units[i];
			int value = remaining / sizes[i];
			remaining -= value * sizes[i];
			if (value > 0 && parts < maxParts)
			{
				if (text.Length > 0)
				{
					text.Append(' ');
				}
				text.Append(value).Append(units[i]);
				parts++;
			}
		}
		if (text.Length == 0)
		{
			text.Append('0').Append(smallest);
		}
		return text.ToString();
	}

	private static long FeatureOffset(string feature)
	{
		if (string.IsNullOrEmpty(feature))
		{
			return 0;
		}
		return SVZRuntime.GetOrDefault(feature + "_time_offset", 0L);
	}

	private static long Mod(long value, long divisor)
	{
		long result = value % divisor;
		return result < 0 ? result + divisor : result;
	}
}
