/*
 * Limits tasks to items that can be created within a time budget. Sources whose creation time
 * exceeds the budget are excluded, and quantity weights are cut so quantity times creation time
 * stays within the budget.
 */
using UnityEngine;


public class TimeLimitedTaskBuilder : RandomWeightedTaskBuilder 
{
	private int _maxCreationTimeSeconds;
    
	public TimeLimitedTaskBuilder(ProtoOrderTaskBuilder builderData) : base(builderData)
	{
		// A set override (0 means none) wins over the base maximum; a negative one lets no item
		// qualify. It is then reset on the shared data, so it applies only to this one construction.
		_maxCreationTimeSeconds = builderData.maxCraftingTimeSecondsOverride == 0 ? builderData.maxCraftingTimeSeconds : builderData.maxCraftingTimeSecondsOverride;
		
		builderData.maxCraftingTimeSecondsOverride = 0;
	}
	
	protected override int		ChooseQuantity(ProtoOrderItemSource chosenItem)
	{
		int baseQuantity = 0;
		if (chosenItem != null)
		{
			ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(chosenItem.itemId);
			
			if (item != null)
			{
				// Example: a budget of 600 and a creation time of 200 give a maximum of 3, so
				// weights [4, 3, 2, 1] become [4, 3, 2] and quantity is 1 to 3. Eligibility
				// already keeps creation time within budget, so a chosen item with positive
				// creation time allows at least 1.
				int maxQuantity = _maxCreationTimeSeconds / item.creationTimeSeconds;
				
				int[] weights = _builderData.quantityWeights;
				
				if (weights.Length > maxQuantity)
				{
					weights = new int[maxQuantity];
					for (int i = 0; i < maxQuantity; i++)
					{
						weights[i] = _builderData.quantityWeights[i];
					}
				}
				
				baseQuantity = OrderboardHelpers.GetRandomWeightedIndexFromArray(weights) + 1;
			}
		}
		
		return baseQuantity;
	}
	
	
    protected override bool IsItemEligibleForChoosing(ProtoOrderItemSource source)
    {
        bool canCreate = false;
        // Source-type checks from the base class run first; unlike the other filters, items
        // missing from the proto database are ineligible here.
        if (base.IsItemEligibleForChoosing(source))
        {
            ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(source.itemId);
            if (item != null)
            {
                int creationTime = item.creationTimeSeconds;
                canCreate = creationTime <= _maxCreationTimeSeconds;
            }
        }

        return canCreate;
    }

    /********************************
		VALIDATION
	********************************/
	public static bool	IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
	{
		return data.maxCraftingTimeSeconds > 0 || data.maxCraftingTimeSecondsOverride > 0;
	}
}
