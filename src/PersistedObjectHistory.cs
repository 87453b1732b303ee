using System;
using System.Collections.Generic;

namespace DataMigrator
{
	/// <summary>
	/// A time-stamped log of objects, oldest first, that keeps only the last maxSeconds of entries
	/// and saves and restores itself through the save and restore functions its owner gives.
	/// </summary>
	public class PersistedObjectHistory<T>
	{
		private const string PERSISTENCE_TIME_KEY = "t";
		private const string PERSISTENCE_OBJECT_KEY = "o";

		private readonly Func<T, BlobSaveDictionary> _save;
		private readonly Func<Dictionary<string, object>, T> _restore;
		private readonly long _maxSeconds;
		private readonly List<KeyValuePair<long, T>> _entries = new List<KeyValuePair<long, T>>();

		public PersistedObjectHistory(Func<T, BlobSaveDictionary> save, Func<Dictionary<string, object>, T> restore, long maxSeconds)
		{
			_save = save;
			_restore = restore;
			_maxSeconds = maxSeconds;
		}

		public int Count
		{
			get { return _entries.Count; }
		}

		/// <summary>Logs the object at the current time and drops entries older than maxSeconds.</summary>
		public void LogObjectForNow(T obj)
		{
			_entries.Add(new KeyValuePair<long, T>(SVTime.CurrentUnix(), obj));
			Prune();
		}

		/// <summary>Drops entries older than maxSeconds, then returns those logged at or after sinceTimestamp.</summary>
		public List<KeyValuePair<long, T>> GetPrunedHistory(long sinceTimestamp)
		{
			Prune();
			return _entries.FindAll(e => e.Key >= sinceTimestamp);
		}

		public BlobSaveList GetBlobSaveList()
		{
			BlobSaveList list = new BlobSaveList();
			foreach (KeyValuePair<long, T> entry in _entries)
			{
				BlobSaveDictionary data = new BlobSaveDictionary();
				data.Add(PERSISTENCE_TIME_KEY, entry.Key);
				data.Add(PERSISTENCE_OBJECT_KEY, _save(entry.Value));
				list.Add(data);
			}
			return list;
		}

		/// <summary>Replaces the log with the saved entries; entries whose object does not restore are left out.</summary>
		public void RestoreFromData(List<Dictionary<string, object>> data)
		{
			_entries.Clear();
			foreach (Dictionary<string, object> entry in data)
			{
				Dictionary<string, object> objectData = entry.GetDictionary(PERSISTENCE_OBJECT_KEY);
				T obj = objectData == null ? default(T) : _restore(objectData);
				if (obj != null)
				{
					_entries.Add(new KeyValuePair<long, T>(entry.GetOrDefault(PERSISTENCE_TIME_KEY, 0L), obj));
				}
			}
			Prune();
		}

		private void Prune()
		{
			long oldest = SVTime.CurrentUnix() - _maxSeconds;
			_entries.RemoveAll(e => e.Key < oldest);
		}
	}
}
