using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// Runs a batch of orders through an active window and then a wait, regenerating orders on expiry,
/// completion or skip, with win/loss streaks feeding difficulty tuning.
/// </summary>
public class TimedOrderboard : AbstractOrderboard
{
    protected const string EXTENSION_DURATION_SETTING = "ExtensionDurationMinutes";
    protected const string EXTENSION_COST_SETTING = "ExtensionCost";
    protected const string ACTIVE_TIME_SETTING = "ActiveTimeMinutes";
    protected const string WAIT_TIME_SETTING = "WaitTimeMinutes";
    protected const string BUYTHROUGH_DISCOUNT_SETTING = "BuythroughDiscount";
    protected const string MAX_BUYTHROUGH_COST_SETTING = "MaxBuythroughCost";

    protected const string BASE_TUNING_ID_SETTING = "TuningId";
    protected const string INITIAL_TUNING_SETTING = "InitialTuning";
    protected const string REACTIVATION_TUNING = "ReactivationTuning";

    public const string DIFFICULTY_TUNING = "D";

    protected const string LOSS_STREAK_TUNING = "Loss";
    protected const string WIN_STREAK_TUNING = "Win";

    protected const string TOTAL_WINS_FLAG = "TotalWins";
    protected const string BEST_CONSECUTIVE_WINS_FLAG = "BestConsecutiveWins";
    protected const string CONSECUTIVE_WINS_FLAG = "ConsecutiveWins";

    private long _activeStartTimestamp;
    private long _waitTimeSeconds;
    private long _activeTimeSeconds;
    private float _buythroughCostMultiplier;
    private int _maxBuythroughCost;
    private int _extensionDurationSeconds = 0;
    private int _extensionPremiumCost = 0;

    private bool _hasSeenOrder = false;
    private bool _isInSkipStreak = false;
    private bool _hasBeenExtended = false;

    private bool _isActive;

    public static event OrderboardEvent OrdersExpired;
    protected void RaiseOrdersExpired() { if (OrdersExpired != null) { OrdersExpired(Id); }  }

    public static event OrderboardEvent BulkOrderComplete;
    protected void RaiseBulkOrderComplete() { if (BulkOrderComplete != null) { BulkOrderComplete(Id); }  }

    public static event OrderboardEvent TimeExtended;
    protected void RaiseActiveTimeExtended() { if (TimeExtended != null) { TimeExtended(Id); } }

    public static event OrderboardEvent OrderSeen;
    protected void RaiseOrderSeen() { if (OrderSeen != null) { OrderSeen(Id); } }

    // happens after the order is officially turned in / escapes
    public static event OrderboardEvent OrderDismissedOrCollected;
    public void RaiseOrderDismissedOrCollected() { if (OrderDismissedOrCollected != null) { OrderDismissedOrCollected(Id); } }

    #region Public API
    public long ExpirationTimestamp
    {
        get
        {
            // Expiry is the start timestamp plus the active window in seconds, e.g. start 1000
            // with a 60-minute window gives 1000 + 3600 = 4600.
            return _activeStartTimestamp + _activeTimeSeconds;
        }
    }

    public long AvailableTimestamp
    {
        get
        {
            return _activeStartTimestamp;
        }
    }

    public int ExtensionDurationSeconds
    {
        // An extension can be granted once per batch; after that this reports zero seconds until
        // the next batch clears the flag.
        get { return _hasBeenExtended ? 0 : _extensionDurationSeconds; }
    }

    public int ExtensionPremiumCost
    {
        get { return _extensionPremiumCost; }
    }

    public bool HasExtended
    {
        get { return _hasBeenExtended; }
    }

    public bool IsActive
    {
        get
        {
            return _isActive;
        }
    }

    public int NumCompletedOrders
    {
        get
        {
            int numCompleted = 0;
            if (_orders != null)
            {
                for (int iter = 0; iter < _orders.Count; iter++)
                {
                    if (!_orders[iter].IsActive)
                    {
                        ++numCompleted;
                    }
                }
            }
            return numCompleted;
        }
    }

