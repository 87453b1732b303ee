/*
 * Asks for a fraction of what the player already holds of the chosen item, choosing between a high
 * and a low percent range by their relative weights.
 */
using UnityEngine;


public class InventoryEaterTaskBuilder : RandomWeightedTaskBuilder 
{
	public InventoryEaterTaskBuilder(ProtoOrderTaskBuilder builderData) : base(builderData)
	{
	}
	
	protected override int		ChooseQuantity(ProtoOrderItemSource chosenItem)
	{
		int baseQuantity = 0;
		if (chosenItem != null)
		{
			SVInventory inventory = InventoryHelper.Currency;			
			baseQuantity = inventory.GetCount(chosenItem.itemId);

			// The roll falls in [0, high + low), so high 3 and low 1 pick the high range three
			// times in four. The product is truncated, so holding 3 at a 0.2 fraction yields 0.
			int randHighLowEat = UnityEngine.Random.Range(0, _builderData.highEatRangeWeight + _builderData.lowEatRangeWeight);
			
			if (randHighLowEat < _builderData.highEatRangeWeight)
			{
				// High eating
				baseQuantity = (int)(baseQuantity * RangeUtil.GetRandom(_builderData.highEatPercentRange));
			}
			else
			{
				baseQuantity = (int)(baseQuantity * RangeUtil.GetRandom(_builderData.lowEatPercentRange));
			}
		}
		
		return baseQuantity;
	}
	
	public static bool	IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
	{
		return data.highEatRangeWeight > 0 || data.lowEatRangeWeight > 0;
	}

}
