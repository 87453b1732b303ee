/*
 * Serialized mill building. It holds recipes, prefab and icon, collect and tool sounds, key buyout
 * and harvest flags, a ruin and group display name, construction settings, limited-time
 * expressions and multi-stage visual paths with alternates. GetFullyGrownHarvestedLootTableId
 * builds a loot table id from the inherited groupName rather than reading a stored field.
 */
using ProtoBuf;

[ProtoMillValidator()]
[ProtoContract()]
[ProtoDerivedFromData(204, typeof(ProtoMarketItem))]
public class ProtoMill : ProtoMarketItem, IProtoItem, IProtoPrefab, IProtoVisual, IProtoMultiStageBuilding, IProtoMarketLimitedTime
{
	/// <summary>
	/// Hides the inherited Fields with new. The listing is not in numeric order, since the tool
	/// sounds 45 and 46 follow COLLECT_SOUND 52, so check values before adding a tag.
	/// </summary>
	protected new enum Fields
	{
		RECIPE_LIST = 2,
		PREFAB = 17,
		ICON = 19,		
		CONSTRUCTION_TIME_SEC = 21,
		CONSTRUCTION_CASH_COST = 22,
		CONSTRUCTION_LOOT = 30,
		COLLECT_SOUND = 52,
		ON_TAP_TOOL_INTERACT_SOUND = 45,
		ON_TAP_TOOL_COMPLETE_SOUND = 46,
		ALLOW_KEY_BUYOUT = 57,
		MULTI_STAGE_VISUAL = 58,
		MULTI_STAGE_VISUAL_UI = 59,
		MARKET_LIMITED_TIME_EXPRESSION = 60,
		MULTI_STAGE_ALT_VISUAL = 61,
		MULTI_STAGE_ALT_VISUAL_UI = 62,
		ALT_VISUAL_EXPRESSION = 63,
		START_HARVESTABLE = 64,
		FINISH_COST_OVERRIDE = 65,
		RUIN_ID = 66,
		GROUP_DISPLAY_NAME = 67,
		LIMITED_TIME_DURATION_EXPRESSION = 68,
		MULTI_STAGE_VISUAL_HEAD_UI = 69
	}
	
	/// <summary>
	/// No constructor default, so recipeList is null when the data holds no recipes.
	/// </summary>
	[ProtoMember((int)Fields.RECIPE_LIST, IsRequired = false)]
	public ProtoMillRecipe[] recipeList { get; set; }

	[PrefabMeshValidator(510), PrefabMVBinderValidator]
	[ProtoMember((int)Fields.PREFAB, IsRequired = false), ResourcePathValidator(DataValidatorProblemSeverity.Error)]
	public string prefab { get; set; }
	[ProtoMember((int)Fields.ICON, IsRequired = false), IconReferenceValidator()]
	public string icon { get; set; }

	/// <summary>
	/// Each sound id is checked against ProtoSound entries.
	/// </summary>
	[ProtoIdReferenceValidator(typeof(ProtoSound))]
	[ProtoMember((int) Fields.COLLECT_SOUND, IsRequired=false)]
	public string collectSound {set; get;}

	[ProtoIdReferenceValidator(typeof(ProtoSound))]
	[ProtoMember((int) Fields.ON_TAP_TOOL_INTERACT_SOUND, IsRequired=false)]
	public string onTapToolInteractSound {set; get;}

	[ProtoIdReferenceValidator(typeof(ProtoSound))]
	[ProtoMember((int) Fields.ON_TAP_TOOL_COMPLETE_SOUND, IsRequired=false)]
	public string onTapToolCompleteSound {set; get;}
	
	[ProtoMember((int)Fields.ALLOW_KEY_BUYOUT, IsRequired=false)]
	public bool allowKeyBuyout { get; set; }
	
	[ProtoMember((int)Fields.RUIN_ID, IsRequired = false), ProtoIdReferenceValidator(typeof(ProtoRuin))]
	public string ruinId { get; set; }
	[ProtoMember((int)Fields.GROUP_DISPLAY_NAME, IsRequired = false)]
	public string groupDisplayName { get; set; }
	/// <summary>
	/// Tags 21 and 22 match ProtoMerchant and ProtoHeroHouse for the same construction members,
	/// while the loot tag is 30 here.
	/// </summary>
	[ProtoMember((int)Fields.CONSTRUCTION_TIME_SEC, IsRequired = false)]
	public int constructionTimeSeconds { get; set; }
	[ProtoMember((int)Fields.CONSTRUCTION_CASH_COST, IsRequired = false)]
	public int constructionAccelerationCashCost { get; set; }
	[ProtoMember((int)Fields.CONSTRUCTION_LOOT, IsRequired = false), ProtoIdReferenceValidator(typeof(ProtoLootTable))]
	public string constructionLoot { get; set; }
	/// <summary>
	/// limitedTimeExpression and limitedTimeDuration use tags 60 and 68 here, not ProtoHero's 21
	/// and 23 for the same names.
	/// </summary>
	[ProtoMember((int)Fields.MARKET_LIMITED_TIME_EXPRESSION, IsRequired=false)]
	public ProtoExpression limitedTimeExpression {get; set;}

	[ProtoMember((int)Fields.LIMITED_TIME_DURATION_EXPRESSION, IsRequired=false)]
	public ProtoExpression limitedTimeDuration {get; set;}
	
	//IProtoVisual stuff
	[PrefabMeshValidator(510)]
	[ProtoMember((int)Fields.MULTI_STAGE_VISUAL, IsRequired = false), ResourcePathValidator()]
	public string visual { get; set; }
	/// <summary>
	/// Unlike in ProtoHero, visualUI and visualHeadUI are optional here.
	/// </summary>
	[ProtoMember((int)Fields.MULTI_STAGE_VISUAL_UI, IsRequired = false), ResourcePathValidator()]
	public string visualUI { get; set; }
	
	[ProtoMember((int)Fields.MULTI_STAGE_ALT_VISUAL, IsRequired = false), ResourcePathValidator()]
	public string altVisual { get; set; }
	[ProtoMember((int)Fields.MULTI_STAGE_ALT_VISUAL_UI, IsRequired = false), ResourcePathValidator()]
	public string altVisualUI { get; set; }
	[ProtoMember((int)Fields.ALT_VISUAL_EXPRESSION, IsRequired=false)]
	public ProtoExpression altVisualExpression { get; set; }
	[ProtoMember((int)Fields.START_HARVESTABLE, IsRequired=false)]
	public bool startHarvestable { get; set; }
	[ProtoMember((int)Fields.FINISH_COST_OVERRIDE, IsRequired=false)]
	public int finishCostOverride { get; set; }
	[ProtoMember((int)Fields.MULTI_STAGE_VISUAL_HEAD_UI, IsRequired = false), ResourcePathValidator()]
	public string visualHeadUI { get; set; }
	
	/// <summary>
	/// Plain concatenation: groupName "Wheat" gives "Wheat_FullyGrownHarvested_loot". A null
	/// groupName gives "_FullyGrownHarvested_loot", since string concatenation treats null as
	/// empty. The result is not checked against existing loot tables here.
	/// </summary>
	public string GetFullyGrownHarvestedLootTableId()
	{
		return groupName + "_FullyGrownHarvested_loot";
	}
}
