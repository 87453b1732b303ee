using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.MarketV2Entity;
using Solid.State;

/// <summary>
/// The player's side of the cruise the co-op is on: the cruise, the visitor slots that hold the
/// orders the player claimed, and the player's order counts and flags. Saved with the player's
/// data by the cruise ship manager.
/// </summary>
public class CruiseShipContext : IUserBlobCallbacksSimple
{
	public static event Action<VisitorSlotModel> SlotAssigned;
	public static event Action<int> SlotBought;
	public static event Action OnExcursionReset;

	public SolidMachine<CruiseShipTrigger> Machine;

	public CruiseShip CurrentCruise { get; set; }
	public CruiseShip LastCruise { get; set; }

	public List<VisitorSlotModel> Slots { get; private set; }
	public List<VisitorSlotModel> FtueSlots { get; private set; }

	public int OrdersFulfilledThisExcursion { get; private set; }
	public int OrdersClaimedThisExcursion { get; private set; }
	public bool ExcursionStartViewed { get; private set; }
	public List<CruiseShipOrderModel> ExcursionOrderHistory { get; private set; }
	public int TotalOrdersFulfilled { get; private set; }
	public int NumBoughtSlots { get; private set; }
	public bool PersonalGoalUnlockViewed { get; private set; }
	public int LastViewedExcursionIndex { get; private set; }

	public CruiseShipContext()
	{
		Slots = new List<VisitorSlotModel>();
		ExcursionOrderHistory = new List<CruiseShipOrderModel>();
		FtueSlots = new List<VisitorSlotModel> { new VisitorSlotModel(0) };
		LastViewedExcursionIndex = CruiseShipActiveState.DEFAULT_INDEX;
	}

	public ProtoCruiseShip MyData
	{
		get { return CurrentCruise != null ? CurrentCruise.Data : null; }
	}

	/// <summary>
	/// Orders the player must fill over the cruise to earn the co-op's rewards.
	/// </summary>
	public int MinOrdersRequired
	{
		get { return MyData != null ? MyData.personalGoal : 0; }
	}

	public bool MinOrdersRequirementMet
	{
		get { return TotalOrdersFulfilled >= MinOrdersRequired; }
	}

	public List<Legacy.Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData> PlayerStats
	{
		get { return CurrentCruise != null ? CurrentCruise.AllTopContributors : null; }
	}

	/// <summary>
	/// Builds the visitor slots of a cruise: its maximum number, of which the bought and starting
	/// ones are open.
	/// </summary>
	public void SetupSlots()
	{
		int count = MyData != null ? MyData.maxNumOrderSlots : 0;
		while (Slots.Count < count)
		{
			Slots.Add(new VisitorSlotModel(Slots.Count));
		}
	}

	public int NumAvailableOrderSlots
	{
		get
		{
			if (MyData == null)
			{
				return 0;
			}
			return Math.Min(MyData.maxNumOrderSlots, MyData.startNumOrderSlots + NumBoughtSlots);
		}
	}

	/// <summary>
	/// The gem price of opening the next slot.
	/// </summary>
	public int SlotCost
	{
		get { return MyData != null && MyData.slotGemCostExpression != null ? (int)MyData.slotGemCostExpression.EvaluateOrDefault() : 0; }
	}

