/*
 * Rolls quantity from a range chosen per system: craft, mill (animal, crop, tree) or POI sources.
 * A system is excluded from choice entirely when its range has no value above 0.
 */
using UnityEngine;


public class SystemRangeTaskBuilder : RandomWeightedTaskBuilder
{
    /********************************
		CONSTRUCTION
	********************************/
	public SystemRangeTaskBuilder(ProtoOrderTaskBuilder builderData) : base(builderData)
	{
        // When the range for a given system is set to 0, then that entire task source should not be rolled
        _allowsCrafts = builderData.craftTaskQuantityRange.HasValuesGreaterThan(0);
	    _allowsMills = builderData.millTaskQuantityRange.HasValuesGreaterThan(0);
	    _allowsPoi = builderData.poiTaskQuantityRange.HasValuesGreaterThan(0);
	}
	
	
	/********************************
		CHOOSER
	********************************/
	protected override int		ChooseQuantity(ProtoOrderItemSource chosenItem)
	{
        // Example: an animal source with mill range 2 to 4 yields 2, 3 or 4, both ends included.
        Range<int> range = GetApplicableRange(chosenItem);

        return RangeUtil.GetRandomInclusive(range);
    }

    /// <summary>
    /// Unlisted source types fall back to a default-constructed range.
    /// </summary>
    protected Range<int> GetApplicableRange(ProtoOrderItemSource source)
    {
        Range<int> range = null;
        switch (source.type)
        {
            case OrderItemSourceType.craft:
                range = new Range<int>(_builderData.craftTaskQuantityRange);
                break;
            case OrderItemSourceType.animal:
            case OrderItemSourceType.crop:
            case OrderItemSourceType.tree:
                range = new Range<int>(_builderData.millTaskQuantityRange);
                break;
            case OrderItemSourceType.poi:
            case OrderItemSourceType.poiCraft:
                range = new Range<int>(_builderData.poiTaskQuantityRange);
                break;
        }

        if (range == null)
        {
            range = new Range<int>();
        }
        return range;
    }


    /********************************
		VALIDATION
	********************************/
	public static bool	IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
	{
        // Returns false unless all three ranges exist, even if only one is used, and then needs at
        // least one with a value above 0. The factory tests the inventory, target-time and
        // time-limit builders before this one, so those take priority.
        if (data.craftTaskQuantityRange == null || data.millTaskQuantityRange == null || data.poiTaskQuantityRange == null)
            return false;

        return data.craftTaskQuantityRange.HasValuesGreaterThan(0) || data.millTaskQuantityRange.HasValuesGreaterThan(0) || data.poiTaskQuantityRange.HasValuesGreaterThan(0);
	}
}
