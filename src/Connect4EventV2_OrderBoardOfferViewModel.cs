/*
 * Drives one slot on a Connect4 order board, bound to a single Connect4Offer or to null for a
 * locked slot. The event context is not passed in; it is reached through the parent, which must be
 * a Connect4EventV2_OrderBoardViewModel. Initialize subscribes to boost, currency, offer,
 * offer-set and Connect4-solved notifications, and OnDestroy removes each of them. Handlers filter
 * for this offer and re-notify bound properties, which are recomputed on read from offer state,
 * the currency inventory and active boosts. Buy-through and sell clicks pass context, offer, slot
 * position and price to Connect4EventV2PurchaseManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Unbindable]
public class Connect4EventV2_OrderBoardOfferViewModel : ViewModelBase
{
	const int REQUIRED_ARGUMENT_COUNT = 1;
	const string HARD_CURRENCY_SETTING_KEY = "HardCostCurrency";
	
	private Connect4Offer _offer;
	
	public Connect4EventV2_OrderBoardOfferViewModel() { }

	public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

		bool hasArguments = models.Length >= REQUIRED_ARGUMENT_COUNT;
		bool isOfferValid = hasArguments && models[0] is Connect4Offer;
		// A null first model is accepted as a locked slot: _offer stays null, and the state
		// getters then report in progress and incomplete.
		bool isOfferLocked = hasArguments && (models[0] == null);

		// Only a missing first model, or one that is neither an offer nor null, is rejected, and
		// then no notifications are subscribed.
		if (models.Length < REQUIRED_ARGUMENT_COUNT || (!isOfferValid && !isOfferLocked)) {
			LogError(String.Format("Expecting {0} arguments: [ Connect4Offer, index]", REQUIRED_ARGUMENT_COUNT));
			return;
		}

		_offer = models[0] as Connect4Offer;

		//get all the notifications
		BoostManager.OnBoostActivated += OnBoostUpdated;
		BoostManager.OnBoostExpired += OnBoostUpdated;
		SVEngineNotifications.ResourceChanged += OnResourceChanged;
		Connect4Offer.OfferUpdated += OnOfferUpdated;
		Connect4Offer.OfferHot += OnOfferHot;
		Connect4OfferSet.Connect4Solved += OnConnect4Solved;
		Connect4OfferSetManager.OfferSetInitialized += OnOfferSetChanged;
		Connect4OfferSetManager.OfferSetChanged += OnOfferSetChanged;
	}

	private void OnDestroy() {
		BoostManager.OnBoostActivated -= OnBoostUpdated;
		BoostManager.OnBoostExpired -= OnBoostUpdated;
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		Connect4Offer.OfferUpdated -= OnOfferUpdated;
		Connect4Offer.OfferHot -= OnOfferHot;
		Connect4OfferSet.Connect4Solved -= OnConnect4Solved;
		Connect4OfferSetManager.OfferSetInitialized -= OnOfferSetChanged;
		Connect4OfferSetManager.OfferSetChanged -= OnOfferSetChanged;
	}

	/// <summary>
	/// One handler serves both activation and expiry, refreshing every boost-dependent property.
	/// </summary>
	private void OnBoostUpdated(Boost boost) {
		NotifyPropertyChanged("isBoostActive");
		NotifyPropertyChanged("getActiveBoostId");
		NotifyPropertyChanged("getActiveBoostPercent");
		NotifyPropertyChanged("getOfferEventPoints");
		NotifyPropertyChanged("getActiveBoostIcon");
		NotifyPropertyChanged("getOfferPoints");
	}

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true) {
		// Only a change to this offer's item in the currency inventory refreshes the slot, since
		// owned count and buy-through price depend on it.
		if (inventoryName != InventoryHelper.Currency.GetName() || _offer == null || itemName != _offer.ItemId) {
			return;
		}

		RefreshOfferProperties();
	}

	private void OnConnect4Solved(Connect4OfferSet offerSet) {
		if (offerSet == null) return;
		// Ignored unless the solved set contains this slot's offer; only the hot flag depends on
		// it.
		if (!offerSet.Offers.Contains(_offer)) return;
		NotifyPropertyChanged("isOfferHot");
	}

	private void OnOfferHot(Connect4Offer offer) {
		if (offer != _offer) return;
		NotifyPropertyChanged("isOfferHot");
	}
	
	private void OnWinFXUpdated(Connect4Offer offer) {
		if (offer != _offer) return;
		NotifyPropertyChanged("isOfferInProgress");
		NotifyPropertyChanged("showWinFX");
	}

	private void OnOfferUpdated(Connect4Offer offer) {
		if (offer != _offer) return;
		RefreshOfferProperties();
	}

	/// <summary>
	/// Not filtered by offer, since a new or changed set can alter any slot's state.
	/// </summary>
	private void OnOfferSetChanged(Connect4OfferSet offerSet) {
		RefreshOfferProperties();
	}

	/// <summary>
	/// Re-notifies every state and count property together so bindings agree after any offer
	/// change.
	/// </summary>
	private void RefreshOfferProperties() {
		NotifyPropertyChanged("isOfferInProgress");
		NotifyPropertyChanged("isOfferIncomplete");
		NotifyPropertyChanged("isOfferFullfilled");
		NotifyPropertyChanged("isOfferComplete");
		NotifyPropertyChanged("isOfferDisabled");
		NotifyPropertyChanged("isOfferHot");
		NotifyPropertyChanged("getInventoryCount");
		NotifyPropertyChanged("getBuyThroughPrice");
		NotifyPropertyChanged("showWinFX");
	}

	// public accessors to private protected members
	public string getEventId { get { var context = GetContext(); return context != null ? context.ID : string.Empty; } }

	/// <summary>
	/// Boosts are looked up by event ID, which comes from the parent's context; with no usable
	/// parent the ID is empty and errors are logged.
	/// </summary>
	public bool isBoostActive {
		get {
			var boosts = BoostManager.GetActiveBoostsByGroupId(getEventId);
			return boosts.Count > 0;
		}
	}

	public string getActiveBoostId {
		get {
			int amount;
			var boost = getActiveBoost(out amount);
			
			if (boost == null) {
				return string.Empty;
			}
			
			return boost.id;
		}
	}
	
	public string getActiveBoostIcon {
		get {
			int amount;
			var boost = getActiveBoost(out amount);
			
			if (boost == null || boost.Data == null) {
				return string.Empty;
			}
			
			return boost.Data.icon;
		}
	}
	
	public int getActiveBoostPercent {
		get {
			int amount;
			getActiveBoost(out amount);
			return amount;
		}
	}

	/// <summary>
	/// In progress until the offer is complete or its win effect shows; a null offer always counts
	/// as in progress.
	/// </summary>
	public bool isOfferInProgress 	{ get { return _offer == null ? true : (!isOfferComplete && !showWinFX); } }
	/// <summary>
	/// Disabled offers also read as incomplete, and each of these four state flags is false while
	/// the offer is hidden.
	/// </summary>
	public bool isOfferIncomplete 	{ get { return _offer == null ? true : ((_offer.State == Connect4OfferState.Incomplete || isOfferDisabled) && !_offer.Hidden); } }
	public bool isOfferFullfilled 	{ get { return _offer == null ? false : (_offer.State == Connect4OfferState.Fulfilled && !_offer.Hidden); } }
	public bool isOfferComplete 	{ get { return _offer == null ? false : (_offer.State == Connect4OfferState.Complete && !_offer.Hidden); } }
	public bool isOfferDisabled 	{ get { return _offer == null ? false : (_offer.State == Connect4OfferState.Disabled && !_offer.Hidden); } }
	public bool showWinFX			{ get { return _offer == null ? false : _offer.ShowWinFX; } }
	public bool isOfferHot			{ get { 
		var context = GetContext (); 
		if (context == null || _offer == null || context.OfferSetManager == null || context.OfferSetManager.ActiveOfferSet == null) {
			return false;
		}
		// Hot only when the offer is flagged hot and the active offer set's NumConnect4s is zero
		// or less.
		return _offer.IsHot && context.OfferSetManager.ActiveOfferSet.NumConnect4s <= 0;
	} }
	public string getItemName 		{ get { return _offer != null && _offer.Item != null ? _offer.Item.GetItemName() : String.Empty; } }
	public string getItemDescription { get { return _offer != null && _offer.Item != null ? _offer.Item.GetItemDescription() : String.Empty; } }
	public string getItemHint 		{ get { return _offer != null && _offer.Item != null ? _offer.Item.GetHintText() : String.Empty; } }
	public string getIcon 			{ get { return _offer != null && _offer.Item != null ? _offer.Item.Icon : String.Empty; } }
	public int getInventoryCount 	{
		get {
			int count = 0;
			SVInventory playerInventory = InventoryHelper.Currency; 
			if (playerInventory == null) { LogError("Cannot find player inventory 'currency'."); return count; }
			if (_offer == null) { LogError("Offer is invalid."); return count; }
			// Disabled slots show 0 and fulfilled ones show exactly the required amount; only
			// other states read the live inventory count.
			if (isOfferDisabled) { return 0; }
			if (isOfferFullfilled) { return _offer.Amount; }
			count = playerInventory.GetCount(_offer.Item.id);
			return count;
		}
	}

	public bool isJackpot				{ get { return _offer == null ? false : _offer.IsJackpot; } }
	public int getOfferAmount 			{ get { return _offer == null ? 0 : _offer.Amount; } }
	public int getOfferXP 				{ get { return _offer == null ? 0 : _offer.XP; } }
	public int getOfferCoins 			{ get { return _offer == null ? 0 : _offer.Coins; } }
	public int getOfferPoints			{ get { return _offer == null ? 0 : _offer.Points; } }
	public string getBuyThroughCurrency { get { return (string)SVProtoDatabase.GetSetting(HARD_CURRENCY_SETTING_KEY); } }
	
	public string getBuyThroughCurrencyIcon {
		get {
			// Resolves the hard currency ID to its inventory item for the icon; an unknown ID
			// gives an empty string.
			ProtoInventoryItem hardCurrency = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(getBuyThroughCurrency);
			
			if (hardCurrency == null) {
				return String.Empty;
			}
			else {
				return hardCurrency.Icon;
			}
		}
	}
	
	public string getPointsIcon {
		get {
			Connect4EventV2Manager.EventContext context = GetContext();
			// Returns null rather than an empty string when there is no context, no points item or
			// no matching item.
			if (context != null && !String.IsNullOrEmpty(context.ProtoConnect4Event.eventPointsItem)) {
				ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(context.ProtoConnect4Event.eventPointsItem);
				if (item != null) {
					return item.Icon;
				}
			}
			
			return null;
		}
	}
	
	public int getBuyThroughPrice {
		get {
			int remainingSellCost = 0;
			SVInventory playerInventory = InventoryHelper.Currency; 
			if (playerInventory == null) { LogError("Cannot find player inventory 'currency'."); return remainingSellCost; }
			if (_offer == null) { return remainingSellCost; }
			ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_offer.Item.id);
			if (item == null) { return remainingSellCost; }
			// Items needed to fulfil the offer: the item itself at the offer amount when it has no
			// purchase costs, otherwise each cost entry times the offer amount, so amount 3 with
			// costs a:2 and b:5 gives a:6 and b:15.
			Dictionary<string, int> itemIdAndAmounts = new Dictionary<string, int>();
			if (item.purchaseCosts == null || item.purchaseCosts.Length <= 0) {
				itemIdAndAmounts[item.id] = _offer.Amount;
			} else {
				foreach (KeyValuePair<string, int> itemKVP in item.purchaseCosts) {
					itemIdAndAmounts[itemKVP.Key] = itemKVP.Value * _offer.Amount;
				}
			}
			// The remaining cost against the player's currency is rounded and raised to at least
			// 1, so once the item is found the price never reads 0.
			remainingSellCost = Math.Max(1, Mathf.RoundToInt(InventoryHelper.GetRemainingItemsCost(itemIdAndAmounts, playerInventory)));
			return remainingSellCost;
		}
	}

	private Connect4EventV2_OrderBoardViewModel getOrderBoardViewModel() {
		// The parent passed to Initialize is the only route to the event context.
		if (_parent == null) {
			LogError(String.Format("No Host View Model for {0} in prefab: {1}", GetType().Name, GameHelper.TraceSource(this.transform)));
			return null;
		}
		
		// Returns null without logging when the parent is another view model type; GetContext logs
		// that case.
		return _parent as Connect4EventV2_OrderBoardViewModel;
	}
	
	private Connect4EventV2Manager.EventContext GetContext() {
		Connect4EventV2_OrderBoardViewModel hostVM = getOrderBoardViewModel();
		if (hostVM == null) {
			LogError("Host View Model not convertible to Connect4EventV2_OrderTabViewModel");
			return null;
		}
		
		Connect4EventV2Manager.EventContext context = hostVM.getEventContext;
		if (context == null) {
			LogError("Context not convertible to Connect4EventV2Manager.EventContext");
			return null;
		}
		
		return context;
	}
	
    /// <summary>
    /// Picks the active boost for this event with the largest CrossEventBonus modifier and reports
    /// that amount; ties keep the first found, and with none the result is null and 0. Boosts with
    /// 10 and 25 give the second boost and 25.
    /// </summary>
    protected Boost getActiveBoost(out int amount)
    {
		var activeBoosts = BoostManager.GetActiveBoostsByGroupId(getEventId);
        Boost finalBoost = null;
        amount = 0;
        foreach (var boost in activeBoosts)
        {
            foreach (var mod in boost.Data.mods)
            {
                if (mod.type == BoostModifierType.CrossEventBonus && mod.amount > amount)
                {
                    finalBoost = boost;
                    amount = mod.amount;
                }
            }
        }
        
        return finalBoost;
    }

	public void OnBuyThroughClick() {
		// The price is recomputed at click time from getBuyThroughPrice, matching what the slot
		// displays.
		Connect4EventV2PurchaseManager.BuyThroughOffer(GetContext(), _offer, this.transform.position, getBuyThroughPrice);
	}
	
	public void OnSellClick() {
		Connect4EventV2PurchaseManager.SellOffer(GetContext(), _offer, transform.position);
	}
}