    private bool AreAllOrdersComplete
    {
        get
        {
            // With an empty order list this is 0 == 0, so an empty board counts as all complete.
            return (NumCompletedOrders == _orders.Count);
        }
    }
    #endregion

    protected override bool ShouldUpdate
    {
        get
        {
            return base.ShouldUpdate;
        }
    }

    public TimedOrderboard(string id, ProtoOrderboard orderboardData) : base(id, orderboardData)
    {
        // Settings are authored in minutes and kept in seconds; a missing setting leaves the value
        // at zero.
        _extensionDurationSeconds = GetSetting(EXTENSION_DURATION_SETTING, 0) * 60;
        _extensionPremiumCost = GetSetting(EXTENSION_COST_SETTING, 0);

        _waitTimeSeconds = GetSetting(WAIT_TIME_SETTING, 0L) * 60;
        _activeTimeSeconds = GetSetting(ACTIVE_TIME_SETTING, 0L) * 60;
        // A discount of 0.25 gives a multiplier of 0.75; a discount of 1 or more gives zero or
        // less, and then no discount is applied.
        _buythroughCostMultiplier = 1f - GetSetting(BUYTHROUGH_DISCOUNT_SETTING, 0f);
        _maxBuythroughCost = GetSetting(MAX_BUYTHROUGH_COST_SETTING, 0);

        ResetCachedState();
    }

    protected override void InitializeInternal()
    {
        base.InitializeInternal();

        // add the blob stuff to the cached state
        // if we don't have any orders after the blob load, we need to regen new ones
        AddCurrentOrdersToCache();

        // No orders after the blob load means a cold start, so both streaks are cleared before the
        // first batch.
        if (_orders.Count == 0)
        {
            SetStoredTuning(WIN_STREAK_TUNING, 0f);
            SetStoredTuning(LOSS_STREAK_TUNING, 0f);

            GenerateNewOrders(setCounters: false);
            SetActive();
        }
        else if (SVTime.CurrentUnix() > _activeStartTimestamp + _activeTimeSeconds + _waitTimeSeconds)
        {
            GenerateNewOrders(setCounters: false, setTuning: false);
            SetActive();
        }
        else
        {
            UpdateLocalNotifications();
        }
    }

    #region Timer Management
    // mark that the order has been visually seen (opened) by the user
    public void MarkOrderSeen()
    {
        // reset the wait timer upon opening, if the opening reset is enabled
        if (!_hasSeenOrder && _orderboardData.shouldResetActiveTimeOnFirstSeen)
        {
            // Restarts the window from first viewing, so time spent before the player opened the
            // board is not lost.
            _activeStartTimestamp = SVTime.CurrentUnix();
        }

        _hasSeenOrder = true;

        // trigger the [order seen] event, even if it's repeated
        RaiseOrderSeen();
    }

    public bool IsNewlyActive() // unseen orders
    {
        return (IsActive && !_hasSeenOrder);
    }

    public void GrantTimeActiveExtension()
    {
        // Moving the start forward pushes out both ExpirationTimestamp and the time the next batch
        // would become available.
        _activeStartTimestamp += _extensionDurationSeconds;
        _hasBeenExtended = true;
        UpdateLocalNotifications();
    }

    // determines the cost to buy an individual order, or all active orders
    public int GetOrderBuythroughCost(int orderIndex = -1)
    {
        int cost = 0;

        // if no index is passed, calculate the cost for all orders
        if (orderIndex == -1)
        {
            // An index of -1 sums all orders, including ones already completed.
            for (int iter = 0; iter < _orders.Count; iter++)
            {
                cost += _orders[iter].BuythroughCost;
            }
        }

        // otherwise, just calculate for the one order
        else if (orderIndex >= 0 && orderIndex < _orders.Count)
        {
            cost += _orders[orderIndex].BuythroughCost;
        }

        // apply any discount
        if (_buythroughCostMultiplier > 0)
        {
            // Floors after the discount, e.g. a cost of 25 with a 0.75 multiplier gives 18.
            cost = Mathf.FloorToInt(cost * _buythroughCostMultiplier);
        }

        // apply any maximum
        if (_maxBuythroughCost > 0)
        {
            // A maximum of zero or less means there is no cap.
            cost = Mathf.Min(cost, _maxBuythroughCost);
        }

        // hand it back
        return cost;
    }
    #endregion

