using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Basic order builder that incorporates some minor time-limited (rushed) elements
/// into the order creation.
/// </summary>
public class DefaultOrderBuilder : AbstractOrderBuilder
{
    /// <summary>
    /// Set to the item of every chosen task so the next pick can exclude an exact repeat.
    /// </summary>
    private string _mostRecentItemId;
    private ProtoInventoryItem _mostRecentCraftItem;
    private string _mostRecentCraftItemProducer;

    /// <summary>
    /// Remaining per-category allowances for this order. A value of zero blocks that category.
    /// Mills are a shared allowance that animal, crop and tree picks all draw from.
    /// </summary>
    private int _allowedMills;
    private int _allowedCrops;
    private int _allowedTrees;
    private int _allowedAnimals;
    private int _allowedCrafts;
    private int _allowedPoi;

    /// <summary>
    /// Holds the last builder created from schema data, so task indexes past the end of
    /// taskBuilders reuse it instead of getting null.
    /// </summary>
    protected AbstractOrderTaskBuilder _cachedLastTaskBuilder;

    public DefaultOrderBuilder(ProtoOrderSchema schema) : base(schema)
    {
    }

    #region AbstractOrderBuilder

    /// <summary>
    /// Must run before each build, because the allowances and most-recent state carry over from the
    /// previous order otherwise.
    /// </summary>
    protected override void ResetBuilder()
    {
        _mostRecentItemId = string.Empty;
        _allowedMills = _schema.maxNumMillTasks;
        _allowedCrops = _schema.maxNumCropTasks;
        _allowedTrees = _schema.maxNumTreeTasks;
        _allowedAnimals = _schema.maxNumAnimalTasks;
        _allowedCrafts = _schema.maxNumCraftTasks;
        _allowedPoi = _schema.maxNumPoiTasks;
        _cachedLastTaskBuilder = null;
    }

    #region Building Tasks

    public override Order BuildOrder(OrderItemSourcePool itemPool)
    {
        ResetBuilder();
        // Prefiltering mutates the caller's pool. Level and category rules are applied once here,
        // before any task clones it.
        itemPool.FilterItems(PreFilterItemSource);
        int numTasks = RollForTaskNum();

        var tasks = BuildDefaultTasks(itemPool, numTasks);
        if (tasks == null || tasks.Count == 0)
        {
            return null;
        }

        //  Remove tasks with 0 count
        for (int i = tasks.Count - 1; i >= 0; i--)
        {
            OrderTask task = tasks[i];
            if (task.Quantity == 0)
            {
                tasks.RemoveAt(i);
            }
        }

        //  If there are no valid tasks left, return null
        if (tasks.Count == 0)
        {
            return null;
        }

        //  Calculate the rewards
        List<ItemReward> rewards = GetRewards(tasks);
        if (rewards == null || rewards.Count == 0)
        {
            return null;
        }

        //  Build the order struct
        var order = new Order(tasks, rewards, _schema.id, _schema.rushedTimeSeconds);

        //  Try to randomize the task order for special decorations
        TryRandomizeOrderTasks(order);

        return order;
    }

    protected int RollForTaskNum()
    {
        int numTasks = 1;

        // Get the number of tasks for this order
        if (_schema.numTasksWeights != null && _schema.numTasksWeights.Length > 0)
        {
            //  Use the weight array if set
            int[] weights = _schema.numTasksWeights; // Use the full array
            // Only the first maxTaskOverride weights are kept. With weights {5,3,2,1} and an
            // override of 2, only one or two tasks can roll.
            if (_schema.maxTaskOverride > 0 && _schema.numTasksWeights.Length > _schema.maxTaskOverride)
            {
                //  Clamp the array to the max allowable
                weights = new int[ _schema.maxTaskOverride];
                for (int i = 0; i < weights.Length; i++)
                {
                    weights[i] = _schema.numTasksWeights[i];
                }
            }

            // The weight index is zero-based, so index 0 means one task.
            numTasks = OrderboardHelpers.GetRandomWeightedIndexFromArray(weights) + 1;
        }
        else
        {
            //  Use the range if no weights are set
            Range<int> numTasksRange = new Range<int>(_schema.numTasksRange);

            //  Clamp the task range to the max number of allowable tasks for rushed orders.
            if (_schema.maxTaskOverride > 0 && _schema.rushedTimeSeconds > 0)
            {
                // In the range branch the override is only applied when rushedTimeSeconds is
                // greater than zero.
                numTasksRange.ClampDownMax(_schema.maxTaskOverride);
            }

            numTasks = numTasksRange.GetRandomInclusive();
        }

        return numTasks;
    }

