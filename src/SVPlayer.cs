/*
 * GetInventory makes each inventory the first time it is asked for, using
 * GrantedMarketItemInventory for the grantedItem name. Awake registers the player with
 * SVGameManager so the blob callbacks reach it. Saving writes one nested dictionary per inventory,
 * mapping item name to count, and restoring writes those counts straight into each inventory's
 * Counts.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player: holds the inventories by name (made on first use) and keeps their counts in the
/// user blob.
/// </summary>
public class SVPlayer : MonoBehaviour, IUserBlobCallbacks2
{
	private const string kGrantedItemInventory = "grantedItem";

	public static SVPlayer Instance { get; private set; }

	private readonly Dictionary<string, SVInventory> inventories = new Dictionary<string, SVInventory>();

	private void Awake()
	{
		Instance = this;
		// SVGameManager.Instance must already exist when this Awake runs.
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public SVInventory GetInventory(string inventoryName)
	{
		SVInventory inventory;
		if (!inventories.TryGetValue(inventoryName, out inventory))
		{
			inventory = inventoryName == kGrantedItemInventory ? new GrantedMarketItemInventory(inventoryName) : new SVInventory(inventoryName);
			inventories.Add(inventoryName, inventory);
		}
		return inventory;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		foreach (KeyValuePair<string, SVInventory> inventory in inventories)
		{
			BlobSaveDictionary items = new BlobSaveDictionary();
			foreach (KeyValuePair<string, int> item in inventory.Value.Counts)
			{
				items.Add(item.Key, item.Value);
			}
			data.Add(inventory.Key, items);
		}
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		foreach (KeyValuePair<string, object> inventory in membersAndValues)
		{
			Dictionary<string, object> items = inventory.Value as Dictionary<string, object>;
			// Values that are not dictionaries are skipped, leaving that inventory as it was.
			if (items == null)
			{
				continue;
			}
			Dictionary<string, int> counts = GetInventory(inventory.Key).Counts;
			// Items missing from the blob drop to zero. The counts are set directly, so no change
			// notification or save request follows.
			counts.Clear();
			foreach (KeyValuePair<string, object> item in items)
			{
				counts[item.Key] = System.Convert.ToInt32(item.Value);
			}
		}
	}
}
