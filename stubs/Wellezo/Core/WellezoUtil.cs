// Stands in for the maker's SDK dictionary helpers (WellezoUtil): typed reads out of parsed JSON
// (Dictionary<string, object> as MiniJSON yields it) and counting adds into dictionaries.
using System.Globalization;

namespace System.Collections.Generic
{
	public static class WellezoUtil
	{
		// Converts a parsed JSON value to T: as is when it already is one, numbers and strings through
		// the invariant culture, enums by name or number. False when it cannot.
		internal static bool TryConvert<T>(object value, out T result)
		{
			if (value is T)
			{
				result = (T)value;
				return true;
			}
			result = default(T);
			if (value == null)
			{
				return false;
			}
			Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			try
			{
				if (target.IsEnum)
				{
					string s = value as string;
					result = (T)(s != null ? Enum.Parse(target, s, true) : Enum.ToObject(target, value));
					return true;
				}
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
				{
					result = (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		public static T GetOrDefault<T>(this IDictionary<string, object> dict, string key, T defaultValue = default(T))
		{
			object value;
			T result;
			if (dict != null && key != null && dict.TryGetValue(key, out value) && TryConvert(value, out result))
			{
				return result;
			}
			return defaultValue;
		}

		public static TResult GetOrDefault<TKey, TValue, TResult>(this IDictionary<TKey, TValue> dict, TKey key, TResult defaultValue)
		{
			TValue value;
			TResult result;
			if (dict != null && key != null && dict.TryGetValue(key, out value) && TryConvert(value, out result))
			{
				return result;
			}
			return defaultValue;
		}

		public static bool TryGetValueOfType<T>(this IDictionary<string, object> dict, string key, out T value)
		{
			object raw;
			value = default(T);
			if (dict == null || key == null || !dict.TryGetValue(key, out raw) || !(raw is T))
			{
				return false;
			}
			value = (T)raw;
			return true;
		}

		public static Dictionary<string, object> GetDictionary(this IDictionary<string, object> dict, string key)
		{
			object value;
			if (dict != null && key != null && dict.TryGetValue(key, out value))
			{
				return value as Dictionary<string, object>;
			}
			return null;
		}

		public static Dictionary<TKey, TValue> GetDictionary<TKey, TValue>(this IDictionary<string, object> dict, string key)
		{
			object value;
			if (dict == null || key == null || !dict.TryGetValue(key, out value) || value == null)
			{
				return null;
			}
			Dictionary<TKey, TValue> typed = value as Dictionary<TKey, TValue>;
			if (typed != null)
			{
				return typed;
			}
			IDictionary raw = value as IDictionary;
			if (raw == null)
			{
				return null;
			}
			typed = new Dictionary<TKey, TValue>();
			foreach (DictionaryEntry entry in raw)
			{
				TKey k;
				TValue v;
				if (!TryConvert(entry.Key, out k) || !TryConvert(entry.Value, out v))
				{
					return null;
				}
				typed[k] = v;
			}
			return typed;
		}

		public static List<T> GetList<T>(this IDictionary<string, object> dict, string key)
		{
			object value;
			if (dict == null || key == null || !dict.TryGetValue(key, out value) || value == null)
			{
				return null;
			}
			List<T> typed = value as List<T>;
			if (typed != null)
			{
				return typed;
			}
			IEnumerable raw = value as IEnumerable;
			if (raw == null || value is string)
			{
				return null;
			}
			typed = new List<T>();
			foreach (object each in raw)
			{
				T item;
				if (!TryConvert(each, out item) && each != null)
				{
					return null;
				}
				typed.Add(item);
			}
			return typed;
		}

		public static List<T> GetListOrDefault<T>(this IDictionary<string, object> dict, string key)
		{
			return GetList<T>(dict, key);
		}

		// The text under key; null where there is none.
		public static string GetString(this IDictionary<string, object> dict, string key)
		{
			return GetOrDefault(dict, key, (string)null);
		}

		public static List<Dictionary<string, object>> GetList(this IDictionary<string, object> dict, string key)
		{
			return GetList<Dictionary<string, object>>(dict, key);
		}

		public static int? GetNullableInt32(this IDictionary<string, object> dict, string key, int? defaultValue = null)
		{
			object value;
			int result;
			if (dict != null && key != null && dict.TryGetValue(key, out value) && TryConvert(value, out result))
			{
				return result;
			}
			return defaultValue;
		}

		public static long? GetNullableInt64(this IDictionary<string, object> dict, string key, long? defaultValue = null)
		{
			object value;
			long result;
			if (dict != null && key != null && dict.TryGetValue(key, out value) && TryConvert(value, out result))
			{
				return result;
			}
			return defaultValue;
		}

		public static bool? GetNullableBoolean(this IDictionary<string, object> dict, string key, bool? defaultValue = null)
		{
			object value;
			bool result;
			if (dict != null && key != null && dict.TryGetValue(key, out value) && TryConvert(value, out result))
			{
				return result;
			}
			return defaultValue;
		}

		// Logs what a request sent and what came back (the status and, where asked, headers and body).
		public static void DiagnoseRequestResponse(HTTP.Request request, bool withHeaders, bool withBody, string tag)
		{
			if (request == null)
			{
				return;
			}
			string text = (tag ?? "HTTP") + ": " + request.method + " " + request.uri + " -> "
				+ (request.response == null ? "no response" : request.response.status.ToString(CultureInfo.InvariantCulture));
			if (withBody && request.response != null)
			{
				text += " " + request.response.Text;
			}
			UnityEngine.Debug.Log(text);
		}

		// Adds amount to the count held under key (a missing key counts from zero).
		public static void AddWith<TKey>(this IDictionary<TKey, int> dict, TKey key, int amount)
		{
			int current;
			dict.TryGetValue(key, out current);
			dict[key] = current + amount;
		}

		public static void AddWith<TKey>(this IDictionary<TKey, long> dict, TKey key, long amount)
		{
			long current;
			dict.TryGetValue(key, out current);
			dict[key] = current + amount;
		}

		public static void AddWith<TKey>(this IDictionary<TKey, float> dict, TKey key, float amount)
		{
			float current;
			dict.TryGetValue(key, out current);
			dict[key] = current + amount;
		}

		// Adds every pair's amount into dict, key by key.
		public static void AddWith<TKey>(this IDictionary<TKey, int> dict, IEnumerable<KeyValuePair<TKey, int>> amounts)
		{
			if (amounts == null)
			{
				return;
			}
			foreach (KeyValuePair<TKey, int> pair in amounts)
			{
				AddWith(dict, pair.Key, pair.Value);
			}
		}
	}
}
