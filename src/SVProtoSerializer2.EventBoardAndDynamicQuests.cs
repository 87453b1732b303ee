/*
 * Rebuilds event-board, game-of-chance, hirable-forager, dynamic-quest and experiment settings
 * objects from protobuf data held by a ProtoReader. Every reader follows the same loop: take field
 * headers until ReadFieldHeader returns 0, dispatch on the field number, fill the matching member,
 * and skip any number it does not know. Nested messages are framed with a StartSubItem/EndSubItem
 * pair, so the inner reader stops at the end of its own block. Repeated fields are gathered in a
 * do/while that keeps going while the next header carries the same number. Several readers also
 * treat one high field number as a nested block of the same type and read it into the object
 * already being built.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;



public partial class SVProtoSerializer2 : TypeModel
{
	/// <summary>
	/// Fills a weighted-list entry from fields 1 to 4 and returns it. When retval is passed in,
	/// fields present in the data overwrite it and absent fields keep their old values. A scalar
	/// field that appears twice ends up with the last value read.
	/// </summary>
	private static ProtoWeightedListOfProtoIds.Entry ReadProtoWeightedListOfProtoIds_Entry(ProtoReader reader, ProtoWeightedListOfProtoIds.Entry retval = null)
	{
		// Only a null argument creates a new object, so a caller can hand in an existing instance
		// to merge into.
		if(retval == null)
			retval = new ProtoWeightedListOfProtoIds.Entry();

		int fieldNumber;
		// ReadFieldHeader returns 0 at the end of the current message or sub-item, which ends the
		// loop. A positive value is the field number of the next field.
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
					retval.protoId = reader.ReadString();
					break;

				case 2:
					retval.weight = ReadFloat(reader);
					break;

				case 3:
					retval.maxCount = reader.ReadInt32();
					break;

				case 4:
					// The expression is a nested message. Opening a sub-item limits
					// ReadProtoExpression to that block's length, and EndSubItem must run
					// afterwards to return to the parent message's position.
					var subItemToken = ProtoReader.StartSubItem(reader);
					retval.customExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(subItemToken, reader);
					break;

				default:
					// An unknown field number is skipped, not rejected, so data carrying extra
					// fields still loads and the loop stays aligned on the next header.
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads the global game-of-chance settings: search ranges, special items keyed by string, and
	/// credit packages.
	/// </summary>
	private static ProtoGameOfChanceGlobalSettings ReadProtoGameOfChanceGlobalSettings(ProtoReader reader, ProtoGameOfChanceGlobalSettings retval = null)
	{
		if(retval == null)
			retval = new ProtoGameOfChanceGlobalSettings();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				// Field 251 holds a nested block of the same type. It is read recursively into
				// this same retval, so its fields land on the object being built, and any field
				// read later overwrites them.
				case 251:
					var subItemToken = ProtoReader.StartSubItem(reader);
					retval = ReadProtoGameOfChanceGlobalSettings(reader, retval);
					ProtoReader.EndSubItem(subItemToken, reader);
					break;

				case 1:
					// The list reader receives the reader directly, with no sub-item opened here,
					// so how the repeated entries are framed is left to that helper.
					retval.leaderboardSearchRanges = ReadList_ProtoGameOfChanceGlobalSettings_Range_(reader);
					break;

				case 2:
					// The dictionary helper likewise takes the reader at the field header. A
					// second occurrence of field 2 assigns a freshly returned dictionary in place
					// of the first.
					retval.specialItems = ReadDictionary_System_String_ProtoGameOfChanceGlobalSettings_SpecialItem_(reader);
					break;

				case 3:
					retval.creditPackages = ReadList_ProtoGameOfChanceGlobalSettings_CreditPackage_(reader);
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads a Range with min and max as floats. Nothing here checks that min is at most max, and a
	/// missing field keeps the value the new object starts with.
	/// </summary>
	private static ProtoGameOfChanceGlobalSettings.Range ReadProtoGameOfChanceGlobalSettings_Range(ProtoReader reader, ProtoGameOfChanceGlobalSettings.Range retval = null)
	{
		if(retval == null)
			retval = new ProtoGameOfChanceGlobalSettings.Range();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
					retval.min = ReadFloat(reader);
					break;

				case 2:
					retval.max = ReadFloat(reader);
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads a special item's minimum required amount and leaderboard value, both as 32-bit
	/// integers.
	/// </summary>
	private static ProtoGameOfChanceGlobalSettings.SpecialItem ReadProtoGameOfChanceGlobalSettings_SpecialItem(ProtoReader reader, ProtoGameOfChanceGlobalSettings.SpecialItem retval = null)
	{
		if(retval == null)
			retval = new ProtoGameOfChanceGlobalSettings.SpecialItem();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
					retval.minRequiredAmount = reader.ReadInt32();
					break;

				case 2:
					retval.leaderboardItemValue = reader.ReadInt32();
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads a credit package: a price map from string to int (field 1) and the credit amount
	/// granted (field 2).
	/// </summary>
	private static ProtoGameOfChanceGlobalSettings.CreditPackage ReadProtoGameOfChanceGlobalSettings_CreditPackage(ProtoReader reader, ProtoGameOfChanceGlobalSettings.CreditPackage retval = null)
	{
		if(retval == null)
			retval = new ProtoGameOfChanceGlobalSettings.CreditPackage();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
					// Only the dictionary helper decides how the map entries are read. This method
					// just stores whatever map it returns.
					retval.price = ReadDictionary_System_String_System_Int32_(reader);
					break;

				case 2:
					retval.creditAmount = reader.ReadInt32();
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads an event pool: a start timestamp expression, active seconds, an id and its pool items.
	/// Field 286 is a nested block of the same type, merged into this object.
	/// </summary>
	private static ProtoEventBoardEventPool ReadProtoEventBoardEventPool(ProtoReader reader, ProtoEventBoardEventPool retval = null)
	{
		if(retval == null)
			retval = new ProtoEventBoardEventPool();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 286:
					var subItemToken = ProtoReader.StartSubItem(reader);
					retval = ReadProtoEventBoardEventPool(reader, retval);
					ProtoReader.EndSubItem(subItemToken, reader);
					break;

				case 2:
					// The cases of one switch share a single variable scope, so each case that
					// opens a sub-item needs its own token name. Reusing subItemToken here would
					// not compile.
					var startTimestampToken = ProtoReader.StartSubItem(reader);
					retval.startTimestamp = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(startTimestampToken, reader);
					break;

				case 3:
					retval.secondsActive = reader.ReadInt32();
					break;

				case 4:
					retval.poolItemId = reader.ReadString();
					break;

				case 5:
					// A repeated message field shows up as one header per element. The first
					// element's header has already been read, so the loop reads it before testing
					// for more. Example: three consecutive field-5 entries mean one pass plus two
					// successful TryReadFieldHeader calls, giving an array of length 3.
					var poolItemsList = new List<ProtoEventBoardEventPoolItem>(0);
					// The number is captured before the loop because TryReadFieldHeader compares
					// the next header against it. It only consumes a header that matches, so a
					// differing field is left for the outer loop.
					int poolItemsFieldNumber = reader.FieldNumber;
					do {
						var entryToken = ProtoReader.StartSubItem(reader);
						poolItemsList.Add(ReadProtoEventBoardEventPoolItem(reader));
						ProtoReader.EndSubItem(entryToken, reader);
					} while(reader.TryReadFieldHeader(poolItemsFieldNumber));
					// Each run builds a new list, so a second, separate run of field 5 after other
					// fields replaces this array instead of extending it.
					retval.poolItems = poolItemsList.ToArray();
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads one pool item. Field numbers start at 2, so a field 1 in the data falls to the default
	/// branch and is skipped.
	/// </summary>
	private static ProtoEventBoardEventPoolItem ReadProtoEventBoardEventPoolItem(ProtoReader reader, ProtoEventBoardEventPoolItem retval = null)
	{
		if(retval == null)
			retval = new ProtoEventBoardEventPoolItem();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 2:
					retval.poolItemId = reader.ReadString();
					break;

				case 3:
					retval.template = reader.ReadString();
					break;

				case 4:
					retval.minLevel = reader.ReadInt32();
					break;

				case 5:
					retval.maxLevel = reader.ReadInt32();
					break;

				case 6:
					var subItemToken = ProtoReader.StartSubItem(reader);
					// The weight is an expression message rather than a number, so it is read
					// inside a sub-item like the other expressions.
					retval.weight = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(subItemToken, reader);
					break;

				case 7:
					retval.duration = reader.ReadInt32();
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads an event-board event: ids, type, localisation keys, icons, milestone data and quest
	/// sources. Fields 4, 5 and 7 have no case and are skipped.
	/// </summary>
	private static ProtoEventBoardEvent ReadProtoEventBoardEvent(ProtoReader reader, ProtoEventBoardEvent retval = null)
	{
		if(retval == null)
			retval = new ProtoEventBoardEvent();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				// Field 252 carries a nested block of this same type. Recursing with retval merges
				// its fields into the current object.
				case 252:
					var subItemToken = ProtoReader.StartSubItem(reader);
					retval = ReadProtoEventBoardEvent(reader, retval);
					ProtoReader.EndSubItem(subItemToken, reader);
					break;

				case 2:
					retval.eventID = reader.ReadString();
					break;

				case 3:
					// The type goes through a separate enum reader and is not a sub-item, so it is
					// read straight from the field.
					retval.type = ReadEventBoardType(reader);
					break;

				case 6:
					retval.sessionBoostId = reader.ReadString();
					break;

				case 8:
					// Each milestone is an expression message, so every element opens and closes
					// its own sub-item inside the repeat loop.
					var milestonesList = new List<ProtoExpression>(0);
					int milestonesFieldNumber = reader.FieldNumber;
					do {
						var entryToken = ProtoReader.StartSubItem(reader);
						milestonesList.Add(ReadProtoExpression(reader));
						ProtoReader.EndSubItem(entryToken, reader);
					} while(reader.TryReadFieldHeader(milestonesFieldNumber));
					retval.milestones = milestonesList.ToArray();
					break;

				case 9:
					// Strings are read whole by ReadString, so repeated string fields need no
					// sub-item. The loop only collects consecutive same-numbered headers.
					var milestoneLootTablesList = new List<string>(0);
					int milestoneLootTablesFieldNumber = reader.FieldNumber;
					do {
						milestoneLootTablesList.Add(reader.ReadString());
					} while(reader.TryReadFieldHeader(milestoneLootTablesFieldNumber));
					// The milestone arrays in fields 8 to 11 are each read on their own. Nothing
					// in this method checks that their lengths agree.
					retval.milestoneLootTables = milestoneLootTablesList.ToArray();
					break;

				case 10:
					var milestoneIncompleteIconsList = new List<string>(0);
					int milestoneIncompleteIconsFieldNumber = reader.FieldNumber;
					do {
						milestoneIncompleteIconsList.Add(reader.ReadString());
					} while(reader.TryReadFieldHeader(milestoneIncompleteIconsFieldNumber));
					retval.milestoneIncompleteIcons = milestoneIncompleteIconsList.ToArray();
					break;

				case 11:
					var milestoneIncompleteRewardIdList = new List<string>(0);
					int milestoneIncompleteRewardIdFieldNumber = reader.FieldNumber;
					do {
						milestoneIncompleteRewardIdList.Add(reader.ReadString());
					} while(reader.TryReadFieldHeader(milestoneIncompleteRewardIdFieldNumber));
					retval.milestoneIncompleteRewardId = milestoneIncompleteRewardIdList.ToArray();
					break;

				case 12:
					retval.descriptionTitleKey = reader.ReadString();
					break;

				case 13:
					retval.descriptionKey = reader.ReadString();
					break;

				case 14:
					retval.icon = reader.ReadString();
					break;

				case 15:
					retval.bonusIcon = reader.ReadString();
					break;

				case 16:
					retval.bonusQuantityKey = reader.ReadString();
					break;

				case 17:
					retval.bonusDescriptionKey = reader.ReadString();
					break;

				case 18:
					var questsList = new List<ProtoEventBoardEventQuestSource>(0);
					int questsFieldNumber = reader.FieldNumber;
					do {
						var entryToken = ProtoReader.StartSubItem(reader);
						// Each quest source is read by the method below, inside its own sub-item.
						questsList.Add(ReadProtoEventBoardEventQuestSource(reader));
						ProtoReader.EndSubItem(entryToken, reader);
					} while(reader.TryReadFieldHeader(questsFieldNumber));
					retval.quests = questsList.ToArray();
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads a quest source entry: event name, quest id and a level window from min to max. Field 1
	/// is not handled and is skipped.
	/// </summary>
	private static ProtoEventBoardEventQuestSource ReadProtoEventBoardEventQuestSource(ProtoReader reader, ProtoEventBoardEventQuestSource retval = null)
	{
		if(retval == null)
			retval = new ProtoEventBoardEventQuestSource();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 2:
					retval.eventName = reader.ReadString();
					break;

				case 3:
					retval.questId = reader.ReadString();
					break;

				case 4:
					retval.minLevel = reader.ReadInt32();
					break;

				case 5:
					retval.maxLevel = reader.ReadInt32();
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads hirable-forager settings: game-setting keys, durations and discounts as integers, a
	/// level lock, blacklisted parts, many text keys and loot option ranges. Field 255 is a nested
	/// block of the same type, merged in.
	/// </summary>
	private static ProtoHirableForager ReadProtoHirableForager(ProtoReader reader, ProtoHirableForager retval = null)
	{
		if(retval == null)
			retval = new ProtoHirableForager();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				// As in the other readers, the recursive call receives retval, and its result is
				// assigned back so the same instance continues to be filled.
				case 255:
					var subItemToken = ProtoReader.StartSubItem(reader);
					retval = ReadProtoHirableForager(reader, retval);
					ProtoReader.EndSubItem(subItemToken, reader);
					break;

				case 2:
					retval.hireOptionsGameSettingsKey = reader.ReadString();
					break;

				case 3:
					retval.trialDurationsGameSettingsKey = reader.ReadString();
					break;

				case 4:
					retval.rehireDiscountGameSettingsKey = reader.ReadString();
					break;

				case 5:
					retval.cooldownDuration = reader.ReadInt32();
					break;

				case 6:
					// The value is stored as an int exactly as read. Any scaling of this
					// percentage is up to the code that uses it.
					retval.lootPriceDiscountPct = reader.ReadInt32();
					break;

				case 7:
					retval.cooldown = reader.ReadInt32();
					break;

				case 8:
					retval.rehireDiscountDuration = reader.ReadInt32();
					break;

				case 9:
					retval.levelLock = reader.ReadInt32();
					break;

				case 10:
					var blacklistedPartsList = new List<string>(0);
					int blacklistedPartsFieldNumber = reader.FieldNumber;
					do {
						blacklistedPartsList.Add(reader.ReadString());
					} while(reader.TryReadFieldHeader(blacklistedPartsFieldNumber));
					retval.blacklistedParts = blacklistedPartsList.ToArray();
					break;

				case 11:
					retval.levelLockedTitleKey = reader.ReadString();
					break;

				case 12:
					retval.levelLockedDescriptionKey = reader.ReadString();
					break;

				case 13:
					// This enum is read by a dedicated helper straight from the field, without
					// sub-item framing.
					retval.levelLockedIconType = ReadGenericLockedPanel_IconType(reader);
					break;

				case 14:
					retval.hireNoneDescriptionKey = reader.ReadString();
					break;

				case 15:
					retval.trialHireDescriptionKey = reader.ReadString();
					break;

				case 16:
					retval.hireDescriptionKey = reader.ReadString();
					break;

				case 17:
					retval.rehireDiscountDescriptionKey = reader.ReadString();
					break;

				case 18:
					retval.searchDescriptionKey = reader.ReadString();
					break;

				case 19:
					retval.searchCompleteDescriptionKey = reader.ReadString();
					break;

				case 20:
					retval.cooldownDescriptionKey = reader.ReadString();
					break;

				case 21:
					retval.cooldownDoneLocalNotifKey = reader.ReadString();
					break;

				case 22:
					// Each loot option is a Range<int> message, so every element is framed as its
					// own sub-item before ReadRange_System_Int32_ parses it.
					var lootOptionsList = new List<Range<int>>(0);
					int lootOptionsFieldNumber = reader.FieldNumber;
					do {
						var entryToken = ProtoReader.StartSubItem(reader);
						lootOptionsList.Add(ReadRange_System_Int32_(reader));
						ProtoReader.EndSubItem(entryToken, reader);
					} while(reader.TryReadFieldHeader(lootOptionsFieldNumber));
					retval.lootOptions = lootOptionsList.ToArray();
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads a dynamic quest series: quest definitions, timing and priority values, setting ids,
	/// several expressions, task category lists, streak flag names, notification keys and a nested
	/// quantity config. Field 256 is a same-type nested block, merged in. Field 12 has no case and
	/// is skipped.
	/// </summary>
	private static ProtoDynamicQuestSeries ReadProtoDynamicQuestSeries(ProtoReader reader, ProtoDynamicQuestSeries retval = null)
	{
		if(retval == null)
			retval = new ProtoDynamicQuestSeries();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 256:
					var subItemToken = ProtoReader.StartSubItem(reader);
					retval = ReadProtoDynamicQuestSeries(reader, retval);
					ProtoReader.EndSubItem(subItemToken, reader);
					break;

				case 2:
					var questDefinitionsList = new List<ProtoDynamicQuest>(0);
					int questDefinitionsFieldNumber = reader.FieldNumber;
					do {
						var entryToken = ProtoReader.StartSubItem(reader);
						// Each quest definition is parsed by ReadProtoDynamicQuest within its own
						// sub-item.
						questDefinitionsList.Add(ReadProtoDynamicQuest(reader));
						ProtoReader.EndSubItem(entryToken, reader);
					} while(reader.TryReadFieldHeader(questDefinitionsFieldNumber));
					retval.questDefinitions = questDefinitionsList.ToArray();
					break;

				case 3:
					retval.activeSeconds = reader.ReadInt32();
					break;

				case 4:
					retval.questLogPriority = reader.ReadInt32();
					break;

				case 5:
					retval.questHistoryFilterSettingId = reader.ReadString();
					break;

				case 6:
					retval.questTaskHistoryFilterSettingId = reader.ReadString();
					break;

				case 7:
					retval.recentContentLevelRangeSettingId = reader.ReadString();
					break;

				case 8:
					var requirementExpressionToken = ProtoReader.StartSubItem(reader);
					retval.requirementExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(requirementExpressionToken, reader);
					break;

				case 9:
					var maxNumQuestsExpressionToken = ProtoReader.StartSubItem(reader);
					retval.maxNumQuestsExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(maxNumQuestsExpressionToken, reader);
					break;

				case 10:
					// Category names are plain strings collected from consecutive field-10
					// headers.
					var guaranteeAtLeastOneTaskFromTheseCategoriesList = new List<string>(0);
					int guaranteeAtLeastOneTaskFromTheseCategoriesFieldNumber = reader.FieldNumber;
					do {
						guaranteeAtLeastOneTaskFromTheseCategoriesList.Add(reader.ReadString());
					} while(reader.TryReadFieldHeader(guaranteeAtLeastOneTaskFromTheseCategoriesFieldNumber));
					retval.guaranteeAtLeastOneTaskFromTheseCategories = guaranteeAtLeastOneTaskFromTheseCategoriesList.ToArray();
					break;

				case 11:
					var specificTaskSourcesList = new List<ProtoDynamicQuestTaskSource>(0);
					int specificTaskSourcesFieldNumber = reader.FieldNumber;
					do {
						var entryToken = ProtoReader.StartSubItem(reader);
						// Task sources pair a task id with an integer weight. Each one is read as
						// a framed sub-message.
						specificTaskSourcesList.Add(ReadProtoDynamicQuestTaskSource(reader));
						ProtoReader.EndSubItem(entryToken, reader);
					} while(reader.TryReadFieldHeader(specificTaskSourcesFieldNumber));
					retval.specificTaskSources = specificTaskSourcesList.ToArray();
					break;

				case 13:
					retval.longestWinStreakFlagName = reader.ReadString();
					break;

				case 14:
					retval.winStreakFlagName = reader.ReadString();
					break;

				case 15:
					retval.loseStreakFlagName = reader.ReadString();
					break;

				case 16:
					retval.dynamicTuningPrefix = reader.ReadString();
					break;

				case 17:
					retval.notifLocKey = reader.ReadString();
					break;

				case 18:
					var maxTimeSecondsExpressionToken = ProtoReader.StartSubItem(reader);
					retval.maxTimeSecondsExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(maxTimeSecondsExpressionToken, reader);
					break;

				case 19:
					var targetNumSessionsExpressionToken = ProtoReader.StartSubItem(reader);
					retval.targetNumSessionsExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(targetNumSessionsExpressionToken, reader);
					break;

				case 20:
					// Booleans come through ReadBoolean. If the field is absent, the object keeps
					// its initial value.
					retval.useAllTasks = reader.ReadBoolean();
					break;

				case 21:
					retval.defaultTaskWeight = reader.ReadInt32();
					break;

				case 22:
					var excludeCategoriesList = new List<string>(0);
					int excludeCategoriesFieldNumber = reader.FieldNumber;
					do {
						excludeCategoriesList.Add(reader.ReadString());
					} while(reader.TryReadFieldHeader(excludeCategoriesFieldNumber));
					retval.excludeCategories = excludeCategoriesList.ToArray();
					break;

				case 23:
					retval.almostDoneNotifLocKey = reader.ReadString();
					break;

				case 24:
					retval.almostDoneNotifSeconds = reader.ReadInt32();
					break;

				case 25:
					// The quantity config is a nested message, so ReadProtoDQQuantityConfig runs
					// bounded by its own sub-item.
					var dqTaskQuantityConfigToken = ProtoReader.StartSubItem(reader);
					retval.dqTaskQuantityConfig = ReadProtoDQQuantityConfig(reader);
					ProtoReader.EndSubItem(dqTaskQuantityConfigToken, reader);
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads the quantity config: one cap expression in a sub-item and five float values for the
	/// ruin chances and seconds. All floats go through ReadFloat.
	/// </summary>
	private static ProtoDQQuantityConfig ReadProtoDQQuantityConfig(ProtoReader reader, ProtoDQQuantityConfig retval = null)
	{
		if(retval == null)
			retval = new ProtoDQQuantityConfig();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
					var subItemToken = ProtoReader.StartSubItem(reader);
					retval.cropTaskCapExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(subItemToken, reader);
					break;

				case 2:
					retval.baseRuinAddChance = ReadFloat(reader);
					break;

				case 3:
					retval.lowRuinAddChance = ReadFloat(reader);
					break;

				case 4:
					retval.highRuinAddChance = ReadFloat(reader);
					break;

				case 5:
					retval.lowRuinAddSeconds = ReadFloat(reader);
					break;

				case 6:
					retval.highRuinAddSeconds = ReadFloat(reader);
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads one quest definition: ids, a filter expression, reward settings, four filters, dialog
	/// and animation names, and flags.
	/// </summary>
	private static ProtoDynamicQuest ReadProtoDynamicQuest(ProtoReader reader, ProtoDynamicQuest retval = null)
	{
		if(retval == null)
			retval = new ProtoDynamicQuest();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
					retval.questId = reader.ReadString();
					break;

				case 2:
					retval.giverName = reader.ReadString();
					break;

				case 3:
					var subItemToken = ProtoReader.StartSubItem(reader);
					retval.filterExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(subItemToken, reader);
					break;

				case 4:
					retval.rewardLootTableId = reader.ReadString();
					break;

				case 5:
					retval.mustMatchAll = reader.ReadBoolean();
					break;

				case 6:
					// The type, param, category and id filters in fields 6 to 9 share the same
					// message shape and reader. Each needs its own sub-item and token variable.
					var typeFilterToken = ProtoReader.StartSubItem(reader);
					retval.typeFilter = ReadProtoDynamicQuestFilter(reader);
					ProtoReader.EndSubItem(typeFilterToken, reader);
					break;

				case 7:
					var paramFilterToken = ProtoReader.StartSubItem(reader);
					retval.paramFilter = ReadProtoDynamicQuestFilter(reader);
					ProtoReader.EndSubItem(paramFilterToken, reader);
					break;

				case 8:
					var categoryFilterToken = ProtoReader.StartSubItem(reader);
					retval.categoryFilter = ReadProtoDynamicQuestFilter(reader);
					ProtoReader.EndSubItem(categoryFilterToken, reader);
					break;

				case 9:
					var idFilterToken = ProtoReader.StartSubItem(reader);
					retval.idFilter = ReadProtoDynamicQuestFilter(reader);
					ProtoReader.EndSubItem(idFilterToken, reader);
					break;

				case 10:
					retval.rewardIconOverride = reader.ReadString();
					break;

				case 11:
					retval.rewardTextOverride = reader.ReadString();
					break;

				case 12:
					retval.progressDialog = reader.ReadString();
					break;

				case 13:
					retval.completeDialog = reader.ReadString();
					break;

				case 14:
					retval.giverProgressAnimation = reader.ReadString();
					break;

				case 15:
					retval.giverCompletionAnimation = reader.ReadString();
					break;

				case 16:
					retval.rewardIsLootTable = reader.ReadBoolean();
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads a filter: an enum filter type, a list of string params and a list of integer
	/// frequencies.
	/// </summary>
	private static ProtoDynamicQuestFilter ReadProtoDynamicQuestFilter(ProtoReader reader, ProtoDynamicQuestFilter retval = null)
	{
		if(retval == null)
			retval = new ProtoDynamicQuestFilter();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
					retval.filterType = ReadQuestFictionFilterType(reader);
					break;

				case 2:
					// Params and frequencies are collected as two separate arrays. Nothing here
					// checks that they line up element for element.
					var filterParamsList = new List<string>(0);
					int filterParamsFieldNumber = reader.FieldNumber;
					do {
						filterParamsList.Add(reader.ReadString());
					} while(reader.TryReadFieldHeader(filterParamsFieldNumber));
					retval.filterParams = filterParamsList.ToArray();
					break;

				case 3:
					var paramFrequenciesList = new List<int>(0);
					int paramFrequenciesFieldNumber = reader.FieldNumber;
					do {
						// Integers are read one per header inside the repeat loop, the same way as
						// the string lists.
						paramFrequenciesList.Add(reader.ReadInt32());
					} while(reader.TryReadFieldHeader(paramFrequenciesFieldNumber));
					retval.paramFrequencies = paramFrequenciesList.ToArray();
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads a task source: a task id and an integer weight.
	/// </summary>
	private static ProtoDynamicQuestTaskSource ReadProtoDynamicQuestTaskSource(ProtoReader reader, ProtoDynamicQuestTaskSource retval = null)
	{
		if(retval == null)
			retval = new ProtoDynamicQuestTaskSource();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
					retval.taskId = reader.ReadString();
					break;

				case 2:
					retval.weight = reader.ReadInt32();
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads a dynamic quest task definition: categories, type and subtype, parameter choice
	/// settings, possible params, localisation data, a set of expressions for amounts, prices,
	/// rewards and time, xor lists and a filter expression. Field 257 is a same-type nested block,
	/// merged in.
	/// </summary>
	private static ProtoDynamicQuestTask ReadProtoDynamicQuestTask(ProtoReader reader, ProtoDynamicQuestTask retval = null)
	{
		if(retval == null)
			retval = new ProtoDynamicQuestTask();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 257:
					var subItemToken = ProtoReader.StartSubItem(reader);
					retval = ReadProtoDynamicQuestTask(reader, retval);
					ProtoReader.EndSubItem(subItemToken, reader);
					break;

				case 2:
					var categoriesList = new List<string>(0);
					int categoriesFieldNumber = reader.FieldNumber;
					do {
						categoriesList.Add(reader.ReadString());
					} while(reader.TryReadFieldHeader(categoriesFieldNumber));
					retval.categories = categoriesList.ToArray();
					break;

				case 3:
					retval.type = ReadQuestTaskType(reader);
					break;

				case 4:
					retval.subType = reader.ReadString();
					break;

				case 5:
					retval.genericIcon = reader.ReadString();
					break;

				case 6:
					// The parameter choice target and type each use their own enum reader, applied
					// directly to the field.
					retval.paramChoiceTarget = ReadParamChoiceTarget(reader);
					break;

				case 7:
					retval.paramChoiceType = ReadParamChoiceType(reader);
					break;

				case 8:
					retval.param = reader.ReadString();
					break;

				case 9:
					retval.param2 = reader.ReadString();
					break;

				case 10:
					var possibleParamsList = new List<ProtoDynamicQuestTaskParam>(0);
					int possibleParamsFieldNumber = reader.FieldNumber;
					do {
						var entryToken = ProtoReader.StartSubItem(reader);
						// Each possible param is a message with its own expressions, so it is read
						// inside a sub-item by ReadProtoDynamicQuestTaskParam.
						possibleParamsList.Add(ReadProtoDynamicQuestTaskParam(reader));
						ProtoReader.EndSubItem(entryToken, reader);
					} while(reader.TryReadFieldHeader(possibleParamsFieldNumber));
					retval.possibleParams = possibleParamsList.ToArray();
					break;

				case 11:
					retval.locKey = reader.ReadString();
					break;

				case 12:
					// Fields 12 and 13 both use ReadParamLocClass and go to separate members.
					retval.paramLocClass = ReadParamLocClass(reader);
					break;

				case 13:
					retval.param2LocClass = ReadParamLocClass(reader);
					break;

				case 14:
					// Fields 14 to 20 are each a single expression message. Each one is framed by
					// its own sub-item so that ReadProtoExpression cannot read past its block.
					var amountBaseExpressionToken = ProtoReader.StartSubItem(reader);
					retval.amountBaseExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(amountBaseExpressionToken, reader);
					break;

				case 15:
					var hardSkipPriceToken = ProtoReader.StartSubItem(reader);
					retval.hardSkipPrice = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(hardSkipPriceToken, reader);
					break;

				case 16:
					var softSkipPriceToken = ProtoReader.StartSubItem(reader);
					retval.softSkipPrice = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(softSkipPriceToken, reader);
					break;

				case 17:
					var rewardValueMultiplierToken = ProtoReader.StartSubItem(reader);
					retval.rewardValueMultiplier = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(rewardValueMultiplierToken, reader);
					break;

				case 18:
					var timePerUnitExpressionToken = ProtoReader.StartSubItem(reader);
					retval.timePerUnitExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(timePerUnitExpressionToken, reader);
					break;

				case 19:
					var amountMultiplierExpressionToken = ProtoReader.StartSubItem(reader);
					retval.amountMultiplierExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(amountMultiplierExpressionToken, reader);
					break;

				case 20:
					var amountCapExpressionToken = ProtoReader.StartSubItem(reader);
					retval.amountCapExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(amountCapExpressionToken, reader);
					break;

				case 21:
					// The xor lists in fields 21 and 22 are plain string arrays, built the same
					// way as the categories list.
					var xorCategoriesList = new List<string>(0);
					int xorCategoriesFieldNumber = reader.FieldNumber;
					do {
						xorCategoriesList.Add(reader.ReadString());
					} while(reader.TryReadFieldHeader(xorCategoriesFieldNumber));
					retval.xorCategories = xorCategoriesList.ToArray();
					break;

				case 22:
					var xorTaskIdsList = new List<string>(0);
					int xorTaskIdsFieldNumber = reader.FieldNumber;
					do {
						xorTaskIdsList.Add(reader.ReadString());
					} while(reader.TryReadFieldHeader(xorTaskIdsFieldNumber));
					retval.xorTaskIds = xorTaskIdsList.ToArray();
					break;

				case 23:
					var filterExpressionToken = ProtoReader.StartSubItem(reader);
					retval.filterExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(filterExpressionToken, reader);
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads a task param: a param string plus a filter expression and a weight expression, each
	/// inside its own sub-item.
	/// </summary>
	private static ProtoDynamicQuestTaskParam ReadProtoDynamicQuestTaskParam(ProtoReader reader, ProtoDynamicQuestTaskParam retval = null)
	{
		if(retval == null)
			retval = new ProtoDynamicQuestTaskParam();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
					retval.param = reader.ReadString();
					break;

				case 2:
					var subItemToken = ProtoReader.StartSubItem(reader);
					retval.filterExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(subItemToken, reader);
					break;

				case 3:
					var weightExpressionToken = ProtoReader.StartSubItem(reader);
					retval.weightExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(weightExpressionToken, reader);
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}



	/// <summary>
	/// Reads an experiment entry: default value, variants and variables as single strings, a list
	/// of value validators and a guild flag. Field 131 is a same-type nested block, merged into
	/// this object.
	/// </summary>
	private static ProtoEosExperiment ReadProtoEosExperiment(ProtoReader reader, ProtoEosExperiment retval = null)
	{
		if(retval == null)
			retval = new ProtoEosExperiment();

		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 131:
					var subItemToken = ProtoReader.StartSubItem(reader);
					retval = ReadProtoEosExperiment(reader, retval);
					ProtoReader.EndSubItem(subItemToken, reader);
					break;

				case 2:
					retval.defaultValue = reader.ReadString();
					break;

				case 3:
					// Variants and variables are kept as raw strings. No parsing of their contents
					// happens in this reader.
					retval.variants = reader.ReadString();
					break;

				case 4:
					retval.variables = reader.ReadString();
					break;

				case 5:
					var validatorsList = new List<ProtoEosExperiment.ValueValidator>(0);
					int validatorsFieldNumber = reader.FieldNumber;
					do {
						var entryToken = ProtoReader.StartSubItem(reader);
						// Each validator is a nested message read by
						// ReadProtoEosExperiment_ValueValidator within its own sub-item.
						validatorsList.Add(ReadProtoEosExperiment_ValueValidator(reader));
						ProtoReader.EndSubItem(entryToken, reader);
					} while(reader.TryReadFieldHeader(validatorsFieldNumber));
					retval.validators = validatorsList.ToArray();
					break;

				case 6:
					retval.isGuild = reader.ReadBoolean();
					break;

				default:
					reader.SkipField();
					break;
			}
		}

		return retval;
	}

}
