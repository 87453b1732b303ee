using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sea trading between players: the player's own offers and sale slots, the offers of other
/// sellers (friends, co-op members, global players) and of the game's own NPC seller, the sync
/// timers that refresh them, and the daily limit on buys. Other players' offers come from the
/// trading server; this build has no client for it, so fetches find no other sellers and only the
/// NPC seller trades. The player's slots, buys and timers are kept in the player's blob.
/// </summary>
public class SeafarerManager : MonoBehaviour, IUserBlobCallbacks2
{
	public delegate void GetFriendDelegate(Friend friend);

	public const string ZRT_GLOBAL_SELLERS_TO_DISPLAY = "GlobalSellersToDisplay";

	private const string kTradingFTUEFlag = "TradingFTUE_Complete";
	private const string kExtraSlotFTUEFlag = "ExtraSlotFTUE_Complete";
	private const string kNPCSellerId = "NPC";
	private const int kDefaultSyncHours = 1;
	private const int kDefaultItemsForSale = 6;
	private const int kDefaultDailyBuyLimit = 20;

	public static SeafarerManager Instance { get; private set; }

	public static event Action OnClearGlobalTrading;

	/// <summary>Offers of other sellers by seller id, as last fetched.</summary>
	private readonly Dictionary<string, List<SeafarerOffer>> _sellerOffers = new Dictionary<string, List<SeafarerOffer>>();
	private readonly HashSet<string> _unlockedSlots = new HashSet<string>();
	private int _offerCounter;
	private long _nextGlobalSync;
	private long _buyDay;
	private int _boughtToday;

	/// <summary>The NPC seller's current offers, where it sits among the sellers (-1 before it is placed), which were sold.</summary>
	public List<SeafarerOffer> NPCOffers;
	public bool[] soldNPCOffers;
	public int NPCLocation = -1;
	public int Seed;

	public int UnlockLevel
	{
		get { return SVProtoDatabase.GetSettingOrDefault("SeafaringUnlockLevel", 0); }
	}

	public int itemsForSale
	{
		get { return SVProtoDatabase.GetSettingOrDefault("SeafaringNPCItemsForSale", kDefaultItemsForSale); }
	}

	/// <summary>The first extra sale slot is free until the player has taken it.</summary>
	public static bool ExtraSlotFTUE
	{
		get { return InventoryHelper.GetFlag(kExtraSlotFTUEFlag) == 0; }
	}

	public static bool IsTradingFTUEActive()
	{
		return Instance != null && !Instance.IsTradingClosed() && InventoryHelper.GetFlag(kTradingFTUEFlag) == 0;
	}

	public static void EndTradingFTUE()
	{
		InventoryHelper.SetFlag(kTradingFTUEFlag, 1);
	}

	/// <summary>Expression function: how many sale slots the player has: the initial ones and those bought.</summary>
	public static object getUnlockedSlots(ProtoExpressionEvalContext evalContext, object[] args)
	{
		int bought = Instance == null ? 0 : Instance._unlockedSlots.Count;
		return SVProtoDatabase.GetSettingOrDefault("SeafaringInitialOfferSlots", 0) + bought;
	}

