using ProtoBuf;
using System.Linq;

[ProtoContract()]
[ProtoOrderboardValidator]
[ProtoDerivedFromData(253, typeof(ProtoData))]
public class ProtoOrderboard : ProtoData
{
	/// <summary>
	/// Tags with gaps, 16 to 20, 27 to 30, 34 and 38 to 50, are currently free in this type.
	/// </summary>
	protected enum Fields
	{
		DEFAULT_ITEM_SOURCES = 2,
		ORDER_SCHEMA_SOURCES = 3,
		REWARD_MULTIPLIER = 4,
		GLOBAL_MAX_NUM_TASKS = 5,
		ALLOW_WORKSHOP_REPEATS = 6,
		GLOBAL_MAX_NUM_REPEATS = 7,
		REACTIVATION_TRIGGER_VAR = 8,
		IS_UNLOCKED_EXPRESSION = 9,
		ORDER_LOG_MAX_SECONDS = 10,
		TUNING_PREFIX = 11,
		ORDER_SEQUENCE_ID = 12,
		SCRIPTED_ORDER_SEQUENCES = 13,
		SCRIPTED_REWARD_SCHEMA_ID = 14,
		CHOOSE_SCHEMA_BY_INDEX = 15,
		POSSIBLE_RECIPIENTS = 21,
		BACKUP_SCHEMA_ID = 22,
		DELIVERY_WAIT_SECONDS = 23,
		NUM_ORDER_SLOTS = 24,
		ALLOW_SKIPPING = 25,
		SKIP_REFRESH_SECONDS = 26,
		SELL_ORDERS_WHOLESALE = 31,
		WHOLESALE_BONUS_XP_PERCENT = 32,
		CRATES_PER_ORDER = 33,
		CREATION_MINUTES_BUCKET_SETTINGS = 35,
		SCHEMA_ID_BUCKET_MAPPINGS = 36,
		SHOULD_USE_LAST_BUCKET_EXPRESSION = 37,
		IS_TIMED = 51,
		BULK_REWARD_LOOTTABLE_ID = 52,
		RESET_ACTIVE_TIME_ON_FIRST_SEEN = 53
	}

	/// <summary>
	/// Array members start out empty so that a board without them still has non-null arrays.
	/// </summary>
	public ProtoOrderboard()
	{
		defaultItemSources = new ProtoOrderItemSource[0];
		orderSchemaSources = new ProtoOrderSchemaSource[0];
		possibleRecipients = new ProtoOrderRecipient[0];
		scriptedOrderSequences = new ProtoScriptedOrder[0];
		creationMinutesBucketSettings = new string[0];
		schemaIdBucketMappings = new string[0];
	}
	
	// rewards are selected from these item sources if no orders are present in the orderboard
	[ProtoMember((int)Fields.DEFAULT_ITEM_SOURCES)]
	public ProtoOrderItemSource[]	defaultItemSources {get; set; }
	
	//rewards are selected from these schema sources if no orders are present in the orderboard
	[ProtoMember((int)Fields.ORDER_SCHEMA_SOURCES)]
	public ProtoOrderSchemaSource[]	orderSchemaSources {get; set; }
	
	// the bonus rewards that will be granted over an orders default reward values
	[ProtoMember((int)Fields.REWARD_MULTIPLIER)]
	public float rewardMultiplier {get; set; }
	
	//tuning variable for the maximum number of order tasks that can be active at the same time across all orderboards
	[ProtoMember((int)Fields.GLOBAL_MAX_NUM_TASKS)]
	public ProtoExpression globalMaxNumTasksExpression{get; set; }
	
	// if true repeats when made in the workshop benefit from the bonusmultiplier AND xp multiplier
	[ProtoMember((int)Fields.ALLOW_WORKSHOP_REPEATS)]
	public ProtoExpression allowWorkshopRepeatsExpression{get; set; }
	
	//tuning variable for the maximum number of workshop mini games that can gain bonus rewards per time interval
	[ProtoMember((int)Fields.GLOBAL_MAX_NUM_REPEATS)]
	public ProtoExpression globalMaxNumRepeatsExpression{get; set; }

	// the app state that should trigger repopulating the orderboard
	// if null or empty no reactivation trigger will take place
	[ProtoMember((int)Fields.REACTIVATION_TRIGGER_VAR)]
	public ProtoExpression reactivationTriggerExpression{get; set; }
	
	// if true this order board is available to the player
	[ProtoMember((int)Fields.IS_UNLOCKED_EXPRESSION)]
	public ProtoExpression isUnlockedExpression {get; set; }
	
	//the total time the orderboard should check for new coins before reseting the window timer
	[ProtoMember((int)Fields.ORDER_LOG_MAX_SECONDS)]
	public int orderLogMaxSeconds{get; set; }
	
