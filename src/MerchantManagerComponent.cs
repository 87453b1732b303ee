using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A merchant on the farm: keeps its board of offers (up to the merchant's maxOffers), builds new
/// offers from the merchant's sources, and closes offers as the player sells to it; a sold offer
/// stays on the board for the merchant's waitSeconds, then gives its slot to a new offer. Subclasses
/// (event and bundle merchants) change how offers are built, checked and sorted. The board is kept
/// in the player's blob through MerchantManager, under the merchant's id.
/// </summary>
public class MerchantManagerComponent : MonoBehaviour
{
	public const string WAIT_STATE = "wait";

	public string merchantId;

	protected ProtoMerchant _merchantData;
	protected List<MerchantOffer> _merchantOffers = new List<MerchantOffer>();

	private int _orderCounter;

	public virtual void Awake()
	{
	}

	protected virtual void Start()
	{
		Init();
	}

	protected virtual void OnEnable()
	{
		if (MerchantManager.Instance != null)
		{
			MerchantManager.Instance.Register(this);
		}
	}

	protected virtual void OnDisable()
	{
		if (MerchantManager.Instance != null)
		{
			MerchantManager.Instance.Unregister(this);
		}
	}

	/// <summary>
	/// Takes the merchant from the object's data, restores its saved board and fills the board up.
	/// </summary>
	protected virtual void Init()
	{
		if (string.IsNullOrEmpty(merchantId))
		{
			SVDataScript dataScript = GetComponent<SVDataScript>();
			if (dataScript != null)
			{
				merchantId = dataScript.ProtoInstanceName;
			}
		}
		if (string.IsNullOrEmpty(merchantId))
		{
			return;
		}
		_merchantData = SVProtoDatabase.GetDataByTypeAndId<ProtoMerchant>(merchantId);
		if (MerchantManager.Instance != null)
		{
			MerchantManager.Instance.Register(this);
			Dictionary<string, object> saved = MerchantManager.Instance.GetSavedBoard(merchantId);
			if (saved != null)
			{
				RestoreFromBlobData(saved);
			}
		}
		RefreshOffers();
	}

	/// <summary>The merchant's data; naming another merchant id switches this board to it.</summary>
	public ProtoMerchant GetMerchant(string id = null)
	{
		if (!string.IsNullOrEmpty(id) && id != merchantId)
		{
			merchantId = id;
			_merchantData = null;
		}
		if (_merchantData == null && !string.IsNullOrEmpty(merchantId))
		{
			_merchantData = SVProtoDatabase.GetDataByTypeAndId<ProtoMerchant>(merchantId);
		}
		return _merchantData;
	}

	public List<MerchantOffer> GetOffers()
	{
		return _merchantOffers;
	}

	/// <summary>Sold offers whose wait is over leave the board, which fills up again.</summary>
	private void Update()
	{
		long now = SVTime.CurrentUnix();
		if (_merchantOffers.RemoveAll(o => o.state == MerchantOffer.STATE_COMPLETE && o.dismissTime <= now) > 0)
		{
			RefreshOffers();
		}
	}

	/// <summary>Fills the board up to the merchant's maxOffers with valid new offers.</summary>
	public virtual void RefreshOffers()
	{
		if (_merchantData == null)
		{
			return;
		}
		bool changed = false;
		for (int tries = _merchantData.maxOffers - _merchantOffers.Count; tries > 0; tries--)
		{
			MerchantOffer offer = GetNewOffer();
			if (offer != null && ValidateOffer(offer))
			{
				_merchantOffers.Add(offer);
				changed = true;
			}
		}
		SortOffers();
		for (int i = 0; i < _merchantOffers.Count; i++)
		{
			_merchantOffers[i].index = i;
		}
		if (changed)
		{
			UpdateOfferData();
		}
	}

	/// <summary>An offer may not repeat one already on the board.</summary>
	protected virtual bool ValidateOffer(MerchantOffer offer)
	{
		return !_merchantOffers.Any(n => n.id == offer.id);
	}

	/// <summary>Open offers first, waiting ones next, sold ones last.</summary>
	protected virtual void SortOffers()
	{
		_merchantOffers = _merchantOffers.OrderBy(o => o.state == MerchantOffer.STATE_COMPLETE ? 2 : (o.state == WAIT_STATE ? 1 : 0)).ToList();
	}

	/// <summary>The offers the merchant could make now, one per source that the player qualifies for.</summary>
	protected virtual List<MerchantOffer> BuildOfferPool(bool shuffle = true)
	{
		List<MerchantOffer> pool = new List<MerchantOffer>();
		if (_merchantData == null || _merchantData.sources == null)
		{
			return pool;
		}
		int level = SVLevelManager.Instance != null ? SVLevelManager.Instance.Level : 0;
		foreach (ProtoMerchantSource source in _merchantData.sources)
		{
			if (!source.customRequirement.EvaluateOrDefault(true))
			{
				continue;
			}
			ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(source.itemId);
			if (item == null || item.levelUnlock > level || (_merchantData.checkCraftingAbility && !item.CanCraft()))
			{
				continue;
			}
			pool.Add(BuildSingleOffer(item, source));
		}
		return shuffle ? SortOfferPool(pool) : pool;
	}

	/// <summary>Orders the pool by chance, each weighted by a random factor.</summary>
	protected virtual List<MerchantOffer> SortOfferPool(List<MerchantOffer> offerPool)
	{
		foreach (MerchantOffer offer in offerPool)
		{
			offer.chances *= UnityEngine.Random.Range(0f, 1f);
		}
		return offerPool.OrderByDescending(o => o.chances).ToList();
	}

	/// <summary>
	/// An offer for one of the item at its value in coins and experience, with the merchant's
	/// bonus multipliers.
	/// </summary>
	protected virtual MerchantOffer BuildSingleOffer(ProtoInventoryItem item, ProtoMerchantSource source)
	{
		MerchantOffer offer = new MerchantOffer();
		offer.id = source.merchantId + "_" + item.id;
		offer.orderId = merchantId + "_" + SVTime.CurrentUnix() + "_" + (_orderCounter++);
		offer.merchantId = string.IsNullOrEmpty(source.merchantId) ? merchantId : source.merchantId;
		offer.itemId = item.id;
		offer.items = new string[] { item.id };
		offer.protoItem = item;
		offer.sourceType = (item.creationTimeSeconds > 0) ? MerchantManager.SourceType.craft : MerchantManager.SourceType.crop;
		offer.amount = 1;
		offer.coinPrice = item.value() * offer.amount;
		offer.bonus = Mathf.RoundToInt((_merchantData.goldBonusMultiplier - 1f) * offer.coinPrice);
		offer.xp = item.offerXp * offer.amount;
		offer.xpBonus = Mathf.RoundToInt((_merchantData.xpBonusMultiplier - 1f) * offer.xp);
		offer.duration = _merchantData.activeSeconds;
		offer.dismissTime = SVTime.CurrentUnix() + offer.duration;
		offer.chances = source.chance;
		return offer;
	}

	/// <summary>The first offer of a fresh pool that is not on the board yet; null if there is none.</summary>
	public virtual MerchantOffer GetNewOffer(int oldOfferIndex = -1, bool isDismiss = false)
	{
		foreach (MerchantOffer offer in BuildOfferPool(true))
		{
			if (!_merchantOffers.Any(n => n.id == offer.id))
			{
				return offer;
			}
		}
		return null;
	}

	/// <summary>How long a slot waits for its next offer.</summary>
	protected int GetWaitSeconds()
	{
		return (_merchantData == null) ? 0 : _merchantData.waitSeconds;
	}

	/// <summary>
	/// Takes the goods (not when paid to complete), pays the offer's coins and bonus and its
	/// experience, closes the offer (its slot waits the merchant's waitSeconds), reports the sale
	/// and saves; returns the closed offer.
	/// </summary>
	public virtual MerchantOffer Sell(MerchantOffer offer, Vector3 dooberStartPosition, bool isPayToComplete)
	{
		PayForOffer(offer, dooberStartPosition, isPayToComplete);
		offer.state = MerchantOffer.STATE_COMPLETE;
		offer.dismissTime = SVTime.CurrentUnix() + GetWaitSeconds();
		SVGameNotifications.RaiseMarketSell(offer.itemId, offer.amount, offer.merchantId);
		UpdateOfferData();
		return offer;
	}

	protected virtual void PayForOffer(MerchantOffer offer, Vector3 dooberStartPosition, bool isPayToComplete)
	{
		if (!isPayToComplete)
		{
			InventoryHelper.Currency.Remove(offer.itemId, offer.amount, "Sell", "player sold items to merchant-" + offer.merchantId);
		}
		if (offer.coinPrice + offer.bonus > 0)
		{
			UIHelper.DooberReward(GameProtoDatabase.GetSoftCostCurrencyName(), offer.coinPrice + offer.bonus, dooberStartPosition, 0);
		}
		if (offer.xp + offer.xpBonus > 0)
		{
			UIHelper.DooberReward("xp", offer.xp + offer.xpBonus, dooberStartPosition, 1);
		}
	}

	/// <summary>Stores the board for the next save.</summary>
	protected void UpdateOfferData()
	{
		SVGameManager.RequestSaveUserBlob();
	}

	public virtual BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveList offers = new BlobSaveList();
		foreach (MerchantOffer offer in _merchantOffers)
		{
			offers.Add(offer.Save());
		}
		BlobSaveDictionary blobData = new BlobSaveDictionary();
		blobData.Add("offers", offers);
		return blobData;
	}

	public virtual void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_merchantOffers.Clear();
		List<Dictionary<string, object>> offers = membersAndValues.GetList<Dictionary<string, object>>("offers");
		if (offers != null)
		{
			foreach (Dictionary<string, object> data in offers)
			{
				_merchantOffers.Add(MerchantOffer.Load(data));
			}
		}
	}
}
