using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Looks up inventory items and market items: their premium cost, where they are made, which
/// market items are on sale (their current costs are below their list costs) and which have been
/// unlocked since the player was last told. The ids of unlocks already announced are kept in the
/// player's blob.
/// </summary>
public class ItemManager : MonoBehaviour, IUserBlobCallbacks2
{
	private const string kNotifiedUnlocksKey = "notifiedUnlocks";
	private const string kSaleName = "flash_sale";

	public static ItemManager Instance { get; private set; }

	/// <summary>Raised after the list of sales is rebuilt; true when any item is on sale.</summary>
	public static event Action<bool> RefreshMarketFlashSales;

	private readonly List<IProtoMarketItem> _flashSales = new List<IProtoMarketItem>();
	private readonly HashSet<string> _notifiedUnlocks = new HashSet<string>();
	private readonly Dictionary<string, List<string>> _itemsByLocation = new Dictionary<string, List<string>>();

	public List<IProtoMarketItem> FlashSalesInMarket
	{
		get { return _flashSales; }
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

	public static object anyFlashSalesInMarket(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return Instance != null && Instance.AnyFlashSalesInMarket();
	}

	public ProtoInventoryItem GetItem(string itemId)
	{
		return string.IsNullOrEmpty(itemId) ? null : SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
	}

	/// <summary>The premium currency it costs to buy quantity of the item outright.</summary>
	public int GetItemCost(string itemId, int quantity = 1)
	{
		ProtoInventoryItem item = GetItem(itemId);
		return (item == null) ? 0 : item.hardCashPrice * quantity;
	}

	/// <summary>What the item costs now: its sale costs while it is on sale, else its list costs.</summary>
	public KeyValuePair<string, int>[] GetDiscountPurchaseCosts(IProtoMarketItem item)
	{
		return item.currentPurchaseCosts ?? item.purchaseCosts;
	}

	/// <summary>The percentage taken off the item's first cost, as text for stats; "0" when not on sale.</summary>
	public string GetItemDiscountStat(string itemId)
	{
		return GetDiscountPercent(SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemId)).ToString();
	}

	/// <summary>The name stats give a purchase made on sale; empty when the item is not on sale.</summary>
	public string GetItemSaleName(string itemId)
	{
		return GetDiscountPercent(SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemId)) > 0 ? kSaleName : string.Empty;
	}

	private static int GetDiscountPercent(IProtoMarketItem item)
	{
		if (item == null || item.purchaseCosts == null || item.currentPurchaseCosts == null
			|| item.purchaseCosts.Length == 0 || item.currentPurchaseCosts.Length == 0)
		{
			return 0;
		}
		int listCost = item.purchaseCosts[0].Value;
		int currentCost = item.currentPurchaseCosts[0].Value;
		if (listCost <= 0 || currentCost >= listCost)
		{
			return 0;
		}
		return (listCost - currentCost) * 100 / listCost;
	}

	/// <summary>
	/// Items may go on sale when they are bought outright for premium currency alone and are not
	/// granted items.
	/// </summary>
	public bool IsItemEligibleForSale(IProtoMarketItem item)
	{
		KeyValuePair<string, int>[] costs = item.purchaseCosts;
		return costs != null && costs.Length == 1 && costs[0].Value > 0 && !item.isGranted
			&& costs[0].Key == (string)SVProtoDatabase.GetSetting("HardCostCurrency");
	}

	/// <summary>A free gift with purchase must be an item the player has already unlocked.</summary>
	public bool isItemValidForFGWP(IProtoMarketItem item)
	{
		return SVLevelManager.Instance != null && item.levelUnlock <= SVLevelManager.Instance.Level;
	}

	public bool AnyFlashSalesInMarket()
	{
		return _flashSales.Count > 0;
	}

	/// <summary>
	/// Rebuilds the list of market items on sale. Unless force is set, items the player cannot
	/// buy yet (above the player's level) are left out.
	/// </summary>
	public void RefreshFlashSales(bool force)
	{
		_flashSales.Clear();
		int level = SVLevelManager.Instance != null ? SVLevelManager.Instance.Level : 0;
		foreach (ProtoMarketItem item in SVProtoDatabase.GetDataByType<ProtoMarketItem>().Values)
		{
			if (GetDiscountPercent(item) > 0 && (force || item.levelUnlock <= level))
			{
				_flashSales.Add(item);
			}
		}
		if (RefreshMarketFlashSales != null)
		{
			RefreshMarketFlashSales(_flashSales.Count > 0);
		}
	}

	/// <summary>Opens the market on the first item on sale.</summary>
	public void GotoFlashSaleInMarket()
	{
		if (_flashSales.Count > 0)
		{
			Market.OpenDialog((_flashSales[0] as ProtoData).id);
		}
	}

	/// <summary>
	/// The items made at a location: those whose source (or mill source) is the location itself
	/// or the group the location belongs to.
	/// </summary>
	public List<string> GetItemsByLocationOrLocationGroup(string locationId)
	{
		List<string> result;
		if (_itemsByLocation.TryGetValue(locationId, out result))
		{
			return result;
		}
		IProtoMarketItem location = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(locationId);
		string group = (location == null) ? null : location.groupName;
		result = new List<string>();
		foreach (ProtoInventoryItem item in SVProtoDatabase.GetDataByType<ProtoInventoryItem>().Values)
		{
			if (IsMadeAt(item.source1, locationId, group) || IsMadeAt(item.source2, locationId, group)
				|| IsMadeAt(item.source3, locationId, group) || IsMadeAt(item.millSource, locationId, group))
			{
				result.Add(item.id);
			}
		}
		_itemsByLocation[locationId] = result;
		return result;
	}

	private static bool IsMadeAt(string source, string locationId, string group)
	{
		return !string.IsNullOrEmpty(source) && (source == locationId || source == group);
	}

	/// <summary>
	/// Puts a new-item alert on every market item the player has reached the level for and has
	/// not been told about yet.
	/// </summary>
	public void CheckForAndNotifyOfMarketUnlocks()
	{
		int level = SVLevelManager.Instance != null ? SVLevelManager.Instance.Level : 0;
		bool changed = false;
		foreach (ProtoMarketItem item in SVProtoDatabase.GetDataByType<ProtoMarketItem>().Values)
		{
			if (item.levelUnlock <= level && _notifiedUnlocks.Add(item.id))
			{
				SVAlertManager.AddAlert(item.id, ((MarketCategory)item.marketCategory).ToString());
				changed = true;
			}
		}
		if (changed)
		{
			SVGameManager.RequestSaveUserBlob();
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveList notified = new BlobSaveList();
		foreach (string itemId in _notifiedUnlocks)
		{
			notified.Add(itemId);
		}
		return new BlobSaveDictionary()
		{
			{ kNotifiedUnlocksKey, notified },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_notifiedUnlocks.Clear();
		List<string> notified = membersAndValues.GetList<string>(kNotifiedUnlocksKey);
		if (notified != null)
		{
			_notifiedUnlocks.UnionWith(notified);
		}
	}
}