    protected List<OrderTask> BuildDefaultTasks(OrderItemSourcePool itemPool, int numTasks)
    {
        var tasks = new List<OrderTask>(numTasks);

        int taskOffset = 0;
        for (int taskIndex = 0; taskIndex < numTasks; taskIndex++)
        {
            // The offset moves the builder index forward after a failed task. The order still aims
            // for numTasks successes while later schema builders are tried.
            AbstractOrderTaskBuilder taskBuilder = GetTaskBuilderForIndex(taskIndex + taskOffset);
            // Each builder gets its own clone, so whatever it does to its pool leaves the shared
            // pool untouched.
            OrderTask task = BuildTask(taskBuilder, itemPool.Clone());

            if (task == null)
            {
                if (_schema.shouldFailOnNullTask)
                {
                    return null;
                }
                else if (taskIndex + taskOffset < _schema.taskBuilders.Length)
                {
                    //  One of the tasks along the way failed. Try to adjust the pointer
                    //  in a very high level task collection such as POIs to be looking
                    //  at the next item.
                    --taskIndex;
                    // The failed slot is retried with the next builder. Once the offset passes the
                    // end of taskBuilders, failures are no longer retried and the order just has
                    // fewer tasks.
                    ++taskOffset;
                }
            }
            else
            {
                //  Update the state based on whether this task should affect
                //  the ongoing counters for the whole order.
                if (taskIndex < numTasks - 1)
                {
                    // This runs before the filter call below, so the chosen source is still
                    // present in the pool here.
                    ProtoOrderItemSource source = itemPool.GetItemSource(task.ItemId);
                    // State and pool are not updated after the last task, since no further pick
                    // depends on them.
                    AddChosenItemToState(source, task.Quantity, taskBuilder.ShouldCountAgainstSystemLimits);
                    //  Another task will be needed, so remove options from
                    //  the pool that are affected by the selected one.
                    itemPool.FilterItems(CanStillIncludeSource);
                }

                tasks.Add(task);
            }
        }

        return tasks;
    }

    protected List<ItemReward> GetRewards(List<OrderTask> tasks)
    {
        List<ItemReward> rewards = null;
        // A fresh calculator is built from schema data on every call. If it is null, no rewards
        // are produced and the order is dropped.
        AbstractRewardCalculator rewardCalc = AbstractRewardCalculator.InitializeRewardCalculatorFromData(_schema.rewardCalculator);
        if (rewardCalc != null)
        {
            rewards = rewardCalc.CalculateReward(tasks);
        }

        return rewards;
    }

    #endregion Building Tasks

    /// <summary>
    /// Executes the task build action for the specified builder and item pool.
    /// Returns the built task if the build succeeded, null otherwise.
    /// </summary>
    protected virtual OrderTask BuildTask(AbstractOrderTaskBuilder taskBuilder, OrderItemSourcePool itemPool)
    {
        OrderTask task = null;
        if (taskBuilder != null)
        {
            task = taskBuilder.BuildTask(itemPool);
        }

        return task;
    }

    /// <summary>
    /// Gets the builder for the specified task index, intialized with
    /// the builder data in the order schema.
    /// </summary>
    protected virtual AbstractOrderTaskBuilder GetTaskBuilderForIndex(int index)
    {
        AbstractOrderTaskBuilder builder = null;

        //  If there are more tasks than builders the later tasks
        //  continue using the last set value. This builder must
        //  be cached to prevent any offset errors.
        if (index >= _schema.taskBuilders.Length)
        {
            // If index 0 were already past the array, this would still be null, and BuildTask then
            // returns null.
            builder = _cachedLastTaskBuilder;
        }
        else
        {
            builder = AbstractOrderTaskBuilder.InitializeTaskBuilderFromData(_schema.taskBuilders[index]);
            _cachedLastTaskBuilder = builder;
        }

        return builder;
    }

    /// <summary>
    /// Called after a task is built to update the internal state for
    /// the next build action.
    /// </summary>
    /// <param name="shouldAffectTypeCounts">
    /// Whether or not this source should increment its type counts. For
    /// example certain tasks may not count against the limit to encourage
    /// wider selections.
    /// </param>
    protected virtual void AddChosenItemToState(ProtoOrderItemSource itemSource, int quantity, bool shouldAffectTypeCounts)
    {
        _mostRecentItemId = itemSource.itemId;

        // Only craft and poiCraft read t, and they read its source1 without a null check.
        ProtoInventoryItem t = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemSource.itemId);

