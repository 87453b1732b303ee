/*
 * Variant of the inventory-eating builder, chosen when EnsureCompletable is set on top of an eat
 * range.
 */
using UnityEngine;


public class InventoryCompletableTaskBuilder : InventoryEaterTaskBuilder
{
	public InventoryCompletableTaskBuilder(ProtoOrderTaskBuilder builderData) : base(builderData)
	{
	}
	
	protected override int		ChooseQuantity(ProtoOrderItemSource chosenItem)
	{
		int baseQuantity = 0;
		// Takes at least 1 from the inherited roll but never more than the player holds. Holding
		// 4, a rolled 0 gives 1 and a rolled 10 gives 4; holding none gives 0.
		if (chosenItem != null)
		{
			
			// Make sure we only take as much as we can get away with
			baseQuantity = Mathf.Min(InventoryHelper.Currency.GetCount(chosenItem.itemId), Mathf.Max(1, base.ChooseQuantity(chosenItem)));
		}
		
		return baseQuantity;
	}
	
	public static bool IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
	{
		return InventoryEaterTaskBuilder.IsDataConfiguredForBuilderType(data) && data.EnsureCompletable;
	}
}
