/*
 * Drives the leaderboard event's HUD widget: a state badge, countdowns, rank, the current reward
 * tier's icons and a flag for whether an order on the event's orderboard can be filled now.
 * Initialize checks for a single string model and only then attaches handlers to orderboard,
 * currency, HUD-priority and event-transition events; OnDestroy detaches the same set. Every
 * handler just raises property-changed notifications, and the getters recompute from
 * _eventContext, OrderboardManager, the proto database and LootTableManager on each read. The UI
 * timer override refreshes most properties, while transitions refresh stage index, visibility and
 * HUD state.
 */
using System;
using System.Collections.Generic;

public class LeaderboardEventV2_HUDViewModel : EventV2_HUDViewModel<LeaderboardEventV2Manager.EventContext>
{
    private const int REQUIRED_ARGUMENT_COUNT = 1;

    public LeaderboardEventV2_HUDViewModel()
    {

    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        // On a bad model list this logs and returns before any subscription. OnDestroy still runs
        // its removals, and removing a handler that was never added is a no-op.
        if (models.Length != REQUIRED_ARGUMENT_COUNT || ! (models[0] is string))
        {
            LogError(string.Format("Expecting {0} arguments: [string]", REQUIRED_ARGUMENT_COUNT));
            return;
        }
        OrderboardManager.OrderboardsLoaded += new System.Action (OnOffersChanged);
        // Dismissals, expiries, views and cooldown ends all route to one handler that ignores the
        // orderboard id and only refreshes getOffersComplete.
        TimedOrderboard.OrderDismissedOrCollected += new OrderboardEvent (TimedOrderboard_OrderDismissedOrCollected);
        TimedOrderboard.OrdersExpired              += new OrderboardEvent (TimedOrderboard_OrderDismissedOrCollected);
        TimedOrderboard.OrderSeen                  += new OrderboardEvent (TimedOrderboard_OrderDismissedOrCollected);
        AbstractOrderboard.OrderFilled += TimedOrderboard_OrderFilled;
        AbstractOrderboard.CooldownEnded += TimedOrderboard_OrderDismissedOrCollected;

        EventV2Manager.OnEventTransition += HandleOnEventTransition;
        SVEngineNotifications.ResourceChanged += new SVEngineNotifications.ResourceChangedHandler(OnResourceChanged);
        HUDWidgetPriorityHandler.HudWidgetDisabled += OnHudWidgetDisabled;
    }

    private void TimedOrderboard_OrderDismissedOrCollected (string orderboardId)
    {
        OnOffersChanged();
    }

    private void TimedOrderboard_OrderFilled (string orderboardId, Order order, int index)
    {
        OnOffersChanged();
    }

    /// <summary>
    /// None of these getters cache a value, so each tick re-notifies every time-dependent and
    /// tier-dependent property together.
    /// </summary>
    protected override void OnUITimerUpdated()
    {
        base.OnUITimerUpdated();
        NotifyPropertyChanged("getOffersComplete");
        NotifyPropertyChanged("isEventOnline");
        NotifyPropertyChanged("getSecondsLeftTillStageExpires");
        NotifyPropertyChanged("getSecondsLeftInCooldown");
        NotifyPropertyChanged("zeroSecondsLeftInCooldown");
        NotifyPropertyChanged("getTrophyIcon");
        NotifyPropertyChanged("isAnyProtoRewardHero");
        NotifyPropertyChanged("getCurrentTierId");
        NotifyPropertyChanged("getPotentialReward");
        NotifyPropertyChanged("getRank");
        NotifyPropertyChanged("getRewardIcon");
    }

    /// <summary>
    /// arg2 is ignored and the state is looked up again by event id. This handler does not filter
    /// by event type, so any event's transition refreshes these properties.
    /// firstProtoHeroInLootTable is refreshed only when the looked-up name equals
    /// LeaderboardEventV2ActiveState's type name.
    /// </summary>
    private void HandleOnEventTransition(IEventTypeV2Context arg1, EventV2StateBase arg2)
    {
        string stateName = EventV2Manager.Instance.GetEventStateName(arg1.ID);

        if (stateName == typeof(LeaderboardEventV2ActiveState).Name)
        {
            NotifyPropertyChanged("firstProtoHeroInLootTable");
        }
        NotifyPropertyChanged("getStageIndex");
        NotifyPropertyChanged("shouldShowHud");
        NotifyPropertyChanged("getHudState");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removing through a freshly built delegate works because delegate equality compares
        // target and method, not instance identity.
        OrderboardManager.OrderboardsLoaded -= new System.Action (OnOffersChanged);
        TimedOrderboard.OrderDismissedOrCollected -= new OrderboardEvent (TimedOrderboard_OrderDismissedOrCollected);
        TimedOrderboard.OrdersExpired -= new OrderboardEvent (TimedOrderboard_OrderDismissedOrCollected);
        TimedOrderboard.OrderSeen -= new OrderboardEvent (TimedOrderboard_OrderDismissedOrCollected);
        AbstractOrderboard.OrderFilled -= TimedOrderboard_OrderFilled;
        AbstractOrderboard.CooldownEnded -= TimedOrderboard_OrderDismissedOrCollected;

        EventV2Manager.OnEventTransition -= HandleOnEventTransition;
        SVEngineNotifications.ResourceChanged -= new SVEngineNotifications.ResourceChangedHandler(OnResourceChanged);
        HUDWidgetPriorityHandler.HudWidgetDisabled -= OnHudWidgetDisabled;
    }

