using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The farm's storage buildings: the barn holds the items shown in the barn, the silo those shown
/// in the silo, both out of the currency inventory. A building's capacity is the totalItems of the
/// ProtoStorageLevel of its type at its level (VaultManager's for the barn, SiloManager's for the
/// silo), and the next level's upgradeCosts are what an upgrade takes: Upgrade takes them and raises
/// the building's level (StorageUpgrade); BuyAndUpgrade first buys the missing ones with premium
/// currency (OnStorageUpgradeItemBuyout for each).
/// </summary>
public class FarmStorageManager : MonoBehaviour
{
	private const string kBarnDialog = "Barn-New";
	private const string kSiloDialog = "Silo-New";

	public static FarmStorageManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public int CurrentLevel(FarmStorageType type)
	{
		if (type == FarmStorageType.Silo)
		{
			return (SiloManager.Instance != null) ? SiloManager.Instance.Level : 1;
		}
		return (VaultManager.Instance != null) ? VaultManager.Instance.Level : 1;
	}

	private static ProtoStorageLevel GetLevelData(FarmStorageType type, int level)
	{
		foreach (ProtoStorageLevel data in SVProtoDatabase.GetDataByType<ProtoStorageLevel>(true).Values)
		{
			if (data.type == type && data.level == level)
			{
				return data;
			}
		}
		return null;
	}

	public int CurrentItemLimit(FarmStorageType type)
	{
		if (type == FarmStorageType.All)
		{
			return CurrentItemLimit(FarmStorageType.Barn) + CurrentItemLimit(FarmStorageType.Silo);
		}
		ProtoStorageLevel data = GetLevelData(type, CurrentLevel(type));
		return (data == null) ? 0 : data.totalItems;
	}

	/// <summary>
	/// The costs of the next level, or null at the top level.
	/// </summary>
	public KeyValuePair<string, int>[] LevelUpRequirements(FarmStorageType type)
	{
		ProtoStorageLevel data = GetLevelData(type, CurrentLevel(type) + 1);
		return (data == null) ? null : data.upgradeCosts;
	}

	/// <summary>
	/// Raises the building to its next level, taking the level's costs; false at the top level or
	/// when the player lacks them.
	/// </summary>
	public bool Upgrade(FarmStorageType type)
	{
		KeyValuePair<string, int>[] requirements = LevelUpRequirements(type);
		if (requirements == null || !InventoryHelper.CheckItems(requirements, InventoryHelper.Currency)
			|| !InventoryHelper.DeductRequirements(requirements, InventoryHelper.Currency, "StorageUpgrade", 0, type.ToString()))
		{
			return false;
		}
		SetLevel(type, CurrentLevel(type) + 1);
		return true;
	}

	/// <summary>
	/// Upgrades the building, buying the costs the player lacks with premium currency; false when
	/// the player cannot pay for them.
	/// </summary>
	public bool BuyAndUpgrade(FarmStorageType type)
	{
		KeyValuePair<string, int>[] requirements = LevelUpRequirements(type);
		int premiumCost = 0;
		Dictionary<string, int> bought = new Dictionary<string, int>();
		if (requirements == null || !InventoryHelper.DeductRequirements(requirements, InventoryHelper.Currency, ref premiumCost, bought, "StorageUpgrade", 0, type.ToString()))
		{
			return false;
		}
		SetLevel(type, CurrentLevel(type) + 1);
		foreach (KeyValuePair<string, int> item in bought)
		{
			SVGameNotifications.RaiseStorageUpgradeRequirementBuyout(GameProtoDatabase.GetHardCostCurrencyName(), ItemManager.Instance.GetItemCost(item.Key, item.Value),
				CurrentItemLimit(type), type.ToString(), item.Key);
		}
		return true;
	}

	private void SetLevel(FarmStorageType type, int level)
	{
		if (type == FarmStorageType.Silo)
		{
			SiloManager.Instance.Level = level;
		}
		else
		{
			VaultManager.Instance.Level = level;
		}
		SVGameManager.RequestSaveUserBlob();
		SVGameNotifications.RaiseStorageUpgrade(type);
	}

