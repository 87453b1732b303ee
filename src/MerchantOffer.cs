using System.Collections.Generic;

/// <summary>
/// One order on a merchant's board: the merchant asks for an amount of an item and pays coins,
/// bonus coins, experience and (for event merchants) event points. state is empty while the offer
/// is open, "wait" while its slot waits for the next offer, "unveiling" once it is shown, and
/// "complete" once sold. Save and Load give its dictionary form for the player's blob.
/// </summary>
public class MerchantOffer
{
	public const string STATE_COMPLETE = "complete";

	public string id;
	public string orderId;
	public string merchantId;
	public string itemId;
	public string[] items;
	public ProtoInventoryItem protoItem;
	public MerchantManager.SourceType sourceType;
	public int index = -1;
	public int amount;
	public int coinPrice;
	public int bonus;
	public int xp;
	public int xpBonus;
	public int points;
	public int duration;
	public long dismissTime;
	public float chances;
	public bool isJackpot;
	public string state = string.Empty;

	private long _createdTime;

	public MerchantOffer()
	{
		_createdTime = SVTime.CurrentUnix();
	}

	/// <summary>True while the offer is open and the player holds the items it asks for.</summary>
	public bool check()
	{
		if (state == STATE_COMPLETE || state == MerchantManagerComponent.WAIT_STATE)
		{
			return false;
		}
		SVInventory inventory = InventoryHelper.Currency;
		return inventory != null && inventory.GetCount(itemId) >= amount;
	}

	/// <summary>An offer is shown once it has been on the board for the merchant's wait time.</summary>
	public bool shouldUnveil(int offerWaitSeconds)
	{
		return state != STATE_COMPLETE && SVTime.CurrentUnix() >= _createdTime + offerWaitSeconds;
	}

	public BlobSaveDictionary Save()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		data.Add("id", id ?? string.Empty);
		data.Add("orderId", orderId ?? string.Empty);
		data.Add("merchantId", merchantId ?? string.Empty);
		data.Add("itemId", itemId ?? string.Empty);
		data.Add("sourceType", (int)sourceType);
		data.Add("index", index);
		data.Add("amount", amount);
		data.Add("coinPrice", coinPrice);
		data.Add("bonus", bonus);
		data.Add("xp", xp);
		data.Add("xpBonus", xpBonus);
		data.Add("points", points);
		data.Add("duration", duration);
		data.Add("dismissTime", dismissTime);
		data.Add("created", _createdTime);
		data.Add("isJackpot", isJackpot);
		data.Add("state", state ?? string.Empty);
		BlobSaveList itemList = new BlobSaveList();
		if (items != null)
		{
			foreach (string item in items)
			{
				itemList.Add(item);
			}
		}
		data.Add("items", itemList);
		return data;
	}

	public static MerchantOffer Load(Dictionary<string, object> data)
	{
		MerchantOffer offer = new MerchantOffer();
		offer.id = data.GetOrDefault("id", string.Empty);
		offer.orderId = data.GetOrDefault("orderId", string.Empty);
		offer.merchantId = data.GetOrDefault("merchantId", string.Empty);
		offer.itemId = data.GetOrDefault("itemId", string.Empty);
		offer.sourceType = (MerchantManager.SourceType)data.GetOrDefault("sourceType", 0);
		offer.index = data.GetOrDefault("index", -1);
		offer.amount = data.GetOrDefault("amount", 0);
		offer.coinPrice = data.GetOrDefault("coinPrice", 0);
		offer.bonus = data.GetOrDefault("bonus", 0);
		offer.xp = data.GetOrDefault("xp", 0);
		offer.xpBonus = data.GetOrDefault("xpBonus", 0);
		offer.points = data.GetOrDefault("points", 0);
		offer.duration = data.GetOrDefault("duration", 0);
		offer.dismissTime = data.GetOrDefault("dismissTime", 0L);
		offer._createdTime = data.GetOrDefault("created", offer._createdTime);
		offer.isJackpot = data.GetOrDefault("isJackpot", false);
		offer.state = data.GetOrDefault("state", string.Empty);
		List<string> items = data.GetList<string>("items");
		offer.items = (items == null) ? new string[] { offer.itemId } : items.ToArray();
		offer.protoItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(offer.itemId);
		return offer;
	}
}
