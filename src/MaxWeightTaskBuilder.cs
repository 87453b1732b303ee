/*
 * Picks the highest-weighted item source rather than a weighted random one; quantity logic is
 * inherited.
 */
using UnityEngine;


public class MaxWeightTaskBuilder : RandomWeightedTaskBuilder 
{
	public MaxWeightTaskBuilder(ProtoOrderTaskBuilder builderData) : base(builderData)
	{
	}

    protected override ProtoOrderItemSource ChooseItem(OrderItemSourcePool sourcePool)
    {
        return sourcePool.GetHighestWeightedItem();
    }
}
