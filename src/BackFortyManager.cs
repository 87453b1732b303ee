using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The back forty: goods the player packs on the farm to send to their web farm, and goods from
/// the web farm that wait here when the barn has no room for them.
/// </summary>
public class BackFortyManager : MonoBehaviour
{
	public static BackFortyManager Instance;

	private readonly List<BackFortyPackage> _outgoing = new List<BackFortyPackage>();
	private readonly Dictionary<string, int> _waitingGoods = new Dictionary<string, int>();

	/// <summary>
	/// The name of the player's web farm, shown in the dialogs.
	/// </summary>
	public string webFarmName
	{
		get
		{
			Friend self = SocialManager.Instance != null ? SocialManager.Instance.PlayerAsFriend : null;
			return self != null ? self.FarmName : string.Empty;
		}
	}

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

	public void ShowDialog()
	{
		SVUIManager.Instance.OpenDialogByName("BackFortyDialog");
	}

	public bool OutgoingPackages()
	{
		return _outgoing.Count > 0;
	}

	public int GetOutgoingCount(string itemId)
	{
		int count = 0;
		foreach (BackFortyPackage package in _outgoing)
		{
			if (package.itemId == itemId)
			{
				count += package.amount;
			}
		}
		return count;
	}

	/// <summary>
	/// The most of an item that can still be packed: what the player holds less what is packed.
	/// </summary>
	public int GetLimit(string itemId)
	{
		return Mathf.Max(0, InventoryHelper.Currency.GetCount(itemId) - GetOutgoingCount(itemId));
	}

	public BackFortyPackage CreateOutgoingPackage(string itemId, int amount)
	{
		amount = Mathf.Min(amount, GetLimit(itemId));
		if (string.IsNullOrEmpty(itemId) || amount <= 0)
		{
			return null;
		}
		BackFortyPackage package = new BackFortyPackage(itemId, amount);
		_outgoing.Add(package);
		return package;
	}

	public void ClearOutgoingPackages()
	{
		_outgoing.Clear();
	}

	/// <summary>
	/// Takes the packed goods out of the inventory; they leave for the web farm.
	/// </summary>
	public void SendOutgoingPackages()
	{
		foreach (BackFortyPackage package in _outgoing)
		{
			InventoryHelper.Currency.Remove(package.itemId, package.amount, "BackForty");
		}
		_outgoing.Clear();
		SVGameManager.RequestSaveUserBlob();
	}

	public int GetBarnFullSellPrice()
	{
		int price = 0;
		foreach (KeyValuePair<string, int> goods in _waitingGoods)
		{
			ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(goods.Key);
			if (item != null)
			{
				price += item.sellPrice * goods.Value;
			}
		}
		return price;
	}

	public void SellGoods(Vector3 sourcePosition)
	{
		int price = GetBarnFullSellPrice();
		_waitingGoods.Clear();
		if (price > 0)
		{
			UIHelper.DooberReward(GameProtoDatabase.GetSoftCostCurrencyName(), price, sourcePosition);
		}
	}
}
