/*
 * Holds the market fields shared by buildable records, which protobuf-net reads as a ProtoData
 * nested under wire tag 1001. Each serialized field is an auto-property tagged with a value of the
 * Fields enum, so that enum is the one list of these wire tags. Several rules, such as visibility,
 * buyability, end times and cost multipliers, are stored as expressions. currentPurchaseCosts
 * carries no ProtoMember, so it is never read from or written to the data and exists only at
 * runtime.
 */
using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// The market side of a buildable record: where and how it is sold. Decorations, mills, heroes,
/// merchants, obstacles, ruins, workshops and boosts derive from it; their readers merge these
/// fields (tags 102-131) into the same instance through tag 1001.
/// </summary>
[ProtoContract()]
[ProtoDerivedFromData(1001, typeof(ProtoData))]
public class ProtoMarketItem : ProtoData, IProtoMarketItem
{
	/// <summary>
	/// Each value is the wire tag of one member below. Changing one makes stored data load into the
	/// wrong member, and a new member needs a tag that no record type merging into this instance
	/// already uses. Being protected, the enum is visible only to this class and its subclasses.
	/// </summary>
	protected enum Fields
	{
		MARKET_ICON = 102,
		PURCHASE_COSTS = 103,
		LEVEL_UNLOCK = 104,
		SHOW_IN_MARKET = 105,
		VISIBLE_EXPRESSION = 106,
		BUYABLE_EXPRESSION = 107,
		MARKET_PRIORITY = 108,
		MAX_INSTANCES = 109,
		GROUP_NAME = 110,
		GROUP_LIMIT = 111,
		BUILD_ITEM = 112,
		BUILD_AMOUNT = 113,
		SELL_PRICE = 114,
		SUPPRESS_AVAILABILITY_ALERT = 115,
		MARKET_CATEGORY = 116,
		BLOB_LOAD_LIMIT = 117,
		IS_GRANTED = 118,
		CUSTOM_MARKET_PREFAB_EXPRESSION = 119,
		CUSTOM_MARKET_PREFAB = 120,
		OVERRIDE_MARKET_PREFAB = 121,
		CARD_DATA_PROTO_ID = 122,
		VISIBLE_ENDTIME_EXPRESSION = 123,
		EXPIRING_TIME_KEY = 124,
		EXPIRING_ENDTIME_EXPRESSION = 125,
		LOCKED_TEXT_OVERRIDE = 126,
		PEEP_SPAWNER = 127,
		EXPIRED_DIALOG_PATH = 128,
		BACKGROUND_COLOR_OVERRIDE = 129,
		PURCHASE_COST_AMOUNT_MULTIPLIER_EXPRESSION = 130,
		OVERRIDE_MARKET_PREFAB_EXPRESSION = 131
	}

	[ProtoMember((int)Fields.MARKET_ICON, IsRequired = false)]
	public string marketIcon { get; set; }

	/// <summary>
	/// Base costs, as pairs of a string key and an int amount.
	/// </summary>
	[ProtoMember((int)Fields.PURCHASE_COSTS, IsRequired = false)]
	public KeyValuePair<string, int>[] purchaseCosts { get; set; }

	[ProtoMember((int)Fields.LEVEL_UNLOCK, IsRequired = false)]
	public int levelUnlock { get; set; }

	[ProtoMember((int)Fields.SHOW_IN_MARKET, IsRequired = false)]
	public bool showInMarket { get; set; }

	/// <summary>
	/// When evaluated with a ProtoExpressionAutoEvalContext whose owner is this item, a token such
	/// as levelUnlock or maxInstances reads the property of that name here.
	/// EvaluateOrDefault&lt;bool&gt;(false) gives false when the expression is absent or fails.
	/// </summary>
	[ProtoMember((int)Fields.VISIBLE_EXPRESSION, IsRequired = false)]
	public ProtoExpression visibleExpression { get; set; }

	[ProtoMember((int)Fields.BUYABLE_EXPRESSION, IsRequired = false)]
	public ProtoExpression buyableExpression { get; set; }

	[ProtoMember((int)Fields.MARKET_PRIORITY, IsRequired = false)]
	public int marketPriority { get; set; }

