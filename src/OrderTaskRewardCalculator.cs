/*
 * Adds the rewards attached to individual order tasks, summed per reward item, after the rewards
 * from the wrapped calculator.
 */
using System.Collections.Generic;


public class OrderTaskRewardCalculator : RewardCalculatorDecoratorBase
{
    public OrderTaskRewardCalculator(ProtoOrderRewardCalculator calculatorData, AbstractRewardCalculator tailCalculator)
        : base(calculatorData, tailCalculator)
    {

    }

    public override List<ItemReward> CalculateReward(List<OrderTask> tasks)
    {
        List<ItemReward> rewards = _tailCalculator.CalculateReward(tasks);


        Dictionary<string, int> rewardTotals = new Dictionary<string, int>();
        int totalForReward = 0;
        foreach (OrderTask task in tasks)
        {
            if (task.Reward != null)
            {
                // Each task contributes its reward quantity times its task quantity. Two tasks
                // granting item X, 2 each at quantities 3 and 1, give one entry of 8. Tasks
                // without a reward are skipped. Totals merge only among task rewards, not with
                // entries already in the list.
                totalForReward = task.Reward.Quantity * task.Quantity;
                if (rewardTotals.ContainsKey(task.Reward.ItemId))
                {
                    rewardTotals[task.Reward.ItemId] += totalForReward;
                }
                else
                {
                    rewardTotals[task.Reward.ItemId] = totalForReward;
                }
            }
        }

        foreach (KeyValuePair<string, int> kvp in rewardTotals)
        {
            rewards.Add(new ItemReward(kvp.Key, kvp.Value));
        }

        return rewards;
    }
}
