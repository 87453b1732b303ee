/*
 * Default base builder: filters the pool to allowed source types, picks one source by weighted
 * random, then rolls its quantity. Subclasses override ChooseItem, ChooseQuantity or
 * IsItemEligibleForChoosing to change one step while keeping this order.
 */
using UnityEngine;


public class RandomWeightedTaskBuilder : AbstractOrderTaskBuilder
{
    /// <summary>
    /// All three flags start true, so this class on its own rejects no source;
    /// SystemRangeTaskBuilder sets them from its ranges.
    /// </summary>
    protected bool _allowsCrafts;
    protected bool _allowsMills;
    protected bool _allowsPoi;

	/********************************
		CONSTRUCTION
	********************************/
	public RandomWeightedTaskBuilder(ProtoOrderTaskBuilder builderData) : base(builderData)
	{
	    _allowsCrafts = true;
	    _allowsMills = true;
	    _allowsPoi = true;
	}
	
	
	/********************************
		RANDOM ROLLER
	********************************/
	public override OrderTask 	BuildTask(OrderItemSourcePool sourcePool)
	{
        // Filtering runs before choosing so excluded sources cannot be picked; if nothing remains
        // choosable, no task is built.
        sourcePool.FilterItems(IsItemEligibleForChoosing);

        ProtoOrderItemSource chosenItem = ChooseItem(sourcePool);

        if (chosenItem == null) // No item, nothing to do.
        {
            return null;
        }

        int quantity = ChooseQuantity(chosenItem);

        return new OrderTask(chosenItem.itemId, quantity, chosenItem);		
	}

    protected virtual ProtoOrderItemSource ChooseItem(OrderItemSourcePool sourcePool)
    {
        return sourcePool.GetRandomWeightedItem();
    }
	
	protected virtual int		ChooseQuantity(ProtoOrderItemSource chosenItem)
	{
		// The weighted index is zero-based, so 1 is added; weights [5, 3, 2] yield quantity 1, 2
		// or 3.
		return OrderboardHelpers.GetRandomWeightedIndexFromArray(_builderData.quantityWeights) + 1;
	}

    protected virtual bool IsItemEligibleForChoosing(ProtoOrderItemSource source)
    {
		bool eligible = true;
        // Source types not listed stay eligible.
        switch (source.type)
        {
		    case OrderItemSourceType.craft:
				eligible = _allowsCrafts;
        		break;
        	case OrderItemSourceType.animal:
	        	case OrderItemSourceType.crop:
        	case OrderItemSourceType.tree:
				eligible = _allowsMills;
        		break;
        	case OrderItemSourceType.poi:
		    case OrderItemSourceType.poiCraft:
			eligible = _allowsPoi;
        		break;
        }
        
		return eligible;
    }
}
