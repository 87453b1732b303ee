/*
 * Appends rolled loot-table items to the rewards of the wrapped calculator when a chance roll
 * succeeds.
 */
using UnityEngine;
using System.Collections.Generic;


public class LootTableRewardDecorator : RewardCalculatorDecoratorBase 
{
	public LootTableRewardDecorator(ProtoOrderRewardCalculator calculatorData, AbstractRewardCalculator tailCalculator) : base(calculatorData, tailCalculator)
	{
		
	}
	
	public override List<ItemReward>	CalculateReward(List<OrderTask> tasks)
	{
		List<ItemReward> rewards = _tailCalculator.CalculateReward(tasks);
		
		float chance = UnityEngine.Random.value;

        // A lootTableChance of 0 or less always rolls, as does a chance of 1 or more. Rolled items
        // that also appear in the combined boost loot are flagged WasBoosted.
        if (chance <= _protoData.lootTableChance || _protoData.lootTableChance <= 0f)
        {
            var loot = new Dictionary<Boost, Dictionary<string, int>>();
            Dictionary<string, int> doobers = LootTableManager.Instance.RollDoobers(_protoData.additionalLootTable, loot);
            var boostedLoot = LootTableManager.GetCombinedBoostLoot(loot);
            foreach (KeyValuePair<string, int> kvp in doobers)
            {
                ItemReward itemReward = new ItemReward(kvp.Key, kvp.Value);
                itemReward.WasBoosted = boostedLoot.ContainsKey(kvp.Key);
                rewards.Add(itemReward);
            }
        }
		
		return rewards;
	}
}
