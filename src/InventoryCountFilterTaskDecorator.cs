/*
 * Reweights or drops item sources by how many of each item the player holds, before the inner
 * builder chooses from the pool; the threshold is evaluated once, at construction.
 */
using UnityEngine;


// Filters out EXISTING item sources based on inventory count
// as compared to ProtoOrderTaskBuilder.minInventoryCountExpression
public class InventoryCountFilterTaskDecorator : AbstractTaskBuilderDecorator
{
	private int _minInventoryCount;
	
	public InventoryCountFilterTaskDecorator(ProtoOrderTaskBuilder builderData, AbstractOrderTaskBuilder internalBuilder) : base(builderData, internalBuilder)
	{
		_minInventoryCount = builderData.minInventoryCountExpression.EvaluateOrDefault(0);
	}


    public override OrderTask BuildTask(OrderItemSourcePool sourcePool)
    {
        sourcePool.FilterAdjustItems(IsItemEligibleForChoosing);

        return _internalBuilder.BuildTask(sourcePool);
    }

	/// <summary>
	/// Items that pass the threshold have their runtime weight multiplied by
	/// minInventoryWeightModifier when it is positive, plus perInventoryAmountWeightModifier per
	/// unit of distance from the threshold, then floored. Example: weight 10, modifier 2, per-unit
	/// 0.5, count 8, threshold 4 gives floor(20 + 2) = 22. With a reverse threshold the count is
	/// below it, so that term lowers the weight. Failing items return 0 when either modifier is
	/// zero, otherwise -1.
	/// </summary>
	private int IsItemEligibleForChoosing(ProtoOrderItemSource source)
	{
		int inventoryCount = InventoryHelper.Currency.GetCount(source.itemId);
		
		if (ItemPassesThreshold(source, inventoryCount))
		{
			float modifiedWeight = source.runtimeChooseWeight;
			
			if (_builderData.minInventoryWeightModifier > 0)
			{
				modifiedWeight *= _builderData.minInventoryWeightModifier;
			}
			
			if (_builderData.perInventoryAmountWeightModifier > 0)
			{
				float perInventoryAdjust = _builderData.perInventoryAmountWeightModifier * (inventoryCount - _minInventoryCount);
				modifiedWeight += perInventoryAdjust;
			}
			
			return Mathf.FloorToInt(modifiedWeight);
		}
		else 
		{
			if (_builderData.minInventoryWeightModifier == 0f || _builderData.perInventoryAmountWeightModifier == 0)
				return 0;
		}
		
		return -1;
	}
	
	private bool ItemPassesThreshold(ProtoOrderItemSource source, int itemCount)
	{
		// isReverseThreshold turns the minimum into a maximum; both comparisons count the
		// threshold value itself as passing.
		if (_builderData.isReverseThreshold)
		{
			return itemCount <= _minInventoryCount;
		}
		else
		{
			return itemCount >= _minInventoryCount;
		}
	}
	
	
	/********************************
		VALIDATION
	********************************/
	public static bool	IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
	{
		return !data.minInventoryCountExpression.IsNullOrEmpty() || data.minInventoryWeightModifier > 0 || data.perInventoryAmountWeightModifier > 0;
	}
}
