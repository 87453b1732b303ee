using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the local notifications the game schedules and delivers each when its time comes (to
/// the log: there is no device notification centre here). Setting a notification replaces one
/// with the same id. Batched entries are delivered as one notification per batch, when the
/// earliest is due.
/// </summary>
public class LocalNotificationManager : MonoBehaviour
{
	private class BatchEntry
	{
		public int Kind;
		public string UniqueId;
		public string ItemId;
		public long Timestamp;
	}

	public static LocalNotificationManager Instance { get; private set; }

	private readonly Dictionary<string, LocalNotif> notifications = new Dictionary<string, LocalNotif>();
	private readonly Dictionary<LocalNotifBatch.NotifBatchId, List<BatchEntry>> batches = new Dictionary<LocalNotifBatch.NotifBatchId, List<BatchEntry>>();

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void SetLocalNotification(LocalNotif notif)
	{
		notifications[notif.UniqueId] = notif;
	}

	public void RemoveLocalNotification(string uniqueId)
	{
		notifications.Remove(uniqueId);
	}

	public void AddBatchedNotification(LocalNotifBatch.NotifBatchId batchId, int kind, string uniqueId, string itemId, long timestamp)
	{
		RemoveBatchedNotification(batchId, kind, uniqueId);
		List<BatchEntry> entries;
		if (!batches.TryGetValue(batchId, out entries))
		{
			entries = new List<BatchEntry>();
			batches.Add(batchId, entries);
		}
		entries.Add(new BatchEntry { Kind = kind, UniqueId = uniqueId, ItemId = itemId, Timestamp = timestamp });
	}

	public void RemoveBatchedNotification(LocalNotifBatch.NotifBatchId batchId, int kind, string uniqueId)
	{
		List<BatchEntry> entries;
		if (batches.TryGetValue(batchId, out entries))
		{
			entries.RemoveAll(entry => entry.Kind == kind && entry.UniqueId == uniqueId);
		}
	}

	private void Update()
	{
		long now = SVTime.CurrentUnix();
		List<string> due = null;
		foreach (LocalNotif notif in notifications.Values)
		{
			if (notif.FireTimestamp <= now)
			{
				(due = due ?? new List<string>()).Add(notif.UniqueId);
			}
		}
		if (due != null)
		{
			foreach (string uniqueId in due)
			{
				Debug.Log("Local notification: " + notifications[uniqueId].Text);
				notifications.Remove(uniqueId);
			}
		}

		foreach (KeyValuePair<LocalNotifBatch.NotifBatchId, List<BatchEntry>> batch in batches)
		{
			if (batch.Value.Exists(entry => entry.Timestamp <= now))
			{
				Debug.Log("Local notification: " + batch.Key + " (" + batch.Value.Count + ")");
				batch.Value.Clear();
			}
		}
	}
}
