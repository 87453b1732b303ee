/*
 * Builds orders without random task selection: it either re-rewards the tasks of an existing
 * order, or turns scripted data strings into tasks and rewards. Both paths return null when no
 * rewards come out, and mark any built order as scripted. The reward calculator data is taken from
 * the schema at construction. A null schema leaves it null, so only orders with explicit reward
 * strings can succeed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScriptedOrderBuilder
{
    protected readonly ProtoOrderRewardCalculator _rewardCalculator;

    public ScriptedOrderBuilder(ProtoOrderSchema schema)
    {
        if (schema != null)
        {
            _rewardCalculator = schema.rewardCalculator;
        }
    }

    /// <summary>
    /// Passes the same task list from baseOrder, appends "-Rerolled" to the schema id, and uses 0
    /// as the rushed time.
    /// </summary>
    public Order BuildOrder(Order baseOrder)
    {
        Order order = null;

        List<ItemReward> rewards = null;
        if (_rewardCalculator != null)
        {
            AbstractRewardCalculator rewardCalc = AbstractRewardCalculator.InitializeRewardCalculatorFromData(_rewardCalculator);
            if (rewardCalc != null)
            {
                rewards = rewardCalc.CalculateReward(baseOrder.Tasks);
            }
        }

        if (rewards != null && rewards.Count > 0)
        {
            order = new Order(baseOrder.Tasks, rewards, baseOrder.SchemaId + "-Rerolled", 0);
            order.IsScripted = true;
        }

        return order;
    }

    public Order BuildOrder(ProtoScriptedOrder scriptedOrderData)
    {
        Order order = null;

        List<OrderTask> tasks = Order.ParseOrderTasksFromString(scriptedOrderData.tasks);
        if (tasks.Count > 0)
        {
            List<ItemReward> rewards = null;
            // An explicit rewards string wins. The calculator runs only when the string is null or
            // empty.
            if (string.IsNullOrEmpty(scriptedOrderData.rewards))
            {
                if (_rewardCalculator != null)
                {
                    AbstractRewardCalculator rewardCalc = AbstractRewardCalculator.InitializeRewardCalculatorFromData(_rewardCalculator);
                    if (rewardCalc != null)
                    {
                        rewards = rewardCalc.CalculateReward(tasks);
                    }
                }
            }
            else
            {
                rewards = Order.ParseOrderRewardsFromString(scriptedOrderData.rewards);
            }

            if (rewards != null && rewards.Count > 0)
            {
                order = new Order(tasks, rewards, scriptedOrderData.sequenceId, scriptedOrderData.rushedTimeSeconds);
                order.IsScripted = true;
                // The recipient is assigned only when the scripted data names one; otherwise the
                // Order keeps whatever its constructor set.
                if (!string.IsNullOrEmpty(scriptedOrderData.recipientId))
                {
                    order.OrderRecipientId = scriptedOrderData.recipientId;
                }
            }
        }

        return order;
    }
}
