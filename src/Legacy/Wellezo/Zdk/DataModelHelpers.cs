/*
 * Turns loosely typed parsed JSON into typed values, converting dictionary values to longs and
 * filling ILoadJson models, returning null or default on null input or a failed load.
 */
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Legacy.Wellezo.Zdk
{
	public static class DataModelHelpers
	{
		public static Dictionary<string, long> ConvertDictionaryValuesToLong(Dictionary<string, object> dict)
		{
			if (dict == null)
			{
				return null;
			}

			Dictionary<string, long> results = new Dictionary<string, long>();
			foreach (KeyValuePair<string, object> pair in dict)
			{
				// A null value becomes 0, while a value Convert.ToInt64 can't handle throws.
				results.Add(pair.Key,(long) System.Convert.ToInt64(pair.Value));
			}

			return results;
		}

		public static bool LoadJsonOrDefault<T>(object json, out T obj) where T : ILoadJson, new()
		{
			obj = new T();
			if(!obj.LoadJson(json))
			{
				// Callers never get a half-loaded model.
				obj = default(T);
				return false;
			}

			return true;
		}

		public static List<T> ListFromJsonOrDefault<T>(List<object> json) where T : ILoadJson, new()
		{
			if (json == null)
			{
				return null;
			}

			List<T> results = new List<T>();
			foreach (object obj in json)
			{
				T model = new T();
				if (!model.LoadJson(obj))
				{
					// One failed element discards the whole list, so callers never get a partial
					// list.
					return null;
				}
				results.Add(model);
			}

			return results;
		}
	}
}
