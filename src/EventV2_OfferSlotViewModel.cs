/*
 * Base view model for a merchant offer slot, initialised with exactly two models whose first
 * carries the event context and the offer. Start subscribes to boost, UI timer and resource
 * notifications, and OnDestroy runs the base teardown and then unsubscribes. Handlers re-notify
 * bound properties, which read the offer's state (the value "wait" marks a cooldown), the currency
 * inventory and active boosts. Subclasses supply the event ID for boost lookups and the sell,
 * skip-offer and skip-cooldown actions that the public click handlers forward to; here those
 * actions do nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EventV2_OfferSlotViewModel : ViewModelBase
{
	const int REQUIRED_ARGUMENT_COUNT = 2;
	const string HARD_CURRENCY_SETTING_KEY = "HardCostCurrency";

	protected EventV2ContextProtoDataArgs _contextAndOffer;
	protected MerchantOffer _offer;

	public EventV2_OfferSlotViewModel() {}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Both models are required, though this class reads only the first.
		if (models.Length != REQUIRED_ARGUMENT_COUNT || !(models[0] is EventV2ContextProtoDataArgs))
		{
			LogError(String.Format("Expecting {0} arguments: [ ProtoMerchantOffer, index]", REQUIRED_ARGUMENT_COUNT));
			return;
		}

		_contextAndOffer = models[0] as EventV2ContextProtoDataArgs;
		// _offer is null when the data is not a MerchantOffer, and the accessors check for that.
		_offer = _contextAndOffer.Data as MerchantOffer;
	}

	public void Start() 
	{
        SubscribeToEvents();
	}

    public override void SubscribeToEvents()
	{
        BoostManager.OnBoostActivated += OnBoostActivated;
        BoostManager.OnBoostExpired += OnBoostExpired;

        SVGameNotifications.UITimerUpdate += OnUITimerUpdated;
        SVEngineNotifications.ResourceChanged += OnResourceChanged;
	}

	public override void UnsubscribeFromEvents()
	{
        BoostManager.OnBoostActivated -= OnBoostActivated;
        BoostManager.OnBoostExpired -= OnBoostExpired;

        SVGameNotifications.UITimerUpdate -= OnUITimerUpdated;
        SVEngineNotifications.ResourceChanged -= OnResourceChanged;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UnsubscribeFromEvents();
	}

    //virtual to be overriden in child class, instead of having huge switch statements
    protected virtual void OnResourceChanged(string inventory, string item, int amount, int delta, bool updateHud = true)
	{
        // Only changes to the offer's own item in the "currency" inventory matter here; with no
        // offer there is nothing to refresh.
        if (inventory != "currency" || _offer == null || _offer.itemId == null || item != _offer.itemId)
        {
            return;
        }

		NotifyPropertyChanged("isOfferActive");
		NotifyPropertyChanged("getItemName");
		NotifyPropertyChanged("getItemDescription");
		NotifyPropertyChanged("getIcon");
		NotifyPropertyChanged("getInventoryCount");
		NotifyPropertyChanged("getOfferXP");
		NotifyPropertyChanged("getOfferCoins");
		NotifyPropertyChanged("getOfferSecondsLeft");
		NotifyPropertyChanged("getPayToCompleteCost");
		NotifyPropertyChanged("getCooldownSecondsLeft");
        NotifyPropertyChanged("getOfferEventPoints");
        NotifyPropertyChanged("isOrderCompletable");
        NotifyPropertyChanged("isJackpotOrder");
	}

    //virtual to be overriden in child class, instead of having huge switch statements
    protected virtual void OnUITimerUpdated()
	{
        // Only the two countdowns change with time, so a timer tick refreshes just these.
        NotifyPropertyChanged("getOfferSecondsLeft");
        NotifyPropertyChanged("getCooldownSecondsLeft");
	}

    void OnBoostActivated(Boost boost)
    {
        NotifyPropertyChanged("isBoostActive");
        NotifyPropertyChanged("getActiveBoostId");
        NotifyPropertyChanged("getActiveBoostPercent");
        NotifyPropertyChanged("getOfferEventPoints");
        NotifyPropertyChanged("getActiveBoostIcon");
    }

    /// <summary>
    /// Expiry re-notifies fewer properties than activation: boost ID, icon and percent are not
    /// refreshed here.
    /// </summary>
    void OnBoostExpired(Boost boost)
    {
        NotifyPropertyChanged("isBoostActive");
        NotifyPropertyChanged("getOfferEventPoints");
    }

	// public accessors to protected member variables
	public bool isOfferActive { get { return _offer != null && _offer.state != "wait"; } }
	public string getItemName { get { return _offer == null || _offer.protoItem == null ? String.Empty : _offer.protoItem.GetItemName(); } }
	public string getItemDescription { get { return _offer == null || _offer.protoItem == null ? String.Empty : _offer.protoItem.GetItemDescription(); } }
	public string getIcon { get { return _offer == null || _offer.protoItem == null ? String.Empty : _offer.protoItem.Icon; } }

	public int getInventoryCount 
    {
		get 
        {
			int count = 0;
			SVInventory playerInventory = InventoryHelper.Currency; 
			if (playerInventory == null) { LogError("Cannot find player inventory 'currency'."); return count; }
			if (_offer == null) { LogError("Offer is invalid."); return count; }
            count = playerInventory.GetCount(_offer.itemId);
			return count;
		}
	}

	public int getOfferCount { get { return _offer == null ? 0 : _offer.amount; } }
	/// <summary>
	/// The XP shown includes the offer's bonus XP.
	/// </summary>
	public int getOfferXP { get { return _offer == null ? 0 : _offer.xp + _offer.xpBonus; } }
	public int getOfferCoins { get { return _offer == null ? 0 : _offer.coinPrice; } }
    /// <summary>
    /// Counts down to dismissTime only outside cooldown, while getCooldownSecondsLeft uses the same
    /// dismissTime only during cooldown, so at any moment at least one of them is 0.
    /// </summary>
    public Int64 getOfferSecondsLeft { get { return _offer == null || _offer.state == "wait" ? 0 : _offer.dismissTime - SVTime.CurrentUnix(); } }
	public string getPayToCompleteCurrencyType { get { return (string)SVProtoDatabase.GetSetting(HARD_CURRENCY_SETTING_KEY); } }

	public int getPayToCompleteCost 
    {
		get 
        {
			int remainingSellCost = 0;
			SVInventory playerInventory = InventoryHelper.Currency; 
			if (playerInventory == null) { LogError("Cannot find player inventory 'currency'."); return remainingSellCost; }
			if (_offer == null) { return remainingSellCost; }
			Dictionary<string, int> itemIdAndAmounts = new Dictionary<string, int>();
			// Prices just the offer's item at its requested amount, then rounds and raises the
			// cost to at least 1.
			itemIdAndAmounts[_offer.itemId] = _offer.amount;
            remainingSellCost = Math.Max(1, Mathf.RoundToInt(InventoryHelper.GetRemainingItemsCost(itemIdAndAmounts, playerInventory)));
			return remainingSellCost;
		}
	}

	public Int64 getCooldownSecondsLeft { get { return _offer == null || _offer.state != "wait" ? 0 : _offer.dismissTime - SVTime.CurrentUnix(); } }
	/// <summary>
	/// Points are passed through BoostManager's EventPoints boost before display.
	/// </summary>
	public int getOfferEventPoints { get { return _offer == null ? 0 : BoostManager.ApplyBoost(_offer.points, BoostModifierType.EventPoints); } }
	/// <summary>
	/// Completable when the owned count is at least the order amount, for example 4 owned against 3
	/// needed.
	/// </summary>
	public bool isOrderCompletable { get { return this.getInventoryCount - this.getOfferCount >= 0; } }
	public bool isJackpotOrder { get { return _offer == null ? false : _offer.isJackpot; } }

    /// <summary>
    /// Highest CrossEventBonus amount among active boosts of this event's type wins, the first one
    /// on ties; with none the result is null and 0.
    /// </summary>
    protected Boost getActiveBoost(out int amount)
    {
        var activeBoosts = BoostManager.GetActiveBoostsByType(getEventId);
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

    /// <summary>
    /// Returns an empty string here; subclasses override it to key boost lookups by their event.
    /// </summary>
    protected virtual string getEventId
    {
        get { return string.Empty; }
    }

    public bool isBoostActive
    {
        get
        {
            var boosts = BoostManager.GetActiveBoostsByType(getEventId);
            return boosts.Count > 0;
        }
    }

    public string getActiveBoostId
    {
        get
        {
            int amount;
            var boost = getActiveBoost(out amount);

            if (boost == null)
            {
                return string.Empty;
            }

            return boost.id;
        }
    }

    public string getActiveBoostIcon
    {
        get
        {
            int amount;
            var boost = getActiveBoost(out amount);

            if (boost == null || boost.Data == null)
            {
                return string.Empty;
            }

            return boost.Data.icon;
        }
    }

    public int getActiveBoostPercent
    {
        get
        {
            int amount;
            getActiveBoost(out amount);
            return amount;
        }
    }

    // public button click handlers
	public void OnPayToCompleteClick() 	{ Sell(true); }
	public void OnSellClick() 			{ Sell(false); }
	public void OnSkipOfferClick()		{ SkipOffer();	}
	public void OnSkipCooldownClick() 	{ SkipCooldown();	}
	
	// you can override sell, skip offer and skip cooldown
	protected virtual void Sell(bool isPayToComplete) {}
	protected virtual void SkipOffer() {}
	protected virtual void SkipCooldown() {}
}
