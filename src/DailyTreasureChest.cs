/*
 * Spawns a reward chest once a wait has passed since the last chest was opened, and keeps a local
 * notification timed to the end of that wait. The static _timestamp holds the time of the last
 * opening, is saved and restored through the user blob, and is shared by every instance. Update
 * spawns a chest only after the blob has been restored, while no chest is out, no FTUE is active
 * and _timestamp is non-zero. SpawnTreasureChest gets the chest from LootTableManager, lowers FTUE
 * chest rewards by what the player already holds, and hooks TreasureChestOpenCallback, which
 * starts the next wait and saves.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyTreasureChest : MonoBehaviour, IUserBlobCallbacks2
{
	public Transform SpawnPosition;

	private const string FTUE_TREASURE_CHEST = "FTUE_Marie_Phase_01";

	private const string LOCAL_NOTIF_UNIQUE_ID = "chest_ready";

	/// <summary>
	/// While this is zero, Update never spawns a chest, so a chest can then come only from a direct
	/// SpawnTreasureChest call.
	/// </summary>
	private static long _timestamp = 0;
	private static bool _spawned = false;
	private static bool _isFTUE = false;
	/// <summary>
	/// Compared with differences between SVTime.CurrentUnix() values, so it is in the same unit.
	/// </summary>
	public int waitTime = 0x15180;
    /// <summary>
    /// Set only by RestoreFromBlobData, so nothing spawns before the saved state is loaded.
    /// </summary>
    private bool restoredFromBlob = false;

	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}
    
	private void Update()
	{
        // Only spawn the chest once the saved state has been restored
        if (restoredFromBlob && !_spawned && !FTUEManager.IsFTUEActive() && _timestamp != 0)
		{
			// Example: with _timestamp 1000, the chest spawns once CurrentUnix reaches 1000 plus
			// waitTime.
			if (SVTime.CurrentUnix() - _timestamp >= waitTime)
			{
                this.SpawnTreasureChest(false);
			}
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary saveDictionary = new BlobSaveDictionary
		{
			{ "timestamp", _timestamp }
		};
		return saveDictionary;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// In visit mode restoredFromBlob stays false, so this instance never spawns a chest or
		// touches the notification.
		if (SVGameManager.VisitMode)
		{
			return;
		}

		_timestamp = membersAndValues.GetOrDefault("timestamp", _timestamp);
        restoredFromBlob = true;
		UpdateLocalNotification();
	}

	public void SpawnTreasureChest(bool ftue)
	{
		// _spawned stays true even when no chest comes back below, and only
		// TreasureChestOpenCallback clears it.
		_spawned = true;
        _isFTUE = ftue;
		SVGameManager.RequestSaveUserBlob();
		Vector3 position = (SpawnPosition == null) ? transform.position : SpawnPosition.position;
		string lootTableId = ftue ? FTUE_TREASURE_CHEST : "DailyTreasureChest_loot";
		TreasureChestController tcc = LootTableManager.Instance.SpawnTreasureChestAt(lootTableId, position, transform.position);
		if (tcc == null)
		{
			return;
		}
		
		// For the FTUE chest, reduce the rewards by what the player already holds
		if (lootTableId == FTUE_TREASURE_CHEST)
		{
            SVInventory playerCurrency = SVPlayer.Instance.GetInventory("currency");
            string hardCurrencyName = GameProtoDatabase.GetHardCostCurrencyName();
			int hardCurrencyFtueIncentive = InventoryHelper.GetFlag("PNIncentiveOnInstallAmount");
			for (int i = 0; i < tcc.currencyIds.Count; i++)
			{
                // Example: a chest reward of 50 hard currency, an incentive of 20 and a holding of
                // 30 give 50 + 20 - 30 = 40. Other currencies subtract only the holding, and any
                // result below zero is raised to 0.
                if (tcc.currencyIds[i] == hardCurrencyName && hardCurrencyFtueIncentive > 0)
                {
                    //check if player already has some credits
                    tcc.currencyAmounts[i] = tcc.currencyAmounts[i] + hardCurrencyFtueIncentive - playerCurrency.GetCount(tcc.currencyIds[i]);
                }
                else
                {
                    tcc.currencyAmounts[i] = tcc.currencyAmounts[i] - playerCurrency.GetCount(tcc.currencyIds[i]); 
                }
                
                if (tcc.currencyAmounts[i] < 0)
                {
                    tcc.currencyAmounts[i] = 0;
                }
			}
		}

		// Opening this chest starts the next wait.
		tcc.TreasureChestOpened += new System.Action(TreasureChestOpenCallback);
		tcc.WaitTime = -1f;

		UpdateLocalNotification();
	}


	void TreasureChestOpenCallback()
	{
		_timestamp = SVTime.CurrentUnix();
		_spawned = false;
		if (_isFTUE)
		{
			// Zeroing the flag makes the incentive branch in SpawnTreasureChest stop adding
			// anything.
			InventoryHelper.SetFlag("PNIncentiveOnInstallAmount", 0);
		}
		UpdateLocalNotification();
		SVGameManager.RequestSaveUserBlob();
	}

	void UpdateLocalNotification()
	{
		long curTimestamp = SVTime.CurrentUnix();
		long timestampWithWait = _timestamp + waitTime;
		// Once the wait is over, any pending notification is removed rather than scheduled for a
		// time already past.
		if (curTimestamp >= timestampWithWait)
		{
			LocalNotificationManager.Instance.RemoveLocalNotification(LOCAL_NOTIF_UNIQUE_ID);
			return;
		}

		string localText = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("App", "daily_treasure_ready");

		// Scheduled for the end of the wait; the same id is used here and in the removal above.
		LocalNotif notif = new LocalNotif(LOCAL_NOTIF_UNIQUE_ID, 4, localText, (long)(_timestamp + waitTime), "timer_reward", "treasure_chest");
			
		LocalNotificationManager.Instance.SetLocalNotification(notif);
	}
}
