/*
 * Backs the order board dialog for one visitor slot. Initialize binds the visitor, snapshots guild
 * happiness and the reward amount, resubscribes to resource, drag and excursion-reset events, and
 * pauses notify toasters while the board is open. An order is completed by dropping a dragged item
 * in the active region, by Fulfill, or by Buythrough, which spends hard currency first; success
 * grants rewards silently and switches to the reward view. CollectReward then drops reward
 * doobers, and when the happiness doober reaches the HUD the shown happiness rises, toasters
 * resume and the board is replaced by the main cruise ship dialog after a delay. The next and
 * previous buttons re-run Initialize on a neighbouring visitor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Wellezo.Core.Util;


using Legacy.Wellezo.Zdk.MarketV2Entity;
using Legacy.Wellezo.Zdk.MarketV2Model;

/// <summary>
/// Wrapper for data inside a slot in the order board.
/// </summary>
public class VisitorRequestViewModel : CruiseShipViewModelBase
{
	private VisitorSlotModel _visitor;
    /// <summary>
    /// Displayed guild happiness, copied from GetGuildHappiness at Initialize and raised locally
    /// when the happiness doober reaches the HUD, so the board can show the new total.
    /// </summary>
    private int _fakeHappiness;
    /// <summary>
    /// Happiness reward of the bound visitor, captured at Initialize and added to _fakeHappiness
    /// when the doober arrives.
    /// </summary>
    private int _happinessAmount;

    /// <summary>
    /// UI flags surfaced through CompletingOrder and CollectRewards; Initialize clears both so a
    /// re-bound board starts fresh.
    /// </summary>
    private bool _completingOrder = false;
    private bool _collectRewards = false;

    /// <summary>
    /// Raised after every CompleteOrder callback, whether or not it succeeded.
    /// </summary>
    public event Action Reset;

    public override void Initialize(ViewModelBase parent, object[] models)
    {
        base.Initialize(parent, models);

        if (models.Length > 0 && models[0] is VisitorSlotModel)
        {
            _visitor = models[0] as VisitorSlotModel;
        }

        _fakeHappiness = GetGuildHappiness;

        // _visitor is dereferenced here, so callers must pass a VisitorSlotModel as the first
        // model.
        _happinessAmount = _visitor.HappinessReward;

        _completingOrder = false;
        _collectRewards = false;
        // Cleared so GetVisual fetches the new visitor's visual when Initialize runs again for
        // next or previous navigation.
        _cachedVisitorVisual = null;

        // Each handler is removed before it is added because OnNextVisitorPressed and
        // OnPreviousVisitorPressed re-run Initialize; without the removal, each navigation would
        // stack another subscription.
        SVEngineNotifications.ResourceChanged -= SVEngineNotifications_ResourceChanged;
        SVEngineNotifications.ResourceChanged += SVEngineNotifications_ResourceChanged;
        VisitorRequestItemCellViewModel.DragEnd -= OnDragEnd;
        VisitorRequestItemCellViewModel.DragEnd += OnDragEnd;
        CruiseShipContext.OnExcursionReset -= CruiseShipContext_OnExcursionReset;
        CruiseShipContext.OnExcursionReset += CruiseShipContext_OnExcursionReset;
        // Paused while the board is open; UnpauseNotifyToasters is called from DelayedClose and
        // OnDestroy.
        CruiseShipManager.Instance.PauseNotifyToasters();
        NotifyAllPropertiesChanged();
    }


    private void CruiseShipContext_OnExcursionReset()
    {
        // The visitor on this order board may now be invalid so we close the order board since we have no guarantee about the visitor model and order.
        SVUIManager.Instance.CloseDialog(gameObject, false);
    }

    private void SVEngineNotifications_ResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        // Only CanFillOrder depends on inventory here, so only it is re-notified.
        NotifyPropertyChanged("CanFillOrder");
    }

    public string ItemsStat
    {
        get
        {
            StringBuilder stringBuilder = new StringBuilder();
            OrderTask[] getOrders = GetOrders;
            if (getOrders != null)
            {
                for (int i = 0; i < getOrders.Length; i++)
                {
                    if (getOrders[i] != null)
                    {
                        // Produces semicolon-terminated item ids; for example, tasks for x and y
                        // give "x;y;". Null entries are skipped.
                        stringBuilder.Append(getOrders[i].ItemId).Append(";");
                    }
                }
            }
            return stringBuilder.ToString();
        }
    }

    private UnityEngine.GameObject _cachedVisitorVisual;
    public UnityEngine.GameObject GetVisual
    {
        get
        {
            // Cached after the first read that finds a visual; Initialize clears the cache.
            if (_cachedVisitorVisual != null)
            {
                return _cachedVisitorVisual;
            }
            if (_visitor == null)
                return null;

            _cachedVisitorVisual = _visitor.VisitorVisual;
            return _cachedVisitorVisual;
        }
    }

    public string GetName
    {
        get
        {
            if(_visitor == null)
                return string.Empty;

            // Uses the first of the visitor's names.
            return _visitor.VisitorData.visitorNames[0];
        }
    }

    public string GetRequestDialogKeys
    {
        get
        {
            if(_visitor == null)
                return string.Empty;

            return _visitor.RequestTextKey;
        }
    }

    public string GetRewardDialogKeys
    {
        get
        {
            if(_visitor == null)
                return string.Empty;

            return _visitor.RewardTextKey;
        }
    }

    public string FarmName
    {
        get
        {
            return SocialManager.Instance.FarmName;
        }
    }

    public OrderTask[] GetOrders
    {
        get
        {
            if(_visitor == null)
                return null;

            // ToArray builds a new array on each read, so NumOfIngredients and ItemsStat each work
            // on their own copy.
            return _visitor.Tasks.ToArray();
        }
    }

    public ItemReward[] GetRewards
    {
        get
        {
            if (_visitor == null)
                return null;

            return _visitor.Rewards.ToArray();
        }
    }

    public bool CanFillOrder
    {
        get
        {
            if(_visitor == null)
                return false;
            
            return _visitor.CanCompleteOrder();
        }
    }

    public int BuythroughCost
    {
        get
        {
            if(_visitor == null)
                return 0;

            // The pair's Value is the cost; BuythroughItem reads its Key from a separate
            // GetBuythroughCost call.
            return _visitor.GetBuythroughCost().Value;
        }
    }

    public string BuythroughItem
    {
        get
        {
            if(_visitor == null)
                return string.Empty;

            return _visitor.GetBuythroughCost().Key;
        }
    }

    [Observe(ObserveFrequency.Second)]

    public long ExcursionTimeRemaining
    {
        get
        {
            // Returns -1 when the manager, its context or the current cruise is missing, keeping
            // that case apart from a real 0 remaining.
            if (CruiseShipManager.Instance == null ||
                CruiseShipManager.Instance.MyContext == null ||
                CruiseShipManager.Instance.MyContext.CurrentCruise == null)
                return -1;

            return CruiseShipManager.Instance.MyContext.CurrentCruise.ExcursionTimeRemaining;
        }
    }

    private bool _showReward = false;
    public bool ShowReward
    {
        get
        {
            return _showReward;
        }
    }

    public int FakeGuildHappiness
    {
        get
        {
            return _fakeHappiness;
        }
    }

    public bool CompletingOrder
    {
        get { return _completingOrder; }
    }

    public bool CollectRewards
    {
        get { return _collectRewards; }
    }

    public int NumOfIngredients
    {
        get
        {
            return GetOrders.Length;
        }
    }

    public bool MoreThanOneVisitor
    {
        get
        {
            if (_showReward)
                return false; //Don't show the buttons when the reward view comes up

            // More than one spawned visitor is needed for switching between visitors to make
            // sense.
            int count = VisitorSpawnController.Instance.GetAllSpawnedVisitors().Count;
            return count > 1;
        }
    }

    public void Trash()
    {
        // To avoid Null reference in case intro FTUE gets disabled outside this class
        // so forcefully try getting intro FTUE state from CruiseShipContext singleton
        if (IsIntroFtueState && IsIntroFtueInProgress)
        {
            return;
        }

        // Confirming trashes the order and switches the dialog to waiting. The trash callback
        // closes the confirm dialog and, on success, closes this board and queues the main cruise
        // ship dialog.
        SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.OpenLocalized("CruiseShip_Trash_Confirm_Generic_Title", "CruiseShip_Trash_Confirm_Generic_Description", "Yes");
        dialog.SetButtonCallbacks(()=>{
            // Trash the task
            _visitor.TrashOrder((success)=>{
                dialog.Close();
                if(success)
                {
                    SVDialog requestDialog = GetComponent<SVDialog>();
                    if(requestDialog != null)
                    {
                        requestDialog.CloseDialog(false, false);
                    }

                    OpenMainDialog();
                }
            });
            dialog.SwitchToWaiting();
        });

        dialog.ShowCloseButton = true;
    }

	public void Buythrough()
	{
        // To avoid Null reference in case intro FTUE gets disabled outside this class
        // so forcefully try getting intro FTUE state from CruiseShipContext singleton
        if (IsIntroFtueState && IsIntroFtueInProgress)
        {
            return;
        }

        string hardCurrencyName = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
        int playerCurrency = InventoryHelper.Currency.GetCount(hardCurrencyName);
        // Compares the player's hard currency with the buythrough cost; a shortfall raises the
        // need-more-premium-currency notification and stops before anything is spent.
        if (playerCurrency < BuythroughCost)
        {
            // Launch IAP
            // Post Message
            SVEngineNotifications.RaiseNeedMorePremiumCurrency("cruiseship_visitor", "complete_order", BuythroughCost, null);
			return;
        }

        if (_visitor != null)
        {
            //Use player currency
            InventoryHelper.Currency.Remove(GameProtoDatabase.GetHardCostCurrencyName(), BuythroughCost, "Cruiseship Buythrough Complete Order", null);

			// Missing items are joined as "id:count" pairs separated by commas for the economy
			// event; for example, {a:2, b:1} gives "a:2,b:1".
			Dictionary<string, int> missingItems = _visitor.Order.GetTaskMissingItemsDictionary();
			string items = string.Empty;
			foreach (KeyValuePair<string, int> pair in missingItems)
			{
				if (items.IsNotNullOrEmpty())
				{
					items += ",";
				}
				items += pair.Key + ":" + pair.Value;
			}
			StatManager.Instance.TrackEconomy(BuythroughCost, hardCurrencyName, "outflow", "buythrough_resources", "cruise_visitor_orderboard", items, _visitor.HappinessReward.ToString());

            //Complete the order
            Fulfill(true);
        }
    }

	public void Fulfill(bool buythrough = false)
    {
        // During the intro FTUE, the order is completed through the FTUE path, the reward view is
        // shown and the generic event is raised. The completability check, silent grants and Reset
        // are all skipped.
        if (IsIntroFtueState && IsIntroFtueInProgress)
        {
            _visitor.CompleteOrder_FTUE(()=>
            {
                _showReward = true;

                WaitForGenericEventAction.RaiseGenericEvent("Ftue_CruiseShip_FulfillOrder");

                NotifyPropertyChanged("ShowReward");
            });

            return;
        }

        // A normal fulfill needs the order to be completable, and the shake animation signals when
        // it is not. Buythrough skips this check because the missing items were just paid for with
        // currency.
        if(!buythrough && !_visitor.CanCompleteOrder())
        {
            if(shakeAnim != null && !shakeAnim.isPlaying)
            {
                shakeAnim.Play();
            }
            return; 
        }

        // Set before the asynchronous CompleteOrder and cleared in its callback, whatever the
        // outcome.
        _completingOrder = true;
        NotifyPropertyChanged("CompletingOrder");

        _visitor.CompleteOrder((success)=>
            {
                if(success)
                {
                    // Grant Rewards Silently
                    SilentGrantRewards();
                    _showReward = true;
                    NotifyPropertyChanged("ShowReward");
                }

                if(Reset != null)
                {
                    Reset();
                }
                
                _completingOrder = false;
                NotifyPropertyChanged("CompletingOrder");
            });
    }

    /// <summary>
    /// Grants each reward without a visible effect and logs an economy inflow for hard, soft and
    /// special currencies, then requests a user blob save; with no rewards, nothing happens.
    /// </summary>
    private void SilentGrantRewards()
    {
        ItemReward[] rewards = GetRewards;
        if (rewards == null || rewards.Length == 0) return;

        foreach (ItemReward item in rewards)
        {
            item.GrantSilently(false, true, false);
            if (item.ItemId == GameProtoDatabase.GetHardCostCurrencyName() || 
                item.ItemId == GameProtoDatabase.GetSoftCostCurrencyName() || 
                GameProtoDatabase.IsSpecialCurrency(item.ItemId))
            {
                StatManager.Instance.TrackEconomy(item.Quantity, item.ItemId, "inflow", "merchant", "cruise_orderboard", null, null);
            }
        }
        SVGameManager.RequestSaveUserBlob();
    }

    // Opens the visitor dialog (we assume it closed itself).  
    private void OpenMainDialog()
    {
		// Request dynamically loading the CruiseShipMainDialog
		SVUIManager.Instance.QueueCustomDialog<CruiseShipMainViewModel>((mainDialog, data)=>
		{
			if(mainDialog != null)
			{
				CruiseShipMainViewModel viewModel = mainDialog.GetComponent<CruiseShipMainViewModel>();
				if(viewModel != null)
				{
					viewModel.Initialize(null, null);
				}
			}
		}, null);
    }

    // collect all the rewards and remove the task board dialog.
    public void CollectReward()
    {
        // Guards against a second press while rewards are already being collected.
        if (_collectRewards)
            return;
        _collectRewards = true;
        NotifyPropertyChanged("CollectRewards");

        // Removed and then added so the doober handler is registered only once.
        SVDoober.DooberToHUDTweenComplete -= SVDoober_DooberToHUDTweenComplete;
        SVDoober.DooberToHUDTweenComplete += SVDoober_DooberToHUDTweenComplete;

        // Rewards are read from the child reward cells, and each cell drops its own doober; item
        // names are joined with commas for analytics.
        ItemRewardCellViewModel[] itemRewards = GetComponentsInChildren<ItemRewardCellViewModel>();
        CruiseShipManager.Log("Cruise ship rewards {0}", itemRewards.Length);
        string items = string.Empty;
        for (int i = 0; i < itemRewards.Length; i++)
        {
            CruiseShipManager.Log("Rewarding {0}", itemRewards[i].ItemNameToken);
            items += itemRewards[i].ItemName;
            if(i < itemRewards.Length - 1)
            {
                items += ",";
            }
            itemRewards[i].DropDoober(false, false, true);
        }

        // Analytics
        StatManager.Instance.TrackCount("game_actions", "orderboards", "cruise_visitor", "collect_reward", items, _cruiseToShow.Id, 1);
    }

    private void SVDoober_DooberToHUDTweenComplete(string itemId)
    {
        // Hide the order board when happiness doober arrives at HUD
        if (itemId == "happiness")
        {
            // Example: with 120 shown and a 15 happiness reward, the board shows 135. The handler
            // then unsubscribes, so later happiness doobers add nothing more.
            _fakeHappiness += _happinessAmount;
            NotifyPropertyChanged("FakeGuildHappiness");

            StartCoroutine(DelayedClose());
            SVDoober.DooberToHUDTweenComplete -= SVDoober_DooberToHUDTweenComplete;
        }
    }

    /// <summary>
    /// Waits delay seconds (1 by default) before resuming toasters; outside the intro FTUE it then
    /// closes this board and queues the main dialog.
    /// </summary>
    private System.Collections.IEnumerator DelayedClose(float delay = 1f)
    {
        yield return new UnityEngine.WaitForSeconds(delay);

        if (CruiseShipManager.Instance != null)
        {
            CruiseShipManager.Instance.UnpauseNotifyToasters(true);
        }

        // To avoid NullRef in case intro FTUE gets disabled outside this class
        // so forcefully retrieve FTUE state from Cruise ship manager singleton
        if (!IsIntroFtueState && !IsIntroFtueInProgress)
        {
            SVUIManager.Instance.CloseDialog(this.gameObject, false);
            OpenMainDialog();
        }
    }

    public void CloseDialog()
    {
        if (IsIntroFtueState && IsIntroFtueInProgress)
        {
            return;
        }
        SVUIManager.Instance.CloseDialog(this.gameObject, false);
    }

    public void OnNextVisitorPressed()
    {
        if (IsIntroFtueState && IsIntroFtueInProgress)
        {
            return;
        }
        // Navigation pans to the neighbouring visitor and re-runs Initialize on this same
        // component for it; nothing changes when there is no neighbour.
        VisitorSlotModel nextVisitor = VisitorSpawnController.Instance.GetNextVisitor(_visitor);
        if (nextVisitor != null)
        {
            nextVisitor.PanToVisitor(false);
            Initialize(_parent, new object[] { nextVisitor });
        }

    }

    public void OnPreviousVisitorPressed()
    {
        if (IsIntroFtueState && IsIntroFtueInProgress)
        {
            return;
        }
        VisitorSlotModel prevVisitor = VisitorSpawnController.Instance.GetPreviousVisitor(_visitor);
        if (prevVisitor != null)
        {
            prevVisitor.PanToVisitor(false);
            Initialize(_parent, new object[] { prevVisitor });
        }
    }

    /// !!!!!!!!!! Only Called From VisitorRequestItemCellViewModel's OnRelease !!!!!!
    public void OnDragEnd(UnityEngine.Vector3 pos)
    {
        // A drop inside the active region counts as a fulfill attempt, with the same
        // completability check.
        if (IsInActiveRegion(pos))
        {
            Fulfill();
        }
    }

    public bool IsInActiveRegion(UnityEngine.Vector3 pos)
    {
        // The active region is x in (2.8, 3.5] and y in (-0.6, 0.16]; for example, (3.0, 0) is
        // inside, while (3.6, 0) and (3.0, 0.2) are not.
        if (pos.x > 2.8f && pos.x <= 3.5f && pos.y > -.6 && pos.y <= .16f)
            return true;
        return false;
    }

    /// <summary>
    /// Releases every static subscription this board makes and resumes toasters, which covers a
    /// board closed without going through the reward flow.
    /// </summary>
    protected override void OnDestroy()
    {
        SVEngineNotifications.ResourceChanged -= SVEngineNotifications_ResourceChanged;
        VisitorRequestItemCellViewModel.DragEnd -= OnDragEnd;
        SVDoober.DooberToHUDTweenComplete -= SVDoober_DooberToHUDTweenComplete;
        CruiseShipContext.OnExcursionReset -= CruiseShipContext_OnExcursionReset;

        if (CruiseShipManager.Instance != null)
        {
            CruiseShipManager.Instance.UnpauseNotifyToasters(true);
        }
    }


	/// <summary>
	/// Played by Fulfill when the order cannot be completed yet; it may be unset, which Fulfill
	/// checks.
	/// </summary>
	public UnityEngine.Animation shakeAnim;
}
