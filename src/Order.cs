/*
 * Holds a fill-to-earn order: task items to hand in, base rewards, a boosted reward list derived
 * from them, a state of Active, Filled or Skipped, and skip-cooldown and rush end timestamps. The
 * boosted list is rebuilt by GenerateBoostedRewards in three cases: lazily through Rewards,
 * whenever OrderboardId is set, and through UpdateRewardBoosts. Inventory helpers compare each
 * task quantity with the player's current currency count. The string helpers write tasks as
 * "id:qty" joined by ';', while the static parsers read "id,qty" entries joined by ';'.
 */
using System;
using System.Collections.Generic;

public partial class Order
{
	/// <summary>
	/// Saved as its integer value, so reordering these members changes the meaning of stored
	/// orders.
	/// </summary>
	private enum OrderState
	{
		Active,
		Filled,
		Skipped,
	}

	private OrderState _state = OrderState.Active;

	private long _skipRefreshEndTimestamp;
	private long _rushedEndTimestamp;

	public readonly List<OrderTask> Tasks;
	private List<ItemReward> _rewards;
	private List<ItemReward> _boostedRewards;	//This is the processed rewards after being boosted, one should access these and not _rewards
	public readonly string SchemaId;

	protected string _orderboardId;
	private bool _isScripted;

	private const string PERSISTENCE_TASKS_KEY = "tasks";
	private const string PERSISTENCE_REWARDS_KEY = "rwds";
	private const string PERSISTENCE_SCHEMA_KEY = "schma";
	private const string PERSISTENCE_RECIPIENT_KEY = "rcpt";
	private const string PERSISTENCE_STATE_KEY = "state";
	private const string PERSISTENCE_SKIP_TIME_KEY = "skip";
	private const string PERSISTENCE_SCRIPTED_KEY = "scrp";
	private const string PERSISTENCE_RUSHED_TIME_KEY = "rush";

	private const string PERSISTENCE_ITEM_KEY = "id";
	private const string PERSISTENCE_QTY_KEY = "qty";

	public Order(List<OrderTask> tasks, List<ItemReward> rewards, string schemaId, int rushedTimeSeconds = 0)
	{
		Tasks = tasks;
		_rewards = rewards;
		SchemaId = schemaId;
		OrderRecipientId = null;
		// A value of 0 means not rushed. For example, 600 seconds at unix time 1000 gives an end
		// timestamp of 1600.
		_rushedEndTimestamp = rushedTimeSeconds > 0 ? SVTime.CurrentUnix() + rushedTimeSeconds : 0;
	}

	/// <summary>
	/// Both lists are new, but they hold the same task and reward objects. State, skip timestamp
	/// and scripted flag are not copied, so the copy starts Active. Assigning OrderboardId here
	/// also builds the copy's boosted rewards.
	/// </summary>
	public Order(Order order)
	{
		Tasks = new List<OrderTask>(order.Tasks);
		_rewards = new List<ItemReward>(order._rewards);
		SchemaId = order.SchemaId;
		OrderRecipientId = order.OrderRecipientId;
		OrderboardId = order.OrderboardId;
		_rushedEndTimestamp = order.RushedEndTimestamp;
	}

	public long SkipRefreshEndTimestamp { get { return _skipRefreshEndTimestamp; } }
	public long RushedEndTimestamp { get { return _rushedEndTimestamp; } }

	/// <summary>
	/// This gives the unboosted rewards, does not account for BDFAO/DFBonus etc.
	/// </summary>
	public List<ItemReward> UnboostedRewards { get { return _rewards; } }
	/// <summary>
	/// This is the processed rewards after being boosted, one should access these and not _rewards
	/// </summary>
	public List<ItemReward> Rewards
	{
		get
		{
			if (_boostedRewards == null)
			{
				GenerateBoostedRewards();
			}
			return _boostedRewards;
		}
	}

