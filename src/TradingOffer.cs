/*
 * Holds one trading offer and converts it to and from a string-keyed dictionary. CreateOffer makes
 * an empty offer, sets its id and then lets Load overlay the dictionary, while CreateReverseOffer
 * fills a help request directly from its arguments. Save writes every field and Load reads the
 * same keys back, so a saved dictionary loaded into a fresh offer gives back the same values.
 */
using System.Collections.Generic;

/// <summary>
/// One offer on the trading server: a seller puts up an amount of an item at a price per unit in
/// costItem; a buyer closes it and the seller collects. A reverse auction (a help request) carries
/// the request's data instead. Load and Save read and write the server's dictionary form.
/// </summary>
public class TradingOffer
{
	/// <summary>
	/// Save stores the state as its int value and Load casts it back, so the order of these members
	/// is what gets stored; reordering them changes what stored values mean, for example 2 being
	/// CLOSED.
	/// </summary>
	public enum State
	{
		OPEN,
		ACTIVE,
		CLOSED,
		EXPIRED,
		CANCELLED,
		REWARDED,
		DELETED
	}

	private const string kItemIdKey = "itemId";
	private const string kAmountKey = "amount";
	private const string kSellerKey = "sellerId";
	private const string kExpiresKey = "expires";
	private const string kActiveSecondsKey = "activeSeconds";
	private const string kAdvertiseEndKey = "rankEndTime";
	private const string kReverseKey = "reverseAuction";
	private const string kAllianceOnlyKey = "allianceOnly";
	private const string kCostItemKey = "costItem";

	public string id;
	public string itemId;
	public int amount;
	public string sellerZid;
	public string buyerZid;
	public State state;
	public long expires;
	public int activeSeconds;
	public bool allianceOnly;
	public int price;
	public string costItem;
	public long advertiseEndTime;
	public bool watched;
	public string _reverseAuctionData;

	public bool IsAdvertised
	{
		// Compared with the current Unix time. With advertiseEndTime at now plus 60 the offer
		// counts as advertised for 60 seconds; at its default of 0 it never does.
		get { return advertiseEndTime > SVTime.CurrentUnix(); }
	}

	public bool IsReverseAuction
	{
		get { return _reverseAuctionData != null; }
	}

	public bool IsRewarded
	{
		get { return state == State.REWARDED; }
	}

	public bool IsDeleted
	{
		get { return state == State.DELETED; }
	}

	public static TradingOffer CreateOffer(string offerId, Dictionary<string, object> offerDict)
	{
		TradingOffer offer = new TradingOffer();
		// The id is set before Load so that it survives when the dictionary lacks the market id
		// key.
		offer.id = offerId;
		offer.Load(offerDict);
		return offer;
	}

	/// <summary>
	/// A help request of the player: the requested amount of an item, open until expires and
	/// shown to helpers for activeSeconds.
	/// </summary>
	public static TradingOffer CreateReverseOffer(string offerId, long expires, string itemId, int amount, string reverseAuctionData, bool allianceOnly, int activeSeconds)
	{
		TradingOffer offer = new TradingOffer();
		offer.id = offerId;
		offer.expires = expires;
		offer.itemId = itemId;
		offer.amount = amount;
		offer._reverseAuctionData = reverseAuctionData;
		offer.allianceOnly = allianceOnly;
		offer.activeSeconds = activeSeconds;
		offer.sellerZid = TradingService.PlayerId;
		// The player is the seller and the request starts active; price and costItem stay at 0 and
		// null.
		offer.state = State.ACTIVE;
		return offer;
	}

	public void UpdateState(string buyerId, State newState)
	{
		// Overwrites the buyer whatever is passed, null included.
		buyerZid = buyerId;
		state = newState;
	}

	public void Load(Dictionary<string, object> offerDict)
	{
		// Each read passes the field's current value as the default, so a missing key leaves that
		// field unchanged and Load can apply a partial dictionary to an existing offer.
		id = offerDict.GetOrDefault(TradingService.ZOOM_MARKET_ID_KEY, id);
		itemId = offerDict.GetOrDefault(kItemIdKey, itemId);
		amount = offerDict.GetOrDefault(kAmountKey, amount);
		sellerZid = offerDict.GetOrDefault(kSellerKey, sellerZid);
		buyerZid = offerDict.GetOrDefault(TradingService.ZOOM_BUYER_ID_KEY, buyerZid);
		state = (State)offerDict.GetOrDefault(TradingService.ZOOM_STATE_KEY, (int)state);
		expires = offerDict.GetOrDefault(kExpiresKey, expires);
		activeSeconds = offerDict.GetOrDefault(kActiveSecondsKey, activeSeconds);
		advertiseEndTime = offerDict.GetOrDefault(kAdvertiseEndKey, advertiseEndTime);
		allianceOnly = offerDict.GetOrDefault(kAllianceOnlyKey, allianceOnly);
		price = offerDict.GetOrDefault(TradingService.ZOOM_PRICE_ID_KEY, price);
		costItem = offerDict.GetOrDefault(kCostItemKey, costItem);
		_reverseAuctionData = offerDict.GetOrDefault(kReverseKey, _reverseAuctionData);
	}

	public Dictionary<string, object> Save()
	{
		Dictionary<string, object> offerDict = new Dictionary<string, object>();
		offerDict[TradingService.ZOOM_MARKET_ID_KEY] = id;
		offerDict[kItemIdKey] = itemId;
		offerDict[kAmountKey] = amount;
		offerDict[kSellerKey] = sellerZid;
		offerDict[TradingService.ZOOM_BUYER_ID_KEY] = buyerZid;
		offerDict[TradingService.ZOOM_STATE_KEY] = (int)state;
		offerDict[kExpiresKey] = expires;
		offerDict[kActiveSecondsKey] = activeSeconds;
		offerDict[kAdvertiseEndKey] = advertiseEndTime;
		offerDict[kAllianceOnlyKey] = allianceOnly;
		offerDict[TradingService.ZOOM_PRICE_ID_KEY] = price;
		offerDict[kCostItemKey] = costItem;
		// Written only when set, so an ordinary offer's dictionary has no reverse key and loading
		// it into a fresh offer leaves IsReverseAuction false.
		if (_reverseAuctionData != null)
		{
			offerDict[kReverseKey] = _reverseAuctionData;
		}
		return offerDict;
	}
}