    #region Internal

    // keep the achievement counters up-to-date
    private void UpdateAchievementCounters(bool won)
    {
        if (won)
        {
            // total
            IncrementFlag(TOTAL_WINS_FLAG, 1);

            // consecutive
            IncrementFlag(CONSECUTIVE_WINS_FLAG, 1);

            // best ever
            HighwaterFlag(BEST_CONSECUTIVE_WINS_FLAG, CONSECUTIVE_WINS_FLAG);
        }
        else
        {
            ResetFlag(CONSECUTIVE_WINS_FLAG);
        }
    }

    // this is called only when an order expires, or after RUX
    private void GenerateNewOrders(bool setCounters = true, bool setTuning = true)
    {
        // update the difficult controls that exist as counters on the orderboard object
        // there are both win/loss streaks, and skipping doesn't count as a loss
        if (setCounters)
        {
            // count how many tasks were filled (or not filled) in the previous batch
            // previous batch did complete normally
            int numCompletedTasks = NumCompletedOrders;
            // An empty batch also counts as a win here, since 0 == 0.
            if (numCompletedTasks == _orders.Count)
            {
                float winStreak = GetStoredTuning(WIN_STREAK_TUNING);
                SetStoredTuning(WIN_STREAK_TUNING, winStreak + 1);

                SetStoredTuning(LOSS_STREAK_TUNING, 0f);
                _isInSkipStreak = false;
            }

            // previous batch went unsatisfied, and was seen by the user normally
            else if (numCompletedTasks > 0 || (_hasSeenOrder && !_isInSkipStreak))
            {
                float lossStreak = GetStoredTuning(LOSS_STREAK_TUNING);
                SetStoredTuning(LOSS_STREAK_TUNING, lossStreak + 1);

                SetStoredTuning(WIN_STREAK_TUNING, 0f);

                if (numCompletedTasks > 0)
                {
                    // normal failure case gets normal flags
                    _isInSkipStreak = false;

                    StatOrders("expire");
                }
                else
                {
                    // A seen batch with nothing filled counts as one loss and then enters the skip
                    // streak, so the batches after it are not counted again.
                    _isInSkipStreak = true;
                }
            }

            // Takes the completed count from before the new orders are generated, so it scores the
            // batch that just ended.
            UpdateAchievementCounters(numCompletedTasks == _orders.Count);
        }

        if (setTuning)
        {
            // this value has just been seen, mountain is coming!
            if (_orders.Count == 0 || NumCompletedOrders > 0 || _hasSeenOrder)
            {
                UpdateDifficultyTuning();
            }
        }

        // reset the per-order-set flags
        _hasSeenOrder = false;
        _hasBeenExtended = false;

        // figure out when the next batch should begin
        _activeStartTimestamp = SVTime.CurrentUnix() + _waitTimeSeconds;

        GenerateOrdersInternal();
        RaiseOrdersUpdated();
    }

