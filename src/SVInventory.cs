using System.Collections.Generic;

/// <summary>
/// One of the player's inventories (currency, items, flags ...): a count per item. Every change
/// raises ResourceChanged; changes to the currency inventory are also reported with their reason.
/// An item's cap is its maxInventoryCount in the content database (0 for none); an add that would
/// pass it is cut at the cap unless overflow is allowed.
/// </summary>
public class SVInventory
{
	private const string kCurrencyInventory = "currency";

	private readonly string name;
	private readonly Dictionary<string, int> counts = new Dictionary<string, int>();

	public SVInventory(string name)
	{
		this.name = name;
	}

	public string GetName()
	{
		return name;
	}

	public virtual int GetCount(string itemName)
	{
		int count;
		return itemName != null && counts.TryGetValue(itemName, out count) ? count : 0;
	}

	/// <summary>Every item this inventory has held.</summary>
	public List<string> GetAllItems()
	{
		return new List<string>(counts.Keys);
	}

	public int GetMaxValue(string itemName)
	{
		ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
		return item == null || item.maxInventoryCount <= 0 ? int.MaxValue : item.maxInventoryCount;
	}

	public bool IsAtInventoryCap(string itemName)
	{
		return GetCount(itemName) >= GetMaxValue(itemName);
	}

	public virtual void Add(string itemName, int amount, string reason = "", bool allowMaxOverflow = false, string description = null, bool updateHud = true)
	{
		int current = GetCount(itemName);
		int target = current + amount;
		ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
		bool overflowAllowed = allowMaxOverflow || (item != null && item.allowMaxOverflow);
		int max = GetMaxValue(itemName);
		if (!overflowAllowed && amount > 0 && target > max)
		{
			target = System.Math.Max(current, max);
			SVEngineNotifications.RaiseInventoryCurrencyClamped(itemName, current + amount - target);
		}
		Change(itemName, target, reason, description, updateHud);
	}

	/// <summary>Takes the amount away; false, changing nothing, when there isn't that much.</summary>
	public virtual bool Remove(string itemName, int amount, string reason = "", string description = null)
	{
		if (GetCount(itemName) < amount)
		{
			return false;
		}
		Change(itemName, GetCount(itemName) - amount, reason, description, true);
		return true;
	}

	/// <summary>Sets the count, with no cap.</summary>
	public void ForceSet(string itemName, int value)
	{
		Change(itemName, value, "ForceSet", null, true);
	}

	/// <summary>True when every item is held in at least the amount given.</summary>
	public bool CheckInventory(IEnumerable<KeyValuePair<string, int>> requirements)
	{
		foreach (KeyValuePair<string, int> requirement in requirements)
		{
			if (GetCount(requirement.Key) < requirement.Value)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>Takes all the amounts away, or nothing when any is short.</summary>
	public bool DeductInventory(IEnumerable<KeyValuePair<string, int>> costs, string reason, string description = null)
	{
		if (!CheckInventory(costs))
		{
			return false;
		}
		foreach (KeyValuePair<string, int> cost in costs)
		{
			Remove(cost.Key, cost.Value, reason, description);
		}
		return true;
	}

	/// <summary>A spend of the premium currency is confirmed with the player first.</summary>
	public bool NeedConfirm(string itemName, int amount)
	{
		return amount > 0 && itemName == GameProtoDatabase.GetHardCostCurrencyName();
	}

	internal Dictionary<string, int> Counts
	{
		get { return counts; }
	}

	private void Change(string itemName, int value, string reason, string description, bool updateHud)
	{
		int delta = value - GetCount(itemName);
		counts[itemName] = value;
		if (delta != 0 && name == kCurrencyInventory)
		{
			SVEngineNotifications.RaiseInventoryCurrencyChanged(reason, itemName, delta, description);
		}
		SVEngineNotifications.RaiseResourceChanged(name, itemName, value, delta, updateHud);
		SVGameManager.RequestSaveUserBlob();
	}
}
