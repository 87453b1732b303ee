/*
 * Keeps a count of each farm object id the player has put on the back porch. StoreItem adds one
 * and UnstoreItem takes one away, and both ask for the user data to be saved. The group and market
 * category totals look up each stored id in the proto database and add up the counts of those that
 * match. Awake sets the static Instance, and Start registers the component so its counts are
 * written to and read back from the saved user data.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The back porch: where the player stores farm objects instead of placing them. Keeps how many
/// of each are stored, saved with the player's data.
/// </summary>
public class BackPorchManager : MonoBehaviour, IUserBlobCallbacksSimple
{
	private const string FTUE_QUEST_ID = "QST_BACKPORCH_FTUE";

	public static BackPorchManager Instance;

	private readonly Dictionary<string, int> _stored = new Dictionary<string, int>();

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// True while the back porch's tutorial quest is the running FTUE quest.
	/// </summary>
	public static bool IsFtueActive()
	{
		ProtoQuest quest = FTUEManager.GetFTUEQuest();
		return quest != null && quest.id == FTUE_QUEST_ID;
	}

	public void StoreItem(string itemId)
	{
		// GetStoredCount gives 0 for an id not yet stored, so the first store of an item writes 1.
		_stored[itemId] = GetStoredCount(itemId) + 1;
		SVGameManager.RequestSaveUserBlob();
		SVEngineNotifications.RaiseEntityStored(itemId);
	}

	public void UnstoreItem(string itemId)
	{
		int count = GetStoredCount(itemId);
		// A count of 1 or an absent id removes the key instead of writing 0 or less, so the
		// dictionary holds only positive counts; for example 3 becomes 2, and 1 is removed.
		if (count <= 1)
		{
			_stored.Remove(itemId);
		}
		else
		{
			_stored[itemId] = count - 1;
		}
		SVGameManager.RequestSaveUserBlob();
	}

	public int GetStoredCount(string itemId)
	{
		int count;
		// A null or absent id counts as 0 instead of failing the lookup.
		return itemId != null && _stored.TryGetValue(itemId, out count) ? count : 0;
	}

	public int GetStoredCountForGroup(string groupName)
	{
		int total = 0;
		foreach (KeyValuePair<string, int> stored in _stored)
		{
			// Stored ids with no market item in the database are skipped, as are those whose group
			// differs.
			IProtoMarketItem item = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(stored.Key);
			if (item != null && item.groupName == groupName)
			{
				total += stored.Value;
			}
		}
		return total;
	}

	public int GetStoredCountForMarketCategory(int marketCategory)
	{
		int total = 0;
		foreach (KeyValuePair<string, int> stored in _stored)
		{
			ProtoMarketItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoMarketItem>(stored.Key);
			if (item != null && item.marketCategory == marketCategory)
			{
				total += stored.Value;
			}
		}
		return total;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		foreach (KeyValuePair<string, int> stored in _stored)
		{
			data.Add(stored.Key, stored.Value);
		}
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// Clearing first makes the restore replace the counts instead of merging with them; null
		// data leaves the porch empty.
		_stored.Clear();
		if (membersAndValues == null)
		{
			return;
		}
		foreach (KeyValuePair<string, object> stored in membersAndValues)
		{
			// Saved counts of zero or less are dropped on restore, which keeps the rule that every
			// stored count is positive.
			int count = System.Convert.ToInt32(stored.Value);
			if (count > 0)
			{
				_stored[stored.Key] = count;
			}
		}
	}
}
