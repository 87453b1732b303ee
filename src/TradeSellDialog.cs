/*
 * Drives a sell-to-player trading dialog. Start plays the intro animation, logs the open and moves
 * the mini HUD. EarlySetup builds the more-info panel and a loading spinner, and Setup then
 * receives the seafarer offers and either fills the sell grid or shows an error. Cells call
 * PopulatePreSale to open a sell popup, and ClosePreSale and SetCollected advance an optional
 * first-time tutorial whose timed steps Update polls. Update also closes the dialog once a fast
 * connectivity check fails while the more-info view is hidden. OnDialogClosing undoes the HUD push
 * and then either shows a notification prompt or opens the community dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TradeSellDialog : MonoBehaviour
{
    public UIGrid SellGrid;
    public UIGrid SellGridAlt;
    public GameObject SellCellPrefab;
    public GameObject NormalMode;
    public GameObject NoExtraSlotsMode;
    public Transform ViewSellFadeGroup;
    public Transform SellPanel;
    public Transform SellPanelTarget;
    public UIButton BuyGoodsButton;
    public TradeSellPopup SellPopup;
    public GameObject MoreInfoPrefab;
    /// <summary>
    /// Built from MoreInfoPrefab in EarlySetup and parented to this dialog; it is hidden by scaling
    /// it to 0.001 rather than by deactivating it.
    /// </summary>
    private GameObject MoreInfoPanel;
    public Transform OffscreenTarget;
    /// <summary>
    /// True while the more-info view is open; while it is true, Update does not close the dialog on
    /// connectivity loss.
    /// </summary>
    private bool showingMoreInfo = false;
    public GameObject DashedOutline;
    public SeafarerManager _seafarer;
    /// <summary>
    /// Set only by OnBuyGoodsButtonTap and cleared in Start and on connectivity loss;
    /// OnDialogClosing uses it to choose between the push prompt and the community dialog.
    /// </summary>
    private bool _closedByBuyGoodsButton = false;
    private bool _pushedMiniHudState = false;
    public GameObject EmptySellItemSlotGameObject;
    public GameObject ErrorMessageContainer;
    private const float PanelTweenDurationIn = 0.5f;
    private const float PanelTweenDurationOut = 0.75f;

    public GameObject SpinnerPrefab = null;
    public GameObject SpinnerAnchor = null;
    private GameObject _spinner = null;

    /// <summary>
    /// Inventory flag key: a value of 0 means the coop-only explanation has not been shown yet, and
    /// Start sets it to 1 after opening it.
    /// </summary>
    const string kFirstTimeCoopOnlyTradeInfo = "coopOnlyTradeInfoDialogSeen";
    public SVDialog CoopOnlyTradeInfoDialog = null;

    /// <summary>
    /// Tutorial progress: EarlySetup sets SELL, ClosePreSale moves to SELL_WAIT, SetCollected moves
    /// to SOLD_WAIT, and Update moves SOLD_WAIT to TAP_BUY once its delay has passed.
    /// </summary>
    private enum FtueStep
    {
        SELL,
        SELL_WAIT,
        SOLD,
        SOLD_WAIT,
        TAP_BUY
    }
    /// <summary>
    /// Seconds added to Time.time to form _ftueTimer deadlines.
    /// </summary>
    const float FtueSellDelay = 2.0f;
    const float FtueSoldDelay = 2.0f;
    /// <summary>
    /// Read from SeafarerManager in EarlySetup; within this class only EndTradingFTUE clears it.
    /// </summary>
    public bool _ftueActive = false;
    /// <summary>
    /// The first cell created while the tutorial runs; it gets the bouncy arrow and every later
    /// cell is hidden.
    /// </summary>
    private TradeSellOfferCell _ftueCell = null;
    private FtueStep _ftueStep = FtueStep.SELL;
    /// <summary>
    /// Absolute Time.time deadline, not a countdown; Update compares it with Time.time.
    /// </summary>
    private float _ftueTimer = 0.0f;

    public const string FTUE_ITEM_ID = "Apple_01";

    private const string PERF_TRACK_OPEN = "Open_TradeSellDialog"; // user clicks open the trade ("sell to player") dialog
    /// <summary>
    /// Latch that lets Update close the dialog at most once; it also stops PopulateSell from
    /// dismissing the connection toaster.
    /// </summary>
    private bool closingDueToConnectionLoss = false;

    private List<SeafarerOffer> _sellList = new List<SeafarerOffer>(0);
    /// <summary>
    /// Filled by PopulateSell and scanned by refreshSellOfferCells.
    /// </summary>
    private List<TradeSellOfferCell> _sellOfferCells = new List<TradeSellOfferCell>(0);

    private string HeroName = "Marie_Merryweather_01";

    /// <summary>
    /// The error container starts hidden, so only Setup with a bad connection shows it.
    /// </summary>
    void Awake()
    {
        if (ErrorMessageContainer != null)
            ErrorMessageContainer.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
    	// Starts the open timer that Setup completes after populating; the bad-connection path
    	// returns before completing it.
    	StatManager.Instance.InitTrackPerf(PERF_TRACK_OPEN);
    	
        _closedByBuyGoodsButton = false;

        GetComponent<Animation>().Play("Vault_In");

        StatManager.Instance.TrackCount("game_actions", "social_trading", "open", 1);

        // show coop only trading explanation in certain circumstances
        var coopOnlyFlag = SVProtoDatabase.GetSetting ("CoopOnlyFeatureOn");
        // True only when the setting exists, its expression is non-empty and that expression
        // evaluates to true; a failed evaluation falls back to false.
        var isCoopOnlyToday = coopOnlyFlag != null 
                              && !coopOnlyFlag.expressionValue.IsNullOrEmpty()
                              && coopOnlyFlag.expressionValue.EvaluateOrDefault (false);
        if (InventoryHelper.GetFlag (kFirstTimeCoopOnlyTradeInfo) == 0
            && isCoopOnlyToday
            && CoopOnlyTradeInfoDialog != null) {
            SVUIManager.Instance.OpenDialog(CoopOnlyTradeInfoDialog);
            // The flag is set right after opening, so the explanation shows once for as long as
            // the flag persists.
            InventoryHelper.SetFlag (kFirstTimeCoopOnlyTradeInfo, 1);
        }

        // Hide more stuff like MyFarm button until animation is complete or dialog closed
        if(SVGameStateManager.Instance != null)
        {
            // The mini HUD is moved right in every case, but the state is pushed only if it isn't
            // already current. OnDialogClosing pops it only if it was pushed here.
            MiniHudState.Instance.SetPosition(MiniHudState.MiniHudPosition.Right, false);
            if(SVGameStateManager.Instance.CurrentState() != MiniHudState.Instance)
            {
                HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);
                SVGameStateManager.Instance.PushGameState(MiniHudState.Instance);
                _pushedMiniHudState = true;
            }
        }
    }

    /// <summary>
    /// The alliance dialog is queued rather than opened directly, after this dialog is asked to
    /// close.
    /// </summary>
    void OnJoinAllianceClick()
    {
        SVUIManager.Instance.CloseDialog(this.gameObject);
        SVUIManager.Instance.QueueCustomDialog<AllianceV2ManagerDialog>();
    }

    void OnDialogClosing()
    {
        // Removes the tutorial speech and arrow so they do not outlive the dialog.
        if(_ftueActive)
        {
            FTUENotifDialog.HideDialog();
            BouncyArrow.RemoveArrow();
        }

        if(SVGameStateManager.Instance != null && _pushedMiniHudState)
        {
            // This pops the state only when Start pushed it.
            _pushedMiniHudState = false;
            SVGameStateManager.Instance.PopGameState(MiniHudState.Instance);
        }

        // Only a close through the buy-goods button opens the community dialog on its global
        // trading tab; any other close, including connectivity loss, shows the push-notification
        // prompt instead.
        if (!_closedByBuyGoodsButton)
        {
            PushNotificationManager.Instance.ShowPushNotifSoftPrompt(
                PushNotificationManager.PushNotifSoftPromptReason.TradeSell);
        }
        else if (SVUIManager.Instance != null)
        {
            CommunityDialog globalTradeDialog = SVUIManager.Instance.OpenCustomDialog<CommunityDialog>();
            
            if (globalTradeDialog != null)
            {
                globalTradeDialog.SetDefaultTab(globalTradeDialog.GlobalTradingTab);
            }
        }
        // Shrinks the more-info panel back to near-zero scale in case it was open when the dialog
        // closed.
        if (MoreInfoPanel != null) {
            ZTween.ScaleTo(MoreInfoPanel, Vector3.one * 0.001f, 0.22500001f, ZTween.Ease.EaseOutBack);
        }
    }

    /// <summary>
    /// Must run before Setup. directToMoreInfo opens on the more-info view with the sell panel
    /// parked offscreen. When the tutorial is active, tapping outside is disabled and the buy-goods
    /// button is disabled and hidden until Update reaches TAP_BUY.
    /// </summary>
    public void EarlySetup(bool directToMoreInfo = false)
    {
        _ftueActive = SeafarerManager.IsTradingFTUEActive();
        if (_ftueActive)
        {
            FTUENotifDialog.HideDialog();
            _ftueStep = FtueStep.SELL;
            UIHelper.DisableTapOutside(this.gameObject);
            SpeechForFTUE("seafarer_ftue_welcome", false);
            BuyGoodsButton.isEnabled = false;
            StatManager.Instance.TrackCount("hud_clicks", "social", "trading_global", "ftue", "start", 1);
            StatManager.Instance.TrackCount("game_actions", "social_trading", "ftue", "start", 1);
            BuyGoodsButton.gameObject.SetActive(false);
        }

        //  Populate the MoreInfoPanel
        if (MoreInfoPrefab != null)
        {
            MoreInfoPanel = GameObject.Instantiate(MoreInfoPrefab) as GameObject;
            if (MoreInfoPanel != null)
            {
                MoreInfoPanel.transform.parent = this.gameObject.transform;
                MoreInfoPanel.transform.localScale = Vector3.one;
                TradingSellMoreInfo moreInfo = MoreInfoPanel.GetComponent<TradingSellMoreInfo>();
                if (moreInfo != null)
                {
                    // On close, the sell panel tweens back to the origin. In the direct case the
                    // fade group is also snapped to the origin, because it was never tweened in.
                    moreInfo.OnClose = () =>
                    {
                        showingMoreInfo = false;
                        if (directToMoreInfo)
                        {
                            this.ViewSellFadeGroup.localPosition = Vector3.zero;
                        }
                        TweenPanel(SellPanel, Vector3.zero, PanelTweenDurationIn);
                        ZTween.ScaleTo(MoreInfoPanel, Vector3.one * 0.001f, 0.22500001f, ZTween.Ease.Linear);
                    };
                }
                //  Start Sell Inventory View ON SCREEN if not directToMoreInfo
                if (!directToMoreInfo)
                {
                    // Normal open: the sell panel sits at the origin while the fade group slides
                    // in.
                    SellPanel.localPosition = Vector3.zero;
                    TweenPanel(ViewSellFadeGroup, Vector3.zero, PanelTweenDurationIn);
                }

                //  Set More Info View to offscreen positon
                MoreInfoPanel.transform.localPosition = new Vector3(0, 0, OffscreenTarget.localPosition.z);
                MoreInfoPanel.transform.localScale = Vector3.one * 0.001f;
                if (directToMoreInfo)
                {
                    // Direct open: the sell panel moves to the offscreen x and y while the
                    // more-info panel scales up to full size.
                    SellPanel.localPosition = new Vector3(OffscreenTarget.localPosition.x, OffscreenTarget.localPosition.y, 0);
                    ZTween.ScaleTo(MoreInfoPanel, Vector3.one, 0.5f, ZTween.Ease.EaseOutBack);
                    moreInfo.OnOpen();
                    showingMoreInfo = true;
                }
            }
        }

        if (NormalMode != null)
        {
            NormalMode.SetActive(true);
        }

        if (NoExtraSlotsMode != null)
        {
            NoExtraSlotsMode.SetActive(false);
        }

        // A FadeGroup is added if it is missing, because hideSpinner reads that component to fade
        // the spinner out.
        if(SpinnerPrefab != null &&
                SpinnerAnchor != null) {
           _spinner =  NGUITools.AddChild(SpinnerAnchor, SpinnerPrefab);
            if(_spinner != null) {
                if(_spinner.GetComponent<FadeGroup>() == null) _spinner.AddComponent<FadeGroup>();
                _spinner.SetActive(true);
                _spinner.GetComponent<FadeGroup>().Alpha = 1.0f;
            }
        }
    }


    public void Setup(List<SeafarerOffer> sellOffers, bool badConnection)
    {
        // A bad connection shows the error and stops the spinner without storing offers or setting
        // _seafarer, so SetCollected must not run after this path.
        if (badConnection)
        {
            ErrorMessageContainer.SetActive(true);
            hideSpinner();
            return;
        }

        _seafarer = SeafarerManager.Instance;
        _sellList = sellOffers;
        PopulateSell(_sellList);

        StatManager.Instance.CompleteTrackPerf(PERF_TRACK_OPEN);
    }
    
    // Update is called once per frame
    void Update()
    {
        if (_ftueActive)
        {
            // Example: ClosePreSale at Time.time 10 sets the deadline to 12, and the first frame
            // at or after 12 ends the tutorial.
            if (_ftueStep == FtueStep.SELL_WAIT)
            {
                if (Time.time >= _ftueTimer)
                {
                    EndTradingFTUE();
                }
            }
            else if (_ftueStep == FtueStep.SOLD_WAIT)
            {
                // After the sold delay, the tutorial speech is removed and the buy-goods button is
                // revealed with an arrow pointing at it.
                if (Time.time >= _ftueTimer)
                {
                    _ftueStep = FtueStep.TAP_BUY;
                    FTUENotifDialog.HideDialog();
                    BuyGoodsButton.isEnabled = true;
                    BuyGoodsButton.gameObject.SetActive(true);
                    BouncyArrow.AttachArrow(BuyGoodsButton.gameObject, BouncyArrow.ArrowDirection.Down, 0.0f, 0.5f, BouncyArrow.ArrowStyle.TapXL, 0.0f, BouncyArrow.ArrowFlipping.None);
                }
            }
        }

        // Closing this dialog due to new connectivity loss
        if (!closingDueToConnectionLoss)
        {
            //  Connectivity lost
            bool test = SocialManager.FastConnectivityCheck();

            // While the more-info view is open, the check still runs every frame but closes
            // nothing.
            if (test == false && !showingMoreInfo)
            {
                ToasterHelper.WaitAndShowMDSToaster(0.25f, 5f);
                closingDueToConnectionLoss = true;
                // This is cleared so OnDialogClosing shows the push prompt instead of opening the
                // community dialog.
                _closedByBuyGoodsButton = false;
                SVUIManager.Instance.CloseDialog(this.gameObject);
                if (SellPopup != null && SellPopup.gameObject != null)
                {
                    SVUIManager.Instance.CloseDialog(this.SellPopup.gameObject);
                }
            }
        }
    }

    private void TweenPanel(Transform t, Vector3 target, float deployDuration)
    {
        // Moves the local position with an overshooting ease; callers pass durations of 0.5 for
        // moving in and 0.75 for moving out.
        ZTween.LocalMoveTo(t.gameObject, target, deployDuration, ZTween.Ease.EaseOutBack);
    }
    
    void AnimationOut()
    {
        // Slides the fade group 1024 units left and resets the HUD disperse tween that Start
        // raised.
        TweenPanel(ViewSellFadeGroup, new Vector3(-1024, 0, 0), PanelTweenDurationOut);
        HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);
    }

    void OnPress(bool pressed)
    {
        if (!pressed && !_ftueActive)
        {
        }
    }

    /// <summary>
    /// Closes the sell popup. During the tutorial it also starts the SELL_WAIT delay, after which
    /// Update ends the tutorial.
    /// </summary>
    public void ClosePreSale()
    {
        SellPopup.GetComponent<SVDialog>().CloseDialog(false);
        if (_ftueActive)
        {
            SpeechForFTUE("seafarer_ftue_wait", false);
            _ftueTimer = Time.time + FtueSellDelay;
            _ftueStep = FtueStep.SELL_WAIT;
        }
    }

    void hideSpinner() {
        if(_spinner != null) {
            // The spinner is faded to zero alpha rather than destroyed, so it stays in the
            // hierarchy.
            _spinner.GetComponent<FadeGroup>().Alpha = 0.0f;
        }
    }
    void PopulateSell(List<SeafarerOffer> offers)
    {
        hideSpinner();

        if (!closingDueToConnectionLoss)
        {
            SVToaster.DismissAllToasters();
        }
        // Clear out old items in the grid
        while (SellGrid.transform.childCount > 0)
        {
            Transform cell = SellGrid.transform.GetChild(0);
            NGUITools.Destroy(cell.gameObject);
        }
        // Clear out old items in the alt grid
        if (SellGridAlt != null)
        {
            while (SellGridAlt.transform.childCount > 0)
            {
                Transform cell = SellGridAlt.transform.GetChild(0);
                NGUITools.Destroy(cell.gameObject);
            }   
        }

        // Use protodatabase to get important data values
        var items = SVProtoDatabase.GetDataByType<ProtoInventoryItem>(disableAlliance: true);
        var slots = SVProtoDatabase.GetDataByType<ProtoSeafaringOffer>(disableAlliance: true);

        // Determine what set of offers we need:
        //  - Use the slots to determine the right set of items
        //  - Fill the slots in generally the same order each time
        //    In addition, slot order is defined by what is NOT VIP first
        int targetSlots = Mathf.Min(slots.Count, (int)SVProtoDatabase.GetSetting("SeafaringInitialOfferSlots"));
        Dictionary<ProtoSeafaringOffer, SeafarerOffer> populatedOffers = new Dictionary<ProtoSeafaringOffer, SeafarerOffer>();

        // Both passes share this index, so offers are handed out in order: first to slots not for
        // sale, then to slots for sale. Example with a target of 3, slots A (not for sale), B (for
        // sale), C and D (not for sale) and offers o1 and o2: A gets o1, C gets o2, D gets null,
        // and the second pass stops at once, so B gets no entry.
        int index = 0;

        // Identify slots that are NOT for sale
        foreach (KeyValuePair<string, ProtoSeafaringOffer> kvp in slots)
        {
            // Ensure there are still slots for items
            if (populatedOffers.Count >= targetSlots)
                break;
            // If this item is for sale, skip
            if (kvp.Value.forSale == true)
                continue;
            // Insert the next offer
            populatedOffers[kvp.Value] = index < offers.Count ? offers[index++] : null;
        }
        // Fill remaining slots with items that ARE for sale
        foreach (KeyValuePair<string, ProtoSeafaringOffer> kvp in slots)
        {
            // Ensure there are still slots for items
            if (populatedOffers.Count >= targetSlots)
                break;
            // Don't add anything twice
            if (populatedOffers.ContainsKey(kvp.Value) == true)
            {
                continue;
            }
            // Insert the next offer
            populatedOffers[kvp.Value] = index < offers.Count ? offers[index++] : null;
        }

        // Now we have all the right offers, display each of them in an offer cell
        UIGrid currentGrid = SellGrid;
        bool isAlliance = false;
        // Cells are created in slot iteration order, not in pass order; in the example above that
        // gives A, C, D.
        foreach (KeyValuePair<string, ProtoSeafaringOffer> kvp in slots)
        {            
            // Get the particular offer
            if(!populatedOffers.TryGetValue(kvp.Value, out var offer))
                continue;
            // This line can't be combined with the TryGetValue above
            if (offer != null)
            {
                // Get the item being sold
                if (!items.TryGetValue(offer.itemId, out var item))
                    continue;
                // Get the item being payed with
                if (!items.TryGetValue(offer.costItem, out var costItem))
                    continue;
            }

            // Instantiate the cell for this specific offer in the appropriate grid
            GameObject newCell = NGUITools.AddChild(currentGrid.gameObject, SellCellPrefab);
            TradeSellOfferCell offerCell = newCell.GetComponent<TradeSellOfferCell>();
            _sellOfferCells.Add(offerCell);
            
            // The offer may be null here; the cell receives its slot definition either way.
            offerCell.Setup(this, offer, kvp.Value);
            
            // Rename the cell for localization (this name is used for the title of packs)
            offerCell.name = kvp.Key;

            // During the tutorial, only the first created cell stays visible and gets the arrow.
            if (_ftueActive)
            {
                if (_ftueCell == null)
                {
                    _ftueCell = offerCell;
                    BouncyArrow.AttachArrow(_ftueCell.gameObject, BouncyArrow.ArrowDirection.Down, 0.0f, 0.5f, BouncyArrow.ArrowStyle.TapXL, 0.0f, BouncyArrow.ArrowFlipping.None);
                }
                else
                {
                    offerCell.FullHide();
                }
            }

            // Hide this cell when the previous slot was for sale
            if (isAlliance)
            {
                offerCell.FullHide();
            }
            isAlliance = kvp.Value.forSale;
        }

        // The grid is repositioned after all the children are added so the new cells are laid out.
        UIHelper.ForceRepositionGrid(gameObject, currentGrid);
    }

    public void PopulatePreSale(TradeSellOfferCell cell)
    {
        // The popup gets a reference back to this dialog; if it fails to open, a log is written
        // and nothing else happens.
        SellPopup = SVUIManager.Instance.OpenCustomDialog<TradeSellPopup>();
        if (SellPopup == null)
        {
            SVDebugLog.SplunkLog("TradeSellDialog.PopulatePreSale null TradeSellPopup!", String.Empty, String.Empty);
            return;
        }
        SellPopup.tradeSellDialog = this;
        SellPopup.PopulatePreSale(cell);
    }

    public void refreshSellOfferCells() {
        foreach(TradeSellOfferCell offerCell in _sellOfferCells) {
            // Only the first for-sale cell in creation order gets the premium state, because of
            // the break.
            if(offerCell.slot.forSale) {
    			//this slot to show the alliance premium item is the one we want the "up for sale" icon blip on.
            	offerCell.DoPremiumBuyState();
                break;
            }
        }
    }
    
    /// <summary>
    /// Example: price 5 and amount 4 give 20. If the cost is the soft currency and mastery adds 3
    /// bonus coins, the bonus doober shows 3 as index 0, the base doober shows 20 as index 1, and
    /// 23 is tracked and added to the earnings flag. Without a bonus, the base doober uses index 0.
    /// </summary>
    public void SetCollected(TradeSellOfferCell cell, SeafarerOffer offer)
    {
        cell.TransitionToEmptyState();
        int numDoobers = 0;
        int totalSale = offer.price * offer.amount;
        if (offer.costItem == (string)SVProtoDatabase.GetSetting("SoftCostCurrency"))
        {
            int bonusCoins = MasteryManager.CalculateBonusCoins(offer.itemId, totalSale);
            if (bonusCoins > 0)
            {
                UIHelper.DooberReward(
                    (string)SVProtoDatabase.GetSetting("SoftCostCurrencyBonus"), 
                    bonusCoins, 
                    cell.ItemIcon.transform.position,
                    numDoobers++, 
                    true, false, false, false, false, false, 
                    0.5f);
            }
            totalSale += bonusCoins;
        }
        UIHelper.DooberReward(
            offer.costItem, 
            offer.price * offer.amount, 
            cell.ItemIcon.transform.position, 
            numDoobers++, 
            true, false, false, false, false, false,
            0.5f);
        // Relies on _seafarer, which is set only by a Setup call without a bad connection.
        _seafarer.SetCollected(offer);

        string offerAmountStr = WellezoConvert.ToStringInvariant (offer.amount);
        SVGameNotifications.RaiseTradingCollectSale (offer.itemId, offer.amount, offer.allianceOnly);

        // Offers bought automatically skip the buyer interaction event.
        if (!offer.autoBuy)
        {
            GraphManager.RaiseFriendableInteraction(offer.buyer, GraphManager.FriendReason.TRADING_BOUGHT_FROM_ME, offer.itemId);
        }

        StatManager.Instance.TrackEconomy(totalSale, offer.costItem, "inflow", "social_trading", offer.itemId, offerAmountStr, "global");
        StatManager.Instance.TrackSocial("trading_sell", offer.buyer, "global", offer.itemId, offerAmountStr, null, null);

        // These flags accumulate lifetime totals; the earnings include the bonus coins.
        InventoryHelper.Flags.Add("earnedFromSeatrading", totalSale);
        InventoryHelper.Flags.Add("salesAtSeatrading", 1);
        InventoryHelper.Flags.Add("soldAtSeatrading", offer.amount);
        // Show ftue text if on the first sold
        if (_ftueActive)
        {
            SpeechForFTUE("seafarer_ftue_tap_buy", false);
            BouncyArrow.RemoveArrow();
            _ftueTimer = Time.time + FtueSoldDelay;
            _ftueStep = FtueStep.SOLD_WAIT;
        }
    }

    private void EndTradingFTUE()
    {
        // The guard makes repeated calls do nothing once the tutorial has ended.
        if (_ftueActive)
        {
            FTUENotifDialog.HideDialog();
            BouncyArrow.RemoveArrow();
            SeafarerManager.EndTradingFTUE();
            _ftueActive = false;
        }
    }
    
    public void PlayEmptySellItemSlotAnimation(bool play)
    {
        if (EmptySellItemSlotGameObject != null)
        {
            Animation ani = EmptySellItemSlotGameObject.GetComponent<Animation>();
            if (ani != null)
            {
                if (play)
                {
                    ani.Play();
                    
                    if (DashedOutline != null)
                    {
                        DashedOutline.SetActive(true);
                    }
                }
                else
                {
                    // When stopping, each clip is rewound to time 0 and sampled, so the slot shows
                    // its first-frame pose instead of freezing mid-animation.
                    foreach (AnimationState aniState in ani)
                    {
                        aniState.time = 0.0f;
                    }
                    ani.Sample();
                    ani.Stop();
                    
                    if (DashedOutline != null)
                    {
                        DashedOutline.SetActive(false);
                    }
                }
            }
        }
    }
    
    // Set icon art from an item id
    public static void SetItemIcon(UISprite icon, string spriteName)
    {
        if(icon == null)
            return;
        // When no atlas holds the sprite, the icon is hidden rather than showing stale art; a null
        // icon is ignored.
        UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(spriteName);
        if (atlas != null)
        {
            icon.atlas = atlas;
            icon.spriteName = spriteName;
            icon.MakePixelPerfect();
            icon.gameObject.SetActive(true);
        }
        else
        {
            icon.gameObject.SetActive (false);
        }
    }

    void OnBuyGoodsButtonPressed(GameObject buttonObject)
    {
        // Pressing removes the tutorial arrow; the dialog closes only on the tap handler.
        if(_ftueActive)
        {
            BouncyArrow.RemoveArrow();
        }
    }

    void OnBuyGoodsButtonTap(GameObject buttonObject)
    {
        // The flag is set before closing, so OnDialogClosing opens the community dialog on its
        // global trading tab.
        _closedByBuyGoodsButton = true;
        SVUIManager.Instance.CloseDialog(this.gameObject);
    }

    public void SpeechForFTUE(string locKey, bool preSale)
    {
        if (_ftueActive)
        {
            // Any current speech is hidden first, so only one tutorial bubble shows; the new one
            // is then shifted left and up by a fixed offset.
            FTUENotifDialog.HideDialog();
            FTUENotifDialog.ShowCustomDialog("Dialogs", locKey, HeroName, false, "FTUE-dialog-short");
            if (FTUENotifDialog.Instance != null)
            {
                FTUENotifDialog.Instance.AddOffset(new Vector3(-200.0f, 75.0f, 0));
            }
        }
    }
}
