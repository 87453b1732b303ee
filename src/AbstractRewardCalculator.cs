/*
 * Builds a chain of reward calculators from a ProtoOrderRewardCalculator record and gives
 * subclasses helpers that price a list of tasks. The factory picks a base calculator by type and
 * wraps it in decorators, each of which calls the calculator it holds. OrderTaskRewardCalculator
 * is always the outermost layer. The helpers sum item value times quantity over all tasks, then
 * scale the sum by the configured multipliers.
 */
using UnityEngine;
using System.Collections.Generic;


public abstract class AbstractRewardCalculator
{
	protected readonly ProtoOrderRewardCalculator _protoData;
	
	
	/********************************
		ABSTRACT
	********************************/
	public abstract List<ItemReward> CalculateReward(List<OrderTask> tasks);
	
	
	/********************************
		INITIALIZATION
	********************************/
	public AbstractRewardCalculator(ProtoOrderRewardCalculator calculatorData)
	{
		_protoData = calculatorData;
	}
	
	public static AbstractRewardCalculator	InitializeRewardCalculatorFromData(ProtoOrderRewardCalculator data)
	{
		AbstractRewardCalculator calculator = null;
		
		RewardCalculatorType type = data.type;
		switch (type)
		{
			case RewardCalculatorType.xpRatio:
				calculator = new XPRatioRewardCalculator(data); 
				break;
		}
		
		// Based on parameters we are going to decorate our calculator w/ additional augmentation
		// Your special "thing" happens first...
		// THEN your item reward is built
		// THEN loot table reward is added
		if (data.specialChance > 0)
		{
			calculator = new SpecialChanceRewardCalculator(data, calculator);
		}
		
		if (!string.IsNullOrEmpty(data.additionalLootTable))
		{
			calculator = new LootTableRewardDecorator(data, calculator);
		}
		
        calculator = new OrderTaskRewardCalculator(data, calculator);

		return calculator;
	}
	
	protected int 	GetModifiedValuedForTasks(List<OrderTask> tasks)
	{
		return ApplyMultipliers(GetTotalValueOfTasks(tasks));
	}

	/// <summary>
	/// Multiplies the static and extra multipliers, then, if any dynamic multipliers exist, one of
	/// them chosen by a weighted roll over dynamicMultiplierWeights. The chosen weight index is
	/// used directly into dynamicMultipliers, so the two arrays are paired by position. Example:
	/// amount 100, static 1.5, extra 1 and a rolled dynamic 0.5 give floor(75) = 75.
	/// </summary>
	protected int ApplyMultipliers(int amount) 
	{
	    float mult = _protoData.staticMultiplier * _protoData.extraMultiplier;
	    if (_protoData.dynamicMultipliers.Length > 0)
	    {
	        int randomChooseWeightIdx = OrderboardHelpers.GetRandomWeightedIndexFromArray(_protoData.dynamicMultiplierWeights);
	        float dynamicMultValue = _protoData.dynamicMultipliers[randomChooseWeightIdx];
	        mult = mult * dynamicMultValue;
	    }
	    return Mathf.FloorToInt(amount * mult);
	}

	/// <summary>
	/// Items with no proto entry add nothing, and a quantity below 1 counts as 1, so a task of
	/// quantity 0 for an item worth 10 adds 10.
	/// </summary>
	protected int 	GetTotalValueOfTasks(List<OrderTask> tasks)
	{
		int value = 0;
        for (int i = 0; i < tasks.Count; ++i)
		{
            OrderTask task = tasks[i];
			ProtoInventoryItem protoItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(task.ItemId);
			if (protoItem != null)
			{
				value += protoItem.value() * Mathf.Max(task.Quantity, 1);				
			}
		}
		
		return value;
	}
}
