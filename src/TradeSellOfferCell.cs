/*
 * Drives one slot in the trade sell list. Setup stores the dialog and slot, subscribes to buy and
 * delete notifications, and calls FinalizeOffer. FinalizeOffer turns the current offer and slot
 * state into visible groups: empty, for sale, sold, locked, unlocked, premium and co-op only. Taps
 * enter through onButtonTap or the gem-spend holder and end in OnClick, which opens the pre-sale
 * picker on the dialog, buys a premium slot, or collects a sold offer. Press and release show and
 * hide an item tooltip, and the trading FTUE flag read in Start swaps in fixed behaviour in
 * several places.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Legacy.Wellezo.Zdk.ZLocalization;

using UnityEngine;

using Math = System.Math;
using Random = System.Random;
using Convert = System.Convert;

public class TradeSellOfferCell : MonoBehaviour
{
	/// <summary>
	/// Horizontal tooltip shift, applied only when the cell sits at local x of zero; it is divided
	/// by the icon width before being added to the tooltip offset.
	/// </summary>
	public float LeftToolTipOffset; 
    #region Public Properties
    public UISprite ItemIcon;
    public UILabel Count;
    public UILabel Price;
    public UILabel ExpirationLabel;
    public UILabel[] RentLabels;
    public UILabel BuyPriceLabel;

    public GameObject Background;
    public GameObject SoldGroup;
    public GameObject ForSaleGroup;
    public GameObject EmptyGroup;
    public GameObject ExpireGroup;
    public GameObject LockedGroup;
    public GameObject UnlockedGroup;
    public GameObject FreeGroup;
    public GameObject BackgroundGroup;
    public GameObject PremiumGroup;

    public GameObject CoopOnlyGroup;

    public GameObject FadeGroup;

    public UIButton CellButton;
    
    public GemSpendButtonConfirmDelegate buttonHolder;

    /// <summary>
    /// Particle systems under PremiumGroup, gathered including inactive children so they can be
    /// switched on and replayed.
    /// </summary>
    private ParticleSystem[] rentFx;
    #endregion

    #region Private Members
    private SeafarerOffer _offer;
    private TradeSellDialog _dialog;

    public SVTooltip TooltipPrefab;

    public GameObject TooltipContainer;

    private SVTooltip _tooltip;

    private ProtoSeafaringOffer _slot;

    /// <summary>
    /// Captured once in Start; later changes to the FTUE state are not seen by this cell.
    /// </summary>
    private bool _ftueActive;
    #endregion

    #region Public Accessors
    public ProtoSeafaringOffer slot
    {
        get { return _slot; }
    }
    #endregion

    #region Private MonoBehaviour methods
    void Start()
    {
        _ftueActive = SeafarerManager.IsTradingFTUEActive();

        if (PremiumGroup != null)
        {
            rentFx = PremiumGroup.GetComponentsInChildren<ParticleSystem>(true);
        }

        if (buttonHolder != null)
        {
            // Removed again in OnDestroy; a confirmed gem spend reaches OnClick through this
            // handler.
            buttonHolder.Clicked += OnGemSpendButtonTap;
        }
    }

    #endregion

    #region API
    public void Setup(TradeSellDialog dialog, SeafarerOffer offer, ProtoSeafaringOffer slot)
    {
        _dialog = dialog;
        _slot = slot;

        // Both notifications redraw the cell only when their id matches the current offer.
        // OnDestroy removes these handlers, since these static events would otherwise keep calling
        // into a destroyed cell.
        SVGameNotifications.SeafarerBuy += OnSeafarerOfferChange;
        SVGameNotifications.SeafarerDelete += OnSeafarerOfferChange;

        FinalizeOffer(offer);

        // The unlock price is formatted once here; FinalizeOffer does not update it.
        BuyPriceLabel.text = LocaleFormatter.formatNumber(_slot.unlockPrice);
    }

    /// <summary>
    /// Updates whether or not this offer is coop only
    /// </summary>
    /// <param name="active"></param>
    private void SetupCoopOnlyOffer(bool active)
    {
        if (CoopOnlyGroup != null)
        {
            this.CoopOnlyGroup.SetActive(active);
        }
    }

    void OnDestroy()
    {
        SVGameNotifications.SeafarerBuy -= OnSeafarerOfferChange;
        SVGameNotifications.SeafarerDelete -= OnSeafarerOfferChange;

        if (buttonHolder != null)
        {
            buttonHolder.Clicked -= OnGemSpendButtonTap;
        }

        HideTooltip();
    }

    void OnSeafarerOfferChange(string id)
    {
        // Ignores notifications for other offers and for a cell with no offer; a match re-runs
        // FinalizeOffer with the same object, so its status is read again.
        if (_offer == null || _offer.id != id)
        {
            return;
        }

        FinalizeOffer(_offer);
    }

    void OnSeafarerSlotChange(string id)
    {
        if (_slot == null || _slot.id != id)
        {
            return;
        }

        FinalizeOffer(_offer);

        if (rentFx != null)
        {
            foreach (ParticleSystem fx in rentFx)
            {
                if (fx == null)
                {
                    continue;
                }

                fx.gameObject.SetActive(true);
                fx.Play();
            }
        }
    }

    /// <summary>
    /// Switches to the premium layout after the 0.25 second delay in TransitionToBuySlotState;
    /// StopAllCoroutines in SetupItem cancels a pending switch if an offer is set up first.
    /// </summary>
    public void DoPremiumBuyState()
    {
        StartCoroutine(TransitionToBuySlotState());
    }

    private void CheckPremiumBuyState()
    {
        // A slot for sale shows the premium group in place of the normal background, and the cell
        // button is forced visible, undoing FullHide.
        BackgroundGroup.SetActive(!_slot.forSale);
        PremiumGroup.SetActive(_slot.forSale);
        CellButton.gameObject.SetActive(true);
    }

    public void onButtonTap()
    {
        // A for-sale slot routes the tap through the gem-spend holder, whose Clicked event was
        // wired to OnGemSpendButtonTap in Start; otherwise OnClick runs directly.
        if (_slot.forSale && buttonHolder != null)
        {
            buttonHolder.ForcePerformAction();
        }
        else
        {
            OnClick();
        }
    }

    void OnGemSpendButtonTap(SVButtonCallDelegate dispatchingComponent)
    {
        OnClick();
    }

    public void FinalizeOffer(SeafarerOffer offer)
    {
        // Step order matters: SetupItem and the premium check run first, then the status branch,
        // whose HideAll resets groups. The locked, free, background, expire and co-op groups are
        // applied last, so they override what HideAll set.
        _offer = offer;

        SetupItem();

        if (PremiumGroup != null)
        {
            CheckPremiumBuyState();
        }

        if (_offer == null)
        {
            SetEmpty();
        }
        else if (_offer.status == "sold")
        {
            SetSold();
        }
        else
        {
            SetAvailable();
        }

        //required level check
        bool lockedState = SVLevelManager.Instance.Level < 10 && _offer == null;
        // An empty slot shows the locked group below level 10 and the unlocked group at level 10
        // or above; a slot with an offer shows neither. Example: level 7 with no offer gives
        // locked true and unlocked false.
        bool unlockedState = !lockedState && _offer == null;

        if (LockedGroup != null)
        {
            LockedGroup.SetActive(lockedState);
        }

        if (UnlockedGroup != null)
        {
            UnlockedGroup.SetActive(unlockedState);
        }
        
        if (FreeGroup != null)
        {
            FreeGroup.SetActive(false);
        }

        if (BackgroundGroup != null) { BackgroundGroup.SetActive(!_slot.forSale); }

		if (ExpireGroup != null) {ExpireGroup.SetActive(false);}

        ProtoSetting coopOnlyFeatureSetting = SVProtoDatabase.GetSetting("CoopOnlyFeatureOn");
        // The feature counts as on only when the setting exists, has a non-empty expression, and
        // that expression evaluates true, with false as the fallback.
        bool coopOnlyFeatureOn = (coopOnlyFeatureSetting != null) && !coopOnlyFeatureSetting.expressionValue.IsNullOrEmpty() && coopOnlyFeatureSetting.expressionValue.EvaluateOrDefault(false);
	    

        // If incoming offer is a co-op offer and the co-op feature is on then set up the co-op only group.
        if (offer != null && offer.allianceOnly && coopOnlyFeatureOn && offer.status != "sold")
        {
            // Co-op only offers hide the for-sale group so the co-op group takes its place; sold
            // offers never reach this branch.
            if (ForSaleGroup != null) { ForSaleGroup.SetActive(false); }
            SetupCoopOnlyOffer(true);
        }
        else
        {
            SetupCoopOnlyOffer(false);
        }
    }

    void Update()
    {
    }

    #endregion

    #region Private Helpers
    private void SetupItem()
    {
        if (_offer != null)
        {
            // Leaves the labels untouched when there is no offer, or when the item or its cost
            // currency is unknown.
            ProtoInventoryItem item = ItemManager.Instance.GetItem(_offer.itemId);
            ProtoInventoryItem currency = ItemManager.Instance.GetItem(_offer.costItem);

            if (item == null || currency == null)
            {
                return;
            }

            // Shows the total, not the unit price: price 5 and amount 12 show 60.
            Price.text = LocaleFormatter.formatNumber(_offer.price * _offer.amount);
            Count.text = _offer.amount.ToStringInvariant();

            UIHelper.SetIcon(item.Icon, ItemIcon);

            // Stops every coroutine on this cell, including a pending TransitionToBuySlotState,
            // before restarting the fade.
            StopAllCoroutines();
            UIHelper.TweenAlphaRecursive(this.FadeGroup.gameObject , 0, 1, -1);
        }
    }

    void SetEmpty()
    {
        // An empty slot hides the item icon, count, price panel and background, then shows only
        // the empty group.
        HideAll(false);
        EmptyGroup.SetActive(true);
    }

    void SetAvailable()
    {
        HideAll();
    }

    void SetSold()
    {
        HideAll();
        SoldGroup.SetActive(true);
        ForSaleGroup.SetActive(false);
        SetupCoopOnlyOffer(false);

        // Buyers other than "0" and the local player are looked up asynchronously. The callback
        // may run after the cell is destroyed or collected, hence the checks inside it.
        if (_offer.buyer != "0" && _offer.buyer != SVGameManager.PlayerID.ToStringInvariant())
        {
            SeafarerManager.Instance.GetFriend(_offer.buyer, delegate(Friend friend)
                {
                    if (this == null || _offer == null)
                    {
                        return;
                    }

                    FriendCell cell = SoldGroup.GetComponentInChildren<FriendCell>();

                    if (cell != null)
                    {
                        cell.Setup(friend, FriendCell.State.EMPTY, 0, true); 
                    }
                });
        }
        else if (_offer.buyer != "NPC")
        {
            // Reached for a buyer of "0" or the local player's ID; a buyer of "NPC" leaves the
            // friend cell as it is. A profile sprite is picked at random from name=weight pairs.
            FriendCell cell = SoldGroup.GetComponentInChildren<FriendCell>();

            if (cell != null)
            {
                string spritesStr = (string)SVProtoDatabase.GetSetting("AutoBuyNPCSprites");

                if (spritesStr == null) { spritesStr = "Explorer_Domingo=0.6, Explorer_Meg=0.1, Explorer_Luis=0.1, Explorer_Zack=0.1"; }

                // Spaces around separators are stripped so the split and the regexes see bare
                // name=weight pairs.
                spritesStr = spritesStr.Replace(" ,", ",").Replace(", ", ",");
                spritesStr = spritesStr.Replace(" =", "=").Replace("= ", "=");

                string[] sprites = spritesStr.Split(',');

                Regex regexNumber = new Regex(@"^(.*?)=");

                double total = 0;
                string lastSprite = string.Empty;

                foreach (string element in sprites)
                {
                    // regexNumber removes the name and the '=', leaving the weight; lastSprite
                    // becomes the fallback pick if no entry passes the threshold.
                    total += Convert.ToDouble(regexNumber.Replace(element, string.Empty));
                    lastSprite = element;
                }
                
                Random rand = new Random();

                // Scales the weight sum to a random threshold in [0, total).
                total *= (rand.NextDouble());

                double subtotal = 0;
                Regex regexSprite = new Regex(@"=(.*)");
                string newSprite = regexSprite.Replace(lastSprite, string.Empty);
                
                foreach (string element in sprites)
                {
                    subtotal += Convert.ToDouble(regexNumber.Replace(element, string.Empty));

                    // The first entry whose running sum passes the threshold wins. With the
                    // default list, the total is 0.9, and a draw of 0.5 gives a threshold of 0.45;
                    // the first weight, 0.6, already exceeds it, so the first name is chosen.
                    if (subtotal > total)
                    {
                        newSprite = regexSprite.Replace(element, string.Empty);
                        break;
                    }
                }
                
                if (_ftueActive)
                {
                    // During the FTUE the random pick is discarded in favour of a fixed sprite.
                    newSprite = "Explorer_Domingo";
                }

                cell.ProfilePicture.ShowDefault(newSprite);
            }
        }
    }


    /// <summary>
    /// Sold and empty groups are always hidden. showItemInfo decides whether the item icon, count,
    /// price panel (the price label's parent), for-sale group and background are visible.
    /// </summary>
    void HideAll(bool showItemInfo = true)
    {
        SoldGroup.SetActive(false);
        EmptyGroup.SetActive(false);
        ItemIcon.gameObject.SetActive(showItemInfo);
        Count.gameObject.SetActive(showItemInfo);
        Price.gameObject.transform.parent.gameObject.SetActive(showItemInfo);
        ForSaleGroup.SetActive(showItemInfo);
        Background.SetActive(showItemInfo);
    }

    /// <summary>
    /// Auto-buys the current unsold offer and redraws the cell from the same offer object. The slot
    /// expiration is set to zero even when there was no offer.
    /// </summary>
    public void SellForFTUE()
    {
        if (_offer != null && _offer.status != "sold")
        {
            SVDebugLog.SplunkLog("SellForFTUE", "AutoBuyLog", string.Format("offerId={0} item={1}", _offer.id, _offer.itemId));
            SeafarerManager.Instance.AutoBuyOffer(_offer);
            HideAll();
            FinalizeOffer(_offer);
        }

        if (_slot != null)
        {
            _slot.expiration = 0;
        }
    }

    public void FullHide()
    {
        HideAll(false);
        CellButton.gameObject.SetActive(false);

        if (ExpireGroup != null) { ExpireGroup.SetActive(false); }
        if (LockedGroup != null) { LockedGroup.SetActive(false); }
        if (UnlockedGroup != null) { UnlockedGroup.SetActive(false); }
        if (PremiumGroup != null) { PremiumGroup.SetActive(false); }
    }

    public void buySlot()
    {
        SVPlayer playerInstance = SVPlayer.Instance;
        // Does nothing without a player or currency inventory. The hard-currency item id comes
        // from the HardCostCurrency setting, and a balance below unlockPrice raises the
        // need-more-currency notification instead of buying.
        SVInventory currencyInv = playerInstance != null ? playerInstance.GetInventory("currency") : null;

        if (currencyInv == null)
        {
            return;
        }

        string hardCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");

        if (currencyInv.GetCount(hardCurrency) < _slot.unlockPrice)
        {
            SVEngineNotifications.RaiseNeedMorePremiumCurrency("trading", "buyslot", _slot.unlockPrice);
            return;
        }
        else
        {
            SeafarerManager.Instance.BuySlot(currencyInv, hardCurrency, _slot);

            SVSoundManager.Instance.PlaySoundEvent("sndNewHero");

            // After buying, the cell is reset to empty and the dialog refreshes every sell cell.
            TransitionToEmptyState();

            _dialog.refreshSellOfferCells();
        }
    }
    #endregion

    #region Button API
    public void OnClick()
    {
        // Empty slots open the pre-sale picker when the slot is owned, or try to buy the slot when
        // it is for sale; available offers fall through with no action.
        if (_offer == null)
        {
            SVTooltip.DismissAllTooltips();

            if (!_slot.forSale)
            {
                if (_dialog != null)
                {
                    _dialog.PopulatePreSale(this);
                }
                return;
            }
            else
            {
                buySlot();
                return;
            }
        }
        else if (_offer.status == "sold")
        {
            // Collecting hands the sold offer to the dialog and clears _offer without redrawing
            // the cell here; during the FTUE the button is then hidden.
            SVTooltip.DismissAllTooltips();

            if (_dialog != null)
            {
                _dialog.SetCollected(this, _offer);
            }

            _offer = null;
            if (_ftueActive)
            {
                CellButton.gameObject.SetActive(false);
            }
            return;
        }
    }

    public void OnPress()
    {
        // Shows a tooltip only for offers whose status is "available"; OnRelease removes it.
        if (_offer != null && _offer.status == "available")
        {
            ShowForSaleTooltip();
        }
    }

    public void OnRelease()
    {
        HideTooltip();
    }

    /// <summary>
    /// Coroutine for delayed call <see cref="CheckPremiumBuyState"/>
    /// </summary>
    /// <param name="waitForSeconds"></param>
    /// <returns></returns>
    IEnumerator TransitionToBuySlotState(float waitForSeconds = 0.25f)
    {
        yield return new WaitForSeconds(waitForSeconds);

        CheckPremiumBuyState();
    }
    #endregion

    #region Transition API
    public void TransitionToEmptyState()
    {
        // During the FTUE the emptied slot is hidden entirely, including its button.
        FinalizeOffer(null);
        if (_ftueActive)
        {
            FullHide();
        }
    }
    #endregion

    #region Tooltips
    void ShowForSaleTooltip()
    {
        if (TooltipPrefab != null && TooltipContainer != null && _offer != null && !_ftueActive)
        {
            ProtoInventoryItem item = ItemManager.Instance.GetItem(_offer.itemId);

            if (item != null)
            {
                string text = ZLoc.T2("Dialogs", "FarmersMarket_ForSaleToolTip",
                    new object[] { "item_name", item.GetItemNameToken(_offer.amount) });
                
                _tooltip = TitledTooltip.AddTooltip(
                    TooltipContainer, 
                    TooltipPrefab.gameObject, 
                    item.GetItemName(), 
                    text);

				// Cells at local x of zero shift the tooltip: a LeftToolTipOffset of 40 with an
				// icon 80 wide adds 0.5 to offset.x.
				if ( this.transform.localPosition.x == 0 )
				{
					this._tooltip.offset.x += LeftToolTipOffset / ItemIcon.width;
				}
            }
        }
    }

    void HideTooltip()
    {
        if (_tooltip != null)
        {
            // Destroys and forgets the tooltip, so a later call, such as OnDestroy after
            // OnRelease, does nothing.
            _tooltip.Destroy();
            _tooltip = null;
        }
    }
    #endregion
}