    protected virtual void GenerateOrdersInternal()
    {
        ResetCachedState();
        _orders.Clear();

        // FUTURE-PROOFING pack up the items as the creation stat format we need for Mountain
        // [$DIFFICULTY]; [ItemId0];...;[ItemIdN-1]
        // 2.7;HamSandwich;Sweettato; Welonmelon ...
        string itemIdsStat = WellezoConvert.ToStringInvariant(GetTuning(DIFFICULTY_TUNING));
        string amountStat = string.Empty;

        // An order with no tasks is dropped, so a batch can hold fewer than _maxNumOrders orders.
        for (int iter = 0; iter < _maxNumOrders; iter++)
        {
            Order order = CreateOrder(iter);
            if (order.Tasks != null && order.Tasks.Count > 0)
            {
                // temporary shim for old order boards for new cost mechanics
                bool isTaskCountHack = order.Tasks[0].Quantity <= 0;
                if (isTaskCountHack)
                {
                    // A quantity of zero or less is raised to 1, so costs and stats never see an
                    // empty task.
                    order.Tasks[0].Quantity = 1;
                }

                itemIdsStat += ";" + order.Tasks[0].ItemId;
                amountStat += (iter > 0 ? ";" : string.Empty) + order.Tasks[0].Quantity;

                _orders.Add(order);
                AddOrderToCachedState(order);
            }
        }

        if (StatManager.Instance != null)
        {
            StatManager.Instance.TrackCount("game_stats", Id, "order", itemIdsStat, WellezoConvert.ToStringInvariant(_orderboardData.cratesPerOrder), amountStat, 1);
        }
    }

    // at the end of a time-out, update orderboard difficulty
    private void UpdateDifficultyTuning()
    {
        // check if this orderboard has existing tuning, or needs to be initialized
        float tuningPercent = GetStoredTuning(DIFFICULTY_TUNING);
        // Zero stored tuning means the board was never tuned, so it takes its one-time initial
        // value; any positive value is replaced from the base tuning id instead.
        if (tuningPercent > 0f)
        {
            // if there is existing tuning, replace it with the new tuning
            float backupTuningPercent = TuningManager.GetDynamicTuningValue(GetStringSetting(BASE_TUNING_ID_SETTING));
            SetStoredTuning(DIFFICULTY_TUNING, backupTuningPercent);
        }
        else
        {
            // the initial tuning for the orderboard's entire lifetime
            float initialTuningPercent = GetSetting(INITIAL_TUNING_SETTING, 0f);
            SetStoredTuning(DIFFICULTY_TUNING, initialTuningPercent);
        }
    }

    #region Turbo
    protected override void UpdateInternal()
    {
        long currentTimestamp = SVTime.CurrentUnix();

        // check for expiration
        if (_isActive && currentTimestamp > ExpirationTimestamp)
        {
            SetWaiting();
            RaiseOrderDismissedOrCollected();
        }

        // check for available
        else if (!_isActive && currentTimestamp >= AvailableTimestamp)
        {
            SetActive();
        }
    }
    #endregion

    #endregion

    #region Local Notifications
    // update the local notification for expiring or returned
    private void UpdateLocalNotifications()
    {
        if (LocalNotificationManager.Instance != null)
        {
            // order became available, or was collected
            if (_isActive)
            {
                // they have expiration notifications, so remove the "return" notification
                LocalNotificationManager.Instance.RemoveLocalNotification(Id + "_returned");

                // if they're still seeing notifications, update the expiration date
                string notifId = Id + "_departing";
                string countNounLocId = Id + "_departing_noun";

                int numIncompleteOrders = _orders.Count - NumCompletedOrders;
                // The departing notice fires three hours before expiry, 3 × 60 × 60 = 10800
                // seconds early.
                long fireTimestamp = ExpirationTimestamp - 3L * 60 * 60;

                ILocalizerToken countNounLoc = ZLoc.TK("App", countNounLocId, string.Empty, numIncompleteOrders);
                string alertText = ZLoc.T2("App", notifId, new object[] { "itemCount", numIncompleteOrders, "countNoun", countNounLoc });
                LocalNotif notif = new LocalNotif(notifId, 2, alertText, fireTimestamp, "timer_expiring", Id);
                LocalNotificationManager.Instance.SetLocalNotification(notif);
            }

            // available to be seen
            else
            {
                // remove the expiration notification
                LocalNotificationManager.Instance.RemoveLocalNotification(Id + "_departing");

                // they need a "return" notification
                string notifId = Id + "_returned";
                long fireTimestamp = AvailableTimestamp;

                string alertText = ZLoc.T2("App", notifId);
                LocalNotif notif = new LocalNotif(notifId, 2, alertText, fireTimestamp, "timer_feature_ready", Id);
                LocalNotificationManager.Instance.SetLocalNotification(notif);
            }
        }
    }
    #endregion

