using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Order builder that combines multiple necessary tasks to hit a target gold value.
/// Instead of providing a random selection of items to create and stopping once a number of tasks
/// has been reached, this builder provides more "expensive" items and then increases the requested amount
/// until the rewards are in the ballpark of the target value.
/// 
/// Example: 
///     1) Randomly select "Pillows"
///     2) Start adding quantity to keep within an acceptable range.
///     3) Pillow quantity hits max, provide another Item to create:
///     3) Cotton Thread x 17, Sewing Kit x 5
/// </summary>
public class TargetValueOrderBuilder : DefaultOrderBuilder
{
    private const string MAX_TASK_QTY_DEVIATION_SETTING = "TargetValueMaxQuantityDeviation";

    public TargetValueOrderBuilder(ProtoOrderSchema schema) : base(schema)
    {
    }

    #region DefaultOrderBuilder

    public override Order BuildOrder(OrderItemSourcePool itemPool)
    {
        ResetBuilder();
        itemPool.FilterItems(PreFilterItemSource);
        int numTasks = RollForTaskNum();

        // Tasks are built on a clone, so the filtered pool still has every chosen source for the
        // GetItemSource lookups in ProcessTaskCounts.
        var tasks = BuildDefaultTasks(itemPool.Clone(), numTasks);
        if (tasks == null || tasks.Count == 0)
        {
            return null;
        }

        //  Adjust the tasks so that they hit the value range
        tasks = ProcessTaskCounts(itemPool, tasks);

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

    #endregion

    /// <summary>
    /// Raises quantities from cheapest to most expensive, one unit per pass, until the total value
    /// reaches a random target. Source minimum quantities are then enforced afterwards.
    /// </summary>
    private List<OrderTask> ProcessTaskCounts(OrderItemSourcePool itemPool, List<OrderTask> tasks)
    {
        int smallestCount = int.MaxValue;
        int largestCount = 0;

        int currentTotalValue = 0;
        SODictionary<int> maxQuantities = new SODictionary<int>();
        SODictionary<int> valuesPerUnit = new SODictionary<int>();
        List<OrderTask> eligibleTasks = new List<OrderTask>();

        //  Determine which tasks can have their quantities adjusted, and
        //  get the values for each item.
        for (int i = 0; i < tasks.Count; i++)
        {
            OrderTask task = tasks[i];

            // A max of 0 or less, including an expression that fails to evaluate, means the
            // quantity is unbounded.
            int maxQty = itemPool.GetItemSource(task.ItemId).maxQuantityExpression.EvaluateOrDefault(-1);
            maxQuantities.Add(task.ItemId, maxQty);

            ProtoInventoryItem initialItemData = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(task.ItemId);
            // Worked example: 3 Pillows at 40 plus 17 Thread at 5 gives a starting total of 205.
            currentTotalValue += (task.Quantity * initialItemData.value());
            valuesPerUnit.Add(task.ItemId, initialItemData.value());

            // Tasks already at their max are left out of adjustment. Only they feed smallestCount,
            // so that the spread can be compared against capped tasks.
            if (maxQty <= 0 || task.Quantity < maxQty)
            {
                eligibleTasks.Add(task);
                if (task.Quantity > largestCount)
                {
                    largestCount = task.Quantity;
                }
            }
            else if (task.Quantity < smallestCount)
            {
                smallestCount = task.Quantity;
            }
        }

        int eligibleTasksCount = eligibleTasks.Count;

        //  The max deviation is how far from the max value everything can be allowed to get. Otherwise there will be lots of unlevel
        //  results in things getting cranked up. There could be like 10k = 8000 + 2700, etc. rather than getting each item out
        //  to the next level of quantity.
        int maxTaskQuantityDeviation = (int)SVProtoDatabase.GetSetting(MAX_TASK_QTY_DEVIATION_SETTING);

        if (eligibleTasksCount > 0)
        {
            // Adjustment is skipped when some tasks are capped and the spread is already within
            // the deviation setting.
            if (eligibleTasksCount == tasks.Count || ((largestCount - smallestCount) > maxTaskQuantityDeviation))
            {
                //  Sort the eligible items by the value per item so we can adjust from cheapest to most expensive
                eligibleTasks.Sort((x, y) => valuesPerUnit[x.ItemId].CompareTo(valuesPerUnit[y.ItemId]));

                //  Adjust the tasks until we've hit the target
                int baseValue = _schema.targetValueExpression.EvaluateOrDefault(0);

                // Worked example: a base of 1000 with modifier 0.1 gives extra 100, a range of
                // 900–1100, and a target rolled inside it.
                int extraValue = (Mathf.CeilToInt(baseValue * _schema.targetRangeModifier));
                Range<int> valueRange = new Range<int>(baseValue - extraValue, baseValue + extraValue);

                int targetValue = valueRange.GetRandomInclusive();
                // Each pass of the for loop adds at most one unit to each eligible task, so the
                // quantities rise evenly.
                while (currentTotalValue < targetValue)
                {
                    for (int i = 0; i < eligibleTasksCount; i++)
                    {
                        OrderTask task = eligibleTasks[i];
                        int maxQty = maxQuantities[task.ItemId];
                        if ((maxQty <= 0 || task.Quantity < maxQty)
                            && CanAddMoreWithinRange(valueRange, currentTotalValue, valuesPerUnit[task.ItemId]))
                        {
                            ++task.Quantity;
                            currentTotalValue += valuesPerUnit[task.ItemId];

                            if (task.Quantity > largestCount)
                            {
                                largestCount = task.Quantity;
                            }

                            if (currentTotalValue >= targetValue)
                            {
                                // This break only leaves the for loop. The while condition then
                                // ends the loop.
                                break;
                            }
                        }
                        else
                        {
                            // A task that is capped, or can't be raised without passing the range
                            // maximum, is dropped from adjustment for good.
                            eligibleTasks.RemoveAt(i);
                            --i;
                            --eligibleTasksCount;

                            if (task.Quantity < smallestCount)
                            {
                                smallestCount = task.Quantity;
                            }
                        }
                    }

                    if (eligibleTasksCount == 0)
                    {
                        //  There's nothing more to adjust
                        break;
                    }
                    else if (eligibleTasksCount < tasks.Count && ((largestCount - smallestCount) > maxTaskQuantityDeviation))
                    {
                        break;
                    }
                }
            }
        }

        //  Ensure all min quantities are hit
        //  This likely varies a little from the actual target gold order
        for (int i = 0; i < tasks.Count; i++)
        {
            OrderTask task = tasks[i];
            int minQty = itemPool.GetItemSource(task.ItemId).minQuantityExpression.EvaluateOrDefault(-1);

            if (minQty > 0
                && task.Quantity < minQty)
            {
                // Minimum quantities are applied after hitting the value target, so the final
                // total may exceed the range.
                task.Quantity = minQty;
            }
        }

        return tasks;
    }

    bool CanAddMoreWithinRange(Range<int> targetRange, int baseValue, int valueToAdd)
    {
        // Below the range minimum any addition is allowed, even past the max. Example: range
        // 900–1100, total 880, unit 300 is allowed and gives 1180.
        return baseValue <= targetRange.Min || (baseValue + valueToAdd <= targetRange.Max);
    }
}
