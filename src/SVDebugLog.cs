/*
 * Every log call formats its text with Format and hands it to Debug.Log, or to Debug.LogError for
 * errors; the sampled calls log only when one random draw falls below the rate they read.
 */
using System;
using UnityEngine;
using Wellezo.Core.ZLogger;

/// <summary>
/// The game's log: messages go to the engine log with their category and details. Sampled
/// messages are logged only for a share of calls, set by the runtime settings
/// "SplunkSampleRate" and "SplunkSampleRate_&lt;id&gt;" (0 to 1, default 0.01).
/// </summary>
public static class SVDebugLog
{
	/// <summary>
	/// Each name selects its own rate setting, because the enum name is appended to the shared
	/// setting name.
	/// </summary>
	public enum SplunkSampleId
	{
		FacebookGiftingManager_OnSentGifts_Handler,
		FacebookGiftingManager_OnSentGifts_TrackNotif,
		FacebookGiftingManager_OnSentGifts_fbids_Null,
		FacebookGiftingManager_OnSentRequests_fbids_Null,
		FacebookGiftingManager_SendGifts,
		ItemRemovedFromBoard,
		SocialGifting_Logs
	}

	private const double kDefaultSampleRate = 0.01;

	public static readonly Logger zlogger = new Logger(typeof(SVDebugLog));

	/// <summary>
	/// All callers share this one generator, and Sampled locks it because System.Random is not safe
	/// for concurrent use.
	/// </summary>
	private static readonly System.Random sampler = new System.Random();

	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void SplunkLog(string message, string category = "", string details = "", bool includeStackTrace = false)
	{
		Debug.Log(Format(message, category, details, includeStackTrace));
	}

	public static void SplunkLogError(string message, string category = "", string details = "")
	{
		Debug.LogError(Format(message, category, details, false));
	}

	public static void SplunkLogSampled(string message, string category = "", string details = "")
	{
		if (Sampled(SVZRuntime.GetOrDefault("SplunkSampleRate", kDefaultSampleRate)))
		{
			SplunkLog(message, category, details);
		}
	}

	public static void SplunkLogDynamicSampled(string message, string category, string details, SplunkSampleId sampleId)
	{
		// The rate falls back to the shared rate and then to 0.01, so an id with no setting of its
		// own behaves like SplunkLogSampled.
		double rate = SVZRuntime.GetOrDefault("SplunkSampleRate_" + sampleId, SVZRuntime.GetOrDefault("SplunkSampleRate", kDefaultSampleRate));
		if (Sampled(rate))
		{
			SplunkLog(message, category, details);
		}
	}

	private static bool Sampled(double rate)
	{
		lock (sampler)
		{
			// NextDouble lies in [0,1), so a rate of 0 never logs, a rate of 1 or more always
			// logs, and 0.25 logs about a quarter of calls.
			return sampler.NextDouble() < rate;
		}
	}

	private static string Format(string message, string category, string details, bool includeStackTrace)
	{
		// Example: message "done", category "Quest" and details "id 7" give "[Quest] done (id 7)".
		string formatted = string.IsNullOrEmpty(category) ? message : "[" + category + "] " + message;
		if (!string.IsNullOrEmpty(details))
		{
			formatted += " (" + details + ")";
		}
		if (includeStackTrace)
		{
			formatted += "\n" + Environment.StackTrace;
		}
		return formatted;
	}
}