    #region State Change
    private void SetWaiting()
    {
        // The flag is cleared before new orders are generated, so listeners of the expiry event
        // already see the board as inactive.
        _isActive = false;
        RaiseOrdersExpired();

        // Generating here moves the start timestamp to now plus the wait, which the return
        // notification below then uses.
        GenerateNewOrders();
        StatOrders("generated");

        UpdateLocalNotifications();
    }

    private void SetActive()
    {
        _isActive = true;
        // Makes the active window run from now, whatever start time the wait used.
        _activeStartTimestamp = SVTime.CurrentUnix();

        RaiseCooldownEnded();

        StatOrders("start");

        UpdateLocalNotifications();
    }
    #endregion

    // all orders logging in a loop
    private void StatOrders(string statClass)
    {
        if (StatManager.Instance != null && _orders != null)
        {
            for (int iter = 0; iter < _orders.Count; iter++)
            {
                string orderId = Id;
                string itemListString = _orders[iter].GetTaskItemString();

                // This board reports under a different stat id and lists its items in reverse
                // order.
                if (orderId == "One_Eyed_Jack_Wholesaler")
                {
                    orderId = "helicopter_orders";
                    itemListString = _orders[iter].GetReversedTaskItemString();
                }

                StatManager.Instance.TrackCount("game_actions", orderId, "orders", statClass, itemListString, iter.ToString(), 1);
            }
        }
    }

    #region RUX
    // RUX desire: high odds of getting items, but the RUX list is
    // "hard" and they should have a bad impression
    protected override void ReactivateUserInternal()
    {
        float difficulty = GetTuning(REACTIVATION_TUNING);
        SetStoredTuning(DIFFICULTY_TUNING, difficulty);

        if (StatManager.Instance != null)
        {
            StatManager.Instance.TrackCount("game_actions", Id, "reactivate", WellezoConvert.ToStringInvariant(GetTuning(DIFFICULTY_TUNING)), string.Empty, string.Empty, 1);
        }

        SetStoredTuning(WIN_STREAK_TUNING, 0f);
        SetStoredTuning(LOSS_STREAK_TUNING, 0f);

        GenerateNewOrders(setCounters: false, setTuning: false);

        // Counts the window from now, with no wait before the reactivation batch.
        _activeStartTimestamp = SVTime.CurrentUnix();
    }
    #endregion

    #region AbstractOrderboard Overrides
    public override bool CanFillOrders()
    {
        return IsActive && base.CanFillOrders();
    }

    protected override bool FillOrderInternal(Order order, int orderIndex)
    {
        // Completes the order through the index; the passed order is still the one used for
        // rewards and logging.
        _orders[orderIndex].Complete();

        // give any rewards
        for (int iter = 0; iter < order.Rewards.Count; iter++)
        {
            order.Rewards[iter].GrantSilently();
        }

        RaiseOrderFilled(orderIndex);
        LogOrderFilled(order);

        // check if this has put the orderboard timer over the edge
        if (AreAllOrdersComplete)
        {
             // Bulk rewards are queued before SetWaiting clears the orders for the next batch.
             RewardBulkCompletionRewards();
             SetWaiting();
        }
        else
        {
            // update the time to "shorter" value
            UpdateLocalNotifications();
        }

        return true;
    }

    public bool MarkOrderFulfilled(int orderIndex)
    {
        // give the order rewards later
        _orders[orderIndex].Complete();

        if (SocialHelpManager.Instance.IsGiftAvailable(Id, orderIndex))
        {
            AddToCachedHelpers(SocialHelpManager.Instance.GetHelperID(Id,orderIndex));
        }

        // check if this has put the orderboard timer over the edge
        if (AreAllOrdersComplete)
        {
            RewardBulkCompletionRewards();
            SetWaiting();
        }
        else
        {
            UpdateLocalNotifications();
        }

        return true;
    }

