/*
 * Models one cruise visitor order slot: the claimed market order it holds, its visitor art and
 * dialog keys, and any trash cooldown. State is worked out on every read from the order, the
 * cooldown time and the unlocked slot count. SetData fills or clears the order fields.
 * RestoreFromBlobData loads only the order id, cooldown and request key, and RestoreOrder then
 * looks that id up and passes the result to SetData. Completing, trashing and skipping cooldown go
 * through CruiseShipManager and, on success, remove the gameboard visitor and clear the slot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Wellezo.Zdk;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.MarketV2Entity;

public class VisitorSlotModel : IUserBlobCallbacksSimple
{
	public enum VisitorSlotState
	{
		ACTIVE,
		EMPTY,
		COOLDOWN,
		LOCKED
	}

	public VisitorSlotModel(int index)
	{
		Index = index;
	}

	// C#'s fantastic "property" facility can take some getting used to if you're used
	// to other popular languages.  The gist of it - if it *looks* like a variable here,
	// it is (isn't  a "getter" or "setter").  The payload is the extra:  { get; set; }
	// See: https://msdn.microsoft.com/en-us/library/bb384054.aspx if interested
	public bool WasRecentlyBuyable { get; set; }
	public VisitorSpawnController VisitorController { get; private set; }
	public VisitorSpawnNode SpawnNode { get; private set; }
	public ProtoCruiseShipVisitor VisitorData { get; private set; }
	public string MarketId { get; private set; }
	public MarketV2EntityCruiseShipOrder MarketEntity { get; private set; }
	public Order Order { get; private set; }
	public GameObject VisitorPrefab { get; private set; }
	public GameObject VisitorVisual { get; private set; }
	public GameObject VisitorHeadVisual { get; private set; }
	public int Index { get; private set; }
	public long CooldownEndTimestamp { get; private set; }
	public string RequestTextKey { get; private set; }
	public string RewardTextKey { get; private set; }

	/// <summary>
	/// Checked in priority order: a claimed order wins over cooldown, and cooldown wins over the
	/// slot count. With 3 available slots and no order or cooldown, Index 2 is EMPTY and Index 3 is
	/// LOCKED.
	/// </summary>
	public VisitorSlotState State
	{
		get
		{
			if (Order != null && MarketEntity != null && MarketEntity.IsClaimed())
			{
				return VisitorSlotState.ACTIVE;
			}
			if (CooldownEndTimestamp > SVTime.CurrentUnix())
			{
				return VisitorSlotState.COOLDOWN;
			}
			if (Index < CruiseShipManager.Instance.NumAvailableOrderSlots)
			{
				return VisitorSlotState.EMPTY;
			}
			return VisitorSlotState.LOCKED;
		}
	}

	/// <summary>
	/// A null or unclaimed entity clears the order fields; a claimed one loads visitor data and
	/// assets from the current cruise theme.
	/// </summary>
	public void SetData(MarketV2EntityCruiseShipOrder marketEntity)
	{
		if (marketEntity == null || !marketEntity.IsClaimed())
		{
			VisitorController = null;
			VisitorPrefab = null;
			VisitorVisual = null;
			VisitorHeadVisual = null;
			MarketEntity = null;
			Order = null;
			MarketId = null;
			RequestTextKey = null;
		}
		else
		{
			// we will hard-clamp the value here to the number of visitors in our list, to prevent server returning garbage value and causing invalid index
			int id = marketEntity.GetVisitorId(); ;
			List<ProtoCruiseShipVisitor> visitors = CruiseShipManager.Instance.MyContext.CurrentCruise.ThemeData.visitors;
			// Clamp example: id 9 with 4 visitors becomes 3, and a negative id becomes 0.
			id = Mathf.Clamp(id , 0, visitors.Count - 1);

			VisitorData = visitors[id];
			VisitorController = VisitorSpawnController.Instance;
			VisitorPrefab = SVAssetManager.Load<GameObject>(VisitorData.visitorPrefab);
			VisitorVisual = SVAssetManager.Load<GameObject>(VisitorData.visitorVisual);
			VisitorHeadVisual = SVAssetManager.Load<GameObject>(VisitorData.visitorHeadVisual);
			MarketEntity = marketEntity;
			MarketId = marketEntity.GetOrderId();
			Order = marketEntity.ImplicitOrder;

			int requestDialogIndex = UnityEngine.Random.Range(0, (VisitorData.requestDialogKeys.Length - 1));
			int rewardDialogIndex = UnityEngine.Random.Range(0, (VisitorData.rewardDialogKeys.Length - 1));
			// A request key restored from the blob is kept, so a reload shows the same request
			// line; the reward key is drawn anew on each call.
			if (RequestTextKey.IsNullOrEmpty())
			{
				RequestTextKey = VisitorData.requestDialogKeys[requestDialogIndex];
			}
			RewardTextKey = VisitorData.rewardDialogKeys[rewardDialogIndex];
		}
	}

	public void SetNode(VisitorSpawnNode node)
	{
		SpawnNode = node;
	}

	public void RestoreOrder()
	{
		// MarketId here normally comes from RestoreFromBlobData, so call this after it.
		if (MarketId.IsNotNullOrEmpty())
		{
			MarketV2EntityCruiseShipOrder marketEntity = AllianceMarketV2Manager.Instance.GetEntity<MarketV2EntityCruiseShipOrder>(MarketV2EntityType.CruiseShipOrder, MarketId);
			if (marketEntity == null)
			{
				CruiseShipManager.Error("Could not restore " + MarketId);
			}
			else if (marketEntity.IsClaimed())
			{
				CruiseShipManager.Log("Successfully restored " + MarketId);
			}
			else
			{
				// An order that is no longer claimed is dropped, so SetData clears the slot
				// instead of keeping stale data.
				marketEntity = null;
				CruiseShipManager.Error("Cannot restore {0}, no longer in claimed state", MarketId);
			}
			SetData(marketEntity);
		}
		else
		{
			CruiseShipManager.Log("No data to restore in slot " + Index);
			SetData(null);
		}
	}

	// This is capitalized because first letter lowercase "trash" bugs me.
	public void TrashOrder(Action<bool> callback = null)
	{
		// Requires MarketEntity to be set. The id is captured before the async call because
		// SetData(null) clears the slot before the log line runs.
		string marketId = MarketEntity.GetOrderId();
		CruiseShipManager.Instance.Trash(marketId, delegate(bool success)
		{
			// Success in this case means either the order is no longer available in the marketplace, or it was successfully trashed.
			if (success)
			{
				VisitorController.RemoveVisitorAtNode(SpawnNode);
				SpawnNode = null;
				SetData(null);
				// The cooldown starts when the trash succeeds, e.g. now plus 60 if
				// trashCooldownSeconds is 60; State reports COOLDOWN until then.
				CooldownEndTimestamp = SVTime.CurrentUnix() + CruiseShipManager.Instance.MyContext.MyData.trashCooldownSeconds;

				CruiseShipManager.Log("Trashed visitor {0}", marketId);
			}
			if (callback != null)
			{
				callback(success);
			}
		});
	}

	public void CompleteOrder(Action<bool> callback)
	{
		if (MarketEntity != null)
		{
			string marketId = MarketEntity.GetOrderId();
			CruiseShipManager.Instance.CompleteOrder(marketId, (bool success) =>
			{
				// The caller's callback runs before the slot is cleared, so it still sees the
				// order data; the tutorial variant below clears first.
				if (callback != null)
				{
					callback(success);
				}

				if (success)
				{
					VisitorController.RemoveVisitorAtNode(SpawnNode);
					SpawnNode = null;
					SetData(null);

					CruiseShipManager.Log("Fulfilled visitor {0}", marketId);
				}
			});
		}
	}

	// Special version of CompleteOrder used for tutorial visitors.
	public void CompleteOrder_FTUE(Action callback)
	{
		if (MarketEntity != null)
		{
			string marketId = MarketEntity.GetOrderId();
			CruiseShipManager.Instance.CompleteOrder_FTUE(marketId, MarketEntity, MarketEntity.HappinessAmount, () =>
			{
				VisitorController.RemoveVisitorAtNode(SpawnNode);
				SpawnNode = null;
				SetData(null);

				if (callback != null)
				{
					callback();
				}

				CruiseShipManager.Log("Fulfilled visitor {0}", marketId);
			});
		}
	}

	public bool CanCompleteOrder()
	{
		if (Order == null)
		{
			return false;
		}

		return Order.CanComplete();
	}

	public List<ProtoInventoryItem> GetInCompleteTaskItems()
	{
		List<ProtoInventoryItem> result = new List<ProtoInventoryItem>(0);

		if (Order == null)
		{
			return result;
		}

		// this is the best way to do this, even though slightly convoluted
		// this leverages what we already have built in the vog
		foreach (OrderTask task in Order.Tasks)
		{
			// An item counts as incomplete when the inventory holds fewer than the task needs,
			// e.g. 2 held of 5 required.
			int currentItems = InventoryHelper.Currency.GetCount(task.ItemId);
			if (currentItems < task.Quantity)
			{
				ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(task.ItemId);
				if (item != null)
				{
					result.Add(item);
				}
				else
				{
					CruiseShipManager.Error("Null item in order " + task.ItemId);
				}
			}
		}

		return result;
	}

	public KeyValuePair<string, int> GetBuythroughCost()
	{
		if (Order != null)
		{
			string costCurr = GameProtoDatabase.GetHardCostCurrencyName();
			Dictionary<string, int> missingTasks = Order.GetTaskMissingItemsDictionary();

			int curCost = 0;
			foreach (KeyValuePair<string, int> kvp in missingTasks)
			{
				// Each missing item id and its missing quantity are priced by ItemManager and
				// added to the total.
				curCost += ItemManager.Instance.GetItemCost(kvp.Key, kvp.Value);

			}
			return new KeyValuePair<string, int>(costCurr, curCost);
		}

		// With no order, the default pair has a null currency and zero cost.
		return new KeyValuePair<string, int>();
	}

	private string GetLocKeyFromArray(string[] keys)
	{
		int index = UnityEngine.Random.Range(0, keys.Length);
		return keys[index];
	}

	public KeyValuePair<string, Dictionary<string, int>> GetClaimedOrder()
	{
		Dictionary<string, int> tasksAndRewards = new Dictionary<string, int>();
		// Tasks and rewards share one dictionary keyed by item id, and the first entry for an id
		// wins, so a reward with a task's id is left out.
		foreach (OrderTask task in Tasks)
		{
			if (!tasksAndRewards.ContainsKey(task.ItemId))
			{
				tasksAndRewards.Add(task.ItemId, task.Quantity);
			}
		}

		foreach (ItemReward reward in Rewards)
		{
			if (!tasksAndRewards.ContainsKey(reward.ItemId))
			{
				tasksAndRewards.Add(reward.ItemId, reward.Quantity);
			}
		}

		return new KeyValuePair<string, Dictionary<string, int>>(MarketId, tasksAndRewards);
	}

	public List<ItemReward> Rewards
	{
		get
		{
			if (Order != null)
			{
				return Order.Rewards;
			}
			// A new empty list on each read when there is no order, so callers can iterate without
			// a null check.
			return new List<ItemReward>(0);
		}
	}

	public int HappinessReward
	{
		get
		{
			if (Order != null)
			{
				foreach (ItemReward reward in Order.Rewards)
				{
					// Only the first reward with this id counts.
					if (reward.ItemId == "happiness")
					{
						return reward.Quantity;
					}
				}
			}
			return 0;
		}
	}

	public List<OrderTask> Tasks
	{
		get
		{
			if (Order != null)
			{
				return Order.Tasks;
			}
			return new List<OrderTask>(0);
		}
	}

	public void PanToVisitor(bool openDialog = false)
	{
		// Needs both a claimed order and a placed node, because the pan targets the node's
		// position.
		if (MarketEntity == null || SpawnNode == null)
		{
			CruiseShipManager.Error("Cannot pan to visitor if there isn't one.");
			return;
		}

		GameActionUtils.PanCameraUninterrupted(SpawnNode.gameObject.transform.position, 10, () =>
		{
			// if bool is true, we want to "answer" the request now that we are focused, new design requested by live ops
			if (openDialog)
			{
				OpenVisitorDialog();
			}
		});
	}

	public void OpenVisitorDialog()
	{
		// A slot that is no longer active has its leftover gameboard visitor removed and its data
		// cleared, and no dialog opens.
		if (State != VisitorSlotState.ACTIVE)
		{
			if (SpawnNode != null)
			{
				SpawnNode.RemoveVisitor();
				SpawnNode = null;
			}
			SetData(null);
		}
		else
		{
			// Recreates the visitor if its node has lost the gameboard object.
			if (SpawnNode != null && SpawnNode.Visitor == null)
			{
				SpawnNode.CreateVisitor(this);
			}

			SVUIManager.Instance.CloseAllDialogs();
			VisitorRequestViewModel vrvm = SVUIManager.Instance.OpenCustomDialog<VisitorRequestViewModel>();
			if (vrvm != null)
			{
				vrvm.Initialize(null, this);
			}
		}
	}

	public void SkipCooldown()
	{
		// Zero or below means no cooldown was set or it was already skipped.
		if (CooldownEndTimestamp <= 0)
		{
			return;
		}

		int secondsRemaining = (int)SVTime.SecondsUntil(CooldownEndTimestamp);
		int cost = SVFastFinish.GetFastFinishCost(secondsRemaining);
		// A free skip clears the cooldown at once; otherwise it is cleared only in the purchase
		// success callback, which also tracks the spend.
		if (cost == 0)
		{
			CooldownEndTimestamp = 0;
		}
		else
		{
		InventoryHelper.BuyFlow(GameProtoDatabase.GetHardCostCurrencyName(), cost, InventoryHelper.Currency, delegate()
			{
				CooldownEndTimestamp = 0;
				StatManager.Instance.TrackEconomy(cost, (string)SVProtoDatabase.GetSetting("HardCostCurrency"), "outflow", "skip_order", "cruise_visitor_invite");
			}, "SkipVisitorCooldown", CruiseShipManager.Instance.MyContext.CurrentCruise.Id);
		}
	}

	public void BuySlot()
	{
		CruiseShipManager.Instance.MyContext.BuySlot();
	}

    /// <summary>
    /// Only the order id, cooldown end and request key persist; RestoreOrder rebuilds the rest.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
	{
		return new BlobSaveDictionary()
		{
			{ "id", MarketId },
			{ "ts", CooldownEndTimestamp },
			{ "rqstk", RequestTextKey },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		MarketId = membersAndValues.GetOrDefault<string>("id", null);
		CooldownEndTimestamp = membersAndValues.GetOrDefault<long>("ts", CooldownEndTimestamp);
		// A missing cooldown keeps the current value, and a missing request key becomes empty so
		// SetData picks a new one.
		RequestTextKey = membersAndValues.GetOrDefault<string>("rqstk", string.Empty);
	}
	
	/// <summary>
	/// Swaps only the visitor data and art to the clamped theme entry and leaves the order
	/// untouched.
	/// </summary>
	public void DEBUG_UPDATE_VISUALS(int id)
	{
		List<ProtoCruiseShipVisitor> visitors = CruiseShipManager.Instance.MyContext.CurrentCruise.ThemeData.visitors;
		id = Mathf.Clamp(id, 0, visitors.Count - 1);

		VisitorData = visitors[id];
		VisitorPrefab = SVAssetManager.Load<GameObject>(VisitorData.visitorPrefab);
		VisitorVisual = SVAssetManager.Load<GameObject>(VisitorData.visitorVisual);
		VisitorHeadVisual = SVAssetManager.Load<GameObject>(VisitorData.visitorHeadVisual);
	}
}