	/// <summary>
	/// Like every int here, this field reads as 0 when it is absent from the data.
	/// </summary>
	[ProtoMember((int)Fields.MAX_INSTANCES, IsRequired = false)]
	public int maxInstances { get; set; }

	[ProtoMember((int)Fields.GROUP_NAME, IsRequired = false)]
	public string groupName { get; set; }

	[ProtoMember((int)Fields.GROUP_LIMIT, IsRequired = false)]
	public int groupLimit { get; set; }

	[ProtoMember((int)Fields.BUILD_ITEM, IsRequired = false)]
	public string buildItem { get; set; }

	[ProtoMember((int)Fields.BUILD_AMOUNT, IsRequired = false)]
	public int buildAmount { get; set; }

	[ProtoMember((int)Fields.SELL_PRICE, IsRequired = false)]
	public int sellPrice { get; set; }

	[ProtoMember((int)Fields.SUPPRESS_AVAILABILITY_ALERT, IsRequired = false)]
	public bool suppressAvailabilityAlert { get; set; }

	[ProtoMember((int)Fields.MARKET_CATEGORY, IsRequired = false)]
	public int marketCategory { get; set; }

	[ProtoMember((int)Fields.BLOB_LOAD_LIMIT, IsRequired = false)]
	public int blobLoadLimit { get; set; }

	[ProtoMember((int)Fields.IS_GRANTED, IsRequired = false)]
	public bool isGranted { get; set; }

	[ProtoMember((int)Fields.CUSTOM_MARKET_PREFAB_EXPRESSION, IsRequired = false)]
	public ProtoExpression customMarketPrefabExpression { get; set; }

	[ProtoMember((int)Fields.CUSTOM_MARKET_PREFAB, IsRequired = false)]
	public string customMarketPrefab { get; set; }

	[ProtoMember((int)Fields.OVERRIDE_MARKET_PREFAB, IsRequired = false)]
	public string overrideMarketPrefab { get; set; }

	[ProtoMember((int)Fields.CARD_DATA_PROTO_ID, IsRequired = false)]
	public string cardDataProtoId { get; set; }

	/// <summary>
	/// End times read as a long through EvaluateOrDefault(), which gives 0 when the expression is
	/// absent; the same holds for expiringEndtimeExpression.
	/// </summary>
	[ProtoMember((int)Fields.VISIBLE_ENDTIME_EXPRESSION, IsRequired = false)]
	public ProtoExpression visibleEndtimeExpression { get; set; }

	[ProtoMember((int)Fields.EXPIRING_TIME_KEY, IsRequired = false)]
	public string expiringTimeKey { get; set; }

	[ProtoMember((int)Fields.EXPIRING_ENDTIME_EXPRESSION, IsRequired = false)]
	public ProtoExpression expiringEndtimeExpression { get; set; }

	[ProtoMember((int)Fields.LOCKED_TEXT_OVERRIDE, IsRequired = false)]
	public string lockedTextOverride { get; set; }

	[ProtoMember((int)Fields.PEEP_SPAWNER, IsRequired = false)]
	public bool peepSpawner { get; set; }

	[ProtoMember((int)Fields.EXPIRED_DIALOG_PATH, IsRequired = false)]
	public string expiredDialogPath { get; set; }

	[ProtoMember((int)Fields.BACKGROUND_COLOR_OVERRIDE, IsRequired = false)]
	public string backgroundColorOverride { get; set; }

	/// <summary>
	/// An arithmetic result is int, long, float or double depending on its operands, and
	/// EvaluateOrDefault&lt;T&gt; converts it with Convert.ChangeType. For example, "3 2 /" gives
	/// int 1, not 1.5, while "3 2.0 /" gives float 1.5.
	/// </summary>
	[ProtoMember((int)Fields.PURCHASE_COST_AMOUNT_MULTIPLIER_EXPRESSION, IsRequired = false)]
	public ProtoExpression purchaseCostAmountMultiplierExpression { get; set; }

	[ProtoMember((int)Fields.OVERRIDE_MARKET_PREFAB_EXPRESSION, IsRequired = false)]
	public ProtoExpression overrideMarketPrefabExpression { get; set; }

	/// <summary>
	/// The costs in force now: set while a discount runs (see MarketProrateManager), null otherwise.
	/// </summary>
	public KeyValuePair<string, int>[] currentPurchaseCosts { get; set; }
}