    // external, called on foreground resume, to check if a user has removed an
    // order via social-gift context menu in the background
    public void VerifyOrderFulfilled()
    {
        RepairOrderStatus();
        if (AreAllOrdersComplete)
        {
            RewardBulkCompletionRewards();
            SetWaiting();
        }
    }

    private void RepairOrderStatus()
    {
        if (_orders != null)
        {
            // see if we should be complete
            for (int iter = 0; iter < _orders.Count; iter++)
            {
                // A non-null result from the fulfilment lookup means a helper already filled this
                // slot, so the order is completed locally.
                if (_orders[iter].IsActive && (SocialHelpManager.Instance.IsRequestFulfilled(_orderboardData.id, iter) != null))
                {
                    _orders[iter].Complete();
                }
            }
        }
    }

    protected virtual void RewardBulkCompletionRewards()
    {
        string itemRollsStat = string.Empty;

        if (!string.IsNullOrEmpty(_orderboardData.bulkRewardLootTableId))
        {
            List<ItemReward> bulkRewards = new List<ItemReward>();
            // Rolls the loot table once per completion; the rolled items are added to pending
            // rewards rather than granted at once.
            Dictionary<string, int> rewardItemDropsMap = LootTableManager.Instance.RollDoobers(_orderboardData.bulkRewardLootTableId);
            foreach(KeyValuePair<string, int> item in rewardItemDropsMap)
            {
                bulkRewards.Add(new ItemReward(item.Key, item.Value));
                itemRollsStat += (item.Key + "," + item.Value + ";");
            }
            AddToPendingRewards(bulkRewards);
        }
        RaiseBulkOrderComplete();

        string orderId = Id;
        if (orderId == "One_Eyed_Jack_Wholesaler")
        {
            orderId = "helicopter_orders";
        }

        StatManager.Instance.TrackCount("game_actions", orderId, string.Empty, "set_complete", itemRollsStat, 1);
    }

    // external method used only by the orderboard token dialog, to mask itemdrop roll bug
    public List<ItemReward> GetPreviewBulkRewards()
    {
        // give the order rewards themselves, giving us a nice chance to instantly "unlock" without collecting
        if (!string.IsNullOrEmpty(_orderboardData.bulkRewardLootTableId))
        {
            List<ItemReward> bulkRewardsPreview = new List<ItemReward>();
            // Uses the peek call, not the roll used at completion, for the preview.
            Dictionary<string, int> rewardItemDropsMap = LootTableManager.Instance.PeekDoobers(_orderboardData.bulkRewardLootTableId);
            foreach (KeyValuePair<string, int> previewItem in rewardItemDropsMap)
            {
                bulkRewardsPreview.Add(new ItemReward(previewItem.Key, previewItem.Value));
            }
            return bulkRewardsPreview;
        }
        // Null, not an empty list, when the board has no bulk loot table.
        return null;
    }

    public override void SkipOrder(int orderIndex)
    {
        SVGenericMultifunctionDialog skipDialog = SVGenericMultifunctionDialog.Open
        (
            ZLoc.T2("Dialogs", "Wholesale_Skip_Confirm_Title"),
            ZLoc.T2("Dialogs", "Wholesale_Skip_Confirm_Body"),
            new string[] { ZLoc.T("App", "Yes") }
        );

        // Index 1 lies past the single Yes button, so the back button closes the dialog without
        // skipping.
        skipDialog.HardwareBackButtonIndex = 1;
        skipDialog.DismissOnFocusOutside = true;
        skipDialog.DismissOnAnyButton = true;
        skipDialog.SetButtonCallbacks(SkipOrderInternal);
    }

