/*
 * Creates one board object per orderboard entry in the content database at Start, keyed by its id,
 * and initializes them only when the game-loaded notification arrives. Until then a board exists
 * but has not been initialized. Update ticks every board about once a second. Every premium action
 * goes through Pay first, which takes the hard currency named by the "HardCostCurrency" setting;
 * only then does it change the board, report the spend through Raise and request a save. Each
 * board's own save data sits under "boards", keyed by board id.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// Keeps every orderboard of the content database (plain, timed and wholesale boards), starts them
/// once the game has loaded (the player's level and saved orders known), updates them, saves them
/// in the player's blob, fills orders (taking their goods from the inventory; their rewards wait on
/// the board until granted) and does what the player pays premium currency for:
/// buying an order's missing items, skipping, refreshing a skipped order, extending a wholesale
/// visit. Each payment is reported through its event with the board, amount, currency and items.
/// </summary>
public class OrderboardManager : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>
	/// The currency argument is always filled in by Raise from HardCurrency. boughtString is either
	/// a BoughtString result or an order's task item string.
	/// </summary>
	public delegate void OrderboardSpendHandler(string orderboardId, int amount, string currency, string boughtString);

	public static OrderboardManager Instance { get; private set; }

	public static event Action OrderboardsLoaded;
	public static event OrderboardSpendHandler OrderBuythrough;
	public static event OrderboardSpendHandler OrderSetBuythrough;
	public static event OrderboardSpendHandler SkipBuythrough;
	public static event OrderboardSpendHandler TimeExtend;

	/// <summary>
	/// Filled once in Start from the content database. Lookups, saving and restoring only ever see
	/// the ids loaded there.
	/// </summary>
	private readonly Dictionary<string, AbstractOrderboard> _orderboards = new Dictionary<string, AbstractOrderboard>();
	/// <summary>
	/// The Time.time before which Update does nothing.
	/// </summary>
	private float _nextUpdateTime;

	private void Awake()
	{
		// Set in Awake, before Start fills the board table, so Instance can be non-null while the
		// board table is still empty.
		Instance = this;
	}

	private void Start()
	{
		foreach (ProtoOrderboard data in SVProtoDatabase.GetDataByType<ProtoOrderboard>().Values)
		{
			// Indexing by id rather than using Add means a later entry with the same id replaces
			// an earlier one instead of throwing.
			_orderboards[data.id] = AbstractOrderboard.CreateOrderboardFromData(data);
		}
		// Registering hands this component to the save system, which calls GetBlobDataToSave and
		// RestoreFromBlobData.
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
		// The boards' Initialize waits for this notification, which comes once the player's level
		// and saved orders are known.
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
	}

	private void OnGameDidLoad()
	{
		foreach (AbstractOrderboard board in _orderboards.Values)
		{
			board.Initialize();
		}
		if (OrderboardsLoaded != null)
		{
			OrderboardsLoaded();
		}
	}

	private void Update()
	{
		if (Time.time < _nextUpdateTime)
		{
			return;
		}
		// Example: a frame at 3.2 s sets the next tick to 4.2 s, and frames before that skip.
		// Time.time is scaled time, so the boards stop updating while the time scale is 0.
		_nextUpdateTime = Time.time + 1f;
		foreach (AbstractOrderboard board in _orderboards.Values)
		{
			board.UpdateOrderboard();
		}
	}

	private void OnDestroy()
	{
		// Unsubscribing keeps the static event from calling this destroyed component.
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		foreach (AbstractOrderboard board in _orderboards.Values)
		{
			board.OnDestroy();
		}
		// Instance is cleared only when it still points here, so a manager created later keeps its
		// registration.
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public AbstractOrderboard GetOrderboard(string orderboardId)
	{
		AbstractOrderboard board;
		// A null id becomes the empty string because a Dictionary lookup throws on a null key. An
		// unknown id leaves board null.
		_orderboards.TryGetValue(orderboardId ?? string.Empty, out board);
		return board;
	}

	public List<Order> GetOrders(string orderboardId)
	{
		AbstractOrderboard board = GetOrderboard(orderboardId);
		// An unknown board gives a new empty list, so callers can loop over the result without a
		// null check.
		return (board == null) ? new List<Order>() : board.GetCurrentOrders();
	}

	public Order GetSpecificOrder(string orderboardId, int orderIndex)
	{
		AbstractOrderboard board = GetOrderboard(orderboardId);
		return (board == null) ? null : board.GetOrderAt(orderIndex);
	}

	public List<ItemReward> GetPendingRewards(string orderboardId)
	{
		AbstractOrderboard board = GetOrderboard(orderboardId);
		return (board == null || board.GetPendingRewards() == null) ? new List<ItemReward>() : board.GetPendingRewards();
	}

	public void ClearPendingRewards(string orderboardId)
	{
		AbstractOrderboard board = GetOrderboard(orderboardId);
		if (board != null)
		{
			// Pending rewards are cleared by giving the board an empty list.
			board.RestoreRewards(new List<ItemReward>());
			SVGameManager.RequestSaveUserBlob();
		}
	}

	/// <summary>Grants the board's pending rewards as doobers flying from position.</summary>
	public void GrantPendingRewards(string orderboardId, Vector3 position, float uiOffset, string soundId)
	{
		List<ItemReward> rewards = GetPendingRewards(orderboardId);
		for (int i = 0; i < rewards.Count; i++)
		{
			// The reward's index i is passed along with it. The sound plays once, and only if at
			// least one reward was granted.
			rewards[i].GrantWithDoobers(position, uiOffset, i);
		}
		if (rewards.Count > 0 && !string.IsNullOrEmpty(soundId))
		{
			SVEngineNotifications.RaiseSound(soundId);
		}
		// Cleared after granting, so the same rewards cannot be granted twice.
		ClearPendingRewards(orderboardId);
	}

	public void GrantPendingRewardsSilently(string orderboardId, bool allowMaxOverflow, Action onGranted)
	{
		foreach (ItemReward reward in GetPendingRewards(orderboardId))
		{
			reward.GrantSilently(allowMaxOverflow);
		}
		ClearPendingRewards(orderboardId);
		if (onGranted != null)
		{
			onGranted();
		}
	}

	/// <summary>
	/// Delivers the order's goods from the inventory and fills it; false when it is not active or
	/// the player lacks them.
	/// </summary>
	public bool FillOrder(string orderboardId, int orderIndex)
	{
		AbstractOrderboard board = GetOrderboard(orderboardId);
		Order order = board == null ? null : board.GetOrderAt(orderIndex);
		// The short-circuit order matters. order is null whenever board is null, so
		// board.FillOrder never runs on a missing board, and inventory is deducted only for an
		// active order. The deduction reason carries the board id.
		bool filled = order != null && order.IsActive && InventoryHelper.Currency.DeductInventory(order.GetTaskCostDictionary(), "OrderFilled:" + orderboardId)
			&& board.FillOrder(orderIndex);
		if (filled)
		{
			SVGameManager.RequestSaveUserBlob();
		}
		return filled;
	}

	public void SkipOrder(string orderboardId, int orderIndex)
	{
		AbstractOrderboard board = GetOrderboard(orderboardId);
		if (board != null)
		{
			board.SkipOrder(orderIndex);
			SVGameManager.RequestSaveUserBlob();
		}
	}

	/// <summary>The premium currency it costs to end a skip cooldown with secondsLeft to run.</summary>
	public int GetSkipRefreshCost(int secondsLeft)
	{
		// The price is the fast-finish price of the seconds left. For example, a cooldown with 90
		// s left costs whatever SVFastFinish charges for 90 s.
		return SVFastFinish.GetFastFinishCost(secondsLeft);
	}

	/// <summary>Pays for the rest of a skipped order's cooldown and brings its replacement in now.</summary>
	public void ForceRefreshSkippedOrder(string orderboardId, int orderIndex, int secondsLeft)
	{
		AbstractOrderboard board = GetOrderboard(orderboardId);
		int cost = GetSkipRefreshCost(secondsLeft);
		// The cost is worked out first, but Pay runs only when the board exists. A failed payment
		// leaves the board unchanged.
		if (board == null || !Pay(cost))
		{
			return;
		}
		Order order = board.GetOrderAt(orderIndex);
		// The item string is read before the refresh brings in the replacement, so the event
		// describes the order that was paid for.
		string bought = (order == null) ? string.Empty : order.GetTaskItemString();
		board.ForceRefreshSkippedOrder(orderIndex);
		Raise(SkipBuythrough, orderboardId, cost, bought);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Fills the order if the player has its items; otherwise opens the out-of-resources dialog,
	/// which offers the missing items for premium currency and then fills the order.
	/// </summary>
	public void TryBuythroughOrder(string orderboardId, int orderIndex, Action onDelivered, SVDialog outOfResourcesPrefab)
	{
		Order order = GetSpecificOrder(orderboardId, orderIndex);
		if (order == null)
		{
			return;
		}
		if (order.CanComplete())
		{
			// When the player holds every item, no premium currency is spent and the order is
			// filled straight away.
			if (FillOrder(orderboardId, orderIndex) && onDelivered != null)
			{
				onDelivered();
			}
		}
		else if (outOfResourcesPrefab != null)
		{
			GameObject dialog = SVUIManager.Instance.OpenDialog(outOfResourcesPrefab);
			OutOfResourceDialog outOfResources = dialog == null ? null : dialog.GetComponent<OutOfResourceDialog>();
			if (outOfResources != null)
			{
				// The required items and the cost are captured when the dialog opens, and its buy
				// callback uses those captured values. The dialog lists only the missing items.
				Dictionary<string, int> required = order.GetTaskCostDictionary();
				Dictionary<string, int> missing = order.GetTaskMissingItemsDictionary();
				int cost = InventoryHelper.GetRemainingItemsCost(required, InventoryHelper.Currency);
				outOfResources.Setup(ZLoc.T("Dialogs", "Orderboard_OORMany_Title"), ZLoc.T("Dialogs", "Orderboard_OORMany_Description"), missing,
					ZLoc.T("App", "BuyEm"), cost.ToStringInvariant(), () => BuythroughOrder(orderboardId, orderIndex, required, cost, onDelivered));
			}
		}
	}

	/// <summary>
	/// Pays cost premium currency for the order's missing items, gives them, and fills the order.
	/// </summary>
	public void BuythroughOrder(string orderboardId, int orderIndex, Dictionary<string, int> requiredItems, int cost, Action onDelivered)
	{
		Order order = GetSpecificOrder(orderboardId, orderIndex);
		// Payment comes first. A null order or a failed payment returns before any items are
		// granted.
		if (order == null || !Pay(cost))
		{
			return;
		}
		// The missing items are added so the full task cost is in the inventory when FillOrder
		// deducts it.
		GrantMissingItems(order);
		string bought = BoughtString(requiredItems);
		bool filled = FillOrder(orderboardId, orderIndex);
		Raise(OrderBuythrough, orderboardId, cost, bought);
		SVGameManager.RequestSaveUserBlob();
		// onDelivered runs only when the order was actually filled.
		if (filled && onDelivered != null)
		{
			onDelivered();
		}
	}

	/// <summary>Pays for every open order of a wholesale board at once and fulfils them all.</summary>
	public void BuythroughOrdersForWholesale(string orderboardId, Action onDelivered)
	{
		// Only timed boards qualify; any other board type, or an unknown id, does nothing.
		TimedOrderboard board = GetOrderboard(orderboardId) as TimedOrderboard;
		if (board == null)
		{
			return;
		}
		// The board prices the whole set itself, and the set is paid for in one charge.
		int cost = board.GetOrderBuythroughCost();
		if (!Pay(cost))
		{
			return;
		}
		List<Order> orders = board.GetCurrentOrders();
		Dictionary<string, int> bought = new Dictionary<string, int>();
		// Only active orders are marked fulfilled. Their goods are not taken from the inventory
		// here, and the stats string sums only the items each order was missing.
		for (int i = 0; i < orders.Count; i++)
		{
			if (orders[i].IsActive)
			{
				bought.AddWith(orders[i].GetTaskMissingItemsDictionary());
				board.MarkOrderFulfilled(i);
			}
		}
		Raise(OrderSetBuythrough, orderboardId, cost, BoughtString(bought));
		SVGameManager.RequestSaveUserBlob();
		if (onDelivered != null)
		{
			onDelivered();
		}
	}

	/// <summary>Pays to keep a wholesale board's visit open longer.</summary>
	public void GrantTimeExtensionForWholesale(string orderboardId, Action onExtended)
	{
		TimedOrderboard board = GetOrderboard(orderboardId) as TimedOrderboard;
		// A board that has already been extended is refused before Pay runs, so no currency is
		// taken.
		if (board == null || board.HasExtended || !Pay(board.ExtensionPremiumCost))
		{
			return;
		}
		board.GrantTimeActiveExtension();
		Raise(TimeExtend, orderboardId, board.ExtensionPremiumCost, string.Empty);
		SVGameManager.RequestSaveUserBlob();
		if (onExtended != null)
		{
			onExtended();
		}
	}

	public long GetExpirationTimestampForWholesale(string orderboardId)
	{
		TimedOrderboard board = GetOrderboard(orderboardId) as TimedOrderboard;
		// Returns 0 when the id is unknown or the board is not a timed board.
		return (board == null) ? 0 : board.ExpirationTimestamp;
	}

	public void MarkWholesalerHelpRequestFulfilled(string orderboardId, int orderIndex)
	{
		TimedOrderboard board = GetOrderboard(orderboardId) as TimedOrderboard;
		if (board != null)
		{
			board.MarkOrderFulfilled(orderIndex);
		}
	}

	public void ClearFriends(string orderboardId)
	{
		AbstractOrderboard board = GetOrderboard(orderboardId);
		if (board != null && board.CachedHelpers != null)
		{
			board.CachedHelpers.Clear();
		}
	}

	public string GetOrderItemsStatString(string orderboardId)
	{
		return JoinOrders(orderboardId, order => order.GetTaskItemString());
	}

	public string GetReversedOrderItemsStatString(string orderboardId)
	{
		return JoinOrders(orderboardId, order => order.GetReversedTaskItemString());
	}

	public string GetOrderAmountsStatString(string orderboardId)
	{
		return JoinOrders(orderboardId, order => order.GetTaskItemAmountString());
	}

	private string JoinOrders(string orderboardId, Func<Order, string> describe)
	{
		List<string> parts = new List<string>();
		foreach (Order order in GetOrders(orderboardId))
		{
			parts.Add(describe(order));
		}
		// One segment per order, in the board's order, joined with "|". An unknown board gives an
		// empty string.
		return string.Join("|", parts.ToArray());
	}

	private static string BoughtString(Dictionary<string, int> items)
	{
		List<string> parts = new List<string>();
		if (items != null)
		{
			foreach (KeyValuePair<string, int> kvp in items)
			{
				parts.Add(kvp.Key + ":" + kvp.Value);
			}
		}
		// Example: {wheat:3, corn:1} becomes "wheat:3;corn:1", in dictionary enumeration order. A
		// null dictionary gives "".
		return string.Join(";", parts.ToArray());
	}

	private static void GrantMissingItems(Order order)
	{
		SVInventory items = InventoryHelper.Currency;
		foreach (KeyValuePair<string, int> missing in order.GetTaskMissingItemsDictionary())
		{
			items.Add(missing.Key, missing.Value, "OrderBuythrough");
		}
	}

	private static string HardCurrency
	{
		// Read from the settings on every access, so the payment and the event name the same
		// currency.
		get { return (string)SVProtoDatabase.GetSetting("HardCostCurrency"); }
	}

	private static bool Pay(int cost)
	{
		// A cost of zero or less succeeds without touching the inventory, so the buythrough still
		// goes ahead for free.
		if (cost <= 0)
		{
			return true;
		}
		SVInventory currency = SVPlayer.Instance.GetInventory("currency");
		// Example: 5 held against a cost of 8 raises the need-more notification, tagged
		// "orderboard" and "buythrough", and fails without removing anything.
		if (currency.GetCount(HardCurrency) < cost)
		{
			SVEngineNotifications.RaiseNeedMorePremiumCurrency("orderboard", "buythrough", cost);
			return false;
		}
		// The inventory's own Remove result decides whether the payment went through.
		return currency.Remove(HardCurrency, cost, "OrderboardBuythrough");
	}

	private static void Raise(OrderboardSpendHandler handler, string orderboardId, int amount, string bought)
	{
		if (handler != null)
		{
			handler(orderboardId, amount, HardCurrency, bought);
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary boards = new BlobSaveDictionary();
		foreach (KeyValuePair<string, AbstractOrderboard> kvp in _orderboards)
		{
			// Each board writes its own save data; this class only nests it by id.
			boards.Add(kvp.Key, kvp.Value.GetBlobDataToSave());
		}
		return new BlobSaveDictionary()
		{
			{ "boards", boards },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// If "boards" is missing, nothing is restored. Boards without saved data keep the state
		// they already have.
		Dictionary<string, object> boards = membersAndValues.GetDictionary("boards") ?? new Dictionary<string, object>();
		foreach (KeyValuePair<string, AbstractOrderboard> kvp in _orderboards)
		{
			Dictionary<string, object> saved = boards.GetDictionary(kvp.Key);
			if (saved != null)
			{
				kvp.Value.RestoreFromBlobData(saved);
			}
		}
	}
}