	/// <summary>
	/// First sums the order value (item value × quantity). For each task, it also collects
	/// per-boost extra sell coins for one unit, multiplied by the task quantity. Each boost's share
	/// is its extra coins divided by the order value. Every base reward may then get the orderboard
	/// bonus, and each coin or XP reward gains one extra boosted entry per boost. Example: 2 items
	/// worth 10, boost adds 2 per unit, so 4 extra over a value of 20 gives a 0.2 share, and 100
	/// coins gain an extra 20-coin reward.
	/// </summary>
	protected void GenerateBoostedRewards()
	{
		Dictionary<Boost, int> boostsToCoins = new Dictionary<Boost, int>();
		float orderValue = 0;
		foreach (OrderTask task in Tasks)
		{
			ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(task.ItemId);
			if (item == null)
			{
				SVDebugLog.SplunkLog($"Order.GenerateBoostedRewards task.ItemId={task.ItemId} NOT FOUND");
				// Unknown task items contribute nothing to the order value or to boost extras.
				continue;
			}
			int itemValue = item.value();
			orderValue += item.value() * task.Quantity;
			Dictionary<Boost, int> boostExtraByBoost = new Dictionary<Boost, int>();
			BoostManager.ApplyBoostBreakdown(itemValue, BoostModifierType.BonusSellCoins, boostExtraByBoost, item.id);
			foreach (KeyValuePair<Boost, int> kvp in boostExtraByBoost)
			{
				boostsToCoins.AddWith(kvp.Key, kvp.Value * task.Quantity);
			}
		}
		Dictionary<Boost, float> boostsToCoinPortion = new Dictionary<Boost, float>();
		foreach (KeyValuePair<Boost, int> kvp in boostsToCoins)
		{
			boostsToCoinPortion[kvp.Key] = kvp.Value / orderValue;
		}

		_boostedRewards = new List<ItemReward>();
		foreach (ItemReward reward in _rewards)
		{
			int boostedQuantity = reward.Quantity;
			if (OrderboardId.IsNotNullOrEmpty())
			{
				boostedQuantity = BoostManager.ApplyBoost(reward.Quantity, BoostModifierType.OrderboardOfferBonus, OrderboardId, reward.ItemId);
			}
			ItemReward boostedReward = new ItemReward(reward.ItemId, boostedQuantity, reward.DooberPackSize);
			// Only the orderboard bonus marks the main entry as boosted; sell-coin boosts appear
			// as separate entries below.
			boostedReward.WasBoosted = boostedQuantity > reward.Quantity;
			_boostedRewards.Add(boostedReward);

//coin boost display handling
			if (reward.IsCoin || reward.IsXp)
			{
				foreach (KeyValuePair<Boost, float> kvp in boostsToCoinPortion)
				{
					// The value is truncated, so a share producing less than one whole unit adds
					// no entry.
					int extraCoin = (int)(boostedQuantity * kvp.Value);
					if (extraCoin > 0)
					{
						ItemReward extraReward = new ItemReward(reward.ItemId, extraCoin, reward.DooberPackSize);
						extraReward.WasBoosted = true;
						extraReward.BoostId = kvp.Key.Data.id;
						_boostedRewards.Add(extraReward);
					}
				}
			}
		}
	}

	public string OrderRecipientId { get; set; }

	public string OrderboardId
	{
		get
		{
			return _orderboardId;
		}
		set
		{
			_orderboardId = value;
			// Because every assignment triggers regeneration, it should happen after the rewards
			// and tasks are in place. The constructor never sets it.
			GenerateBoostedRewards();	// Needed since _orderboardId can be set after rewards were generated and orderboardbonusboost has to be applied.
		}
	}