    private void SkipOrderInternal()
    {
        if (StatManager.Instance != null)
        {
            string orderId = Id;
            string itemReqListString = OrderboardManager.Instance.GetOrderItemsStatString(Id);
            if (orderId == "One_Eyed_Jack_Wholesaler")
            {
                orderId = "helicopter_orders";
                itemReqListString += OrderboardManager.Instance.GetReversedOrderItemsStatString(Id);
            }

            StatManager.Instance.TrackCount("game_actions", orderId, "skip", GetTuning(DIFFICULTY_TUNING) + ";" + itemReqListString, WellezoConvert.ToStringInvariant(SVTime.SecondsUntil(ExpirationTimestamp)), OrderboardManager.Instance.GetOrderAmountsStatString(Id), 1);
        }

        // move the orderboard back onto its timer. The skip streak is set before the skipped batch
        // is scored, so an empty one is not counted as a loss, and again after, as scoring a partly
        // filled one clears it.
        _isInSkipStreak = true;
        SetWaiting();
        _isInSkipStreak = true;
        RaiseOrderDismissedOrCollected();
    }

    public override void ForceRefreshSkippedOrder(int orderIndex)
    {
        SetActive();
    }

    protected override Order BackupCreateOrder(string attemptedSchemaId, int index = 0)
    {
        Order backupOrder = null;

        // RUX CUSTOM REPLACEMENT ORDER - use the scripted reward (if it exists)
        if (RUXManager.IsInRUXFlow)
        {
            ProtoOrderSchema schema = SVProtoDatabase.GetDataByTypeAndId<ProtoOrderSchema>(_orderboardData.scriptedRewardSchemaId);
            if (schema != null)
            {
                backupOrder = BuildOrderFromSchema(schema, index);
            }

            // if it wasn't the last order, but that wasn't available (or invalid), re-roll
            if (backupOrder != null) { return backupOrder; }
        }

        // build some arbitrary replacement order, if we're past the last item (or if that failed)
        if (index > 0)
        {
            // A fallback for a later index rebuilds from the previous index's schema.
            backupOrder = CreateOrder(index - 1);
        }

        // the ridiculous scenario that index==0 and the schema is missing
        else
        {
            List<OrderTask> generatedTask = new List<OrderTask>{new OrderTask("Pineapple", 20)};
            backupOrder = new Order(generatedTask, new List<ItemReward> {new ItemReward("coin", 100), new ItemReward("xp", 50)}, "COMPLETE FAILURE: " + attemptedSchemaId);
        }

        return backupOrder;
    }

    protected override ProtoOrderSchema ChooseSchemaInternal(ProtoOrderSchemaSource[] schemaSources, int index = 0, string excludedSchema = null)
    {
        // early RUX round 1) last order is a scripted reward
        if (RUXManager.Instance != null && RUXManager.Instance.ShouldUseRUXOrderSchemaForOrderIndex(index, _maxNumOrders))
        {
            ProtoOrderSchema schema = RUXManager.Instance.GetOrderboardSchema(Id);
            if (schema != null) { return schema; }
        }

        // use the indexed schema
        return ChooseIndexedSchema(schemaSources, index);
    }
    #endregion

    #region Tuning
    protected int GetSetting(string nakedId, int defaultSetting)
    {
        ProtoSetting sourceProto = SVProtoDatabase.GetSetting(GetPrefixedId(nakedId));
        if (sourceProto != null)
        {
            // A non-empty expression takes priority over the plain value and falls back to the
            // default if evaluation fails.
            return (sourceProto.expressionValue != null && !sourceProto.expressionValue.IsNullOrEmpty()) ? sourceProto.expressionValue.EvaluateOrDefault(defaultSetting) : (int)sourceProto;
        }
        return defaultSetting;
    }

    protected long GetSetting(string nakedId, long defaultSetting)
    {
        ProtoSetting sourceProto = SVProtoDatabase.GetSetting(GetPrefixedId(nakedId));
        if (sourceProto != null)
        {
            return (sourceProto.expressionValue != null && !sourceProto.expressionValue.IsNullOrEmpty()) ? sourceProto.expressionValue.EvaluateOrDefault(defaultSetting) : (int)sourceProto;
        }
        return defaultSetting;
    }

