/*
 * Turns protobuf wire data into config objects for merchant sources and stack-size tables, land
 * expansions, obstacles and their clearing parts, mastery levels, ruins, seafaring offers and
 * workshops. Each static reader loops over field headers and assigns a value by field number. Each
 * reader takes an optional existing instance and fills it in place. That is what lets a wrapper
 * field (220, 207, 208, 209, 213 or 210) re-enter the same reader, and lets field 1001 pass the
 * same object to ReadProtoMarketItem, so layered messages end up in one object. Every nested
 * message and list entry is bracketed by ProtoReader.StartSubItem and EndSubItem on the same
 * reader, and every unknown field number is skipped rather than rejected.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

public partial class SVProtoSerializer2 : TypeModel {
	/// <summary>
	/// Reads one merchant source until ReadFieldHeader returns 0, which happens at the end of the
	/// enclosing sub-item or of the stream. With retval null a fresh instance is created. With an
	/// instance passed in, only the fields present on the wire are overwritten and the rest keep
	/// their values. If the same field number appears twice, the later value replaces the earlier
	/// one.
	/// </summary>
	static ProtoMerchantSource ReadProtoMerchantSource(global::ProtoBuf.ProtoReader reader, ProtoMerchantSource retval = default(ProtoMerchantSource)) {
		// create the instance if needed
		if (retval == null) retval = new ProtoMerchantSource();
		int field;
		// ReadFieldHeader moves past the header and returns its field number. Every branch must
		// then consume that field's payload, by reading it or skipping it. Otherwise the next
		// header would be read from the middle of a value and every later field would be misread.
		while ((field = reader.ReadFieldHeader()) > 0) switch (field) {
		case 1: 
			retval.merchantId = reader.ReadString();
			break;
		case 2: 
			retval.itemId = reader.ReadString();
			break;
		case 3: 
			retval.chance = reader.ReadInt32() ;
			break;
		case 4: 
			retval.maxSlots = reader.ReadInt32() ;
			break;
		case 5: 
			retval.pikeSpecialChance = reader.ReadInt32() ;
			break;
		case 6: 
			retval.points = reader.ReadInt32() ;
			break;
		case 7: 
			retval.minPoints = reader.ReadInt32() ;
			break;
		case 8: 
			retval.pointMultiplier = reader.ReadInt32() ;
			break;
		case 9: 
			retval.maxPoints = reader.ReadInt32() ;
			break;
		case 10: 
			retval.isJackpot = reader.ReadBoolean() ;
			break;
		case 11: 
			// Field 11 is a length-delimited expression. StartSubItem limits the reader to that
			// length, so ReadProtoExpression's own header loop returns 0 at the boundary, and
			// EndSubItem then returns the reader to this message. Without either call, the inner
			// reader would run on into this message's later fields.
			var customRequirementToken = ProtoReader.StartSubItem(reader);
			retval.customRequirement = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(customRequirementToken, reader);
			break;
		default:
			// Any number without a case, including one written by newer data, is consumed whole by
			// SkipField, so the loop stays aligned on the next header.
			reader.SkipField();
			break;
		}
		return retval;
	}
	/// <summary>
	/// Reads a stack-size table. minSizeInc and maxSizeInc go through ReadFloat, merchantType is a
	/// string, and the remaining values are 32-bit integers. Like the other readers, it merges into
	/// a supplied instance or creates one when retval is null.
	/// </summary>
	static ProtoMerchantStackSizeCalculationTable ReadProtoMerchantStackSizeCalculationTable(global::ProtoBuf.ProtoReader reader, ProtoMerchantStackSizeCalculationTable retval = default(ProtoMerchantStackSizeCalculationTable)) {
		// create the instance if needed
		if (retval == null) retval = new ProtoMerchantStackSizeCalculationTable();
		int field;
		while ((field = reader.ReadFieldHeader()) > 0) switch (field) {
		// Field 220 wraps more of this same table. The nested call receives retval, fills it
		// within the sub-item bounds and returns the same object. Fields written at either level
		// therefore merge into one instance. Example: outer field 2 = 3, then 220 containing 7 =
		// 10, gives difficulty 3 and startMaxSize 10 on one object.
		case 220: 
			var merchantStackSizeCalculationTableToken = ProtoReader.StartSubItem(reader);
			retval = (ProtoMerchantStackSizeCalculationTable)ReadProtoMerchantStackSizeCalculationTable(reader, retval);
			ProtoReader.EndSubItem(merchantStackSizeCalculationTableToken, reader);
			break;
		case 2: 
			retval.difficulty = reader.ReadInt32() ;
			break;
		case 3: 
			retval.startMinSize = reader.ReadInt32() ;
			break;
		case 4: 
			retval.levelToMaxInc = reader.ReadInt32() ;
			break;
		case 5: 
			retval.levelToMinInc = reader.ReadInt32() ;
			break;
		case 6: 
			retval.minSizeInc = ReadFloat(reader);
			break;
		case 7: 
			retval.startMaxSize = reader.ReadInt32() ;
			break;
		case 8: 
			retval.maxSizeInc = ReadFloat(reader);
			break;
		case 9: 
			retval.merchantType = reader.ReadString();
			break;
		case 10: 
			retval.max = reader.ReadInt32() ;
			break;
		default:
			reader.SkipField();
			break;
		}
		return retval;
	}
	/// <summary>
	/// Reads a land expansion: mostly strings and 32-bit counts, plus the flags waterExpansion and
	/// enforceAdjacency. The handled field numbers are sparse, so absent numbers such as 1, 2, 4 or
	/// 15 fall through to SkipField instead of failing.
	/// </summary>
	static ProtoLandExpansion ReadProtoLandExpansion(global::ProtoBuf.ProtoReader reader, ProtoLandExpansion retval = default(ProtoLandExpansion)) {
		// create the instance if needed
		if (retval == null) retval = new ProtoLandExpansion();
		int field;
		while ((field = reader.ReadFieldHeader()) > 0) switch (field) {
		// As with the other wrapper fields, 207 re-enters this reader with the current instance. A
		// value inside the sub-item overwrites one read earlier at the outer level, and a later
		// outer value overwrites it again, so wire order decides which value is kept.
		case 207: 
			var landExpansionToken = ProtoReader.StartSubItem(reader);
			retval = (ProtoLandExpansion)ReadProtoLandExpansion(reader, retval);
			ProtoReader.EndSubItem(landExpansionToken, reader);
			break;
		case 3: 
			retval.hero = reader.ReadString();
			break;
		case 8: 
			retval.unlockLevel = reader.ReadInt32() ;
			break;
		case 10: 
			retval.unlockCoins = reader.ReadInt32() ;
			break;
		case 12: 
			retval.lootTableId = reader.ReadString();
			break;
		case 13: 
			retval.buildItem = reader.ReadString();
			break;
		case 14: 
			retval.buildAmount = reader.ReadInt32() ;
			break;
		case 16: 
			retval.dc_plotContains = reader.ReadString();
			break;
		case 17: 
			retval.minUnlockLevelBuyThrough = reader.ReadInt32() ;
			break;
		case 18: 
			retval.customPurchaseText = reader.ReadString();
			break;
		case 19: 
			retval.customErrorText = reader.ReadString();
			break;
		case 20: 
			retval.customIcon = reader.ReadString();
			break;
		case 21: 
			retval.waterExpansion = reader.ReadBoolean() ;
			break;
		case 22: 
			retval.debrisPrefab = reader.ReadString();
			break;
		case 23: 
			retval.aSymPartRareAmount = reader.ReadInt32() ;
			break;
		case 24: 
			retval.aSymPartUncommonAmount = reader.ReadInt32() ;
			break;
		case 25: 
			retval.aSymPartCommonAmount = reader.ReadInt32() ;
			break;
		case 26: 
			retval.enforceAdjacency = reader.ReadBoolean() ;
			break;
		default:
			reader.SkipField();
			break;
		}
		return retval;
	}
	/// <summary>
	/// Reads an obstacle from three kinds of fields: its own fields (5 to 26), the market fields
	/// from 102 to 131 read directly here, and two nested paths into the same object. Field 208
	/// re-enters this reader and field 1001 hands the object to ReadProtoMarketItem. Because every
	/// path writes into one instance, the order on the wire decides which value wins when a
	/// property arrives both at the top level and nested.
	/// </summary>
	static ProtoObstacles ReadProtoObstacles(global::ProtoBuf.ProtoReader reader, ProtoObstacles retval = default(ProtoObstacles)) {
		// create the instance if needed
		if (retval == null) retval = new ProtoObstacles();
		int field;
		while ((field = reader.ReadFieldHeader()) > 0) switch (field) {
		case 208: 
			var obstaclesToken = ProtoReader.StartSubItem(reader);
			retval = (ProtoObstacles)ReadProtoObstacles(reader, retval);
			ProtoReader.EndSubItem(obstaclesToken, reader);
			break;
		case 1001: 
			// The partly filled obstacle goes to ReadProtoMarketItem inside the sub-item bounds.
			// The returned value is cast back to ProtoObstacles and becomes retval for the fields
			// that follow.
			var marketItemToken = ProtoReader.StartSubItem(reader);
			retval = (ProtoObstacles)ReadProtoMarketItem(reader, retval);
			ProtoReader.EndSubItem(marketItemToken, reader);
			break;
		case 5: 
			retval.removeDurationSeconds = ReadFloat(reader);
			break;
		case 6: 
			retval.finalLootTableId = reader.ReadString();
			break;
		case 7: 
			retval.prefab = reader.ReadString();
			break;
		case 8: 
			retval.allowKeyBuyout = reader.ReadBoolean() ;
			break;
		case 9: 
			// Field 9 is repeated, and each entry is its own sub-message written under consecutive
			// headers with the same number. The outer loop has already consumed the first header,
			// so the do-while reads one entry before it checks. Example: headers 9, 9, 9, 10
			// produce a three-element array. TryReadFieldHeader does not consume the 10, which the
			// outer ReadFieldHeader then picks up.
			var clearingPartsList = new List<ProtoObstacleClearingPart>(0);
			var clearingPartsFieldNumber = reader.FieldNumber;
			do {
				var entryToken = ProtoReader.StartSubItem(reader);
				// No instance is passed, so each entry is a fresh ProtoObstacleClearingPart rather
				// than a merge into an earlier one.
				clearingPartsList.Add(ReadProtoObstacleClearingPart(reader));
				ProtoReader.EndSubItem(entryToken, reader);
			} while (reader.TryReadFieldHeader(clearingPartsFieldNumber));
			// ToArray replaces clearingParts outright. If a second, separate run of field 9
			// appears later, it builds a new list whose array replaces the first instead of being
			// appended to it.
			retval.clearingParts = clearingPartsList.ToArray();
			break;
		case 10: 
			retval.maxUse = reader.ReadInt32() ;
			break;
		case 11: 
			retval.destroyingItems = reader.ReadString();
			break;
		case 12: 
			retval.unlockLevel = reader.ReadInt32() ;
			break;
		case 13: 
			var gameboardVisibleExpressionToken = ProtoReader.StartSubItem(reader);
			retval.gameboardVisibleExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(gameboardVisibleExpressionToken, reader);
			break;
		case 14: 
			retval.generateOnExpansion = reader.ReadBoolean() ;
			break;
		case 15: 
			retval.fastFinishCost = reader.ReadInt32() ;
			break;
		case 16: 
			// coolDownTime is the one value in this reader taken as a 64-bit integer. The writer
			// must use a matching varint; otherwise the value would be read differently.
			retval.coolDownTime = reader.ReadInt64() ;
			break;
		case 17: 
			retval.useClearingPart = reader.ReadBoolean() ;
			break;
		case 18: 
			retval.autoCollect = reader.ReadBoolean() ;
			break;
		case 19: 
			retval.secondsBetweenRespawns = reader.ReadInt32() ;
			break;
		case 20: 
			// Each expression field is decoded on its own within its own sub-item bounds. An
			// expression whose number never appears keeps whatever value the instance already
			// held.
			var numToRespawnExpressionToken = ProtoReader.StartSubItem(reader);
			retval.numToRespawnExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(numToRespawnExpressionToken, reader);
			break;
		case 21: 
			var gameboardLockedExpressionToken = ProtoReader.StartSubItem(reader);
			retval.gameboardLockedExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(gameboardLockedExpressionToken, reader);
			break;
		case 22: 
			retval.collectDialogPath = reader.ReadString();
			break;
		case 23: 
			retval.ignoreExpandedCheck = reader.ReadBoolean() ;
			break;
		case 24: 
			retval.forceShowNameOnSelect = reader.ReadBoolean() ;
			break;
		case 25: 
			retval.useAllClearingParts = reader.ReadBoolean() ;
			break;
		case 26: 
			retval.showNumUsesLeft = reader.ReadBoolean() ;
			break;
		case 102: 
			retval.marketIcon = reader.ReadString();
			break;
		case 103: 
			// Each cost entry is a sub-message that ReadKeyValuePair_System_String_System_Int32_
			// turns into a KeyValuePair<string, int>. The list starts at capacity 0 and grows as
			// entries arrive. An obstacle with no field 103 keeps the purchaseCosts it already
			// had.
			var purchaseCostsList = new List<KeyValuePair<string, int>>(0);
			var purchaseCostsFieldNumber = reader.FieldNumber;
			do {
				var entryToken = ProtoReader.StartSubItem(reader);
				purchaseCostsList.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
				ProtoReader.EndSubItem(entryToken, reader);
			} while (reader.TryReadFieldHeader(purchaseCostsFieldNumber));
			retval.purchaseCosts = purchaseCostsList.ToArray();
			break;
		case 104: 
			retval.levelUnlock = reader.ReadInt32() ;
			break;
		case 105: 
			retval.showInMarket = reader.ReadBoolean() ;
			break;
		case 106: 
			var visibleExpressionToken = ProtoReader.StartSubItem(reader);
			retval.visibleExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(visibleExpressionToken, reader);
			break;
		case 107: 
			var buyableExpressionToken = ProtoReader.StartSubItem(reader);
			retval.buyableExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(buyableExpressionToken, reader);
			break;
		case 108: 
			retval.marketPriority = reader.ReadInt32() ;
			break;
		case 109: 
			retval.maxInstances = reader.ReadInt32() ;
			break;
		case 110: 
			retval.groupName = reader.ReadString();
			break;
		case 111: 
			retval.groupLimit = reader.ReadInt32() ;
			break;
		case 112: 
			retval.buildItem = reader.ReadString();
			break;
		case 113: 
			retval.buildAmount = reader.ReadInt32() ;
			break;
		case 114: 
			retval.sellPrice = reader.ReadInt32() ;
			break;
		case 115: 
			retval.suppressAvailabilityAlert = reader.ReadBoolean() ;
			break;
		case 116: 
			retval.marketCategory = reader.ReadInt32() ;
			break;
		case 117: 
			retval.blobLoadLimit = reader.ReadInt32() ;
			break;
		case 118: 
			retval.isGranted = reader.ReadBoolean() ;
			break;
		case 119: 
			var customMarketPrefabExpressionToken = ProtoReader.StartSubItem(reader);
			retval.customMarketPrefabExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(customMarketPrefabExpressionToken, reader);
			break;
		case 120: 
			retval.customMarketPrefab = reader.ReadString();
			break;
		case 121: 
			retval.overrideMarketPrefab = reader.ReadString();
			break;
		case 122: 
			retval.cardDataProtoId = reader.ReadString();
			break;
		case 123: 
			var visibleEndtimeExpressionToken = ProtoReader.StartSubItem(reader);
			retval.visibleEndtimeExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(visibleEndtimeExpressionToken, reader);
			break;
		case 124: 
			retval.expiringTimeKey = reader.ReadString();
			break;
		case 125: 
			var expiringEndtimeExpressionToken = ProtoReader.StartSubItem(reader);
			retval.expiringEndtimeExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(expiringEndtimeExpressionToken, reader);
			break;
		case 126: 
			retval.lockedTextOverride = reader.ReadString();
			break;
		case 127: 
			retval.peepSpawner = reader.ReadBoolean() ;
			break;
		case 128: 
			retval.expiredDialogPath = reader.ReadString();
			break;
		case 129: 
			retval.backgroundColorOverride = reader.ReadString();
			break;
		case 130: 
			var purchaseCostAmountMultiplierExpressionToken = ProtoReader.StartSubItem(reader);
			retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(purchaseCostAmountMultiplierExpressionToken, reader);
			break;
		case 131: 
			var overrideMarketPrefabExpressionToken = ProtoReader.StartSubItem(reader);
			retval.overrideMarketPrefabExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(overrideMarketPrefabExpressionToken, reader);
			break;
		default:
			reader.SkipField();
			break;
		}
		// Returns the instance that was passed in when there was one, otherwise the new one. The
		// wrapper and 1001 branches rely on this, since they assign the result back to retval.
		return retval;
	}
	/// <summary>
	/// Reads one clearing part: a single cost item and amount, a repeated list of string/int pairs,
	/// and two display strings. It is normally called fresh for each entry of the obstacle's field
	/// 9 list.
	/// </summary>
	static ProtoObstacleClearingPart ReadProtoObstacleClearingPart(global::ProtoBuf.ProtoReader reader, ProtoObstacleClearingPart retval = default(ProtoObstacleClearingPart)) {
		// create the instance if needed
		if (retval == null) retval = new ProtoObstacleClearingPart();
		int field;
		while ((field = reader.ReadFieldHeader()) > 0) switch (field) {
		case 1: 
			retval.costItem = reader.ReadString();
			break;
		case 2: 
			retval.costAmount = reader.ReadInt32() ;
			break;
		case 3: 
			// Field 3 follows the same repeated-entry pattern as the cost lists. Consecutive
			// headers with number 3 are collected into one array, and an empty run cannot occur
			// because the first header is already in hand.
			var multiRollLoottablesList = new List<KeyValuePair<string, int>>(0);
			var multiRollLoottablesFieldNumber = reader.FieldNumber;
			do {
				var entryToken = ProtoReader.StartSubItem(reader);
				multiRollLoottablesList.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
				ProtoReader.EndSubItem(entryToken, reader);
			} while (reader.TryReadFieldHeader(multiRollLoottablesFieldNumber));
			retval.multiRollLoottables = multiRollLoottablesList.ToArray();
			break;
		case 4: 
			retval.showRewardInUiItem = reader.ReadString();
			break;
		case 5: 
			retval.showRewardTooltipPrefix = reader.ReadString();
			break;
		default:
			reader.SkipField();
			break;
		}
		return retval;
	}
	/// <summary>
	/// Reads one mastery level: level number, points requirement, desiredMins and a loot table id.
	/// It has no wrapper field and is filled into a new instance for each entry of a ruin's field
	/// 52 list.
	/// </summary>
	static ProtoMasteryLevel ReadProtoMasteryLevel(global::ProtoBuf.ProtoReader reader, ProtoMasteryLevel retval = default(ProtoMasteryLevel)) {
		// create the instance if needed
		if (retval == null) retval = new ProtoMasteryLevel();
		int field;
		while ((field = reader.ReadFieldHeader()) > 0) switch (field) {
		case 1: 
			retval.masteryLevel = reader.ReadInt32() ;
			break;
		case 2: 
			retval.masteryPointsRequirement = reader.ReadInt32() ;
			break;
		case 3: 
			retval.desiredMins = reader.ReadInt32() ;
			break;
		case 4: 
			retval.lootTableId = reader.ReadString();
			break;
		default:
			reader.SkipField();
			break;
		}
		return retval;
	}
	/// <summary>
	/// Reads a ruin with the same layering as obstacles. Field 209 re-enters this reader, field
	/// 1001 goes through ReadProtoMarketItem, and fields 102 to 131 are read here directly. Entry
	/// costs come as three fixed item/amount pairs in fields 5 to 10, not as a list, so a missing
	/// pair keeps its prior values.
	/// </summary>
	static ProtoRuin ReadProtoRuin(global::ProtoBuf.ProtoReader reader, ProtoRuin retval = default(ProtoRuin)) {
		// create the instance if needed
		if (retval == null) retval = new ProtoRuin();
		int field;
		while ((field = reader.ReadFieldHeader()) > 0) switch (field) {
		case 209: 
			var ruinToken = ProtoReader.StartSubItem(reader);
			retval = (ProtoRuin)ReadProtoRuin(reader, retval);
			ProtoReader.EndSubItem(ruinToken, reader);
			break;
		case 1001: 
			var marketItemToken = ProtoReader.StartSubItem(reader);
			// As in the obstacle reader, the market-item reader fills this ruin in place and the
			// result is cast back to ProtoRuin for the fields that follow.
			retval = (ProtoRuin)ReadProtoMarketItem(reader, retval);
			ProtoReader.EndSubItem(marketItemToken, reader);
			break;
		case 2: 
			retval.lootTableId = reader.ReadString();
			break;
		case 3: 
			retval.prefab = reader.ReadString();
			break;
		case 4: 
			retval.icon = reader.ReadString();
			break;
		case 5: 
			retval.entryCostItem1 = reader.ReadString();
			break;
		case 6: 
			retval.entryCostAmount1 = reader.ReadInt32() ;
			break;
		case 7: 
			retval.entryCostItem2 = reader.ReadString();
			break;
		case 8: 
			retval.entryCostAmount2 = reader.ReadInt32() ;
			break;
		case 9: 
			retval.entryCostItem3 = reader.ReadString();
			break;
		case 10: 
			retval.entryCostAmount3 = reader.ReadInt32() ;
			break;
		case 11: 
			retval.timeRequiredForCompletionSeconds = reader.ReadInt32() ;
			break;
		case 12: 
			retval.fastFinishCost = reader.ReadInt32() ;
			break;
		case 13: 
			retval.numHeroSlots = reader.ReadInt32() ;
			break;
		case 14: 
			retval.panTarget = reader.ReadString();
			break;
		case 30: 
			retval.constructionTimeSeconds = reader.ReadInt32() ;
			break;
		case 31: 
			retval.constructionAccelerationCashCost = reader.ReadInt32() ;
			break;
		case 34: 
			retval.constructionLoot = reader.ReadString();
			break;
		case 51: 
			// Field 51 is decoded by the ReadRuinType helper instead of a direct reader call.
			retval.ruinType = ReadRuinType(reader);
			break;
		case 52: 
			// Field 52 collects consecutive mastery-level entries. Example: headers 52, 52, 54
			// give two entries, and 54 is left for the outer loop, which then reads visual.
			var masteryLevelsList = new List<ProtoMasteryLevel>(0);
			var masteryLevelsFieldNumber = reader.FieldNumber;
			do {
				var entryToken = ProtoReader.StartSubItem(reader);
				masteryLevelsList.Add(ReadProtoMasteryLevel(reader));
				ProtoReader.EndSubItem(entryToken, reader);
			} while (reader.TryReadFieldHeader(masteryLevelsFieldNumber));
			retval.masteryLevels = masteryLevelsList.ToArray();
			break;
		case 54: 
			retval.visual = reader.ReadString();
			break;
		case 55: 
			retval.visualUI = reader.ReadString();
			break;
		case 56: 
			retval.altVisual = reader.ReadString();
			break;
		case 57: 
			retval.altVisualUI = reader.ReadString();
			break;
		case 58: 
			var altVisualExpressionToken = ProtoReader.StartSubItem(reader);
			retval.altVisualExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(altVisualExpressionToken, reader);
			break;
		case 102: 
			retval.marketIcon = reader.ReadString();
			break;
		case 103: 
			var purchaseCostsList = new List<KeyValuePair<string, int>>(0);
			var purchaseCostsFieldNumber = reader.FieldNumber;
			do {
				var entryToken = ProtoReader.StartSubItem(reader);
				purchaseCostsList.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
				ProtoReader.EndSubItem(entryToken, reader);
			} while (reader.TryReadFieldHeader(purchaseCostsFieldNumber));
			// The array from this run replaces any earlier purchaseCosts on this ruin.
			retval.purchaseCosts = purchaseCostsList.ToArray();
			break;
		case 104: 
			retval.levelUnlock = reader.ReadInt32() ;
			break;
		case 105: 
			retval.showInMarket = reader.ReadBoolean() ;
			break;
		case 106: 
			var visibleExpressionToken = ProtoReader.StartSubItem(reader);
			retval.visibleExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(visibleExpressionToken, reader);
			break;
		case 107: 
			var buyableExpressionToken = ProtoReader.StartSubItem(reader);
			retval.buyableExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(buyableExpressionToken, reader);
			break;
		case 108: 
			retval.marketPriority = reader.ReadInt32() ;
			break;
		case 109: 
			retval.maxInstances = reader.ReadInt32() ;
			break;
		case 110: 
			retval.groupName = reader.ReadString();
			break;
		case 111: 
			retval.groupLimit = reader.ReadInt32() ;
			break;
		case 112: 
			retval.buildItem = reader.ReadString();
			break;
		case 113: 
			retval.buildAmount = reader.ReadInt32() ;
			break;
		case 114: 
			retval.sellPrice = reader.ReadInt32() ;
			break;
		case 115: 
			retval.suppressAvailabilityAlert = reader.ReadBoolean() ;
			break;
		case 116: 
			retval.marketCategory = reader.ReadInt32() ;
			break;
		case 117: 
			retval.blobLoadLimit = reader.ReadInt32() ;
			break;
		case 118: 
			retval.isGranted = reader.ReadBoolean() ;
			break;
		case 119: 
			var customMarketPrefabExpressionToken = ProtoReader.StartSubItem(reader);
			retval.customMarketPrefabExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(customMarketPrefabExpressionToken, reader);
			break;
		case 120: 
			retval.customMarketPrefab = reader.ReadString();
			break;
		case 121: 
			retval.overrideMarketPrefab = reader.ReadString();
			break;
		case 122: 
			retval.cardDataProtoId = reader.ReadString();
			break;
		case 123: 
			var visibleEndtimeExpressionToken = ProtoReader.StartSubItem(reader);
			retval.visibleEndtimeExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(visibleEndtimeExpressionToken, reader);
			break;
		case 124: 
			retval.expiringTimeKey = reader.ReadString();
			break;
		case 125: 
			var expiringEndtimeExpressionToken = ProtoReader.StartSubItem(reader);
			retval.expiringEndtimeExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(expiringEndtimeExpressionToken, reader);
			break;
		case 126: 
			retval.lockedTextOverride = reader.ReadString();
			break;
		case 127: 
			retval.peepSpawner = reader.ReadBoolean() ;
			break;
		case 128: 
			retval.expiredDialogPath = reader.ReadString();
			break;
		case 129: 
			retval.backgroundColorOverride = reader.ReadString();
			break;
		case 130: 
			var purchaseCostAmountMultiplierExpressionToken = ProtoReader.StartSubItem(reader);
			retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(purchaseCostAmountMultiplierExpressionToken, reader);
			break;
		case 131: 
			var overrideMarketPrefabExpressionToken = ProtoReader.StartSubItem(reader);
			retval.overrideMarketPrefabExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(overrideMarketPrefabExpressionToken, reader);
			break;
		default:
			reader.SkipField();
			break;
		}
		return retval;
	}
	/// <summary>
	/// Reads a seafaring offer: a visibility expression, the rentable and forSale flags, and an
	/// integer unlockPrice. Field 213 re-enters this reader so nested and outer fields merge into
	/// one instance.
	/// </summary>
	static ProtoSeafaringOffer ReadProtoSeafaringOffer(global::ProtoBuf.ProtoReader reader, ProtoSeafaringOffer retval = default(ProtoSeafaringOffer)) {
		// create the instance if needed
		if (retval == null) retval = new ProtoSeafaringOffer();
		int field;
		while ((field = reader.ReadFieldHeader()) > 0) switch (field) {
		// The nested call gets the current instance and returns it. Fields 2 to 5 inside the
		// sub-item land on the same object as fields read outside it.
		case 213: 
			var seafaringOfferToken = ProtoReader.StartSubItem(reader);
			retval = (ProtoSeafaringOffer)ReadProtoSeafaringOffer(reader, retval);
			ProtoReader.EndSubItem(seafaringOfferToken, reader);
			break;
		case 2: 
			var visibleExpressionToken = ProtoReader.StartSubItem(reader);
			retval.visibleExpression = ReadProtoExpression(reader);
			ProtoReader.EndSubItem(visibleExpressionToken, reader);
			break;
		case 3: 
			retval.rentable = reader.ReadBoolean() ;
			break;
		case 4: 
			retval.forSale = reader.ReadBoolean() ;
			break;
		case 5: 
			retval.unlockPrice = reader.ReadInt32() ;
			break;
		default:
			reader.SkipField();
			break;
		}
		return retval;
	}

	/// <summary>
	/// Reads a workshop using the same loop written with braces. Field 210 re-enters this reader,
	/// 1001 goes through ReadProtoMarketItem, and both feed one instance. Its own fields cover
	/// construction, three gameboard expressions (51 to 53), a repeated unlock-cost list and
	/// copiesWorkshopId, followed by the market fields 102 to 131.
	/// </summary>
	static ProtoWorkshop ReadProtoWorkshop(ProtoBuf.ProtoReader reader, ProtoWorkshop retval = null) {
		if (retval == null) {
			retval = new ProtoWorkshop();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0) {
			switch (field) {
			case 210:
				var workshopToken = ProtoReader.StartSubItem(reader);
				// Passing retval means the nested reading adds to the current workshop rather than
				// replacing it. A field such as prefab read after this sub-item still overwrites
				// whatever the sub-item set.
				retval = (ProtoWorkshop)ReadProtoWorkshop(reader, retval);
				ProtoReader.EndSubItem(workshopToken, reader);
				break;
			case 1001:
				var marketItemToken = ProtoReader.StartSubItem(reader);
				retval = (ProtoWorkshop)ReadProtoMarketItem(reader, retval);
				ProtoReader.EndSubItem(marketItemToken, reader);
				break;
			case 17:
				retval.prefab = reader.ReadString();
				break;
			case 18:
				retval.name = reader.ReadString();
				break;
			case 19:
				retval.icon = reader.ReadString();
				break;
			case 21:
				retval.constructionTimeSeconds = reader.ReadInt32();
				break;
			case 22:
				retval.constructionAccelerationCashCost = reader.ReadInt32();
				break;
			case 30:
				retval.constructionLoot = reader.ReadString();
				break;
			case 31:
				retval.spawnName = reader.ReadString();
				break;
			case 41:
				var openExpressionToken = ProtoReader.StartSubItem(reader);
				retval.openExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(openExpressionToken, reader);
				break;
			case 46:
				retval.startingLevel = reader.ReadInt32();
				break;
			case 47:
				retval.infoDialog = reader.ReadString();
				break;
			case 48:
				retval.freeSlots = reader.ReadInt32();
				break;
			case 51:
				var gameboardUnlockExpressionToken = ProtoReader.StartSubItem(reader);
				retval.gameboardUnlockExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(gameboardUnlockExpressionToken, reader);
				break;
			case 52:
				var gameboardVisibleExpressionToken = ProtoReader.StartSubItem(reader);
				retval.gameboardVisibleExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(gameboardVisibleExpressionToken, reader);
				break;
			case 53:
				var gameboardDestroyExpressionToken = ProtoReader.StartSubItem(reader);
				retval.gameboardDestroyExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(gameboardDestroyExpressionToken, reader);
				break;
			case 54:
				// Field 54 is a repeated list of string/int pairs built like purchaseCosts. The
				// captured field number is 54, so collection stops at the first header that is not
				// 54, which is then handled by the outer loop.
				var gameboardUnlockCostsList = new List<KeyValuePair<string, int>>(0);
				int gameboardUnlockCostsFieldNumber = reader.FieldNumber;
				do {
					var entryToken = ProtoReader.StartSubItem(reader);
					gameboardUnlockCostsList.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
					ProtoReader.EndSubItem(entryToken, reader);
				} while (reader.TryReadFieldHeader(gameboardUnlockCostsFieldNumber));
				// The finished list becomes a new array that replaces gameboardUnlockCosts. An
				// earlier array from a separate run of 54 is discarded.
				retval.gameboardUnlockCosts = gameboardUnlockCostsList.ToArray();
				break;
			case 55:
				retval.gameboardUnlockHeroId = reader.ReadString();
				break;
			case 56:
				retval.isGameboardBuilding = reader.ReadBoolean();
				break;
			case 60:
				retval.copiesWorkshopId = reader.ReadString();
				break;
			case 102:
				retval.marketIcon = reader.ReadString();
				break;
			case 103:
				// Field 103 uses the same consecutive-header loop. Headers 103, 103 followed by
				// 104 give two cost pairs and then levelUnlock.
				var purchaseCostsList = new List<KeyValuePair<string, int>>(0);
				int purchaseCostsFieldNumber = reader.FieldNumber;
				do {
					var entryToken = ProtoReader.StartSubItem(reader);
					purchaseCostsList.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
					ProtoReader.EndSubItem(entryToken, reader);
				} while (reader.TryReadFieldHeader(purchaseCostsFieldNumber));
				retval.purchaseCosts = purchaseCostsList.ToArray();
				break;
			case 104:
				retval.levelUnlock = reader.ReadInt32();
				break;
			case 105:
				retval.showInMarket = reader.ReadBoolean();
				break;
			case 106:
				var visibleExpressionToken = ProtoReader.StartSubItem(reader);
				retval.visibleExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(visibleExpressionToken, reader);
				break;
			case 107:
				var buyableExpressionToken = ProtoReader.StartSubItem(reader);
				retval.buyableExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(buyableExpressionToken, reader);
				break;
			case 108:
				retval.marketPriority = reader.ReadInt32();
				break;
			case 109:
				retval.maxInstances = reader.ReadInt32();
				break;
			case 110:
				retval.groupName = reader.ReadString();
				break;
			case 111:
				retval.groupLimit = reader.ReadInt32();
				break;
			case 112:
				retval.buildItem = reader.ReadString();
				break;
			case 113:
				retval.buildAmount = reader.ReadInt32();
				break;
			case 114:
				retval.sellPrice = reader.ReadInt32();
				break;
			case 115:
				retval.suppressAvailabilityAlert = reader.ReadBoolean();
				break;
			case 116:
				retval.marketCategory = reader.ReadInt32();
				break;
			case 117:
				retval.blobLoadLimit = reader.ReadInt32();
				break;
			case 118:
				retval.isGranted = reader.ReadBoolean();
				break;
			case 119:
				var customMarketPrefabExpressionToken = ProtoReader.StartSubItem(reader);
				retval.customMarketPrefabExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(customMarketPrefabExpressionToken, reader);
				break;
			case 120:
				retval.customMarketPrefab = reader.ReadString();
				break;
			case 121:
				retval.overrideMarketPrefab = reader.ReadString();
				break;
			case 122:
				retval.cardDataProtoId = reader.ReadString();
				break;
			case 123:
				var visibleEndtimeExpressionToken = ProtoReader.StartSubItem(reader);
				retval.visibleEndtimeExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(visibleEndtimeExpressionToken, reader);
				break;
			case 124:
				retval.expiringTimeKey = reader.ReadString();
				break;
			case 125:
				var expiringEndtimeExpressionToken = ProtoReader.StartSubItem(reader);
				retval.expiringEndtimeExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(expiringEndtimeExpressionToken, reader);
				break;
			case 126:
				retval.lockedTextOverride = reader.ReadString();
				break;
			case 127:
				retval.peepSpawner = reader.ReadBoolean();
				break;
			case 128:
				retval.expiredDialogPath = reader.ReadString();
				break;
			case 129:
				retval.backgroundColorOverride = reader.ReadString();
				break;
			case 130:
				var purchaseCostAmountMultiplierExpressionToken = ProtoReader.StartSubItem(reader);
				retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(purchaseCostAmountMultiplierExpressionToken, reader);
				break;
			case 131:
				var overrideMarketPrefabExpressionToken = ProtoReader.StartSubItem(reader);
				retval.overrideMarketPrefabExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(overrideMarketPrefabExpressionToken, reader);
				break;
			default:
				// Skipping keeps the reader aligned for fields this reader does not handle, so
				// data with extra field numbers still loads.
				reader.SkipField();
				break;
			}
		}
		// The caller receives the same object it passed in, or a new one when retval was null.
		return retval;
	}
}
