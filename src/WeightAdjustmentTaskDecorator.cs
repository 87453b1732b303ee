/*
 * Rescales the weight of item sources the player cannot yet create, per CanCreateRecursive, before
 * the inner builder chooses.
 */
using UnityEngine;


public class WeightAdjustmentTaskDecorator : AbstractTaskBuilderDecorator
{
	private float _weightModifier = 1f;
	
	
	public WeightAdjustmentTaskDecorator(ProtoOrderTaskBuilder builderData, AbstractOrderTaskBuilder internalBuilder) : base(builderData, internalBuilder)
	{
		// A value of 1 keeps weights as they are, apart from flooring to whole numbers.
		_weightModifier = _builderData.unmakeableWeightModifier.EvaluateOrDefault(1);
	}


    public override OrderTask BuildTask(OrderItemSourcePool sourcePool)
    {
        sourcePool.FilterAdjustItems(AdjustSourceWeight);

        return _internalBuilder.BuildTask(sourcePool);
    }

	/// <summary>
	/// For items that cannot be created, returns 0 when the modifier is 0 or less, otherwise the
	/// floored scaled weight, so 0.5 times 7 gives 3. Creatable or unknown items return -1.
	/// </summary>
	private int AdjustSourceWeight (ProtoOrderItemSource source) 
	{
        ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(source.itemId);
        if (item != null && !item.CanCreateRecursive())
        {
            if (_weightModifier <= 0)
            {
                return 0;
            }
            else
            {
                return Mathf.FloorToInt(_weightModifier * source.runtimeChooseWeight);
            }
        }

        return -1;
	}
	
	
	/********************************
		VALIDATION	
	********************************/
	public static bool	IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
	{
		return !data.unmakeableWeightModifier.IsNullOrEmpty();
	}
}