    protected float GetSetting(string nakedId, float defaultSetting)
    {
        ProtoSetting sourceProto = SVProtoDatabase.GetSetting(GetPrefixedId(nakedId));
        if (sourceProto != null)
        {
            return (sourceProto.expressionValue != null && !sourceProto.expressionValue.IsNullOrEmpty()) ? sourceProto.expressionValue.EvaluateOrDefault(defaultSetting) : (float)sourceProto;
        }
        return defaultSetting;
    }

    protected string GetStringSetting(string nakedId, string defaultSetting = "")
    {
        ProtoSetting sourceProto = SVProtoDatabase.GetSetting(GetPrefixedId(nakedId));
        if (sourceProto != null)
        {
            return (sourceProto.expressionValue != null && !sourceProto.expressionValue.IsNullOrEmpty()) ? sourceProto.expressionValue.EvaluateOrDefault(defaultSetting) : sourceProto.stringValue;
        }
        return defaultSetting;
    }

    public float GetTuning(string nakedId)
    {
        return TuningManager.GetDynamicTuningValue(GetPrefixedId(nakedId));
    }

    protected float GetStoredTuning(string nakedId)
    {
        return TuningManager.Instance.GetTuningValue(GetPrefixedId(nakedId));
    }

    protected void SetStoredTuning(string nakedId, float value)
    {
        TuningManager.Instance.SetTuningValue(GetPrefixedId(nakedId), value);
    }

    #endregion
    #region RUXReplacement
    // RUXOnly: chicken orderboard immediately gets to give the high-chance set of chickens.
    // func stomps previous orders with new
    public override void RUXReplaceOrders()
    {
        // Does nothing outside the RUX flow.
        if (!RUXManager.IsInRUXFlow) { return; }

        // set the difficulty levels for the first set of orders
        float difficulty = 1f;
        SetStoredTuning(DIFFICULTY_TUNING, difficulty);

        // loaded orders are blow away, so we need to treat it like a cold boot case
        // win count has currently been incremented, so this actually equal to zero and they get the generous set in that branch
        SetStoredTuning(WIN_STREAK_TUNING, 0f);
        SetStoredTuning(LOSS_STREAK_TUNING, 0f);

        // Counters and tuning are skipped so the streaks and the difficulty of 1 set above stay
        // unchanged.
        GenerateNewOrders(false, false);

        SetActive();
    }

    #endregion

    #region Blob Save/Load
    public override BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary saveData = base.GetBlobDataToSave();

        saveData.Add(TIMESTAMP_KEY, _activeStartTimestamp);
        saveData.Add(ACTIVE_KEY, _isActive);
        saveData.Add(SKIP_STREAK_KEY, _isInSkipStreak);
        saveData.Add(SEEN_KEY, _hasSeenOrder);
        saveData.Add(EXTEND_KEY, _hasBeenExtended);

        return saveData;
    }

    /// <summary>
    /// Fields are read only after the base restore succeeds; a missing key falls back to zero or
    /// false.
    /// </summary>
    public override bool RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        if (!base.RestoreFromBlobData(membersAndValues)) { return false; }

        _activeStartTimestamp = membersAndValues.GetOrDefault(TIMESTAMP_KEY, 0L);
        _isActive = membersAndValues.GetOrDefault(ACTIVE_KEY, false);
        _isInSkipStreak = membersAndValues.GetOrDefault(SKIP_STREAK_KEY, false);
        _hasSeenOrder = membersAndValues.GetOrDefault(SEEN_KEY, false);
        _hasBeenExtended = membersAndValues.GetOrDefault(EXTEND_KEY, false);

        return true;
    }

    private const string TIMESTAMP_KEY = "time";
    private const string ACTIVE_KEY = "act";
    private const string SKIP_STREAK_KEY = "skp";
    private const string SEEN_KEY = "seen";
    private const string EXTEND_KEY = "ext";
    #endregion
}