	/// <summary>Throws amount of the item out of the building; false when it holds less.</summary>
	public bool DeleteItem(FarmStorageType type, string itemId, int amount)
	{
		if (amount <= 0 || GetItemCount(type, itemId) < amount || !InventoryHelper.Currency.Remove(itemId, amount, "StorageDelete"))
		{
			return false;
		}
		SVGameNotifications.RaiseStorageDeleteResource(type, itemId, amount);
		return true;
	}

	private static bool IsStoredIn(ProtoInventoryItem item, FarmStorageType type)
	{
		if (item == null)
		{
			return false;
		}
		switch (type)
		{
			case FarmStorageType.Barn:
				return item.showInBarn;
			case FarmStorageType.Silo:
				return item.showInSilo;
			default:
				return item.showInBarn || item.showInSilo;
		}
	}

	/// <summary>
	/// Which building an item goes to; the barn for anything the silo does not take.
	/// </summary>
	private static FarmStorageType StorageOf(ProtoInventoryItem item)
	{
		return (item != null && item.showInSilo) ? FarmStorageType.Silo : FarmStorageType.Barn;
	}

	public int GetItemCount(FarmStorageType type, string itemId)
	{
		SVInventory currency = InventoryHelper.Currency;
		if (currency == null)
		{
			return 0;
		}
		ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
		return IsStoredIn(item, type) ? currency.GetCount(itemId) : 0;
	}

	public int GetTotalItemsCount(FarmStorageType type)
	{
		SVInventory currency = InventoryHelper.Currency;
		if (currency == null)
		{
			return 0;
		}
		int total = 0;
		foreach (string itemId in currency.GetAllItems())
		{
			ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
			if (IsStoredIn(item, type))
			{
				total += currency.GetCount(itemId);
			}
		}
		return total;
	}

	public StorageCheckResult CheckForOverflow(string itemId, int quantity)
	{
		return CheckForOverflow(new KeyValuePair<string, int>[] { new KeyValuePair<string, int>(itemId, quantity) });
	}

	/// <summary>
	/// Whether the items fit: for each building, what it holds plus what it would get must stay
	/// within its capacity. Items of neither building always fit.
	/// </summary>
	public StorageCheckResult CheckForOverflow(IEnumerable<KeyValuePair<string, int>> items)
	{
		int toBarn = 0;
		int toSilo = 0;
		if (items != null)
		{
			foreach (KeyValuePair<string, int> pair in items)
			{
				ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(pair.Key);
				if (pair.Value <= 0 || !IsStoredIn(item, FarmStorageType.All))
				{
					continue;
				}
				if (StorageOf(item) == FarmStorageType.Silo)
				{
					toSilo += pair.Value;
				}
				else
				{
					toBarn += pair.Value;
				}
			}
		}
		if (toBarn > 0 && GetTotalItemsCount(FarmStorageType.Barn) + toBarn > CurrentItemLimit(FarmStorageType.Barn))
		{
			return new StorageCheckResult { success = false, storageType = FarmStorageType.Barn };
		}
		if (toSilo > 0 && GetTotalItemsCount(FarmStorageType.Silo) + toSilo > CurrentItemLimit(FarmStorageType.Silo))
		{
			return new StorageCheckResult { success = false, storageType = FarmStorageType.Silo };
		}
		return new StorageCheckResult { success = true, storageType = FarmStorageType.All };
	}

	public bool RemoveFromSilo(string itemId, int amount, string reason)
	{
		SVInventory currency = InventoryHelper.Currency;
		return currency != null && currency.Remove(itemId, amount, reason);
	}

	/// <summary>
	/// Opens the dialog of the building that is full, so the player can make room or upgrade it;
	/// without a type, the building the check found full.
	/// </summary>
	public static void ShowUpgradeDialog(StorageCheckResult result, FarmStorageType type = FarmStorageType.All)
	{
		if (type == FarmStorageType.All)
		{
			type = result.storageType;
		}
		if (SVUIManager.Instance != null)
		{
			SVUIManager.Instance.OpenDialogByName(type == FarmStorageType.Silo ? kSiloDialog : kBarnDialog);
		}
	}
}
