using System.Collections.Generic;
using UnityEngine;
using Wellezo.Zdk.Services.Common;

/// <summary>
/// The back forty: goods the player packs on the farm to send to their web farm, and goods from
/// the web farm that wait here when the barn has no room for them. Goods from the web farm are
/// looked for every few seconds: their arrival is told (goods-waiting dialog), what fits goes into
/// the storage, and what does not waits, offered for sale or a bigger barn (inventory-full dialog).
/// </summary>
public class BackFortyManager : MonoBehaviour, IUserBlobCallbacksSimple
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

	private bool _toldFull;

	private void Awake()
	{
		Instance = this;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		SVEngineNotifications.PeriodicUpdate3sec += ReceiveIncomingPackages;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.PeriodicUpdate3sec -= ReceiveIncomingPackages;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void ShowDialog()
	{
		GameObject dialog = SVUIManager.Instance.OpenDialogByName("BackFortyDialog");
		if (dialog != null)
		{
			dialog.GetComponent<BackFortyDialog>().Setup();
		}
	}

	public bool HasWaitingGoods()
	{
		return _waitingGoods.Count > 0;
	}

	/// <summary>
	/// Takes the goods that the web farm sent, then stores what waits.
	/// </summary>
	public void ReceiveIncomingPackages()
	{
		if (SVGameManager.VisitMode || InventoryHelper.Currency == null)
		{
			return;
		}
		List<KeyValuePair<string, int>> arrived = BackForty.Take(BackForty.MobileFarm, SVGameManager.PlayerIDString);
		foreach (KeyValuePair<string, int> goods in arrived)
		{
			int waiting;
			_waitingGoods.TryGetValue(goods.Key, out waiting);
			_waitingGoods[goods.Key] = waiting + goods.Value;
		}
		if (arrived.Count > 0)
		{
			StatManager.Instance.TrackCount("game_actions", "web_truck", "truck_received", arrived.Count);
			SVUIManager.Instance.OpenDialogByName("BackFortyGoodsWaitingDialog");
			SVGameManager.RequestSaveUserBlob();
		}
		StoreWaitingGoods();
	}

	/// <summary>
	/// Waiting goods that the storage has room for go into it; when some still find no room, the
	/// player is told once (until no goods wait any more).
	/// </summary>
	private void StoreWaitingGoods()
	{
		foreach (KeyValuePair<string, int> goods in new List<KeyValuePair<string, int>>(_waitingGoods))
		{
			if (FarmStorageManager.Instance == null || FarmStorageManager.Instance.CheckForOverflow(goods.Key, goods.Value).success)
			{
				InventoryHelper.Currency.Add(goods.Key, goods.Value, "BackForty");
				_waitingGoods.Remove(goods.Key);
				SVGameManager.RequestSaveUserBlob();
			}
		}
		if (_waitingGoods.Count == 0)
		{
			_toldFull = false;
		}
		else if (!_toldFull)
		{
			_toldFull = true;
			SVUIManager.Instance.OpenDialogByName("BackFortyInventoryFullDialog");
		}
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
	/// Takes the packed goods out of the inventory and sends them to the web farm.
	/// </summary>
	public void SendOutgoingPackages()
	{
		foreach (BackFortyPackage package in _outgoing)
		{
			InventoryHelper.Currency.Remove(package.itemId, package.amount, "BackForty");
			BackForty.Post(BackForty.WebFarm, SVGameManager.PlayerIDString, package.itemId, package.amount);
		}
		StatManager.Instance.TrackCount("game_actions", "web_truck", "truck_send", _outgoing.Count);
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
		_toldFull = false;
		SVGameManager.RequestSaveUserBlob();
		if (price > 0)
		{
			UIHelper.DooberReward(GameProtoDatabase.GetSoftCostCurrencyName(), price, sourcePosition);
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		BlobSaveDictionary waiting = new BlobSaveDictionary();
		foreach (KeyValuePair<string, int> goods in _waitingGoods)
		{
			waiting.Add(goods.Key, goods.Value);
		}
		data.Add("waiting", waiting);
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_waitingGoods.Clear();
		Dictionary<string, object> waiting = membersAndValues == null ? null : membersAndValues.GetDictionary("waiting");
		if (waiting != null)
		{
			foreach (KeyValuePair<string, object> goods in waiting)
			{
				_waitingGoods[goods.Key] = System.Convert.ToInt32(goods.Value);
			}
		}
	}
}
