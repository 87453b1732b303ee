/*
 * Removes item sources whose items fall outside a creation-time window before the inner builder
 * chooses.
 */
using UnityEngine;


public class TimeFilterTaskDecorator : AbstractTaskBuilderDecorator
{
	private int _minTime;
	private int _maxTime;
	
	public TimeFilterTaskDecorator(ProtoOrderTaskBuilder builderData, AbstractOrderTaskBuilder internalBuilder) : base(builderData, internalBuilder)
	{
		_minTime = builderData.minEligibleTimeExpression.EvaluateOrDefault(0);
		// Both bounds are evaluated once here; a maximum of -1 means no upper bound.
		_maxTime = builderData.maxEligibleTimeExpression.EvaluateOrDefault(-1);
	}
	
	
	public override OrderTask	BuildTask(OrderItemSourcePool sourcePool)
	{
        sourcePool.FilterItems(FilterForTime);
		return _internalBuilder.BuildTask(sourcePool);
	}
	
	/// <summary>
	/// The lower bound uses from-scratch creation time and the upper bound uses
	/// creationTimeSeconds; items missing from the proto database are kept. With min 60 and max
	/// 300, an item taking 30 seconds from scratch is removed, and so is one taking 120 from
	/// scratch but 400 direct.
	/// </summary>
	private bool	FilterForTime(ProtoOrderItemSource source)
	{
		ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(source.itemId);
		if (item != null)
		{
			if (item.creationTimeFromScratchSeconds < _minTime)
			{
				return false;
			}
		
			if (_maxTime >= 0 && item.creationTimeSeconds > _maxTime)
			{
				return false;
			}
		}
		
		return true;
	}

	/********************************
		VALIDATION
	********************************/
	public static bool	IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
	{
		return !data.minEligibleTimeExpression.IsNullOrEmpty() || !data.maxEligibleTimeExpression.IsNullOrEmpty();
	}
}
