/*
 * Adds one unit of the special currency, on a chance roll, to the rewards of the wrapped
 * calculator.
 */
using UnityEngine;
using System.Collections.Generic;


public class SpecialChanceRewardCalculator : RewardCalculatorDecoratorBase 
{
	public SpecialChanceRewardCalculator(ProtoOrderRewardCalculator calculatorData, AbstractRewardCalculator tailCalculator) : base(calculatorData, tailCalculator)
	{
		
	}

	
	public override List<ItemReward> CalculateReward(List<OrderTask> tasks)
	{
        List<ItemReward> rewards = new List<ItemReward>(2);

        // The roll happens before the wrapped calculator runs, and the list allocated above is
        // replaced by the tail's list.
        string specialCurrency = TryGetSpecialReward();
        rewards = _tailCalculator.CalculateReward(tasks);
        
        if (!string.IsNullOrEmpty(specialCurrency))
        {

            rewards.Add(new ItemReward(specialCurrency, 1));
        }


        return rewards;
	}
	
    private string TryGetSpecialReward()
    {
        string specialCurrency = null;
        // Random.value lies in [0, 1], so a specialChance of 0.25 succeeds about one time in four
        // and 1 or more always succeeds.
        if (_protoData.specialChance > 0)
        {
            float success = UnityEngine.Random.value;
            if (success <= _protoData.specialChance)
            {
                specialCurrency = GameProtoDatabase.GetSpecialCostCurrencyName();               
            }
        }
        
        return specialCurrency;
    }


	
	
}
