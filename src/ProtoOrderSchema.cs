using System;
using ProtoBuf;

/// <summary>
/// Serialized as subtype 254 of ProtoData. That number identifies this type in the stream, so it
/// must stay unique and unchanged.
/// </summary>
[ProtoContract]
[ProtoOrderSchemaValidator]
[ProtoDerivedFromData(254, typeof(ProtoData))]
public class ProtoOrderSchema : ProtoData
{
    /// <summary>
    /// Starts with empty arrays, so a schema with no tag 2 or 3 in its data has zero builders or
    /// sources.
    /// </summary>
    public ProtoOrderSchema()
    {
        taskBuilders = new ProtoOrderTaskBuilder[0];
        extraItemSources = new ProtoOrderItemSource[0];
    }

    // 1 is now in the base type
    [ProtoMember(2, IsRequired=false)]
    public ProtoOrderTaskBuilder[] taskBuilders { get; set; }

    // Extra items that should be added as OrderItemSources to _every_ task,
    // in addition to specified item sources.
    [ProtoMember(3, IsRequired=false)]
    public ProtoOrderItemSource[] extraItemSources { get; set; }
    
    // If true, extraItemSources above completely override the default itemSource logic.
    [ProtoMember(4, IsRequired = false)]
    public bool useItemsAsOverride { get; set; }

    // Whether an Order should fail if the schema fails to build a task.
    [ProtoMember(5, IsRequired=false)]
    public bool shouldFailOnNullTask { get; set; }

    // If true, crafted items can be chosen from other crafted items as requirements
    [ProtoMember(6, IsRequired=false)]
    public bool allowNestedCrafts{ get; set; }

    // If true, items with a level requirement greater than the current player level can be used
    [ProtoMember(7, IsRequired=false)]
    public bool allowLevelLockedItems { get; set; }

    // If true and multiple quantities are chosen, all tasks will be limited to the first quantity chosen
    [ProtoMember(8, IsRequired=false)]
    public bool shouldShareFirstQuantityChosen { get; set; }

    [ProtoMember(9, IsRequired=false)]
    public ProtoOrderRewardCalculator rewardCalculator { get; set; }

    [ProtoMember(10, IsRequired=false)]
    public bool rerollSchemasOnFail { get; set; }

    // skips the task randomizing step, and give all the tasks their minimum when chosen.
    [ProtoMember(11, IsRequired=false)]
    public bool skipRandomizeTasks { get; set; }

    // If null, no analytics event is sent
    [ProtoMember(12, IsRequired = false)]
    public string completeTimestampId { get; set; }

    // If null, no analytics event is sent
    [ProtoMember(13, IsRequired = false)]
    public string skipTimestampId { get; set; }

    // If true, multiple crafted tasks can craft the same item.
    public bool allowCraftsFromSameSource { get; set; }

    /// <summary>
    /// Tags 111 and up share one tag space with the lower tags here and with ProtoData's tag 1, so
    /// keep every number unique.
    /// </summary>
    [ProtoMember(111, IsRequired = false)]
    [RangeValidator(RangeValidator.RangeType.intType)]
    [SkipSpreadsheetColumnMapping]
    public Range<int> numTasksRange { get; set; }

    [ProtoMember(112, IsRequired = false)]
    [SkipSpreadsheetColumnMapping]
    public int[] numTasksWeights { get; set; }

    /// <summary>
    /// Not serialized, so this stays 0 unless it is set at runtime.
    /// </summary>
    public int maxTaskOverride { get; set; }

    /// <summary>
    /// Each per-type task limit reads as 0 when its tag is absent from the data.
    /// </summary>
    [ProtoMember(113, IsRequired = false)]
    public int maxNumMillTasks { get; set; }

    [ProtoMember(114, IsRequired = false)]
    public int maxNumCraftTasks { get; set; }

    [ProtoMember(115, IsRequired = false)]
    public int maxNumPoiTasks { get; set; }

    [ProtoMember(116, IsRequired = false)]
    public int maxNumCropTasks { get; set; }

    [ProtoMember(117, IsRequired = false)]
    public int maxNumTreeTasks { get; set; }

    [ProtoMember(118, IsRequired = false)]
    public int maxNumAnimalTasks { get; set; }

    [ProtoMember(121, IsRequired = false)]
    public int maxCraftTimeSeconds { get; set; }

    [ProtoMember(131, IsRequired = false)]
    public ProtoExpression targetValueExpression { get; set; }

    [ProtoMember(132, IsRequired = false)]
    public float targetRangeModifier { get; set; }

    /// <summary>
    /// Defaults to 0 when the tag is absent.
    /// </summary>
    [ProtoMember(133, IsRequired = false)]
    public int rushedTimeSeconds { get; set; }
}
