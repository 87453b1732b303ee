// Stands in for the maker's SDK logger (Wellezo.Core.ZLogger): leveled messages tagged with the
// logging type, written to the console through the engine's Debug log.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Wellezo.Core.ZLogger
{
	public enum LogLevel
	{
		Debug,
		Info,
		Warn,
		Error
	}

	public class Logger
	{
		readonly string tag;

		public Logger(Type type)
		{
			tag = type == null ? "ZLogger" : type.Name;
		}

		public void Log(LogLevel level, string format, params object[] args)
		{
			string text = "[" + level.ToString().ToUpperInvariant() + "] " + tag + ": "
				+ (args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args));
			switch (level)
			{
				case LogLevel.Error: UnityEngine.Debug.LogError(text); break;
				case LogLevel.Warn: UnityEngine.Debug.LogWarning(text); break;
				default: UnityEngine.Debug.Log(text); break;
			}
		}

		public void Error(string format, params object[] args)
		{
			Log(LogLevel.Error, format, args);
		}

		public void Error(Exception exception, string format, params object[] args)
		{
			Log(LogLevel.Error, format + (exception == null ? string.Empty : " (" + exception.Message + ")"), args);
		}
	}

	public static class ZLogger
	{
		// The logger of type T.
		public static class Log<T>
		{
			static readonly HashSet<string> loggedOnce = new HashSet<string>();

			public static readonly Logger Instance = new Logger(typeof(T));

			public static void Error(string format, params object[] args)
			{
				Instance.Error(format, args);
			}

			public static void Error(Exception exception, string format, params object[] args)
			{
				Instance.Error(exception, format, args);
			}

			public static void ErrorParams(Exception exception, string format, params object[] args)
			{
				Instance.Error(exception, format, args);
			}

			// Logs message the first time only.
			public static void LogOnce(LogLevel level, string message)
			{
				lock (loggedOnce)
				{
					if (!loggedOnce.Add(message))
					{
						return;
					}
				}
				Instance.Log(level, message);
			}
		}
	}
}
