/*
 * Turns incoming prize box currency into queued boxes, shows a dialog for each, and grants the
 * loot when that dialog closes. Positive currency changes and the loot-tables-generated event feed
 * CreatePrizeBox. It builds PrizeBoxV2Info entries and either stacks each into an unopened queued
 * box of the same group or appends it to the queue. _queuedPrizeInventory mirrors the summed loot
 * of the queued boxes so pending counts can be queried, and each method that changes it requests a
 * user blob save. The queue is saved to and restored from the user blob, and restored boxes get
 * their dialogs queued again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrizeBoxV2Manager : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>
	/// Set in Awake; the static helpers return 0 or false while it is null.
	/// </summary>
	public static PrizeBoxV2Manager Instance;

	/// <summary>
	/// A box stays in this list until GrantPrizes removes it, including after its dialog has
	/// opened.
	/// </summary>
	private List<PrizeBoxV2Info> _queuedPrizeBoxes;
	private Dictionary<string, int> _queuedPrizeInventory;
	/// <summary>
	/// Boxes with a dialog already pending, so QueueDialog never requests a second dialog for the
	/// same instance.
	/// </summary>
	private HashSet<PrizeBoxV2Info> _dialogQueuedBoxes = new HashSet<PrizeBoxV2Info>();
	private int uniqueDialogId = 0;
	public delegate void PrizeGrantedHandler(ProtoPrizeBox prizeBox, List<KeyValuePair<string, int>> prizes);
	public static event PrizeGrantedHandler PrizeGranted;
	public static void RaisePrizeGranted(ProtoPrizeBox prizeBox, List<KeyValuePair<string, int>> prizes) { if (PrizeGranted != null) { PrizeGranted(prizeBox, prizes); } }
	public List<PrizeBoxV2Info> QueuedPrizeBoxes { get { return _queuedPrizeBoxes; } }
	public Dictionary<string,int> QueuedPrizeInventory { get { return _queuedPrizeInventory; } }
	
	private string UniqueDialogId()
	{
		// Pre-increment means the first id returned is "1".
		uniqueDialogId++;
		return uniqueDialogId.ToString();
	}

	private bool _pauseDialogs;
	public bool PauseDialogs
	{
		get
		{
			return _pauseDialogs;
		}
		set
		{
			// Only a true-to-false transition replays dialogs; setting the same value again does
			// nothing extra.
			bool originalValue = _pauseDialogs;
			_pauseDialogs = value;
			
			// unpausing, so queue any queued dialogs
			if (originalValue && !_pauseDialogs)
			{
				// Iterates a copy because a dialog that closes at once calls GrantPrizes, which
				// removes the box from _queuedPrizeBoxes during the loop.
				foreach (PrizeBoxV2Info queuedPB in new List<PrizeBoxV2Info>(_queuedPrizeBoxes))
				{
					if (queuedPB == null || queuedPB.PrizeBox == null)
					{
						continue;
					}
					QueueDialog(queuedPB);
				}
			}
		}
	}

    public void Awake()
    {
        Instance = this;
        SVEngineNotifications.ResourceChanged += OnResourceChanged;
		LootTableManager.LootTablesGenerated += OnLootTablesGenerated;
        _queuedPrizeBoxes = new List<PrizeBoxV2Info>();
        _queuedPrizeInventory = new Dictionary<string, int>();
		// Registered after the lists are created, so the save and restore callbacks find them in
		// place.
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
    }

    public void OnDestroy()
    {
        SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		LootTableManager.LootTablesGenerated -= OnLootTablesGenerated;
    }

	public static bool IsAnyPrizeBoxQueuedOrOpen()
	{
		// Opened boxes also count, since a box leaves the queue only when its prizes are granted.
		return (Instance != null && Instance.QueuedPrizeBoxes != null && Instance.QueuedPrizeBoxes.Count > 0);
	}

	public static int GetPrizeBoxInventoryCount(string itemId)
	{
		if (Instance == null || Instance.QueuedPrizeInventory == null)
		{
			return 0;
		}
		if (Instance.QueuedPrizeInventory.ContainsKey(itemId))
		{
			return Instance.QueuedPrizeInventory[itemId];
		}
		return 0;
	}

	private void ClearAndUpdatePrizeInventory()
	{
		if (_queuedPrizeInventory == null)
		{
			_queuedPrizeInventory = new Dictionary<string, int>();
		}
		// Rebuilt from scratch so the counts match exactly the boxes now queued, including those
		// added by restore.
		_queuedPrizeInventory.Clear();

		foreach (PrizeBoxV2Info info in _queuedPrizeBoxes)
		{
			_queuedPrizeInventory.AddWith(info.Prizes);
		}
		SVGameManager.RequestSaveUserBlob();
	}

	private void AddToPrizeInventory(PrizeBoxV2Info info)
	{
		if (_queuedPrizeInventory == null)
		{
			_queuedPrizeInventory = new Dictionary<string, int>();
		}

		// For a stacked box the new info's prizes are still added here, because StackPrizes
		// appended them to the queued box's list.
		_queuedPrizeInventory.AddWith(info.Prizes);
		SVGameManager.RequestSaveUserBlob();
	}

	private void RemoveFromPrizeInventory(PrizeBoxV2Info info)
	{
		if (_queuedPrizeInventory == null)
		{
			_queuedPrizeInventory = new Dictionary<string, int>();
		}

		foreach (KeyValuePair<string, int> itemCount in info.Prizes)
		{
			if (_queuedPrizeInventory.ContainsKey(itemCount.Key))
			{
				// If 5 are pending and 2 are granted, 3 remain; reaching 0 or below removes the
				// key, so GetPrizeBoxInventoryCount reads it as 0.
				int newTotal = _queuedPrizeInventory[itemCount.Key] - itemCount.Value;
				if (newTotal > 0)
				{
					_queuedPrizeInventory[itemCount.Key] = newTotal;
				}
				else
				{
					_queuedPrizeInventory.Remove(itemCount.Key);
				}
			}
		}
		SVGameManager.RequestSaveUserBlob();
	}

	private void AddPrizeBoxToQueue(string itemOrPrizeId)
	{
		if (string.IsNullOrEmpty(itemOrPrizeId)) return;

		ProtoData proto = SVProtoDatabase.GetDataByID(itemOrPrizeId);
		if (proto == null) return;

		// Inventory items resolve through their prizeBoxId, prize box protos are used directly,
		// and any other proto type is ignored.
		if (proto is ProtoInventoryItem)
		{
			AddPrizeBoxToQueue(proto as ProtoInventoryItem);
		}
		else if (proto is ProtoPrizeBox)
		{
			AddPrizeBoxToQueue(proto as ProtoPrizeBox);
		}
	}

	private void AddPrizeBoxToQueue(ProtoInventoryItem item)
	{
		if (item == null || string.IsNullOrEmpty(item.prizeBoxId))
		{
			return;
		}

		ProtoPrizeBox prizeBox = SVProtoDatabase.GetDataByTypeAndId<ProtoPrizeBox>(item.prizeBoxId);
		AddPrizeBoxToQueue(prizeBox);
	}
	
	private void AddPrizeBoxToQueue(ProtoPrizeBox prizeBox)
	{
		if (prizeBox == null) return;

		PrizeBoxV2Info info = new PrizeBoxV2Info(prizeBox);

		AddPrizeBoxToQueue(info);
	}

	private bool AddPrizeBoxToQueue(PrizeBoxV2Info prizeBoxInfo)
	{
		if (prizeBoxInfo == null)
		{
			return false;
		}

		// Returns true when the box was merged into an existing one, which tells CreatePrizeBox
		// not to show a second dialog.
		bool alreadyStacked = AddOrStackPrizeBox(prizeBoxInfo);
		AddToPrizeInventory(prizeBoxInfo);
		return alreadyStacked;
	}

	private bool AddOrStackPrizeBox(PrizeBoxV2Info prizeBoxInfo)
	{
		bool stackedBoxes = false;
		
		// Boxes with no groupId never stack and always get their own queue entry.
		if (prizeBoxInfo.PrizeBox != null && !string.IsNullOrEmpty(prizeBoxInfo.PrizeBox.groupId))
		{
			foreach (PrizeBoxV2Info curPB in _queuedPrizeBoxes)
			{
				if (curPB.IsOpen)
				{
					continue;
				}
				// Only the first unopened queued box with the same non-empty group takes the loot;
				// open boxes are skipped.
				if (!string.IsNullOrEmpty(curPB.PrizeBox.groupId) && curPB.PrizeBox.groupId == prizeBoxInfo.PrizeBox.groupId)
				{
					curPB.StackPrizes(prizeBoxInfo.Prizes);
					stackedBoxes = true;
					break;
				}
			}
		}
		
		if (!stackedBoxes)
		{
			_queuedPrizeBoxes.Add(prizeBoxInfo);
		}

		return stackedBoxes;
	}
	
    private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        // Only gains in the currency inventory create boxes; a delta of 3 creates three boxes.
        if (inventoryName != "currency" || delta <= 0) return;

		CreatePrizeBox(itemName, delta);
    }

	private void OnLootTablesGenerated()
	{
		// go through all currencies that dynamic prizebox items and check for
		// ones that consume an item (this will create prizebox loot for the player
		// that have items that were received on game load)
		List<string> currencyNames = InventoryHelper.Currency.GetAllItems();
		foreach (string currencyName in currencyNames)
		{
			ProtoInventoryItem currencyPUP = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(currencyName);
			if (currencyPUP == null || string.IsNullOrEmpty(currencyPUP.prizeBoxId))
			{
				continue;
			}
			
			ProtoPrizeBox protoPrizeBox = SVProtoDatabase.GetDataByTypeAndId<ProtoPrizeBox>(currencyPUP.prizeBoxId);
			if (protoPrizeBox == null)
			{
				SVDebugLog.SplunkLogError("PrizeBoxV2Manager.OnLootTablesGenerated itemName=" + currencyName + " prizeBoxId=" + currencyPUP.prizeBoxId + " DATA NOT FOUND");
				continue;
			}

			// Only consume-item boxes are created here, converting the whole held count;
			// CreatePrizeBox removes one unit per box it makes.
			if (protoPrizeBox.consumeItem)
			{
				int count = InventoryHelper.Currency.GetCount(currencyName);
				CreatePrizeBox(currencyName, count);
			}
		}
	}

	private void CreatePrizeBox(string itemName, int count)
	{
		// make sure this is a prize box or supports all of its prizes, format 2 prize box item
		ProtoInventoryItem itemPUP = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
		// Items without a V2 prize box are ignored.
		if (itemPUP == null || !PrizeBoxUtilities.IsPrizeBoxV2(itemPUP))
		{
			return;
		}

		ProtoPrizeBox prizeBox = SVProtoDatabase.GetDataByTypeAndId<ProtoPrizeBox>(itemPUP.prizeBoxId);
		if (prizeBox == null)
		{
			return;
		}
		
		// With count 3, a groupId, and no unopened box of that group queued, the first box is
		// queued with a dialog. If it is not yet open, the next two stack into it, giving one
		// dialog and StackCount 3.
		for (int i = 0; i < count; i++)
		{
			PrizeBoxV2Info info = new PrizeBoxV2Info(prizeBox);

			// stacked prize boxes don't show dialogs, but the loot is still added to our prize box inventory
			bool alreadyStacked = AddPrizeBoxToQueue(info);

			// if the prize box stacked, a dialog will be shown soon for the prize box its stacked to
			// so don't show another dialog
			if (!alreadyStacked && !_pauseDialogs)
			{
				// While paused, the box stays queued, and its dialog is requested when
				// PauseDialogs goes back to false.
				QueueDialog(info);
			}

			if (prizeBox.consumeItem)
			{
				InventoryHelper.Currency.Remove(itemName, 1, "PrizeBoxV2Manager.OnResourceChanged created prizes, consumed item");
			}
		}
	}

	private void QueueDialog(PrizeBoxV2Info prizeBox)
	{
		// HashSet.Add returns false for a box already awaiting a dialog, which makes a repeat
		// call, such as restore followed by unpause, a no-op.
		if (prizeBox == null || prizeBox.PrizeBox == null || !_dialogQueuedBoxes.Add(prizeBox))
		{
			return;
		}
		
		// The close callback clears the pending mark first, then grants the loot and removes the
		// box from the queue.
		QueueOrOpenDialog(prizeBox, () => {
			_dialogQueuedBoxes.Remove(prizeBox);
			GrantPrizes(prizeBox);
		});
	}

	private void QueueOrOpenDialog(PrizeBoxV2Info prizeBox, Action OnDialogClose)
	{
		SVDialog prefab = SVUIManager.Instance.GetCustomDialogPrefab(prizeBox.PrizeBox.prizeBoxDialogPrefab);
		// With no dialog prefab, the close callback runs at once, so the prizes are granted with
		// no UI.
		if (prefab == null)
		{
			OnDialogClose();
			return;
		}

		bool compatibleDialogOpen = false;
		List<SVDialog> currentDialogs = SVUIManager.Instance.GetOpenDialogsAsList();
		if (currentDialogs != null && currentDialogs.Count > 0)
		{
			// get last opened dialog
			SVDialog currentDialog = currentDialogs[currentDialogs.Count - 1];
			PrizeBoxV2BaseDialog currentPBD = currentDialog.GetComponent<PrizeBoxV2BaseDialog>();
			IRewardsDialog currentRD = currentDialog.GetComponent<IRewardsDialog>();
			// A prize box or rewards dialog on top sends this box through the UI queue instead of
			// opening it over that dialog.
			if (currentPBD != null || currentRD != null)
			{
				compatibleDialogOpen = true;
			}
		}

		// Opens directly only when no compatible dialog is on top and the proto asks for immediate
		// display; otherwise the UI manager's queue decides when.
		if (!compatibleDialogOpen && prizeBox.PrizeBox.showDialogImmediately)
		{
			GameObject newDialog = SVUIManager.Instance.OpenDialog(prefab);
			// this != null uses Unity's destroyed-object check, so a manager destroyed during
			// OpenDialog takes the else branch and runs the callback.
			if (this != null && newDialog != null)
			{
				PrizeBoxV2BaseDialog dialog = newDialog.GetComponent<PrizeBoxV2BaseDialog>();
				if (dialog != null)
				{
					dialog.Setup(prizeBox, OnDialogClose);
				}
				else
				{
					// A dialog with neither component cannot report closing, so the callback runs
					// immediately.
					IRewardsDialog rewardsDialog = newDialog.GetComponent<IRewardsDialog>();
					if (rewardsDialog != null)
					{
						rewardsDialog.SetRewards(prizeBox.PrizeBox.icon, prizeBox.PrizeBox.visual3D, prizeBox.Prizes, OnDialogClose);
					}
					else
					{
						OnDialogClose.Invoke();
					}
				}
			}
			else
			{
				OnDialogClose();
			}
		}
		else
		{
			SVUIManager.Instance.QueueOrOpenDialog(prefab, true, (GameObject obj, object data) => {
				if (this != null && obj != null)
				{
					PrizeBoxV2BaseDialog dialog = obj.GetComponent<PrizeBoxV2BaseDialog>();
					if (dialog != null)
					{
						dialog.Setup(prizeBox, OnDialogClose);
					}
					else
					{
						IRewardsDialog rewardsDialog = obj.GetComponent<IRewardsDialog>();
						if (rewardsDialog != null)
						{
							rewardsDialog.SetRewards(prizeBox.PrizeBox.icon, prizeBox.PrizeBox.visual3D, prizeBox.Prizes, OnDialogClose);
						}
						else
						{
							OnDialogClose.Invoke();
						}
					}
				}
				else
				{
					OnDialogClose.Invoke();
				}
			});
		}
	}

	public void GrantPrizes(PrizeBoxV2Info info)
	{
		if (info == null)
		{
			return;
		}

		foreach (KeyValuePair<string, int> itemCount in info.Prizes)
		{
			InventoryHelper.Currency.Add(itemCount.Key, itemCount.Value, "prizeBoxV2", true, null, true);
		}

		// Listeners receive the prizes before the box leaves the queue and the pending counts
		// drop.
		RaisePrizeGranted(info.PrizeBox, info.Prizes);
		
		if (_queuedPrizeBoxes.Contains(info))
		{
			_queuedPrizeBoxes.Remove(info);
		}
		// Runs after removal from the queue; it lowers the pending counts and requests a save.
		RemoveFromPrizeInventory(info);
	}
	
	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary ret = new BlobSaveDictionary();
		BlobSaveList prizeBoxes = new BlobSaveList();
		// With no queue, the result has no "prizeBoxes" key at all.
		if (_queuedPrizeBoxes == null) return ret;
		
		foreach (PrizeBoxV2Info info in _queuedPrizeBoxes)
		{
			prizeBoxes.Add(info.GetBlobSaveData());
		}
		
		ret.Add("prizeBoxes", prizeBoxes);
		return ret;
	}
	
	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		if (_queuedPrizeBoxes == null)
		{
			_queuedPrizeBoxes = new List<PrizeBoxV2Info>();
		}
		List<Dictionary<string, object>> prizeboxs = WellezoUtil.GetList(dict, "prizeBoxes");
		foreach (Dictionary<string, object> pb in prizeboxs)
		{
			PrizeBoxV2Info info = PrizeBoxV2Info.RestoreFromBlob(pb);
			// Entries RestoreFromBlob could not rebuild are dropped on load, as are boxes whose
			// proto sets ignoreBlobSave.
			if (info == null || info.PrizeBox == null || info.PrizeBox.ignoreBlobSave)
			{
				continue;
			}
			// Restored boxes are appended directly without group stacking, and each gets its
			// dialog queued.
			_queuedPrizeBoxes.Add(info);
			QueueDialog(info);
		}
		// Counts are rebuilt once from the whole queue after all boxes are loaded.
		ClearAndUpdatePrizeInventory();
	}
}
