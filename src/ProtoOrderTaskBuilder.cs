using System;
using ProtoBuf;

/// <summary>
/// Settings for building a single order task. A schema holds an array of these in taskBuilders.
/// </summary>
[ProtoContract]
public class ProtoOrderTaskBuilder
{
    // Optional database id for editing/debugging purposes.
    [ProtoMember(1, IsRequired=false)]
    public string optionalId { get; set; }

    // If false, this task builder will not be counted towards the per-order
    // limits for mill tasks, crafting tasks, POI tasks, crop tasks, animal tasks.
    [ProtoMember(2, IsRequired=false)]
    public bool shouldCountAgainstTypeLimits { get; set; }

    /// <summary>
    /// Relative weights used when picking a task quantity.
    /// </summary>
    [ProtoMember(11, IsRequired = false)]
    [SkipSpreadsheetColumnMapping]
    public int[] quantityWeights { get; set; }

    // If true, always choose the task with the greatest quantity weight.
    [SkipSpreadsheetColumnMapping]
    [ProtoMember(12, IsRequired=false)]
    public bool chooseMaxWeight { get; set; }

    // The range of valid values [min, max]
    // of this task, if this task is a mill task.
    [SkipSpreadsheetColumnMapping]
    [ProtoMember(21, IsRequired = false)]
    [RangeValidator(RangeValidator.RangeType.intType)]
    public Range<int> millTaskQuantityRange { get; set; }

    // The range of valid values [min, max]
    // of this task, if this task is a crafting task.
    [SkipSpreadsheetColumnMapping]
    [ProtoMember(22, IsRequired = false)]
    [RangeValidator(RangeValidator.RangeType.intType)]
    public Range<int> craftTaskQuantityRange { get; set; }

    // The range of valid values [min, max]
    // of this task, if this task is a POI task.
    [ProtoMember(23, IsRequired=false)]
    [SkipSpreadsheetColumnMapping]
    [RangeValidator(RangeValidator.RangeType.intType)]
    public Range<int> poiTaskQuantityRange { get; set; }

    // If > 0, only crafted tasks with crafting time less than or equal to
    // maxCraftingTimeSeconds are valid.
    [ProtoMember(31, IsRequired=false)]
    public int maxCraftingTimeSeconds { get; set; }

    /// <summary>
    /// Not serialized. It is runtime-only and starts at 0.
    /// </summary>
    public int maxCraftingTimeSecondsOverride { get; set; }

    /// <summary>
    /// Tags 41 to 45 are plain integers and read as 0 when absent.
    /// </summary>
    [ProtoMember(41, IsRequired=false)]
    public int lockedItemWeight { get; set; }

    [ProtoMember(42, IsRequired=false)]
    public int unpurchasedItemWeight { get; set; }

    [ProtoMember(43, IsRequired=false)]
    public int recentItemWeight { get; set; }

    [ProtoMember(44, IsRequired=false)]
    public int recentNumLevelsBehind { get; set; }

    [ProtoMember(45, IsRequired=false)]
    public int lockedNumLevelsAhead { get; set; }

    [ProtoMember(51, IsRequired = false)]
    public ProtoExpression minInventoryCountExpression { get; set; }

    /// <summary>
    /// A choice is made between the low and high ranges using lowEatRangeWeight and
    /// highEatRangeWeight. For example, weights 3 (low) and 1 (high) pick the high range one time
    /// in four.
    /// </summary>
    [ProtoMember(52, IsRequired = false)]
    [RangeValidator(RangeValidator.RangeType.floatType)]
    [SkipSpreadsheetColumnMapping]
    public Range<float> lowEatPercentRange { get; set; }

    [ProtoMember(53, IsRequired = false)]
    [SkipSpreadsheetColumnMapping]
    [RangeValidator(RangeValidator.RangeType.floatType)]
    public Range<float> highEatPercentRange { get; set; }

    // Relative odds of selecting highEatPercentRange
    [ProtoMember(54, IsRequired = false)]
    public int highEatRangeWeight { get; set; }

    // Relative odds of selecting lowEatPercentRange
    [ProtoMember(55, IsRequired = false)]
    public int lowEatRangeWeight { get; set; }

    [ProtoMember(56, IsRequired = false)]
    public float minInventoryWeightModifier { get; set; }

    [ProtoMember(57, IsRequired = false)]
    public float perInventoryAmountWeightModifier { get; set; }

    [ProtoMember(58, IsRequired = false)]
    public bool isReverseThreshold { get; set; }

    [ProtoMember(61, IsRequired=false)]
    public ProtoExpression workTimeSecondsExpression { get; set; }

    [ProtoMember(62, IsRequired = false)]
    public ProtoExpression timeModifierExpression { get; set; }

    [ProtoMember(71, IsRequired=false)]
    public float quantityPreCapModifier { get; set; }

    [ProtoMember(72, IsRequired = false)]
    public ProtoExpression capValueExpression { get; set; }

    [ProtoMember(81, IsRequired = false)]
    public ProtoExpression unmakeableWeightModifier { get; set; }

    [ProtoMember(91, IsRequired = false)]
    public ProtoExpression minEligibleTimeExpression { get; set; }

    [ProtoMember(92, IsRequired = false)]
    public ProtoExpression maxEligibleTimeExpression { get; set; }

    /// <summary>
    /// Only tag 101 is serialized, so renaming this property does not change the data format.
    /// </summary>
    [ProtoMember(101, IsRequired = false)]
    public bool EnsureCompletable { get; set; }
}