	/// <summary>
	/// Rejects the order as soon as any task, base reward or boosted reward refers to an item that
	/// ItemManager does not know. Building the boosted list first also validates the
	/// boost-generated entries.
	/// </summary>
	public bool IsValid()
	{
		foreach (OrderTask orderTask in Tasks)
		{
			ProtoInventoryItem item = ItemManager.Instance.GetItem(orderTask.ItemId);
			if (item == null)
			{
				SVDebugLog.SplunkLog($"Order.IsValid task.ItemId={orderTask.ItemId} doesn't exist -- INVALID, DROPPING ORDER");
				return false;
			}
		}
		foreach (ItemReward reward in _rewards)
		{
			ProtoInventoryItem item = ItemManager.Instance.GetItem(reward.ItemId);
			if (item == null)
			{
				SVDebugLog.SplunkLog($"Order.IsValid reward.ItemId={reward.ItemId} doesn't exist -- INVALID, DROPPING ORDER");
				return false;
			}
		}
		if (_boostedRewards == null)
		{
			GenerateBoostedRewards();
		}
		foreach (ItemReward boostedReward in _boostedRewards)
		{
			ProtoInventoryItem item = ItemManager.Instance.GetItem(boostedReward.ItemId);
			if (item == null)
			{
				SVDebugLog.SplunkLog($"Order.IsValid boostedReward.ItemId={boostedReward.ItemId} doesn't exist -- INVALID, DROPPING ORDER");
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The boost argument is ignored; the whole boosted list is recomputed from the current active
	/// boosts.
	/// </summary>
	public void UpdateRewardBoosts(Boost boost)
	{
		GenerateBoostedRewards();
	}

	public bool IsActive { get { return _state == OrderState.Active; } }
	public bool IsInSkipCooldown { get { return _state == OrderState.Skipped; } }
	public bool IsRushed { get { return _rushedEndTimestamp > 0; } }

	public bool IsScripted
	{
		get { return _isScripted; }
		set { _isScripted = value; }
	}

	/// <summary>
	/// Sums the cost of buying every task quantity outright, and is 0 whenever the order is not
	/// Active.
	/// </summary>
	public int BuythroughCost
	{
		get
		{
			int buyThroughCost = 0;
			if (IsActive)
			{
				foreach (OrderTask todoItem in Tasks)
				{
					buyThroughCost += ItemManager.Instance.GetItemCost(todoItem.ItemId, todoItem.Quantity);
				}
			}
			return buyThroughCost;
		}
	}

	/// <summary>
	/// Stamps the schema's configured completion tuning timestamp with the current time, if the
	/// schema defines one.
	/// </summary>
	public void Complete()
	{
		_state = OrderState.Filled;
		ProtoOrderSchema orderSchema = SVProtoDatabase.GetDataByTypeAndId<ProtoOrderSchema>(SchemaId);
		if (orderSchema != null && orderSchema.completeTimestampId.IsNotNullOrEmpty())
		{
			TuningManager.Instance.SetTuningTimestamp(orderSchema.completeTimestampId, SVTime.CurrentUnix());
		}
	}

	public void Skip(long skipTime)
	{
		_state = OrderState.Skipped;
		// The cooldown ends skipTime seconds from now.
		_skipRefreshEndTimestamp = SVTime.CurrentUnix() + skipTime;
		ProtoOrderSchema orderSchema = SVProtoDatabase.GetDataByTypeAndId<ProtoOrderSchema>(SchemaId);
		if (orderSchema != null && orderSchema.skipTimestampId.IsNotNullOrEmpty())
		{
			TuningManager.Instance.SetTuningTimestamp(orderSchema.skipTimestampId, SVTime.CurrentUnix());
		}
	}

	public Dictionary<string, int> GetTaskCostDictionary()
	{
		Dictionary<string, int> itemCountDic = new Dictionary<string, int>();

		if (Tasks != null)
		{
			for (int i = 0; i < Tasks.Count; i++)
			{
				OrderTask task = Tasks[i];
				// Dictionary.Add throws if two tasks share an item id.
				itemCountDic.Add(task.ItemId, task.Quantity);
			}
		}

		return itemCountDic;
	}

	public string GetTaskItemString()
	{
		string itemString = string.Empty;

		if (Tasks != null && Tasks.Count > 0)
		{
			OrderTask task = Tasks[0];
			itemString = string.Format("{0}:{1}", task.ItemId, task.Quantity);

			for (int i = 1; i < Tasks.Count; i++)
			{
				task = Tasks[i];
				itemString += string.Format(";{0}:{1}", task.ItemId, task.Quantity);
			}
		}

		return itemString;
	}

	public string GetReversedTaskItemString()
	{
		string itemString = string.Empty;

		// The reversal happens on a copy, so Tasks keeps its order.
		List<OrderTask> reverseTodoItems = new List<OrderTask>(Tasks);
		reverseTodoItems.Reverse();

		if (reverseTodoItems != null && reverseTodoItems.Count > 0)
		{
			OrderTask task = reverseTodoItems[0];
			itemString = string.Format("{0}:{1}", task.ItemId, task.Quantity);

			for (int i = 1; i < reverseTodoItems.Count; i++)
			{
				task = reverseTodoItems[i];
				itemString += string.Format(";{0}:{1}", task.ItemId, task.Quantity);
			}
		}

		return itemString;
	}

	public string GetTaskItemNameString()
	{
		string itemTagString = string.Empty;

		if (Tasks != null && Tasks.Count > 0)
		{
			OrderTask task = Tasks[0];
			itemTagString = string.Format("{0}", task.ItemId);

			for (int i = 1; i < Tasks.Count; i++)
			{
				task = Tasks[i];
				itemTagString += string.Format(";{0}", task.ItemId);
			}
		}

		return itemTagString;
	}

	public string GetTaskItemAmountString()
	{
		string itemTagString = string.Empty;

		if (Tasks != null && Tasks.Count > 0)
		{
			OrderTask task = Tasks[0];
			itemTagString = string.Format("{0}", task.Quantity);

			for (int i = 1; i < Tasks.Count; i++)
			{
				task = Tasks[i];
				itemTagString += string.Format(";{0}", task.Quantity);
			}
		}

		return itemTagString;
	}

	/// <summary>
	/// Splits on ';' into entries and on ',' into id and quantity, and skips entries without
	/// exactly two parts. For example, "wheat,3;corn" yields one task. A non-numeric quantity makes
	/// Convert.ToInt32 throw.
	/// </summary>
	public static List<OrderTask> ParseOrderTasksFromString(string tasksString)
	{
		List<OrderTask> tasks = new List<OrderTask>();

		string[] tasksArr = tasksString.Split(new char[] { ';' });

		for (int i = 0; i < tasksArr.Length; i++)
		{
			string[] task = tasksArr[i].Split(new char[] { ',' });
			if (task.Length == 2)
			{
				string itemId = task[0];
				int itemQuantity = Convert.ToInt32(task[1]);
				tasks.Add(new OrderTask(itemId, itemQuantity));
			}
		}

		return tasks;
	}

	public static List<ItemReward> ParseOrderRewardsFromString(string rewardsString)
	{
		List<ItemReward> rewards = new List<ItemReward>();

		string[] rewardsArr = rewardsString.Split(new char[] { ';' });

		for (int i = 0; i < rewardsArr.Length; i++)
		{
			string[] reward = rewardsArr[i].Split(new char[] { ',' });
			if (reward.Length == 2)
			{
				string itemId = reward[0];
				int itemQuantity = Convert.ToInt32(reward[1]);
				rewards.Add(new ItemReward(itemId, itemQuantity));
			}
		}

		return rewards;
	}

	/// <summary>
	/// Uses the boosted list, so boost-generated extra entries appear as separate "id:qty" pairs.
	/// </summary>
	public string GetRewardItemString()
	{
		string itemString = string.Empty;

		if (Rewards != null && Rewards.Count > 0)
		{
			ItemReward item = Rewards[0];
			itemString = string.Format("{0}:{1}", item.ItemId, item.Quantity);

			for (int i = 1; i < Rewards.Count; i++)
			{
				item = Rewards[i];
				itemString += string.Format(";{0}:{1}", item.ItemId, item.Quantity);
			}
		}

		return itemString;
	}

	public Dictionary<string, int> GetTaskMissingItemsDictionary()
	{
		Dictionary<string, int> itemsMissingDic = new Dictionary<string, int>();

		if (Tasks != null)
		{
			for (int i = 0; i < Tasks.Count; i++)
			{
				OrderTask task = Tasks[i];
				int quantityInHand = InventoryHelper.Currency.GetCount(task.ItemId);

				if (quantityInHand < task.Quantity)
				{
					// Stores only the shortfall. For example, a need of 5 with 2 in hand records
					// 3. Duplicate item ids make Add throw.
					itemsMissingDic.Add(task.ItemId, task.Quantity - quantityInHand);
				}
			}
		}

		return itemsMissingDic;
	}

	public bool CanComplete()
	{
		if (Tasks != null)
		{
			for (int i = 0; i < Tasks.Count; i++)
			{
				OrderTask task = Tasks[i];
				int quantityInHand = InventoryHelper.Currency.GetCount(task.ItemId);

				if (quantityInHand < task.Quantity)
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Lowers each task quantity in place to the amount held, which can reach 0. Quantities never
	/// increase.
	/// </summary>
	public void AdjustTasksDownToInventory()
	{
		if (Tasks != null)
		{
			for (int i = 0; i < Tasks.Count; i++)
			{
				OrderTask task = Tasks[i];
				int quantityInHand = InventoryHelper.Currency.GetCount(task.ItemId);
				if (quantityInHand < task.Quantity)
				{
					task.Quantity = quantityInHand;
				}
			}
		}
	}

	/// <summary>
	/// Reading Rewards builds the boosted list if needed; the total includes the extra per-boost
	/// coin entries.
	/// </summary>
	public int CoinAmt
	{
		get
		{
			int coinAmt = 0;
			if (Rewards != null)
			{
				for (int i = 0; i < Rewards.Count; i++)
				{
					ItemReward item = Rewards[i];
					if (item != null && item.IsCoin)
					{
						coinAmt += item.Quantity;
					}
				}
			}
			return coinAmt;
		}
	}

	public int UnboostedCoinAmt
	{
		get
		{
			int coinAmt = 0;
			if (Rewards != null)
			{
				for (int i = 0; i < UnboostedRewards.Count; i++)
				{
					ItemReward item = UnboostedRewards[i];
					if (item != null && item.IsCoin)
					{
						coinAmt += item.Quantity;
					}
				}
			}
			return coinAmt;
		}
	}

	public int XpAmt
	{
		get
		{
			int xpAmt = 0;
			if (Rewards != null)
			{
				for (int i = 0; i < Rewards.Count; i++)
				{
					ItemReward item = Rewards[i];
					if (item != null && item.IsXp)
					{
						xpAmt += item.Quantity;
					}
				}
			}
			return xpAmt;
		}
	}

	public int UnboostedXpAmt
	{
		get
		{
			int xpAmt = 0;
			if (Rewards != null)
			{
				for (int i = 0; i < UnboostedRewards.Count; i++)
				{
					ItemReward item = UnboostedRewards[i];
					if (item != null && item.IsXp)
					{
						xpAmt += item.Quantity;
					}
				}
			}
			return xpAmt;
		}
	}

	public bool HasSpecialReward { get { return SpecialReward != null; } }

	/// <summary>
	/// Returns only the first special reward's item id, while SpecialAmt sums every special entry.
	/// </summary>
	public string SpecialReward
	{
		get
		{
			string specialReward = null;
			if (Rewards != null)
			{
				for (int i = 0; i < Rewards.Count; i++)
				{
					ItemReward item = Rewards[i];
					if (item != null && item.IsSpecial)
					{
						specialReward = item.ItemId;
						break;
					}
				}
			}
			return specialReward;
		}
	}

	public int SpecialAmt
	{
		get
		{
			int specialAmt = 0;
			if (Rewards != null)
			{
				for (int i = 0; i < Rewards.Count; i++)
				{
					ItemReward item = Rewards[i];
					if (item != null && item.IsSpecial)
					{
						specialAmt += item.Quantity;
					}
				}
			}
			return specialAmt;
		}
	}

	public int UnboostedSpecialAmt
	{
		get
		{
			int specialAmt = 0;
			if (Rewards != null)
			{
				for (int i = 0; i < UnboostedRewards.Count; i++)
				{
					ItemReward item = UnboostedRewards[i];
					if (item != null && item.IsSpecial)
					{
						specialAmt += item.Quantity;
					}
				}
			}
			return specialAmt;
		}
	}
}
