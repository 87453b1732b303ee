/*
 * Serialized merchant building. It holds the prefab and icon, offer counts and timings, a
 * dismissal level, sources, gold and XP multipliers, a crafting check flag, an open expression,
 * construction settings and per-level data. Its Fields enum hides the inherited one with new. The
 * constructor starts levels as an empty array, so merchants without level data expose no null.
 */
using ProtoBuf;

[ProtoContract(), ProtoDerivedFromData(206, typeof(ProtoMarketItem))]
public class ProtoMerchant : ProtoMarketItem, IProtoItem, IProtoPrefab, IProtoMultiStageBuilding, IProtoOpenClosed
{
	/// <summary>
	/// Tags are not in numeric order: OPEN_EXPRESSION 52 is listed before GOLD_BONUS_MULTIPLIER 49.
	/// Check every value before adding a new one.
	/// </summary>
	protected new enum Fields
	{
		PREFAB = 17,
		ICON = 19,
		CONSTRUCTION_TIME_SEC = 21,
		CONSTRUCTION_CASH_COST = 22,
		CONSTRUCTION_LOOT = 31,
		MAX_OFFERS = 34,
		MIN_OFFERS = 35,
		OFFER_WAIT_SECONDS = 36,
		ACTIVE_SECONDS = 38,
		WAIT_SECONDS = 39,
		CAN_DISMISS_LEVEL = 40,
		SOURCES = 46,
		OPEN_EXPRESSION = 52,
		GOLD_BONUS_MULTIPLIER = 49,
		XP_BONUS_MULTIPLIER = 50,
		CHECK_CRAFT_ABILITY = 51,
		LEVELS = 53
	}
	
	public ProtoMerchant()
	{
		levels = new ProtoMerchantLevel[0];
	}
	
	[ProtoMember((int)Fields.PREFAB, IsRequired = false), ResourcePathValidator(DataValidatorProblemSeverity.Error)]
	public string prefab { get; set; }
	[ProtoMember((int)Fields.ICON, IsRequired = false), IconReferenceValidator()]
	public string icon { get; set; }
	[ProtoMember((int)Fields.MAX_OFFERS, IsRequired = false)]
	public int maxOffers { get; set; }
	[ProtoMember((int)Fields.MIN_OFFERS, IsRequired = false)]
	public int minOffers { get; set; }
	[ProtoMember((int)Fields.OFFER_WAIT_SECONDS, IsRequired = false)]
	public int offerWaitSeconds { get; set; }
	
	[ProtoMember((int)Fields.ACTIVE_SECONDS, IsRequired = false)]
	public int activeSeconds { get; set; }
	[ProtoMember((int)Fields.WAIT_SECONDS, IsRequired = false)]
	public int waitSeconds { get; set; }
	
	[ProtoMember((int)Fields.CAN_DISMISS_LEVEL, IsRequired = false)]
	public int canDismissLevel { get; set; }
	
	/// <summary>
	/// No constructor default, unlike levels, so sources is null when the data holds none.
	/// </summary>
	[ProtoMember((int)Fields.SOURCES, IsRequired = false)]
	public ProtoMerchantSource[] sources { get; set; }
	
	[ProtoMember((int)Fields.GOLD_BONUS_MULTIPLIER , IsRequired = false)]
	public float goldBonusMultiplier { get; set; }
	
	[ProtoMember((int)Fields.XP_BONUS_MULTIPLIER , IsRequired = false)]
	public float xpBonusMultiplier { get; set; }
	
	[ProtoMember((int)Fields.CHECK_CRAFT_ABILITY, IsRequired=false)]
	public bool checkCraftingAbility { get; set; }
	
	[ProtoMember((int)Fields.OPEN_EXPRESSION, IsRequired=false)]
	public ProtoExpression openExpression { get; set; }
	
	[ProtoMember((int)Fields.CONSTRUCTION_TIME_SEC, IsRequired = false)]
	public int constructionTimeSeconds { get; set; }
	/// <summary>
	/// Construction time and cash cost use tags 21 and 22, as in ProtoMill and ProtoHeroHouse, but
	/// the construction loot tag is 31 here.
	/// </summary>
	[ProtoMember((int)Fields.CONSTRUCTION_CASH_COST, IsRequired = false)]
	public int constructionAccelerationCashCost { get; set; }
	[ProtoMember((int)Fields.CONSTRUCTION_LOOT, IsRequired = false), ProtoIdReferenceValidator(typeof(ProtoLootTable))]
	public string constructionLoot { get; set; }
	
	[ProtoMember((int)Fields.LEVELS, IsRequired=false)]
	public ProtoMerchantLevel[] levels { get; set; }
}