    private void OnOffersChanged()
    {
        NotifyPropertyChanged("getOffersComplete");
    }

    private void OnHudWidgetDisabled()
    {
        NotifyPropertyChanged("shouldShowHud");
    }

    private void OnResourceChanged (string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        // Changes to other inventories are ignored; only currency changes re-notify
        // getOffersComplete.
        if (inventoryName == InventoryHelper.Currency.GetName())
        {
            NotifyPropertyChanged("getOffersComplete");
        }
    }

    public enum HudState : int
    {
        /// <summary>
        /// NotActive is pinned to 0, so default(HudState) is NotActive.
        /// </summary>
        NotActive = 0,
        Ready,
        Active,
        Cooldown
    }

    public bool getOffersComplete
    {
        get
        {
            // The orderboard id comes from the event's manager cast to LeaderboardEventV2Manager.
            var ecData = _eventContext.manager as LeaderboardEventV2Manager;
            var orders = OrderboardManager.Instance.GetOrders(ecData.OrderboardId);
            if (orders != null)
            {
                // Returns true at the first order that is not in skip cooldown and passes
                // IsOrderCompletable. A null list, an empty list or no such order gives false.
                for (int i = 0, count = orders.Count; i < count; ++i)
                {
                    if ((!orders[i].IsInSkipCooldown) && OrderboardViewModel.IsOrderCompletable (orders[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public HudState getHudState
    {
        get
        {
            if (_eventContext == null)
            {
                return HudState.NotActive;
            }
			// States are matched by comparing the stored state name with state type names. Ready
			// and Active states both map to HudState.Active. The cooldown state maps to Ready when
			// the next stage can already start, otherwise to Cooldown. Any other name, or no
			// context, gives NotActive.
			string stateName = EventV2Manager.Instance.GetEventStateName (_eventContext.ID);
            if (stateName == typeof (LeaderboardEventV2ReadyState).Name)
            {
                return HudState.Active;
            }
            else if (stateName == typeof (LeaderboardEventV2ActiveState).Name)
            {
                return HudState.Active;
            }
            else if (stateName == typeof (LeaderboardEventV2CoolDownState).Name)
            {
                var ec = _eventContext as LeaderboardEventV2Manager.EventContext;
                if (ec.CanStartStageByIndex(ec.GetNextStageIndex()))
                {
                    return HudState.Ready;
                }
                return HudState.Cooldown;
            }

            return HudState.NotActive;
        }
    }

    public bool isEventOnline
    {
        get
        {
            return NetStatus.IsOnline();
        }
    }

    public long getSecondsLeftTillStageExpires
    {
        get
        {
            // This only counts down while the HUD state is Active.
            if (_eventContext != null && getHudState == HudState.Active)
            {
                LeaderboardStage stage = _eventContext.CurrentStageData;
                if (stage != null)
                {
                    // For example, an endTime of 1000 at unix time 940 gives 60. An endTime
                    // already past clamps to 0 rather than going negative.
                    return System.Math.Max(0, stage.endTime - SVTime.CurrentUnix());
                }
            }
            return 0;
        }
    }

    public long getSecondsLeftInCooldown
    {
        get
        {
            // Requires the event's proto to be a ProtoLeaderboardEventV2 and the HUD state to be
            // Cooldown; the context's GetNextStageStartTime value is returned unchanged.
            if (_eventContext != null && _eventContext.ProtoEventV2 as ProtoLeaderboardEventV2 != null && getHudState == HudState.Cooldown)
            {
                return _eventContext.GetNextStageStartTime();
            }

            return 0;
        }
    }

    public bool zeroSecondsLeftInCooldown
    {
        get
        {
            // Because getSecondsLeftInCooldown returns 0 outside Cooldown, this is also true in
            // every other state.
            return getSecondsLeftInCooldown == 0;
        }
    }

    public string getTrophyIcon
    {
        get
        {
            if (_eventContext == null)
            {
                return string.Empty;
            }
            LeaderboardStage stage = _eventContext.CurrentStageData;
            if (stage != null)
            {
                ProtoLeaderboardRewardTier tier = stage.currentRewardTier;
                // Empty unless the current stage has a reward tier whose icon name is non-empty.
                if (tier != null && !String.IsNullOrEmpty(tier.iconName))
                {
                    return tier.iconName;
                }
            }
            return string.Empty;
        }
    }

    public string getCurrentTierId
    {
        get
        {
            if (_eventContext == null)
            {
                return string.Empty;
            }
            LeaderboardStage stage = _eventContext.CurrentStageData;
            if (stage != null)
            {
                ProtoLeaderboardRewardTier tier = stage.currentRewardTier;
                if (tier!=null)
                {
                    return tier.tierId;
                }
            }
            return string.Empty;
        }
    }

    public string getPotentialReward
    {
        get
        {
            if (_eventContext == null)
            {
                return string.Empty;
            }
            
            LeaderboardStage leaderboardStage = _eventContext.CurrentStageData;
            
            if (leaderboardStage != null)
            {
                ProtoLeaderboardRewardTier tier = leaderboardStage.currentRewardTier;
                if (tier != null)
                {
                    var pr = LootTableManager.Instance.GetPotentialRewards(new LootArgs(tier.lootTableId));
                    // Only the first key yielded by the loot table's potential rewards is
                    // returned. An empty result falls through to string.Empty.
                    foreach (KeyValuePair<string, int> item in pr)
                    {
                        return item.Key;
                    }
                }
            }

            return string.Empty;
        }
    }

    public int getRank
    {
        get
        {
            if (_eventContext != null)
            {
                LeaderboardStage stage = _eventContext.CurrentStageData;
                if (stage != null)
                {
                    // The stored rank is shifted by one for display: a stored 0 shows as 1. With
                    // no context or stage the value is 0.
                    return stage.rank + 1;
                }
            }

            return 0;
        }
    }

    public string getRewardIcon
    {
        get
        {
            if (_eventContext != null)
            {
                var leaderboardStage = _eventContext.CurrentStageData;

                if (leaderboardStage != null && leaderboardStage.currentRewardTier != null)
                {
                    ProtoLootTable ProtoLootTable = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(leaderboardStage.currentRewardTier.lootTableId);
                    if (ProtoLootTable == null){ return string.Empty; }
                    // The loot table's own icon wins. Otherwise, the first potential reward that
                    // resolves to an IProtoMarketItem supplies its market icon.
                    if (!String.IsNullOrEmpty(ProtoLootTable.icon))
                    {
                        return ProtoLootTable.icon;
                    }

                    var pr = LootTableManager.Instance.GetPotentialRewards(new LootArgs(ProtoLootTable.id));
                    
                    foreach (KeyValuePair<string, int> item in pr)
                    {
                        IProtoMarketItem protoMarketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(item.Key);

                        if (protoMarketItem != null)
                        {
                            return protoMarketItem.marketIcon;
                        }
                    }
                }
            }

            return string.Empty;
        }
    }

    public bool isAnyProtoRewardHero
    {
        get
        {
            if (_eventContext != null)
            {
                LeaderboardStage leaderboardStage = _eventContext.CurrentStageData;

                if (leaderboardStage != null && leaderboardStage.currentRewardTier != null)
                {
                    ProtoLootTable ProtoLootTable = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(leaderboardStage.currentRewardTier.lootTableId);
                    if (ProtoLootTable != null)
                    {
                        var pr = LootTableManager.Instance.GetPotentialRewards(new LootArgs(ProtoLootTable.id));

                        // True if any potential reward id of the current tier's loot table
                        // resolves to a ProtoHero.
                        foreach (KeyValuePair<string, int> item in pr)
                        {
                            ProtoHero hero = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(item.Key);

                            if (hero != null)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
    }

    public int getStageIndex
    {
        get
        {
            if (_eventContext != null)
            {
            return _eventContext.StageIndex;
        }
            // -1 is returned when there is no context.
            return -1;
        }
    }
    public string firstProtoHeroInLootTable
    {
        get
        {
            if (_eventContext != null)
            {
                LeaderboardStage leaderboardStage = _eventContext.CurrentStageData;

                // Unlike isAnyProtoRewardHero, this also requires a non-empty loot table id and a
                // LootTableManager instance. It returns the first reward id that resolves to a
                // ProtoHero.
                if (leaderboardStage != null
                    && leaderboardStage.currentRewardTier != null
                    && !leaderboardStage.currentRewardTier.lootTableId.IsNullOrEmpty())
                {
                    ProtoLootTable ProtoLootTable = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(leaderboardStage.currentRewardTier.lootTableId);
                    
                    if (ProtoLootTable != null && LootTableManager.Instance != null)
                    {
                        var pr = LootTableManager.Instance.GetPotentialRewards(new LootArgs(ProtoLootTable.id));

                        foreach (KeyValuePair<string, int> item in pr)
                        {
                            ProtoHero PH = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(item.Key);
                            if (PH != null)
                            {
                                return item.Key;
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }
    }

    public bool shouldShowHud
    {
        get
        {
            // When toggleForNeighborBar is set, the HUD is hidden regardless of event state.
            if (toggleForNeighborBar)
            {
                return false;
            }

            // This checks the live state object's type rather than its stored name. The HUD shows
            // in the cooldown, ready and active states and hides in all others.
            var state = _eventContext.manager.GetState();
            if (state is LeaderboardEventV2CoolDownState ||
                state is LeaderboardEventV2ReadyState ||
                state is LeaderboardEventV2ActiveState)
            {
                return true;
            }
            return false;
        }
    }
}