        switch (itemSource.type)
        {
            case OrderItemSourceType.animal:
                if (shouldAffectTypeCounts)
                {
                    // Animal, crop and tree picks each use one shared mill allowance plus their
                    // own category allowance.
                    _allowedMills--;
                    _allowedAnimals--;
                }
                _mostRecentCraftItemProducer = null;
                _mostRecentCraftItem = null;
                break;
            case OrderItemSourceType.crop:
                if (shouldAffectTypeCounts)
                {
                    _allowedMills--;
                    _allowedCrops--;
                }
                _mostRecentCraftItemProducer = null;
                _mostRecentCraftItem = null;
                break;
            case OrderItemSourceType.tree:
                if (shouldAffectTypeCounts)
                {
                    _allowedMills--;
                    _allowedTrees--;
                }
                _mostRecentCraftItemProducer = null;
                _mostRecentCraftItem = null;
                break;
            case OrderItemSourceType.craft:
                if (shouldAffectTypeCounts)
                {
                    _allowedCrafts--;
                }
                if (!_schema.allowCraftsFromSameSource)
                {
                    // Remembering the producer blocks later craft picks from the same source. Null
                    // means no restriction.
                    _mostRecentCraftItemProducer = t.source1;
                }
                if (!_schema.allowNestedCrafts)
                {
                    _mostRecentCraftItem = t;
                }
                break;
            case OrderItemSourceType.poiCraft:
                if (shouldAffectTypeCounts)
                {
                    _allowedPoi--;
                }
                if (!_schema.allowCraftsFromSameSource)
                {
                    _mostRecentCraftItemProducer = t.source1;
                }
                if (!_schema.allowNestedCrafts)
                {
                    _mostRecentCraftItem = t;
                }
                break;
            case OrderItemSourceType.poi:
                if (shouldAffectTypeCounts)
                {
                    _allowedPoi--;
                }
                _mostRecentCraftItemProducer = null;
                _mostRecentCraftItem = null;
                break;
        }
    }

    /// <summary>
    /// Basic filter function on item sources that are being considered use.
    /// Returns true if the source should be included, false if it should
    /// be removed from the pool.
    /// </summary>
    protected virtual bool PreFilterItemSource(ProtoOrderItemSource source)
    {
        if (!IsOrderItemTypeAllowed(source.type))
        {
            return false;
        }

        // hideUntilLevel of 0 or less means the source is never hidden by level.
        int level = SVLevelManager.Instance.Level;
        if (source.hideUntilLevel > 0
            && level < source.hideUntilLevel)
        {
            return false;
        }

        if (!_schema.allowLevelLockedItems)
        {
            //  Don't consider items based on level unlock status
            var item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(source.itemId);
            // An unknown item id is dropped only when level-locked items are disallowed. Otherwise
            // it passes.
            if (item == null)
            {
                return false;
            }

            if (item.levelUnlock > level)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Determines whether or not a given item source should still be
    /// an option for use in building the order.
    /// </summary>
    protected virtual bool CanStillIncludeSource(ProtoOrderItemSource source)
    {
        if (!IsOrderItemTypeAllowed(source.type))
        {
            return false;
        }

        //  Crafting items can be problematic if the ingredients 
        //  or what the item can be used for
        if (source.itemId.Equals(_mostRecentItemId))
        {
            return false;
        }

        // The producer and ingredient checks only apply to the craft type. poiCraft sources are
        // not checked here even though they set the state.
        if (source.type == OrderItemSourceType.craft)
        {
            var itemProto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(source.itemId);
            if (_mostRecentCraftItemProducer != null && itemProto.source1 == _mostRecentCraftItemProducer)
            {
                return false;
            }
            if (_mostRecentCraftItem != null &&
                (itemProto.IsIngredientFor(_mostRecentCraftItem) || _mostRecentCraftItem.IsIngredientFor(itemProto)))
            {
                return false;
            }
        }

        return true;
    }

    private bool IsOrderItemTypeAllowed(OrderItemSourceType type)
    {
        switch (type)
        {
            case OrderItemSourceType.animal:
                // The test is equality with zero, so a schema maximum that starts negative never
                // blocks its category.
                if (_allowedMills == 0 || _allowedAnimals == 0)
                {
                    return false;
                }
                break;
            case OrderItemSourceType.crop:
                if (_allowedMills == 0 || _allowedCrops == 0)
                {
                    return false;
                }
                break;
            case OrderItemSourceType.tree:
                if (_allowedMills == 0 || _allowedTrees == 0)
                {
                    return false;
                }
                break;
            case OrderItemSourceType.craft:
                if (_allowedCrafts == 0)
                {
                    return false;
                }
                break;
            case OrderItemSourceType.poi:
            case OrderItemSourceType.poiCraft:
                if (_allowedPoi == 0)
                {
                    return false;
                }
                break;
        }

        return true;
    }

    #endregion AbstractOrderBuilder
}
