/*
 * Keeps a map from item id to a Unix expiry time, filled by SetSelfDestructTime and restored from
 * the blob this component registers for in Start. Each frame, Update gathers every id whose time
 * has come, drops it from the map, strips the player's whole count of that item, then requests a
 * save so the entry is not loaded back. The blob holds the map nested under one key.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Items that vanish from the player's inventory at a set time (consumables of timed boosts). The
/// times are kept in the player's blob; when one passes, every unit of that item is removed.
/// </summary>
public class SelfDestructingItems : MonoBehaviour, IUserBlobCallbacks2
{
	private const string kTimesKey = "times";

	public static SelfDestructingItems Instance { get; private set; }

	private readonly Dictionary<string, long> _destructTimes = new Dictionary<string, long>();

	public void SetSelfDestructTime(string itemId, long unixTime)
	{
		// Setting an id again replaces its earlier time; it does not add a second one.
		_destructTimes[itemId] = unixTime;
		SVGameManager.RequestSaveUserBlob();
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void Update()
	{
		if (_destructTimes.Count == 0)
		{
			return;
		}
		SVInventory inventory = InventoryHelper.Items;
		if (inventory == null)
		{
			return;
		}
		long now = SVTime.CurrentUnix();
		List<string> expired = null;
		// Expired ids are collected first and removed afterwards, because removing from a
		// dictionary while enumerating it throws.
		foreach (KeyValuePair<string, long> kvp in _destructTimes)
		{
			if (now >= kvp.Value)
			{
				if (expired == null)
				{
					expired = new List<string>();
				}
				expired.Add(kvp.Key);
			}
		}
		if (expired == null)
		{
			return;
		}
		foreach (string itemId in expired)
		{
			_destructTimes.Remove(itemId);
			// An item already gone from the inventory still loses its map entry; only the Remove
			// call is skipped.
			int count = inventory.GetCount(itemId);
			if (count > 0)
			{
				inventory.Remove(itemId, count, "SelfDestruct");
			}
		}
		SVGameManager.RequestSaveUserBlob();
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary times = new BlobSaveDictionary();
		foreach (KeyValuePair<string, long> kvp in _destructTimes)
		{
			times.Add(kvp.Key, kvp.Value);
		}
		return new BlobSaveDictionary()
		{
			{ kTimesKey, times },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_destructTimes.Clear();
		Dictionary<string, object> times = membersAndValues.GetDictionary(kTimesKey);
		if (times != null)
		{
			foreach (KeyValuePair<string, object> kvp in times)
			{
				_destructTimes[kvp.Key] = System.Convert.ToInt64(kvp.Value);
			}
		}
	}
}
