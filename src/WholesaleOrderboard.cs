using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wholesale variant that sorts items into buckets by crafting time and draws one order per bucket,
/// repeated once per crate.
/// </summary>
public class WholesaleOrderboard : TimedOrderboard
{
    private const string SEEN_INTRO_FLAG = "WholesaleIntro";

    private OrderItemSourcePool[] _itemBuckets;

    // the default creation method for self-build orderboards
    public WholesaleOrderboard(string id, ProtoOrderboard orderboardData) : base(id, orderboardData)
    {
        CreateBuckets();
    }

    #region Public API
    // metadata
    public bool HasSeenIntro()
    {
        return InventoryHelper.GetFlag(GetPrefixedId(SEEN_INTRO_FLAG)) != 0; // if it has a flag, read it, otherwise we haven't seen it
    }
    public void MarkIntroSeen()
    {
        InventoryHelper.SetFlag(GetPrefixedId(SEEN_INTRO_FLAG), 1); // anything > zero, just hit precache for the history aspect from other classes
    }
    #endregion

    private void CreateBuckets()
    {
        // convert from minutes to seconds
        int[] bucketMinutes = new int[_orderboardData.creationMinutesBucketSettings.Length];
        for (int iter = 0; iter < bucketMinutes.Length; iter++)
        {
            // Each bucket threshold is a minutes setting converted to seconds, e.g. 30 becomes
            // 1800.
            bucketMinutes[iter] = (int)SVProtoDatabase.GetSetting(_orderboardData.creationMinutesBucketSettings[iter]);
            bucketMinutes[iter] *= 60;
        }

        // create one bucket per settings entry
        _itemBuckets = new OrderItemSourcePool[bucketMinutes.Length];
        for (int iter = 0; iter < _itemBuckets.Length; iter++)
        {
            _itemBuckets[iter] = new OrderItemSourcePool();
        }

        // unpack all inventory data into a pool, and drop it into buckets
        for (int iter = 0; iter < _orderboardData.defaultItemSources.Length; iter++)
        {
            ProtoOrderItemSource itemSource = _orderboardData.defaultItemSources[iter];
            ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemSource.itemId);
            if (item != null)
            {
                int creationSeconds = item.creationTimeFromScratchSeconds;
                // Scans from the highest threshold down, so an item goes into the highest bucket
                // whose threshold it exceeds strictly; items at or below the lowest threshold go
                // in no bucket.
                for (int previousBucket = _itemBuckets.Length - 1; previousBucket >= 0; previousBucket--)
                {
                    if (creationSeconds > bucketMinutes[previousBucket])
                    {
                        _itemBuckets[previousBucket].AddItemSource(itemSource);
                        break;
                    }
                }
            }
        }
    }

    protected override void GenerateOrdersInternal()
    {
        // Help requests are reset first, so social help does not carry over from the previous
        // batch.
        SocialHelpManager.Instance.ResetHelpRequests(_orderboardData.id);
        ResetCachedState();

        // add the blob stuff to the cached state
        AddCurrentOrdersToCache();
        _orders.Clear();

        // FUTURE-PROOFING pack up the items as the creation stat format we need for Mountain
        // [$DIFFICULTY]; [ItemId0];...;[ItemIdN-1]
        // 2.7;HamSandwich;Sweettato; Welonmelon ...
        string itemIdsStat = WellezoConvert.ToStringInvariant(GetTuning(DIFFICULTY_TUNING));
        string amountStat = string.Empty;

        // in wholesale, once a bucket is empty, there is no more content
        for (int iter = 0; iter < _itemBuckets.Length; iter++)
        {
            Order order = CreateOrder(iter);
            if (order.Tasks != null && order.Tasks.Count > 0)
            {
                // temporary shim for old order boards for new cost mechanics
                bool isTaskCountHack = order.Tasks[0].Quantity <= 0;
                if (isTaskCountHack)
                {
                    order.Tasks[0].Quantity = 1;
                }

                itemIdsStat += ";" + order.Tasks[0].ItemId;
                amountStat += (iter > 0 ? ";" : string.Empty) + order.Tasks[0].Quantity;

                _orders.Add(order);
                AddOrderToCachedState(order);

                // A batch with N buckets and 3 crates per order gives up to 3N orders; orders
                // whose quantity was raised from zero get no extra copies.
                if (!isTaskCountHack)
                {
                    for (int crateCounter = 1; crateCounter < _orderboardData.cratesPerOrder; crateCounter++)
                    {
                        // Each copy gets its own Order object, but it is the original that is
                        // added to the cached state.
                        _orders.Add(new Order(order));
                        AddOrderToCachedState(order);
                    }
                }
            }
        }

        if (StatManager.Instance != null && Id == "One_Eyed_Jack_Wholesaler")
        {
            StatManager.Instance.TrackCount("game_actions", "helicopter_orders", "order", itemIdsStat, WellezoConvert.ToStringInvariant(_orderboardData.cratesPerOrder), amountStat, 1);
        }
    }

    #region RUX
    protected override void ReactivateUserInternal()
    {
        base.ReactivateUserInternal();

        if (StatManager.Instance != null && Id == "One_Eyed_Jack_Wholesaler")
        {
            StatManager.Instance.TrackCount("game_actions", "helicopter_orders", "reactivate", WellezoConvert.ToStringInvariant(GetTuning(DIFFICULTY_TUNING)), string.Empty, string.Empty, 1);
        }
    }
    #endregion

    protected override void RewardBulkCompletionRewards()
    {
        // XP; don't give straight silenty because we need transient behavior on 2nd half of jackpot
        List<ItemReward> pendingRewards = new List<ItemReward>();
        pendingRewards.Add(new ItemReward("xp", GetBonusXpAmount()));

        // special currency, from the loot table (scales with season), otherwise default to the singular coupon (still speculative)
        if (!string.IsNullOrEmpty(_orderboardData.bulkRewardLootTableId))
        {
            Dictionary<string, int> rewardItemDropsMap = LootTableManager.Instance.RollDoobers(_orderboardData.bulkRewardLootTableId);
            foreach(KeyValuePair<string, int> item in rewardItemDropsMap)
            {
                pendingRewards.Add(new ItemReward(item.Key, item.Value));
            }
        }
        else
        {
            pendingRewards.Add(new ItemReward(GameProtoDatabase.GetSpecialCostCurrencyName(), 1));
        }
        AddToPendingRewards(pendingRewards);

        // when we give the bulk rewards, heck waiting for a timer - clean out all cached helpers
        if (CachedHelpers != null && CachedHelpers.Count > 0)
        {
            for (int iter = 0; iter < _orders.Count; iter++)
            {
                if (!SocialHelpManager.Instance.IsGiftAvailable(_orderboardData.id, iter))
                {
                    RemoveFromCachedHelpers(SocialHelpManager.Instance.GetHelperID(_orderboardData.id, iter));
                }
            }
        }

        if (StatManager.Instance != null && Id == "One_Eyed_Jack_Wholesaler")
        {
            // The win streak is cleared after the bulk reward, so a wholesale order completed
            // later in the same batch is re-counted only through SetWaiting.
            StatManager.Instance.TrackCount("game_actions", "helicopter_orders", "completed", TuningManager.GetDynamicTuningValue("JackD") + ";" + OrderboardManager.Instance.GetReversedOrderItemsStatString(Id),
                ItemReward.PeekSpecial() + ";" + GetBonusXpAmount(), OrderboardManager.Instance.GetOrderAmountsStatString(Id), 1);
        }

        RaiseBulkOrderComplete();
    }

    public int GetBonusXpAmount()
    {
        int sum = 0;
        for (int iter = 0; iter < _orders.Count; iter++)
        {
            sum += _orders[iter].XpAmt;
        }
        // Rounds up, e.g. 130 XP with a 0.25 ratio gives 32.5, which becomes 33.
        return Mathf.CeilToInt(sum * _orderboardData.successBonusXPRatio);
    }

    protected override OrderItemSourcePool GetItemPoolForOrder(AbstractOrderBuilder builder, int index = 0)
    {
        int currentBucket = GetCurrentBucketIndex(index);

        // deep clone, so there is no change to the master pool
        return _itemBuckets[currentBucket].Clone();
    }

    private int GetCurrentBucketIndex(int index)
    {
        int currentBucket = index;

        // if we are on the last bucket, weigh our options for deplete / stay
        if (currentBucket == _orderboardData.creationMinutesBucketSettings.Length - 1 && !_orderboardData.shouldUseLastBucketExpression.EvaluateOrDefault(true))
        {
            currentBucket--;
        }

        return currentBucket;
    }

    protected override ProtoOrderSchema ChooseSchemaInternal(ProtoOrderSchemaSource[] schemaSources, int index = 0, string excludedSchema = null)
    {
        // early RUX round 1) last order is a scripted reward
        if (RUXManager.Instance != null && RUXManager.Instance.ShouldUseRUXOrderSchemaForOrderIndex(index, _itemBuckets.Length))
        {
            ProtoOrderSchema schema = RUXManager.Instance.GetOrderboardSchema(Id);
            if (schema != null) { return schema; }
        }

        int currentBucket = GetCurrentBucketIndex(index);
        // Schemas follow the bucket index, so the schema mapping must have as many entries as
        // there are buckets.
        return _schemas[_orderboardData.schemaIdBucketMappings[currentBucket]];
    }
    #region Blob Save/Load

    public override BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary saveData = base.GetBlobDataToSave();

        return saveData;
    }

    public override bool RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        if (!base.RestoreFromBlobData(membersAndValues)) { return false; }

        return true;
    }
    #endregion
}
