/*
 * Turns a ProtoOrderTaskBuilder record into a chain of task builders: one base builder chosen by a
 * fixed series of tests, then wrapped by zero or more decorators. Each decorator holds the builder
 * built before it. Callers use BuildTask on the returned outermost object, and each layer does its
 * own filtering or adjustment around its inner builder. The wrapping order matters:
 * TimeFilterTaskDecorator, if present, is outermost and so filters the pool first, while
 * NewContentTaskBuilder sits next to the base builder.
 */
using UnityEngine;


public abstract class AbstractOrderTaskBuilder
{	
	/// <summary>
	/// The shared configuration read by every subclass; each decorator is given the same record as
	/// the builder it wraps.
	/// </summary>
	protected ProtoOrderTaskBuilder	_builderData;
	
	/********************************
		ABSTRACT	
	********************************/
	public abstract OrderTask		BuildTask(OrderItemSourcePool itemPool);
	
	
	/********************************
		INITIALIZATION	
	********************************/
	public AbstractOrderTaskBuilder(ProtoOrderTaskBuilder builderData)
	{
		_builderData = builderData;
	}

	public bool ShouldCountAgainstSystemLimits {
		get
		{
			return _builderData.shouldCountAgainstTypeLimits;
		}
	}

	/// <summary>
	/// Returns null when data is null. The first matching test picks the base builder. For example,
	/// data with eat-range weights and EnsureCompletable both set gets
	/// InventoryCompletableTaskBuilder, because that test runs before InventoryEaterTaskBuilder's.
	/// RandomWeightedTaskBuilder is used when no test matches and chooseMaxWeight is false.
	/// </summary>
	public static AbstractOrderTaskBuilder		InitializeTaskBuilderFromData(ProtoOrderTaskBuilder data)
	{
		AbstractOrderTaskBuilder builder = null;
		
		if (data != null)
		{		
			if (InventoryCompletableTaskBuilder.IsDataConfiguredForBuilderType(data))
			{
				builder = new InventoryCompletableTaskBuilder(data);
			}
			else if (InventoryEaterTaskBuilder.IsDataConfiguredForBuilderType(data))
			{
				builder = new InventoryEaterTaskBuilder(data);			
			}
			else if (DTTargetTimeTaskBuilder.IsDataConfiguredForBuilderType(data))
			{
				builder = new DTTargetTimeTaskBuilder(data);			
			}
			else if (TimeLimitedTaskBuilder.IsDataConfiguredForBuilderType(data))
			{
				builder = new TimeLimitedTaskBuilder(data);
			}
			else if (SystemRangeTaskBuilder.IsDataConfiguredForBuilderType(data))
			{
				builder = new SystemRangeTaskBuilder(data);
			}
			else if(data.chooseMaxWeight)
			{
				builder = new MaxWeightTaskBuilder(data);
			}
			else
			{
				builder = new RandomWeightedTaskBuilder(data);
			}
	
			if (NewContentTaskBuilder.IsDataConfiguredForBuilderType(data))
			{
				builder = new NewContentTaskBuilder(data, builder);			
			}

			if (QuantityCappedTaskDecorator.IsDataConfiguredForBuilderType(data))
			{
				builder = new QuantityCappedTaskDecorator(data, builder);
			}
			
			if (WeightAdjustmentTaskDecorator.IsDataConfiguredForBuilderType(data))
			{
				builder = new WeightAdjustmentTaskDecorator(data, builder);
			}
			
			if (InventoryCountFilterTaskDecorator.IsDataConfiguredForBuilderType(data))
			{
				builder = new InventoryCountFilterTaskDecorator(data, builder);
			}
			
			if (TimeFilterTaskDecorator.IsDataConfiguredForBuilderType(data))
			{
				builder = new TimeFilterTaskDecorator(data, builder);
			}			
		}
		
		return builder;
	}
}