	// the prefix string in all tuning variables used directly by the orderboard
	[ProtoMember((int)Fields.TUNING_PREFIX)]
	public string tuningsPrefix{get; set; }
	
	//while choosing from the reward sources, if there is an orderSequenceId it will be used to choose the next reward.
	//If the orderSequenceId is not unique to this orderboard, there may be unexpected results, but these should be limited
	//to sequences within the same world. Once the choices are exhausted the normal way of choosing rewards is used
	[ProtoMember((int)Fields.ORDER_SEQUENCE_ID)]
	public string orderSequenceId {get; set; }
	
	//a scripted sequence of orders that are used to seed the orderboard in place of the reward sources
	//once exhausted, reward sources are used instead.  If there is an orderSequenceId, it will be used to
	//choose choose rewards form the reward sources.
	[ProtoMember((int)Fields.SCRIPTED_ORDER_SEQUENCES)]
	public ProtoScriptedOrder[] scriptedOrderSequences {get; set; }
	
	//if not empty will be used to get the bonus rewards from before the normal reward schema is used
	[ProtoMember((int)Fields.SCRIPTED_REWARD_SCHEMA_ID)]
	public string scriptedRewardSchemaId { get; set; }
	
	// if true the reward schema will be chosen by index instead of by randomly
	[ProtoMember((int)Fields.CHOOSE_SCHEMA_BY_INDEX)]
	public bool chooseSchemaByIndex { get; set; }
	
	//pieces of the possible recipients to see if one is available for the current outpost level.
	[ProtoMember((int)Fields.POSSIBLE_RECIPIENTS)]
	public ProtoOrderRecipient[] possibleRecipients {get; set;}
	
	// the id of the reward schema to be used when the possible recipientss cannot be
	[ProtoMember((int)Fields.BACKUP_SCHEMA_ID)]
	public string backupSchemaId {get; set;}
	
	// the amount of time before a order will automatically be discarded after no recipent can be used
	[ProtoMember((int)Fields.DELIVERY_WAIT_SECONDS)]
	public float deliveryWaitSeconds {get; set; }

	// tuning variable used to describe the max number of slots in the orderboard
	[ProtoMember((int)Fields.NUM_ORDER_SLOTS)]
	public ProtoExpression numOrderSlotsExpression {get; set; }
	
	// tuning variable used to decide whether cities are allowed to be skipped, resetting the seed times of the cities to randomly new
	[ProtoMember((int)Fields.ALLOW_SKIPPING)]
	public ProtoExpression allowSkippingExpression { get; set; }
	
	// tuning variable used to decide how often orders that cannot be fulfilled can be skipped
	[ProtoMember((int)Fields.SKIP_REFRESH_SECONDS)]
	public ProtoExpression skipRefreshSecondsExpression {get; set;}
	
	// if true wholesale orders can be sold in the wholesale dialog for a bonus
	[ProtoMember((int)Fields.SELL_ORDERS_WHOLESALE)]
	public bool sellOrdersWholesale {get; set;}
	
	// if wholesale will be used this is an important multipliers for the bonus
	[ProtoMember((int)Fields.WHOLESALE_BONUS_XP_PERCENT)]
	public float successBonusXPRatio {get; set;}
	
	// the number of crates the random chooser tries to give bonus rewards from
	[ProtoMember((int)Fields.CRATES_PER_ORDER)]
	public int cratesPerOrder { get; set; }
	
	/// <summary>
	/// Left out of the spreadsheet column mapping, so these arrays are filled by other means.
	/// </summary>
	[SkipSpreadsheetColumnMapping]
	[ProtoMember((int)Fields.CREATION_MINUTES_BUCKET_SETTINGS)]
	public string[] creationMinutesBucketSettings {get; set;}
	
	[SkipSpreadsheetColumnMapping]
	[ProtoMember((int)Fields.SCHEMA_ID_BUCKET_MAPPINGS)]
	public string[] schemaIdBucketMappings {get; set;}
	
	[ProtoMember((int)Fields.SHOULD_USE_LAST_BUCKET_EXPRESSION)]
	public ProtoExpression shouldUseLastBucketExpression {get; set;}
	
	[ProtoMember((int)Fields.IS_TIMED)]
	public bool isTimed {get; set;}

	/// <summary>
	/// Validated by no reference attribute, unlike the loot ids in other types.
	/// </summary>
	[ProtoMember((int)Fields.BULK_REWARD_LOOTTABLE_ID)]
    public string bulkRewardLootTableId {get; set;}
	
	[ProtoMember((int)Fields.RESET_ACTIVE_TIME_ON_FIRST_SEEN)]
	public bool shouldResetActiveTimeOnFirstSeen {get; set;}
}
