/*
 * Describes a ruin as market-item data. It holds a loot table, prefab and icon, three entry cost
 * item and amount pairs, completion time and fast-finish cost, hero slots, mastery levels, visuals
 * with an alternative set and its own expression, and construction settings. The file also defines
 * ProtoSeafaringOffer, a small record with a visibility expression, rent and sale flags, an unlock
 * price and an expiration time that is never serialized.
 */
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(209, typeof(ProtoMarketItem))]
[ProtoRuinValidator]
public class ProtoRuin: ProtoMarketItem, IProtoItem, IProtoPrefab, IProtoVisual, IProtoMultiStageBuilding  
{
	[ProtoMember(2, IsRequired = false)]
	public string lootTableId { get; set; }

	[ResourcePathValidator(DataValidatorProblemSeverity.Error)]
	[ProtoMember(3, IsRequired = false)]
	public string prefab { get; set; }

	[IconReferenceValidator]
	[ProtoMember(4, IsRequired = false)]
	public string icon { get; set; }
	
	/// <summary>
	/// Entry costs are three fixed slots. Each slot is an item string at tag 5, 7 or 9, paired with
	/// the int amount in the next tag.
	/// </summary>
	[ProtoMember(5, IsRequired = false)]
	public string entryCostItem1 { get; set; }
	
	[ProtoMember(6, IsRequired = false)]
	public int entryCostAmount1 { get; set; }
	
	[ProtoMember(7, IsRequired = false)]
	public string entryCostItem2 { get; set; }
	
	[ProtoMember(8, IsRequired = false)]
	public int entryCostAmount2 { get; set; }
	
	[ProtoMember(9, IsRequired = false)]
	public string entryCostItem3 { get; set; }
	
	[ProtoMember(10, IsRequired = false)]
	public int entryCostAmount3 { get; set; }
	
	[ProtoMember(11, IsRequired = false)]
	public int timeRequiredForCompletionSeconds { get; set; }
	
	[ProtoMember(12, IsRequired = false)]
    public int fastFinishCost { get; set; }

    [ProtoMember(13, IsRequired = false)]
    public int numHeroSlots;

    public ProtoRuin()
        : base()
    {
        // A newly built ruin starts with an empty mastery level array rather than null, so its
        // length can be read before any data is assigned.
        masteryLevels = new ProtoMasteryLevel[0];
    }

    [ProtoMember(14, IsRequired = false)]
    public string panTarget { get; set; }

    /// <summary>
    /// Marked required, so protobuf-net writes ruinType even when it holds the enum's default
    /// value.
    /// </summary>
    [ProtoMember(51, IsRequired = true)]
    public RuinType ruinType{get;set;}
    
    [ProtoMember(52, IsRequired = false)]
    public ProtoMasteryLevel[] masteryLevels;
    
    [ProtoMember(54, IsRequired = false)]
    public string visual { get; set; }

    [ProtoMember(55, IsRequired = false)]
    public string visualUI { get; set; }

    [ProtoMember(56, IsRequired = false)]
    public string altVisual { get; set; }
    
    [ProtoMember(57, IsRequired = false)]
    public string altVisualUI { get; set; }
    
    [ProtoMember(58, IsRequired = false)]
    public ProtoExpression altVisualExpression { get; set; }

    /// <summary>
    /// The time it takes to construct the building, in seconds
    /// </summary>
    [ProtoMember(30, IsRequired = false)]
    public int constructionTimeSeconds { get; set; }

    /// <summary>
    /// The cash cost to immediately finish construction
    /// </summary>
    [ProtoMember(31, IsRequired = false)]
    public int constructionAccelerationCashCost { get; set; }

    /// <summary>
    /// Reward that is granted when the construction is completed
    /// </summary>
    [ProtoMember(34, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoLootTable), false)]
    public string constructionLoot { get; set; }
	
	public string TrackType
	{
		get
		{
			// Only PrizedAnimal maps to "prized_animals"; every other ruin type falls back to
			// "farm_scene".
			return this.ruinType == RuinType.PrizedAnimal ? "prized_animals" : "farm_scene";
		}
	}

    public bool IsComingSoon()
    {
        // levelUnlock comes from the base market item. Any negative value, such as -1, marks the
        // ruin as coming soon, while 0 does not.
        return levelUnlock < 0;
    }
}

[ProtoContract()]
[ProtoDerivedFromData(213, typeof(ProtoData))]
public class ProtoSeafaringOffer : ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    public ProtoExpression visibleExpression { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public bool rentable { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public bool forSale { get; set; }

    [ProtoMember(5, IsRequired = false)]
    public int unlockPrice;

    /// <summary>
    /// This field has no ProtoMember tag, so it is runtime-only state that serialization neither
    /// writes nor reads. Each new offer starts it at 0.
    /// </summary>
    public long expiration;

    public ProtoSeafaringOffer()
        : base()
    {
        expiration = 0;
    }
}