	private void Awake()
	{
		Instance = this;
		Seed = UnityEngine.Random.Range(0, int.MaxValue);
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

	public bool IsTradingClosed()
	{
		return SVLevelManager.Instance == null || SVLevelManager.Instance.Level < UnlockLevel;
	}

	/// <summary>A new offer of the player's; allianceOnly keeps it for the co-op's members.</summary>
	public SeafarerOffer CreateOffer(string itemId, int amount, int price, bool allianceOnly = false)
	{
		SeafarerOffer offer = new SeafarerOffer();
		offer.id = SVGameManager.PlayerIDString + "_" + SVTime.CurrentUnix() + "_" + (_offerCounter++);
		offer.seller = SVGameManager.PlayerIDString;
		offer.itemId = itemId;
		offer.amount = amount;
		offer.price = price;
		offer.costItem = (string)SVProtoDatabase.GetSetting("SoftCostCurrency");
		offer.allianceOnly = allianceOnly;
		return offer;
	}

	public void GetFriend(string playerId, GetFriendDelegate callback)
	{
		Friend friend = SocialManager.Instance == null ? null : SocialManager.Instance.GetFriendByPID(playerId, false);
		callback(friend);
	}

	public bool isFriendOrClanMember(string playerId)
	{
		if (SocialManager.Instance != null && SocialManager.Instance.GetFriendByPID(playerId, false) != null)
		{
			return true;
		}
		AllianceInfo alliance = AllianceManager.CurrentAlliance;
		return alliance != null && alliance.Members.Any(m => m.Id == playerId);
	}

	/// <summary>Friends and co-op members first, the other sellers after, each group in its order.</summary>
	public List<string> SortUsers(IEnumerable<string> users)
	{
		return users.Where(isFriendOrClanMember).Concat(users.Where(u => !isFriendOrClanMember(u))).ToList();
	}

	/// <summary>Sellers with the most open offers first.</summary>
	public List<string> SortUsersByNumOffers(IEnumerable<string> users)
	{
		return users.OrderByDescending(u => OpenOffers(u).Count()).ToList();
	}

	public SeafarerOfferStatus GetSeafarerOfferStatus(string playerId)
	{
		List<SeafarerOffer> offers;
		return _sellerOffers.TryGetValue(playerId ?? string.Empty, out offers) ? GetSeafarerOfferStatus(offers) : SeafarerOfferStatus.Unavailable;
	}

	/// <summary>Valid while an offer is still open, stale once every offer is sold, unavailable with none.</summary>
	public SeafarerOfferStatus GetSeafarerOfferStatus(List<SeafarerOffer> offers)
	{
		if (offers == null || offers.Count == 0)
		{
			return SeafarerOfferStatus.Unavailable;
		}
		return offers.Any(o => o.status != SeafarerOffer.STATUS_SOLD) ? SeafarerOfferStatus.Valid : SeafarerOfferStatus.Stale;
	}

	/// <summary>Drops the seller's sold offers and returns those left (none for an unknown seller).</summary>
	public List<SeafarerOffer> SanitizeOffers(string playerId)
	{
		List<SeafarerOffer> offers;
		if (!_sellerOffers.TryGetValue(playerId ?? string.Empty, out offers))
		{
			return new List<SeafarerOffer>();
		}
		offers.RemoveAll(o => o.status == SeafarerOffer.STATUS_SOLD);
		return offers;
	}

	private IEnumerable<SeafarerOffer> OpenOffers(string playerId)
	{
		List<SeafarerOffer> offers;
		return _sellerOffers.TryGetValue(playerId ?? string.Empty, out offers) ? offers.Where(o => o.status != SeafarerOffer.STATUS_SOLD) : Enumerable.Empty<SeafarerOffer>();
	}

	/// <summary>Fetches the offers of global sellers; the callback hears the sellers found.</summary>
	public void FetchGlobalUsers(Action<HashSet<string>> callback)
	{
		callback(new HashSet<string>(_sellerOffers.Keys.Where(u => !isFriendOrClanMember(u))));
	}

	/// <summary>Fetches the offers of friends and co-op members; the callback hears the sellers found.</summary>
	public void FetchFriendsAndClanMembers(Action<HashSet<string>> callback)
	{
		callback(new HashSet<string>(_sellerOffers.Keys.Where(isFriendOrClanMember)));
	}

	public int SecondsUntilNextSync()
	{
		return (int)Math.Max(0, _nextGlobalSync - SVTime.CurrentUnix());
	}

	public void UpdateGlobalOfferSync()
	{
		_nextGlobalSync = SVTime.CurrentUnix() + SVProtoDatabase.GetSettingOrDefault("SeafaringRandomOfferTime", kDefaultSyncHours) * 3600;
		SVGameManager.RequestSaveUserBlob();
	}

	public void SpeedUpNextGlobalOfferTime()
	{
		_nextGlobalSync = SVTime.CurrentUnix();
	}

	/// <summary>The NPC seller brings new offers: a new seed, nothing sold, a new place.</summary>
	public void SpeedUpNextNPCOfferTime()
	{
		Seed = UnityEngine.Random.Range(0, int.MaxValue);
		NPCOffers = null;
		soldNPCOffers = null;
		NPCLocation = -1;
	}

	public void ClearGlobalOffers()
	{
		_sellerOffers.Clear();
		if (OnClearGlobalTrading != null)
		{
			OnClearGlobalTrading();
		}
	}

	/// <summary>Forgets the fetched offers of other sellers when the board closes.</summary>
	public void ClearItems()
	{
		_sellerOffers.Clear();
	}

	/// <summary>The player may buy while today's buys are under the daily limit.</summary>
	public bool CanBuy()
	{
		RollBuyDay();
		return _boughtToday < SVProtoDatabase.GetSettingOrDefault("SeafaringDailyBuyLimit", kDefaultDailyBuyLimit);
	}

	/// <summary>Counts a purchase towards today's limit.</summary>
	public void BuyItems(string itemId, int amount)
	{
		RollBuyDay();
		_boughtToday++;
		SVGameManager.RequestSaveUserBlob();
	}

	private void RollBuyDay()
	{
		long today = SVTime.CurrentUnix() / 86400;
		if (today != _buyDay)
		{
			_buyDay = today;
			_boughtToday = 0;
		}
	}

	/// <summary>Buys another seller's offer; the response tells whether it was still for sale.</summary>
	public void SetSold(SeafarerOffer offer, Action<bool> onResponse)
	{
		bool available = offer.status != SeafarerOffer.STATUS_SOLD;
		if (available)
		{
			offer.status = SeafarerOffer.STATUS_SOLD;
			offer.buyer = SVGameManager.PlayerIDString;
		}
		onResponse(available);
	}

	/// <summary>The game itself buys the player's offer (during the tutorial).</summary>
	public void AutoBuyOffer(SeafarerOffer offer)
	{
		offer.status = SeafarerOffer.STATUS_SOLD;
		offer.buyer = kNPCSellerId;
		offer.autoBuy = true;
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>The player has collected the coins of a sold offer; the offer is done.</summary>
	public void SetCollected(SeafarerOffer offer)
	{
		offer.status = SeafarerOffer.STATUS_SOLD;
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>Pays for an extra sale slot (the first is free during its introduction) and opens it.</summary>
	public void BuySlot(SVInventory currencyInventory, string hardCurrency, ProtoSeafaringOffer slot)
	{
		if (ExtraSlotFTUE)
		{
			InventoryHelper.SetFlag(kExtraSlotFTUEFlag, 1);
		}
		else if (!currencyInventory.Remove(hardCurrency, slot.unlockPrice, "TradingBuySlot", slot.id))
		{
			return;
		}
		_unlockedSlots.Add(slot.id);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>How many of the player's sale slots hold an unsold co-op-only offer.</summary>
	public int GetNumCoopOnlySlotsInUse()
	{
		List<SeafarerOffer> mine;
		return _sellerOffers.TryGetValue(SVGameManager.PlayerIDString, out mine) ? mine.Count(o => o.allianceOnly && o.status != SeafarerOffer.STATUS_SOLD) : 0;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveList slots = new BlobSaveList();
		foreach (string slot in _unlockedSlots)
		{
			slots.Add(slot);
		}
		return new BlobSaveDictionary()
		{
			{ "slots", slots },
			{ "nextSync", _nextGlobalSync },
			{ "buyDay", _buyDay },
			{ "bought", _boughtToday },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_unlockedSlots.Clear();
		List<string> slots = membersAndValues.GetList<string>("slots");
		if (slots != null)
		{
			_unlockedSlots.UnionWith(slots);
		}
		_nextGlobalSync = membersAndValues.GetOrDefault("nextSync", 0L);
		_buyDay = membersAndValues.GetOrDefault("buyDay", 0L);
		_boughtToday = membersAndValues.GetOrDefault("bought", 0);
	}
}
