using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sea trading between players: the player's own offers and sale slots, the offers of other
/// sellers (friends, co-op members, global players) and of the game's own NPC seller, the sync
/// timers that refresh them, and the daily limit on buys. Offers go through the trading server
/// (TradingManager): the player's own are posted once their goods are taken, fetched for the sell
/// dialog and collected once sold; other sellers' are found by a search (global) or fetched by
/// player (friends and co-op members) and bought there. The player's slots, buys and timers are
/// kept in the player's blob. It sits on the trading dock on the farm, where a tap opens the sell
/// dialog.
/// </summary>
public class SeafarerManager : SVTouchBehavior, IUserBlobCallbacks2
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
	/// <summary>Offers the player has made whose goods are not taken yet; posted once they are.</summary>
	private readonly List<SeafarerOffer> _unposted = new List<SeafarerOffer>();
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
		SVGameNotifications.TradingSellItem += OnTradingSellItem;
	}

	private void OnDestroy()
	{
		SVGameNotifications.TradingSellItem -= OnTradingSellItem;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public bool IsTradingClosed()
	{
		return SVLevelManager.Instance == null || SVLevelManager.Instance.Level < UnlockLevel;
	}

	/// <summary>
	/// A new offer of the player's; allianceOnly keeps it for the co-op's members. It is posted to
	/// the trading server once its goods are taken (TradingSellItem) while the player is still its
	/// seller; offers that callers give another seller stay on this device.
	/// </summary>
	public SeafarerOffer CreateOffer(string itemId, int amount, int price, bool allianceOnly = false)
	{
		SeafarerOffer offer = new SeafarerOffer();
		offer.id = TradingManager.Instance != null ? TradingManager.Instance.service.GetNextOfferID() : SVGameManager.PlayerIDString + "_" + SVTime.CurrentUnix() + "_" + (_offerCounter++);
		offer.seller = SVGameManager.PlayerIDString;
		offer.itemId = itemId;
		offer.amount = amount;
		offer.price = price;
		offer.costItem = (string)SVProtoDatabase.GetSetting("SoftCostCurrency");
		offer.allianceOnly = allianceOnly;
		_unposted.Add(offer);
		return offer;
	}

	private void OnTradingSellItem(string itemId, int amount, bool allianceOnly)
	{
		SeafarerOffer offer = _unposted.FindLast(o => o.itemId == itemId && o.amount == amount && o.allianceOnly == allianceOnly && o.seller == SVGameManager.PlayerIDString);
		_unposted.Clear();
		if (offer == null || TradingManager.Instance == null)
		{
			return;
		}
		OffersOf(offer.seller).Add(offer);
		TradingManager.Instance.PostOffer(ToTradingOffer(offer), true, TradingService.STYLE_VALUE_NORMAL, null, null);
	}

	/// <summary>
	/// Opens the sell dialog and fills it with the player's own offers from the trading server (as
	/// a bad connection when they cannot be fetched).
	/// </summary>
	public TradeSellDialog OpenSellDialog(bool directToMoreInfo = false)
	{
		TradeSellDialog dialog = SVUIManager.Instance.OpenCustomDialog<TradeSellDialog>();
		if (dialog == null)
		{
			return null;
		}
		dialog.EarlySetup(directToMoreInfo);
		TradingManager.Instance.service.FetchOffersByZid(TradingService.PlayerId, true, delegate(string zid, List<TradingOffer> offers)
		{
			List<SeafarerOffer> mine = StoreOffers(zid, offers);
			if (dialog != null)
			{
				dialog.Setup(mine, false);
			}
		}, delegate(TradingService.AuctionError error)
		{
			if (dialog != null)
			{
				dialog.Setup(null, true);
			}
			return false;
		});
		return dialog;
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (!(gesture is SVTapEvent))
		{
			return false;
		}
		OpenSellDialog();
		return true;
	}

	private List<SeafarerOffer> OffersOf(string playerId)
	{
		List<SeafarerOffer> offers;
		if (!_sellerOffers.TryGetValue(playerId, out offers))
		{
			offers = new List<SeafarerOffer>();
			_sellerOffers[playerId] = offers;
		}
		return offers;
	}

	/// <summary>Keeps the seller's offers as fetched from the server (open and sold ones) and returns them.</summary>
	private List<SeafarerOffer> StoreOffers(string playerId, List<TradingOffer> offers)
	{
		List<SeafarerOffer> stored = OffersOf(playerId);
		stored.Clear();
		foreach (TradingOffer offer in offers ?? new List<TradingOffer>())
		{
			if (offer.IsReverseAuction || (offer.state != TradingOffer.State.OPEN && offer.state != TradingOffer.State.CLOSED))
			{
				continue;
			}
			SeafarerOffer seafarerOffer = new SeafarerOffer();
			seafarerOffer.id = offer.id;
			seafarerOffer.seller = playerId;
			seafarerOffer.itemId = offer.itemId;
			seafarerOffer.amount = offer.amount;
			seafarerOffer.price = offer.price;
			seafarerOffer.costItem = offer.costItem;
			seafarerOffer.allianceOnly = offer.allianceOnly;
			if (offer.state == TradingOffer.State.CLOSED)
			{
				seafarerOffer.status = SeafarerOffer.STATUS_SOLD;
				seafarerOffer.buyer = offer.buyerZid;
			}
			stored.Add(seafarerOffer);
		}
		return stored;
	}

	private static TradingOffer ToTradingOffer(SeafarerOffer offer)
	{
		TradingOffer tradingOffer = new TradingOffer();
		tradingOffer.id = offer.id;
		tradingOffer.itemId = offer.itemId;
		tradingOffer.amount = offer.amount;
		tradingOffer.sellerZid = offer.seller;
		tradingOffer.price = offer.price;
		tradingOffer.costItem = offer.costItem;
		tradingOffer.allianceOnly = offer.allianceOnly;
		tradingOffer.state = TradingOffer.State.OPEN;
		return tradingOffer;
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

	/// <summary>
	/// Searches the trading server for the open offers of other players; the callback hears the
	/// sellers found (none when the search fails).
	/// </summary>
	public void FetchGlobalUsers(Action<HashSet<string>> callback)
	{
		GlobalSellersSearch search = new GlobalSellersSearch(SVZRuntime.GetOrDefault(ZRT_GLOBAL_SELLERS_TO_DISPLAY, 15), delegate(List<TradingOffer> found)
		{
			HashSet<string> sellers = new HashSet<string>();
			foreach (IGrouping<string, TradingOffer> seller in found.GroupBy(o => o.sellerZid))
			{
				if (seller.Key != null && seller.Key != TradingService.PlayerId)
				{
					StoreOffers(seller.Key, seller.ToList());
					sellers.Add(seller.Key);
				}
			}
			callback(new HashSet<string>(sellers.Where(u => !isFriendOrClanMember(u))));
		});
		TradingManager.Instance.service.SearchRandomOffers(search, null);
	}

	/// <summary>
	/// Fetches the offers of the player's friends and co-op members from the trading server; the
	/// callback hears those who have offers.
	/// </summary>
	public void FetchFriendsAndClanMembers(Action<HashSet<string>> callback)
	{
		HashSet<string> ids = new HashSet<string>();
		if (SocialManager.Instance != null)
		{
			ids.UnionWith(SocialManager.Instance.AppUserFriends.Keys);
		}
		AllianceInfo alliance = AllianceManager.CurrentAlliance;
		if (alliance != null)
		{
			ids.UnionWith(alliance.Members.Select(m => m.Id));
		}
		ids.Remove(TradingService.PlayerId);
		TradingManager.Instance.service.FetchOffersByZids(ids.ToList(), true, delegate(Dictionary<string, List<TradingOffer>> users)
		{
			foreach (KeyValuePair<string, List<TradingOffer>> user in users)
			{
				StoreOffers(user.Key, user.Value);
			}
			callback(new HashSet<string>(users.Keys.Where(u => ids.Contains(u) && OffersOf(u).Count > 0)));
		}, delegate(TradingService.AuctionError error)
		{
			callback(new HashSet<string>());
			return false;
		});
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

	/// <summary>
	/// Buys another seller's offer on the trading server; the response tells whether it was still
	/// for sale there.
	/// </summary>
	public void SetSold(SeafarerOffer offer, Action<bool> onResponse)
	{
		if (offer.status == SeafarerOffer.STATUS_SOLD)
		{
			onResponse(false);
			return;
		}
		TradingManager.Instance.service.BuyOffer(ToTradingOffer(offer), delegate(TradingOffer failed, TradingService.AuctionError error)
		{
			onResponse(false);
			return false;
		}, delegate(string userZid, List<TradingOffer> offers)
		{
			offer.status = SeafarerOffer.STATUS_SOLD;
			offer.buyer = SVGameManager.PlayerIDString;
			onResponse(true);
		});
	}

	/// <summary>
	/// The game itself buys the player's offer (during the tutorial); it leaves the trading server,
	/// so no player buys it too.
	/// </summary>
	public void AutoBuyOffer(SeafarerOffer offer)
	{
		if (TradingManager.Instance != null)
		{
			TradingManager.Instance.CancelOffer(ToTradingOffer(offer), null, null);
		}
		offer.status = SeafarerOffer.STATUS_SOLD;
		offer.buyer = kNPCSellerId;
		offer.autoBuy = true;
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// The player has collected the coins of a sold offer; the offer is done, on the trading server
	/// too unless the game bought it itself.
	/// </summary>
	public void SetCollected(SeafarerOffer offer)
	{
		offer.status = SeafarerOffer.STATUS_SOLD;
		OffersOf(offer.seller ?? string.Empty).Remove(offer);
		if (!offer.autoBuy && TradingManager.Instance != null)
		{
			TradingManager.Instance.service.CollectOffer(ToTradingOffer(offer), null, null);
		}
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

	/// <summary>One round of the trading server's search of players with open offers.</summary>
	private class GlobalSellersSearch : ITradingSearch
	{
		private readonly List<TradingOffer> _results = new List<TradingOffer>();
		private readonly Action<List<TradingOffer>> _done;
		private int _numPlayers;

		public GlobalSellersSearch(int numPlayers, Action<List<TradingOffer>> done)
		{
			_numPlayers = numPlayers;
			_done = done;
		}

		public string QueryId
		{
			get { return "players_with_offers"; }
		}

		public Dictionary<string, object> GetParams()
		{
			return new Dictionary<string, object> { { "numPlayers", _numPlayers }, { "playerId", TradingService.PlayerId } };
		}

		public bool IsComplete()
		{
			return false;
		}

		public void ProcessResult(TradingOffer offer)
		{
			if (offer != null && !_results.Contains(offer))
			{
				_results.Add(offer);
			}
		}

		public ITradingSearch Next()
		{
			return null;
		}

		public List<TradingOffer> GetResults()
		{
			return _results;
		}

		public void SetNewNumSearch(int numSearch)
		{
			_numPlayers = numSearch;
		}

		public void OnSuccess()
		{
			_done(_results);
		}

		public void OnFailure()
		{
			_done(new List<TradingOffer>());
		}
	}
}
