/*
 * Reads the protobuf wire format into event, phase, art-schedule, mill-recipe and loot-table
 * objects. Each method loops over field headers and assigns whichever field matches the number it
 * finds. A nested message is read by calling another reader between StartSubItem and EndSubItem,
 * so the inner loop stops at the nested message's end and the outer loop carries on with the next
 * field. A repeated field is gathered by reading one element and then consuming further headers
 * with the same number while they follow directly; the run is stored as an array. High field
 * numbers (201, 273, 401, 411, 412) carry a nested block of the same or a derived record, and
 * those cases call a reader again and may swap the object being filled; apart from the reader's
 * position, the methods share no state.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System.Collections.Generic;
public partial class SVProtoSerializer2 : TypeModel
{
    /// <summary>
    /// Fills retval, or a new ProtoEvent when none is passed, from the fields of the current
    /// message. It stops when ReadFieldHeader returns 0, which marks the end of the enclosing
    /// sub-item or of the stream. A scalar field that shows up twice keeps its last value. Numbers
    /// with no case, such as 1, 3, 10 to 12, 17 and 22, are routed to SkipField, which keeps the
    /// stream aligned.
    /// </summary>
    private static ProtoEvent ReadProtoEvent(ProtoReader reader, ProtoEvent retval = null)
    {
        // Accepting an existing object lets a caller merge more fields into it. Every call from
        // this method passes null, so each nested record here gets a fresh instance.
        if (retval == null)
        {
            retval = new ProtoEvent();
        }
        int fieldNumber;
        // A header value of 0 ends the loop. Inside a sub-item this happens at the length limit
        // set by StartSubItem, not at a zero byte in the data.
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                // Field 2 is repeated: each occurrence is one length-prefixed phase message.
                case 2:
                    // Capacity 0 starts the list empty, and it grows by one for each phase read.
                    List<ProtoPhase> protoPhaseList = new List<ProtoPhase>(0);
                    // The field number is saved so the do-while below keeps consuming only headers
                    // that repeat this same number.
                    int phasesFieldNumber = reader.FieldNumber;
                    do
                    {
                        // StartSubItem reads the phase's length prefix and limits the reader to
                        // it, so ReadProtoPhase's own loop ends at the phase boundary. EndSubItem
                        // restores the outer limit. Without this pair, the phase loop would run on
                        // into the event's remaining fields.
                        SubItemToken subItemToken = ProtoReader.StartSubItem(reader);
                        protoPhaseList.Add(ReadProtoPhase(reader, null));
                        ProtoReader.EndSubItem(subItemToken, reader);
                    }
                    while (reader.TryReadFieldHeader(phasesFieldNumber));
                    // TryReadFieldHeader either consumed a matching header and looped, or left a
                    // different header for the outer loop. For example, three field-2 records in a
                    // row become one array of length 3. A later run of field 2, after other
                    // fields, builds a new list and replaces this array.
                    retval.phases = protoPhaseList.ToArray();
                    break;
                case 4:
                    // A length-prefixed string; ReadString consumes the prefix itself.
                    retval.buildingPrefabName = reader.ReadString();
                    break;
                case 5:
                    // startTime is a nested expression message rather than a scalar, so it needs
                    // its own sub-item bracket, just like a list entry.
                    SubItemToken startTimeToken = ProtoReader.StartSubItem(reader);
                    retval.startTime = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(startTimeToken, reader);
                    break;
                case 6:
                    // Same bracket as startTime. Each expression gets its own token because the
                    // tokens record the outer limit to return to.
                    SubItemToken endTimeToken = ProtoReader.StartSubItem(reader);
                    retval.endTime = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(endTimeToken, reader);
                    break;
                case 7:
                    retval.managerDialogName = reader.ReadString();
                    break;
                case 8:
                    retval.rewardDialogName = reader.ReadString();
                    break;
                case 9:
                    retval.hudPrefab = reader.ReadString();
                    break;
                case 13:
                    // Read as a varint-encoded 32-bit integer.
                    retval.levelUnlock = reader.ReadInt32();
                    break;
                case 14:
                    // This is a single string field, not a repeated one. Another occurrence
                    // overwrites it instead of appending.
                    retval.eventBuildingsPrefabNames = reader.ReadString();
                    break;
                case 15:
                    retval.statsId = reader.ReadString();
                    break;
                case 16:
                    retval.lockContentPrefab = reader.ReadString();
                    break;
                case 18:
                    // Gem tabs use the same gather-then-array pattern as phases, with field 18 as
                    // the repeating number.
                    List<ProtoEventGemTab> protoEventGemTabList = new List<ProtoEventGemTab>(0);
                    int gemTabsFieldNumber = reader.FieldNumber;
                    do
                    {
                        // Each tab is length-prefixed, so ReadProtoEventGemTab is confined to one
                        // tab at a time.
                        SubItemToken entryToken = ProtoReader.StartSubItem(reader);
                        protoEventGemTabList.Add(ReadProtoEventGemTab(reader, null));
                        ProtoReader.EndSubItem(entryToken, reader);
                    }
                    while (reader.TryReadFieldHeader(gemTabsFieldNumber));
                    retval.gemTabs = protoEventGemTabList.ToArray();
                    break;
                case 19:
                    retval.leaderboardKey = reader.ReadString();
                    break;
                case 20:
                    retval.eventClassType = reader.ReadString();
                    break;
                case 21:
                    // The tier selector is another nested expression, read with the shared
                    // expression reader.
                    SubItemToken leaderboardTierSelectorToken = ProtoReader.StartSubItem(reader);
                    retval.leaderboardTierSelector = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(leaderboardTierSelectorToken, reader);
                    break;
                case 23:
                    // Repeated strings need no sub-item token, because ReadString handles each
                    // element's length prefix on its own.
                    List<string> strs = new List<string>(0);
                    int bonusQuestIdsFieldNumber = reader.FieldNumber;
                    do
                    {
                        // Each pass reads the string that belongs to the header just consumed,
                        // either by the outer loop or by TryReadFieldHeader.
                        strs.Add(reader.ReadString());
                    }
                    while (reader.TryReadFieldHeader(bonusQuestIdsFieldNumber));
                    // An event with no field 23 keeps whatever bonusQuestIds held before this
                    // call.
                    retval.bonusQuestIds = strs.ToArray();
                    break;
                case 24:
                    retval.cleanupDialogName = reader.ReadString();
                    break;
                case 25:
                    retval.boostPurchaseDialogName = reader.ReadString();
                    break;
                case 26:
                    retval.bonusQuestRewardDialogName = reader.ReadString();
                    break;
                case 27:
                    // lastChanceBuyTime follows the same bracketed expression read as the start
                    // and end times.
                    SubItemToken lastChanceBuyTimeToken = ProtoReader.StartSubItem(reader);
                    retval.lastChanceBuyTime = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(lastChanceBuyTimeToken, reader);
                    break;
                case 28:
                    // A varint read as true for any non-zero value and false for zero.
                    retval.showHUDAndGEMWhenComplete = reader.ReadBoolean();
                    break;
                case 29:
                    retval.eventPointsItemId = reader.ReadString();
                    break;
                case 30:
                    retval.parentEventId = reader.ReadString();
                    break;
                case 31:
                    retval.offerCardPrefab = reader.ReadString();
                    break;
                case 32:
                    retval.isDeprecated = reader.ReadBoolean();
                    break;
                // Any field this reader does not know is skipped according to its wire type, so
                // the next header is read from the right position.
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Follows the same loop as ReadProtoEvent, but each matched case ends with continue, so only
    /// unmatched numbers reach the SkipField after the switch. Field 1 has no case and is always
    /// skipped.
    /// </summary>
    private static ProtoPhase ReadProtoPhase(ProtoReader reader, ProtoPhase retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoPhase();
        }
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 2:
                    retval.name = reader.ReadString();
                    continue;
                case 3:
                    // Intermediate rewards are repeated nested messages under field 3, gathered
                    // while field-3 headers follow back to back.
                    List<ProtoEventIntermediateReward> protoEventIntermediateRewardList = new List<ProtoEventIntermediateReward>(0);
                    int intermediateRewardsFieldNumber = reader.FieldNumber;
                    do
                    {
                        // The token confines ReadProtoEventIntermediateReward to one reward, so
                        // its loop returns 0 at that reward's end.
                        SubItemToken subItemToken = ProtoReader.StartSubItem(reader);
                        protoEventIntermediateRewardList.Add(ReadProtoEventIntermediateReward(reader, null));
                        ProtoReader.EndSubItem(subItemToken, reader);
                    }
                    while (reader.TryReadFieldHeader(intermediateRewardsFieldNumber));
                    retval.intermediateRewards = protoEventIntermediateRewardList.ToArray();
                    continue;
                case 4:
                    retval.rewardId = reader.ReadString();
                    continue;
                case 5:
                    // rewardAmount is a varint int32, read directly with no bracket.
                    retval.rewardAmount = reader.ReadInt32();
                    continue;
                case 6:
                    retval.questId = reader.ReadString();
                    continue;
                case 7:
                    retval.hudQuestId = reader.ReadString();
                    continue;
                case 8:
                    // buyDiscount is read through the ReadFloat helper instead of a ProtoReader
                    // call, and so is timeGateDiscount below.
                    retval.buyDiscount = ReadFloat(reader);
                    continue;
                case 9:
                    // timeGatePrice is a varint int32, kept apart from the float discount that
                    // follows it.
                    retval.timeGatePrice = reader.ReadInt32();
                    continue;
                case 10:
                    retval.timeGateDiscount = ReadFloat(reader);
                    continue;
                case 11:
                    retval.hintIcon = reader.ReadString();
                    continue;
                case 12:
                    retval.hintLocLabel = reader.ReadString();
                    continue;
                case 13:
                    // questIdToProcess is a plain string under field 13, separate from questId and
                    // hudQuestId.
                    retval.questIdToProcess = reader.ReadString();
                    continue;
            }
            // This is reached only by numbers with no case, because every case above ends in
            // continue.
            reader.SkipField();
        }
        return retval;
    }

    /// <summary>
    /// Reads one reward step: its phaseName, its itemCountRequired and a nested reward. Fields
    /// repeated within a step keep their last value.
    /// </summary>
    private static ProtoEventIntermediateReward ReadProtoEventIntermediateReward(ProtoReader reader, ProtoEventIntermediateReward retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoEventIntermediateReward();
        }
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.phaseName = reader.ReadString();
                    continue;
                case 2:
                    retval.itemCountRequired = reader.ReadInt32();
                    continue;
                case 3:
                    // The reward is a nested message read by ReadProtoQuestReward, so it is
                    // bracketed to stop that reader at the reward's end.
                    SubItemToken subItemToken = ProtoReader.StartSubItem(reader);
                    retval.reward = ReadProtoQuestReward(reader, null);
                    ProtoReader.EndSubItem(subItemToken, reader);
                    continue;
            }
            reader.SkipField();
        }
        return retval;
    }

    /// <summary>
    /// Reads a respawn group built from three nested expressions: seconds, count and requirements.
    /// It also accepts field 273, which nests more fields of the same record.
    /// </summary>
    private static ProtoArtScheduleRespawnGroup ReadProtoArtScheduleRespawnGroup(ProtoReader reader, ProtoArtScheduleRespawnGroup retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoArtScheduleRespawnGroup();
        }
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 2:
                    // Each of the three expression fields gets its own token and calls the shared
                    // expression reader with a null target.
                    SubItemToken subItemToken = ProtoReader.StartSubItem(reader);
                    retval.seconds = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(subItemToken, reader);
                    continue;
                case 3:
                    SubItemToken countToken = ProtoReader.StartSubItem(reader);
                    retval.count = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(countToken, reader);
                    continue;
                case 4:
                    SubItemToken requirementsToken = ProtoReader.StartSubItem(reader);
                    retval.requirements = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(requirementsToken, reader);
                    continue;
                case 273:
                    SubItemToken artScheduleRespawnGroupToken = ProtoReader.StartSubItem(reader);
                    // Field 273 wraps another block of this same record. Passing retval in lets
                    // the recursive call add those fields to the object already being filled, and
                    // the result is stored back. For example, seconds read at the top and count
                    // read inside the 273 block end up on one object.
                    retval = ReadProtoArtScheduleRespawnGroup(reader, retval);
                    ProtoReader.EndSubItem(artScheduleRespawnGroupToken, reader);
                    continue;
            }
            reader.SkipField();
        }
        return retval;
    }

    /// <summary>
    /// Reads an art schedule. It has start and end expressions, three repeated lists of art entries
    /// (HUD, game board and proto data), a requirements expression, a cleanup prefab, repeated
    /// update types and a respawn group id.
    /// </summary>
    private static ProtoArtSchedule ReadProtoArtSchedule(ProtoReader reader, ProtoArtSchedule retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoArtSchedule();
        }
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 2:
                    SubItemToken subItemToken = ProtoReader.StartSubItem(reader);
                    retval.startTime = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(subItemToken, reader);
                    continue;
                case 3:
                    SubItemToken endTimeToken = ProtoReader.StartSubItem(reader);
                    retval.endTime = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(endTimeToken, reader);
                    continue;
                case 4:
                    // HUD art entries repeat under field 4 and are collected until a header with a
                    // different number appears.
                    List<ProtoArtScheduleHud> protoArtScheduleHudList = new List<ProtoArtScheduleHud>(0);
                    int hudArtFieldNumber = reader.FieldNumber;
                    do
                    {
                        SubItemToken entryToken = ProtoReader.StartSubItem(reader);
                        protoArtScheduleHudList.Add(ReadProtoArtScheduleHud(reader, null));
                        ProtoReader.EndSubItem(entryToken, reader);
                    }
                    while (reader.TryReadFieldHeader(hudArtFieldNumber));
                    retval.hudArt = protoArtScheduleHudList.ToArray();
                    continue;
                case 6:
                    // Game-board art repeats under field 6. The block-scoped entryToken names do
                    // not clash because each case's do-block is its own scope.
                    List<ProtoArtScheduleGameBoard> protoArtScheduleGameBoardList = new List<ProtoArtScheduleGameBoard>(0);
                    int gameBoardArtFieldNumber = reader.FieldNumber;
                    do
                    {
                        SubItemToken entryToken = ProtoReader.StartSubItem(reader);
                        protoArtScheduleGameBoardList.Add(ReadProtoArtScheduleGameBoard(reader, null));
                        ProtoReader.EndSubItem(entryToken, reader);
                    }
                    while (reader.TryReadFieldHeader(gameBoardArtFieldNumber));
                    retval.gameBoardArt = protoArtScheduleGameBoardList.ToArray();
                    continue;
                case 7:
                    SubItemToken requirementsToken = ProtoReader.StartSubItem(reader);
                    retval.requirements = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(requirementsToken, reader);
                    continue;
                case 9:
                    // Proto-data art repeats under field 9 and uses the same bracketed per-entry
                    // read.
                    List<ProtoArtScheduleProtoData> protoArtScheduleProtoDataList = new List<ProtoArtScheduleProtoData>(0);
                    int protoDataArtFieldNumber = reader.FieldNumber;
                    do
                    {
                        SubItemToken entryToken = ProtoReader.StartSubItem(reader);
                        protoArtScheduleProtoDataList.Add(ReadProtoArtScheduleProtoData(reader, null));
                        ProtoReader.EndSubItem(entryToken, reader);
                    }
                    while (reader.TryReadFieldHeader(protoDataArtFieldNumber));
                    retval.protoDataArt = protoArtScheduleProtoDataList.ToArray();
                    continue;
                case 10:
                    retval.cleanupDialogPrefab = reader.ReadString();
                    continue;
                case 11:
                    // Update types are read with no sub-item token, so each value comes straight
                    // from its field by ReadArtScheduleUpdateEventTypes rather than from a
                    // length-prefixed message.
                    List<ArtScheduleUpdateEventTypes> artScheduleUpdateEventTypesList = new List<ArtScheduleUpdateEventTypes>(0);
                    int updateTypesFieldNumber = reader.FieldNumber;
                    do
                    {
                        // One value per header; the loop continues only while the next header is
                        // field 11 again.
                        artScheduleUpdateEventTypesList.Add(ReadArtScheduleUpdateEventTypes(reader));
                    }
                    while (reader.TryReadFieldHeader(updateTypesFieldNumber));
                    retval.updateTypes = artScheduleUpdateEventTypesList.ToArray();
                    continue;
                case 12:
                    // respawnGroupId is stored only as a string here; the shown code does not
                    // resolve it against respawn group records.
                    retval.respawnGroupId = reader.ReadString();
                    continue;
            }
            reader.SkipField();
        }
        return retval;
    }

    /// <summary>
    /// Reads one HUD art entry, made up of five string fields numbered 1 to 5. Any other number is
    /// skipped.
    /// </summary>
    private static ProtoArtScheduleHud ReadProtoArtScheduleHud(ProtoReader reader, ProtoArtScheduleHud retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoArtScheduleHud();
        }
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.id = reader.ReadString();
                    continue;
                case 2:
                    retval.prefab = reader.ReadString();
                    continue;
                case 3:
                    retval.anchor = reader.ReadString();
                    continue;
                case 4:
                    retval.param1 = reader.ReadString();
                    continue;
                case 5:
                    retval.anchorName = reader.ReadString();
                    continue;
            }
            reader.SkipField();
        }
        return retval;
    }

    /// <summary>
    /// Reads one game-board art entry: four strings and the usePrefabPosition flag.
    /// </summary>
    private static ProtoArtScheduleGameBoard ReadProtoArtScheduleGameBoard(ProtoReader reader, ProtoArtScheduleGameBoard retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoArtScheduleGameBoard();
        }
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.id = reader.ReadString();
                    continue;
                case 2:
                    retval.prefab = reader.ReadString();
                    continue;
                case 3:
                    retval.param1 = reader.ReadString();
                    continue;
                case 4:
                    retval.parent = reader.ReadString();
                    continue;
                case 5:
                    // The flag is a varint, and any non-zero value reads as true.
                    retval.usePrefabPosition = reader.ReadBoolean();
                    continue;
            }
            reader.SkipField();
        }
        return retval;
    }

    /// <summary>
    /// Reads one proto-data art entry, made up of five string fields. Note that field 2 is protoId
    /// here, whereas field 2 is prefab in the HUD and game-board entries.
    /// </summary>
    private static ProtoArtScheduleProtoData ReadProtoArtScheduleProtoData(ProtoReader reader, ProtoArtScheduleProtoData retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoArtScheduleProtoData();
        }
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.id = reader.ReadString();
                    continue;
                case 2:
                    retval.protoId = reader.ReadString();
                    continue;
                case 3:
                    retval.anchorPrefab = reader.ReadString();
                    continue;
                case 4:
                    retval.childName = reader.ReadString();
                    continue;
                case 5:
                    retval.param1 = reader.ReadString();
                    continue;
            }
            reader.SkipField();
        }
        return retval;
    }

    /// <summary>
    /// Reads a gem tab: name, icon and prefab strings, plus an unlock expression under field 4.
    /// </summary>
    private static ProtoEventGemTab ReadProtoEventGemTab(ProtoReader reader, ProtoEventGemTab retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoEventGemTab();
        }
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.name = reader.ReadString();
                    continue;
                case 2:
                    retval.icon = reader.ReadString();
                    continue;
                case 3:
                    retval.prefab = reader.ReadString();
                    continue;
                case 4:
                    // The unlock expression is a nested message, so it is bracketed like the other
                    // expressions.
                    SubItemToken subItemToken = ProtoReader.StartSubItem(reader);
                    retval.unlockExpression = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(subItemToken, reader);
                    continue;
            }
            reader.SkipField();
        }
        return retval;
    }
    /// <summary>
    /// Reads a mill recipe: repeated cost pairs, a wait time, loot table and loot item ids, a level
    /// unlock and a visibility expression.
    /// </summary>
    private static ProtoMillRecipe ReadProtoMillRecipe(ProtoReader reader, ProtoMillRecipe retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoMillRecipe();
        }
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    // Costs arrive as repeated string-to-int pairs under field 1. Each pair is its
                    // own length-prefixed message.
                    List<KeyValuePair<string, int>> keyValuePairs = new List<KeyValuePair<string, int>>(0);
                    int costsFieldNumber = reader.FieldNumber;
                    do
                    {
                        SubItemToken subItemToken = ProtoReader.StartSubItem(reader);
                        // The pair helper runs inside the sub-item, so it reads only that pair's
                        // key and value.
                        keyValuePairs.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                        ProtoReader.EndSubItem(subItemToken, reader);
                    }
                    while (reader.TryReadFieldHeader(costsFieldNumber));
                    retval.costs = keyValuePairs.ToArray();
                    continue;
                case 2:
                    retval.waitTime = reader.ReadInt32();
                    continue;
                case 3:
                    retval.lootTableId = reader.ReadString();
                    continue;
                case 4:
                    retval.lootItem = reader.ReadString();
                    continue;
                case 5:
                    retval.levelUnlock = reader.ReadInt32();
                    continue;
                case 6:
                    // visibleExpression is the only nested message in this record besides the cost
                    // pairs.
                    SubItemToken visibleExpressionToken = ProtoReader.StartSubItem(reader);
                    retval.visibleExpression = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(visibleExpressionToken, reader);
                    continue;
            }
            reader.SkipField();
        }
        return retval;
    }

    /// <summary>
    /// Reads the base loot-entry fields 1 to 10. Field numbers 401, 411 and 412 carry a derived
    /// record, which the derived type's reader builds. Storing that result in retval compiles
    /// because those types are assignable to ProtoFixedLootInfo.
    /// </summary>
    private static ProtoFixedLootInfo ReadProtoFixedLootInfo(ProtoReader reader, ProtoFixedLootInfo retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoFixedLootInfo();
        }
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.item = reader.ReadString();
                    continue;
                case 2:
                    retval.amount = reader.ReadInt32();
                    continue;
                case 3:
                    retval.showInUI = reader.ReadBoolean();
                    continue;
                case 4:
                    retval.dooberAmount = reader.ReadInt32();
                    continue;
                case 5:
                    retval.maxDoober = reader.ReadInt32();
                    continue;
                case 6:
                    // filterExpression and amountExpression are nested expressions. The plain
                    // amount under field 2 is a separate varint.
                    SubItemToken subItemToken = ProtoReader.StartSubItem(reader);
                    retval.filterExpression = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(subItemToken, reader);
                    continue;
                case 7:
                    SubItemToken amountExpressionToken = ProtoReader.StartSubItem(reader);
                    retval.amountExpression = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(amountExpressionToken, reader);
                    continue;
                case 8:
                    retval.bypassLevelCheck = reader.ReadBoolean();
                    continue;
                case 9:
                    retval.allowMaxOverflow = reader.ReadBoolean();
                    continue;
                case 10:
                    retval.isSpecialItem = reader.ReadBoolean();
                    continue;
                case 401:
                    SubItemToken baseRandomLootInfoToken = ProtoReader.StartSubItem(reader);
                    // The derived reader is given null, so it creates a new
                    // ProtoBaseRandomLootInfo, and retval now points to that object. Fields read
                    // into the earlier object before this marker are not copied over. Base fields
                    // that come after it inside the nested block are kept, since the derived
                    // reader also handles 1 to 10.
                    retval = ReadProtoBaseRandomLootInfo(reader, null);
                    ProtoReader.EndSubItem(baseRandomLootInfoToken, reader);
                    continue;
                case 411:
                    SubItemToken randomLootInfoToken = ProtoReader.StartSubItem(reader);
                    // Field 411 works the same way with ProtoRandomLootInfo: a new object built
                    // from null replaces retval.
                    retval = ReadProtoRandomLootInfo(reader, null);
                    ProtoReader.EndSubItem(randomLootInfoToken, reader);
                    continue;
                case 412:
                    SubItemToken heroLootInfoToken = ProtoReader.StartSubItem(reader);
                    // Field 412 replaces retval with a new ProtoHeroLootInfo read from the nested
                    // block.
                    retval = ReadProtoHeroLootInfo(reader, null);
                    ProtoReader.EndSubItem(heroLootInfoToken, reader);
                    continue;
            }
            reader.SkipField();
        }
        return retval;
    }

    /// <summary>
    /// Adds dropRate (11), dropRateExpression (12) and guaranteeWithBigPOISkip (14) to the base
    /// fields 1 to 10. Field 13 has no case and is skipped. Fields 411 and 412 switch to a more
    /// derived object, and field 401 merges into the current one.
    /// </summary>
    private static ProtoBaseRandomLootInfo ReadProtoBaseRandomLootInfo(ProtoReader reader, ProtoBaseRandomLootInfo retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoBaseRandomLootInfo();
        }
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.item = reader.ReadString();
                    continue;
                case 2:
                    retval.amount = reader.ReadInt32();
                    continue;
                case 3:
                    retval.showInUI = reader.ReadBoolean();
                    continue;
                case 4:
                    retval.dooberAmount = reader.ReadInt32();
                    continue;
                case 5:
                    retval.maxDoober = reader.ReadInt32();
                    continue;
                case 6:
                    SubItemToken subItemToken = ProtoReader.StartSubItem(reader);
                    retval.filterExpression = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(subItemToken, reader);
                    continue;
                case 7:
                    SubItemToken amountExpressionToken = ProtoReader.StartSubItem(reader);
                    retval.amountExpression = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(amountExpressionToken, reader);
                    continue;
                case 8:
                    retval.bypassLevelCheck = reader.ReadBoolean();
                    continue;
                case 9:
                    retval.allowMaxOverflow = reader.ReadBoolean();
                    continue;
                case 10:
                    retval.isSpecialItem = reader.ReadBoolean();
                    continue;
                case 11:
                    // dropRate is read through the ReadFloat helper, while dropRateExpression
                    // below is a nested expression.
                    retval.dropRate = ReadFloat(reader);
                    continue;
                case 12:
                    SubItemToken dropRateExpressionToken = ProtoReader.StartSubItem(reader);
                    retval.dropRateExpression = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(dropRateExpressionToken, reader);
                    continue;
                case 14:
                    retval.guaranteeWithBigPOISkip = reader.ReadBoolean();
                    continue;
                case 411:
                    SubItemToken randomLootInfoToken = ProtoReader.StartSubItem(reader);
                    // Here the derived reader gets null, so a new ProtoRandomLootInfo replaces
                    // retval and fields read earlier into this object are left behind.
                    retval = ReadProtoRandomLootInfo(reader, null);
                    ProtoReader.EndSubItem(randomLootInfoToken, reader);
                    continue;
                case 412:
                    SubItemToken heroLootInfoToken = ProtoReader.StartSubItem(reader);
                    // Like 411, field 412 replaces retval with a new ProtoHeroLootInfo built from
                    // null.
                    retval = ReadProtoHeroLootInfo(reader, null);
                    ProtoReader.EndSubItem(heroLootInfoToken, reader);
                    continue;
                case 401:
                    SubItemToken baseRandomLootInfoToken = ProtoReader.StartSubItem(reader);
                    // Field 401 nests more of this same record, so retval is passed in and the
                    // recursive call keeps filling the same object.
                    retval = ReadProtoBaseRandomLootInfo(reader, retval);
                    ProtoReader.EndSubItem(baseRandomLootInfoToken, reader);
                    continue;
            }
            reader.SkipField();
        }
        return retval;
    }

    /// <summary>
    /// Reads the random-loot fields 1 to 12 and 14, plus xorGroup under 15. Fields 401 and 411 are
    /// nested blocks that are merged into this same object.
    /// </summary>
    private static ProtoRandomLootInfo ReadProtoRandomLootInfo(ProtoReader reader, ProtoRandomLootInfo retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoRandomLootInfo();
        }
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.item = reader.ReadString();
                    continue;
                case 2:
                    retval.amount = reader.ReadInt32();
                    continue;
                case 3:
                    retval.showInUI = reader.ReadBoolean();
                    continue;
                case 4:
                    retval.dooberAmount = reader.ReadInt32();
                    continue;
                case 5:
                    retval.maxDoober = reader.ReadInt32();
                    continue;
                case 6:
                    SubItemToken subItemToken = ProtoReader.StartSubItem(reader);
                    retval.filterExpression = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(subItemToken, reader);
                    continue;
                case 7:
                    SubItemToken amountExpressionToken = ProtoReader.StartSubItem(reader);
                    retval.amountExpression = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(amountExpressionToken, reader);
                    continue;
                case 8:
                    retval.bypassLevelCheck = reader.ReadBoolean();
                    continue;
                case 9:
                    retval.allowMaxOverflow = reader.ReadBoolean();
                    continue;
                case 10:
                    retval.isSpecialItem = reader.ReadBoolean();
                    continue;
                case 11:
                    retval.dropRate = ReadFloat(reader);
                    continue;
                case 12:
                    SubItemToken dropRateExpressionToken = ProtoReader.StartSubItem(reader);
                    retval.dropRateExpression = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(dropRateExpressionToken, reader);
                    continue;
                case 14:
                    retval.guaranteeWithBigPOISkip = reader.ReadBoolean();
                    continue;
                case 15:
                    // Field 15 is xorGroup for this type. The hero reader uses number 15 for hero,
                    // so field meaning depends on which reader is running.
                    retval.xorGroup = reader.ReadString();
                    continue;
                case 401:
                    SubItemToken baseRandomLootInfoToken = ProtoReader.StartSubItem(reader);
                    // The base reader is given this ProtoRandomLootInfo and fills fields 1 to 14
                    // on it. It returns the same object, so the cast back succeeds. It returns a
                    // different object only if the nested block itself holds a 411 or 412 field,
                    // and then the cast depends on that new object's type.
                    retval = (ProtoRandomLootInfo)ReadProtoBaseRandomLootInfo(reader, retval);
                    ProtoReader.EndSubItem(baseRandomLootInfoToken, reader);
                    continue;
                case 411:
                    SubItemToken randomLootInfoToken = ProtoReader.StartSubItem(reader);
                    // Field 411 nests this same record again, so retval is passed through and
                    // filled further.
                    retval = ReadProtoRandomLootInfo(reader, retval);
                    ProtoReader.EndSubItem(randomLootInfoToken, reader);
                    continue;
            }
            reader.SkipField();
        }
        return retval;
    }

    /// <summary>
    /// Reads hero loot. It takes the base and random fields 1 to 12 and 14, then adds hero (15),
    /// addAmount (16), firstTimeGuarantee (17) and heroType (18). Fields 401 and 412 merge nested
    /// blocks into this object, while 411 has no case here and is skipped.
    /// </summary>
    private static ProtoHeroLootInfo ReadProtoHeroLootInfo(ProtoReader reader, ProtoHeroLootInfo retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoHeroLootInfo();
        }
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.item = reader.ReadString();
                    continue;
                case 2:
                    retval.amount = reader.ReadInt32();
                    continue;
                case 3:
                    retval.showInUI = reader.ReadBoolean();
                    continue;
                case 4:
                    retval.dooberAmount = reader.ReadInt32();
                    continue;
                case 5:
                    retval.maxDoober = reader.ReadInt32();
                    continue;
                case 6:
                    SubItemToken subItemToken = ProtoReader.StartSubItem(reader);
                    retval.filterExpression = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(subItemToken, reader);
                    continue;
                case 7:
                    SubItemToken amountExpressionToken = ProtoReader.StartSubItem(reader);
                    retval.amountExpression = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(amountExpressionToken, reader);
                    continue;
                case 8:
                    retval.bypassLevelCheck = reader.ReadBoolean();
                    continue;
                case 9:
                    retval.allowMaxOverflow = reader.ReadBoolean();
                    continue;
                case 10:
                    retval.isSpecialItem = reader.ReadBoolean();
                    continue;
                case 11:
                    retval.dropRate = ReadFloat(reader);
                    continue;
                case 12:
                    SubItemToken dropRateExpressionToken = ProtoReader.StartSubItem(reader);
                    retval.dropRateExpression = ReadProtoExpression(reader, null);
                    ProtoReader.EndSubItem(dropRateExpressionToken, reader);
                    continue;
                case 14:
                    retval.guaranteeWithBigPOISkip = reader.ReadBoolean();
                    continue;
                case 15:
                    retval.hero = reader.ReadString();
                    continue;
                case 16:
                    // addAmount is a varint int32, separate from amount under field 2.
                    retval.addAmount = reader.ReadInt32();
                    continue;
                case 17:
                    retval.firstTimeGuarantee = reader.ReadBoolean();
                    continue;
                case 18:
                    retval.heroType = reader.ReadString();
                    continue;
                case 401:
                    SubItemToken baseRandomLootInfoToken = ProtoReader.StartSubItem(reader);
                    // As in the random reader, the base reader fills this hero object and normally
                    // returns it unchanged, so the cast back to ProtoHeroLootInfo holds. It
                    // returns another object only if the nested block contains 411 or 412.
                    retval = (ProtoHeroLootInfo)ReadProtoBaseRandomLootInfo(reader, retval);
                    ProtoReader.EndSubItem(baseRandomLootInfoToken, reader);
                    continue;
                case 412:
                    SubItemToken heroLootInfoToken = ProtoReader.StartSubItem(reader);
                    // Field 412 nests more hero fields, so the same object is passed in and kept.
                    retval = ReadProtoHeroLootInfo(reader, retval);
                    ProtoReader.EndSubItem(heroLootInfoToken, reader);
                    continue;
            }
            reader.SkipField();
        }
        return retval;
    }

    /// <summary>
    /// Reads a loot table: three repeated drop lists, icon and prefab strings, repeated
    /// purchase-cost pairs, a groups string, and field 201, which nests more of the same table.
    /// </summary>
    private static ProtoLootTable ReadProtoLootTable(ProtoReader reader, ProtoLootTable retval = null)
    {
        if (retval == null)
        {
            retval = new ProtoLootTable();
        }
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 2:
                    // Fixed drops repeat under field 2. Because ReadProtoFixedLootInfo may swap in
                    // a derived object through 401, 411 or 412, an element of this array can be a
                    // more derived loot type.
                    List<ProtoFixedLootInfo> protoFixedLootInfos = new List<ProtoFixedLootInfo>(0);
                    int fixedDropsFieldNumber = reader.FieldNumber;
                    do
                    {
                        SubItemToken subItemToken = ProtoReader.StartSubItem(reader);
                        protoFixedLootInfos.Add(ReadProtoFixedLootInfo(reader, null));
                        ProtoReader.EndSubItem(subItemToken, reader);
                    }
                    while (reader.TryReadFieldHeader(fixedDropsFieldNumber));
                    retval.fixedDrops = protoFixedLootInfos.ToArray();
                    continue;
                case 3:
                    // Random drops repeat under field 3, and each one is read by the random
                    // reader, so its field 15 is taken as xorGroup.
                    List<ProtoRandomLootInfo> protoRandomLootInfos = new List<ProtoRandomLootInfo>(0);
                    int randomDropsFieldNumber = reader.FieldNumber;
                    do
                    {
                        SubItemToken entryToken = ProtoReader.StartSubItem(reader);
                        protoRandomLootInfos.Add(ReadProtoRandomLootInfo(reader, null));
                        ProtoReader.EndSubItem(entryToken, reader);
                    }
                    while (reader.TryReadFieldHeader(randomDropsFieldNumber));
                    retval.randomDrops = protoRandomLootInfos.ToArray();
                    continue;
                case 4:
                    // Hero drops repeat under field 4, and each one is read by the hero reader, so
                    // fields 15 to 18 carry the hero data.
                    List<ProtoHeroLootInfo> protoHeroLootInfos = new List<ProtoHeroLootInfo>(0);
                    int heroDropsFieldNumber = reader.FieldNumber;
                    do
                    {
                        SubItemToken entryToken = ProtoReader.StartSubItem(reader);
                        protoHeroLootInfos.Add(ReadProtoHeroLootInfo(reader, null));
                        ProtoReader.EndSubItem(entryToken, reader);
                    }
                    while (reader.TryReadFieldHeader(heroDropsFieldNumber));
                    retval.heroDrops = protoHeroLootInfos.ToArray();
                    continue;
                case 5:
                    retval.icon = reader.ReadString();
                    continue;
                case 6:
                    retval.prefab = reader.ReadString();
                    continue;
                case 7:
                    // Purchase costs use the same string-to-int pair format as mill recipe costs,
                    // gathered while field-7 headers follow back to back.
                    List<KeyValuePair<string, int>> keyValuePairs = new List<KeyValuePair<string, int>>(0);
                    int purchaseCostsFieldNumber = reader.FieldNumber;
                    do
                    {
                        SubItemToken entryToken = ProtoReader.StartSubItem(reader);
                        keyValuePairs.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                        ProtoReader.EndSubItem(entryToken, reader);
                    }
                    while (reader.TryReadFieldHeader(purchaseCostsFieldNumber));
                    retval.purchaseCosts = keyValuePairs.ToArray();
                    continue;
                case 8:
                    // groups is one string, not a list; a second occurrence overwrites it.
                    retval.groups = reader.ReadString();
                    continue;
                case 201:
                    SubItemToken lootTableToken = ProtoReader.StartSubItem(reader);
                    // Field 201 wraps more loot-table fields. Passing retval in merges them into
                    // this table, so a drop list inside the block replaces an array set earlier
                    // only if that same field appears there.
                    retval = ReadProtoLootTable(reader, retval);
                    ProtoReader.EndSubItem(lootTableToken, reader);
                    continue;
            }
            reader.SkipField();
        }
        return retval;
    }
}
