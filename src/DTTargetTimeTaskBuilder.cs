/*
 * Sizes a task's quantity from a target work time: as many items as fill workSeconds scaled by
 * timeModifier, clamped by the item source's own bounds. Item choice is inherited from the random
 * weighted builder.
 */
using UnityEngine;


public class DTTargetTimeTaskBuilder : RandomWeightedTaskBuilder 
{
	/********************************
		CONSTRUCTION
	********************************/
	public DTTargetTimeTaskBuilder(ProtoOrderTaskBuilder builderData) : base(builderData)
	{
	}
	
	
	/********************************
		RANDOM ROLLER
	********************************/
	protected override int		ChooseQuantity(ProtoOrderItemSource chosenItem)
	{
		int workSeconds = 	_builderData.workTimeSecondsExpression.EvaluateOrDefault(0);
		float timeModifier = _builderData.timeModifierExpression.EvaluateOrDefault(1f);
		
		ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(chosenItem.itemId);
		int baseQuantity = 1;
		
		if (item != null)
		{
			// Example: workSeconds 600, modifier 1.5 and an item taking 200 seconds from scratch
			// give ceil(900 / 200) = 5. Items missing from the proto database keep the quantity 1.
			baseQuantity = Mathf.CeilToInt((workSeconds * timeModifier) / item.creationTimeFromScratchSeconds);
		}
		
		int maxQuantity = chosenItem.maxQuantityExpression.EvaluateOrDefault(-1);
		if (maxQuantity >= 0)
		{
			baseQuantity = Mathf.Min(baseQuantity, maxQuantity);
		}
		
		int minQuantity = chosenItem.minQuantityExpression.EvaluateOrDefault(-1);
		if (minQuantity >= 0)
		{
			// The minimum is applied after the maximum, so when the minimum exceeds the maximum
			// the minimum wins.
			baseQuantity = Mathf.Max(baseQuantity, minQuantity);
		}
		
		return baseQuantity;		
	}
	
	/********************************
		VALIDATION
	********************************/
	public static bool	IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
	{
		return data.workTimeSecondsExpression != null;
	}
}