	public void AssignToSlot(VisitorSlotModel slot, MarketV2EntityCruiseShipOrder order)
	{
		slot.SetData(order);
		// The order's visitor comes ashore at the dock's arrival spot.
		if (VisitorSpawnController.Instance != null && slot.SpawnNode == null)
		{
			VisitorSpawnController.Instance.SpawnVisitor(slot);
		}
		OrdersClaimedThisExcursion++;
		if (SlotAssigned != null)
		{
			SlotAssigned(slot);
		}
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Opens the next locked slot for the gem price that the cruise's expression gives.
	/// </summary>
	public void BuySlot()
	{
		if (MyData == null || NumAvailableOrderSlots >= MyData.maxNumOrderSlots)
		{
			return;
		}
		int cost = SlotCost;
		InventoryHelper.BuyFlow(GameProtoDatabase.GetHardCostCurrencyName(), cost, InventoryHelper.Currency, delegate
		{
			NumBoughtSlots++;
			SVGameManager.RequestSaveUserBlob();
			if (SlotBought != null)
			{
				SlotBought(NumAvailableOrderSlots);
			}
		}, "CruiseShipBuySlot", CurrentCruise.Id);
	}

	public void AddFulfilledOrder(CruiseShipOrderModel order)
	{
		if (order != null)
		{
			ExcursionOrderHistory.Add(order);
		}
		OrdersFulfilledThisExcursion++;
		TotalOrdersFulfilled++;
		SVGameManager.RequestSaveUserBlob();
	}

	public void SetExcursionStartViewedFlag()
	{
		ExcursionStartViewed = true;
		SVGameManager.RequestSaveUserBlob();
	}

	public void SetPersonalGoalUnlockedFlag()
	{
		PersonalGoalUnlockViewed = true;
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// The co-op members with claimed orders in the current excursion, each with their orders.
	/// </summary>
	public Dictionary<string, object> GetCurrentActiveClubMembers()
	{
		Dictionary<string, object> members = new Dictionary<string, object>();
		if (AllianceMarketV2Manager.Instance == null)
		{
			return members;
		}
		foreach (MarketV2EntityCruiseShipOrder order in AllianceMarketV2Manager.Instance.GetEntities<MarketV2EntityCruiseShipOrder>(MarketV2EntityType.CruiseShipOrder))
		{
			if (!order.IsClaimed())
			{
				continue;
			}
			string owner = order.GetOwnerId();
			object member;
			if (!members.TryGetValue(owner, out member))
			{
				member = new CruiseShipActiveMemberModel(owner);
				members.Add(owner, member);
			}
			((CruiseShipActiveMemberModel)member).Orders.Add(order);
		}
		return members;
	}

	/// <summary>
	/// The player has seen the excursion's cooldown: a new excursion starts their count again.
	/// </summary>
	public void MarkCooldownSeen()
	{
		LastViewedExcursionIndex = CruiseShipActiveState.COOLDOWN_SEEN_INDEX;
		OrdersFulfilledThisExcursion = 0;
		OrdersClaimedThisExcursion = 0;
		ExcursionStartViewed = false;
		ExcursionOrderHistory.Clear();
		foreach (VisitorSlotModel slot in Slots)
		{
			slot.SetData(null);
		}
		SVGameManager.RequestSaveUserBlob();
		if (OnExcursionReset != null)
		{
			OnExcursionReset();
		}
	}

	public void MarkExcursionViewed()
	{
		if (CurrentCruise != null)
		{
			LastViewedExcursionIndex = CurrentCruise.CurrentExcursionIndex;
		}
	}

	/// <summary>
	/// The cruise is over for the player: it becomes the last cruise and the player's counts,
	/// slots and flags start over for the next one.
	/// </summary>
	public void FinalizeContextForCruiseEnd()
	{
		if (CurrentCruise != null)
		{
			LastCruise = CurrentCruise;
		}
		CurrentCruise = null;
		Slots.Clear();
		ExcursionOrderHistory.Clear();
		OrdersFulfilledThisExcursion = 0;
		OrdersClaimedThisExcursion = 0;
		ExcursionStartViewed = false;
		TotalOrdersFulfilled = 0;
		NumBoughtSlots = 0;
		PersonalGoalUnlockViewed = false;
		LastViewedExcursionIndex = CruiseShipActiveState.DEFAULT_INDEX;
		SVGameManager.RequestSaveUserBlob();
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveList slots = new BlobSaveList();
		foreach (VisitorSlotModel slot in Slots)
		{
			slots.Add(slot.GetBlobDataToSave());
		}
		BlobSaveDictionary data = new BlobSaveDictionary();
		data.Add("slots", slots);
		BlobSaveList history = new BlobSaveList();
		foreach (CruiseShipOrderModel order in ExcursionOrderHistory)
		{
			history.Add(order.GetBlobDataToSave());
		}
		data.Add("history", history);
		data.Add("ocle", OrdersClaimedThisExcursion);
		data.Add("esv", ExcursionStartViewed);
		data.Add("ofte", OrdersFulfilledThisExcursion);
		data.Add("tof", TotalOrdersFulfilled);
		data.Add("bought", NumBoughtSlots);
		data.Add("pguv", PersonalGoalUnlockViewed);
		data.Add("lvei", LastViewedExcursionIndex);
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		if (membersAndValues == null)
		{
			return;
		}
		OrdersFulfilledThisExcursion = membersAndValues.GetOrDefault("ofte", 0);
		OrdersClaimedThisExcursion = membersAndValues.GetOrDefault("ocle", 0);
		ExcursionStartViewed = membersAndValues.GetOrDefault("esv", false);
		ExcursionOrderHistory.Clear();
		List<object> history = membersAndValues.GetOrDefault<List<object>>("history", null);
		if (history != null)
		{
			foreach (object saved in history)
			{
				Dictionary<string, object> orderData = saved as Dictionary<string, object>;
				if (orderData != null)
				{
					ExcursionOrderHistory.Add(new CruiseShipOrderModel(orderData));
				}
			}
		}
		TotalOrdersFulfilled = membersAndValues.GetOrDefault("tof", 0);
		NumBoughtSlots = membersAndValues.GetOrDefault("bought", 0);
		PersonalGoalUnlockViewed = membersAndValues.GetOrDefault("pguv", false);
		LastViewedExcursionIndex = membersAndValues.GetOrDefault("lvei", CruiseShipActiveState.DEFAULT_INDEX);
		Slots.Clear();
		List<object> slots = membersAndValues.GetOrDefault<List<object>>("slots", null);
		if (slots != null)
		{
			foreach (object saved in slots)
			{
				VisitorSlotModel slot = new VisitorSlotModel(Slots.Count);
				slot.RestoreFromBlobData(saved as Dictionary<string, object>);
				Slots.Add(slot);
			}
		}
	}
}
