/*
 * Turns protobuf wire data into inventory, map, level, quest, UI, language and achievement
 * configuration objects, using private static readers that all share one shape. Each reader fills
 * either an instance it is given or a new one. It loops over field headers until the ProtoReader
 * reports zero, which marks the end of the stream or of the current sub-item. Nested messages are
 * read by opening a sub-item token, calling the matching reader, and closing the token. This lets
 * the inner loop stop at the nested message's boundary and hand control back to the outer switch.
 * ReadProtoExpression is the nested reader most of the others rely on. Repeated fields collect
 * each run of consecutive entries with the same field number into a list, then store it as an
 * array.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
public partial class SVProtoSerializer2 : global::ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Reads one inventory item message field by field and returns the filled instance. Each known
    /// field number writes one member. Field numbers missing from the switch, such as 1, 2 or 4,
    /// fall to the default and are skipped, so a stream carrying extra fields still parses.
    /// </summary>
    private static ProtoInventoryItem ReadProtoInventoryItem(global::ProtoBuf.ProtoReader reader, ProtoInventoryItem retval = null)
    {
        // A caller-supplied instance is merged into rather than replaced. Members whose field
        // numbers never appear keep their current values, and a field present twice keeps the last
        // value read.
        if (retval == null) retval = new ProtoInventoryItem();
        int fieldNumber;
        // ReadFieldHeader returns the next field number, or zero once the message or sub-item is
        // exhausted. The loop ends there and the method returns whatever has been filled so far,
        // so an empty message yields an instance with no members set by this reader.
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            // Declared once per pass outside the switch because C# switch sections share one
            // scope. Every case that opens a sub-item reuses this variable, and each StartSubItem
            // must be matched by EndSubItem with the same token.
            global::ProtoBuf.SubItemToken token;
            switch (fieldNumber)
            {
                case 3:
                    // The purchase costs arrive as repeated sub-messages, each holding one
                    // string-to-int pair. The list starts empty and grows only through the
                    // do-while below, so it always holds at least one pair when this case runs.
                    global::System.Collections.Generic.List<global::System.Collections.Generic.KeyValuePair<string, int>> purchaseCosts = new global::System.Collections.Generic.List<global::System.Collections.Generic.KeyValuePair<string, int>>(0);
                    // Captures the field number just read, so the loop continues only while the
                    // next header repeats it. TryReadFieldHeader consumes a matching header and
                    // otherwise leaves the reader where it was for the outer loop.
                    var field = reader.FieldNumber;
                    do
                    {
                        // Each pair is length-delimited, so the token confines ReadKeyValuePair to
                        // that pair's bytes. EndSubItem then moves the reader past the pair before
                        // the next header check.
                        token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        purchaseCosts.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(field));
                    // Only a contiguous run is gathered here. For the field order 3, 3, 9, 3, the
                    // first two pairs form a two-element array, field 9 sets levelUnlock, and the
                    // final 3 starts a new one-element list whose array replaces the earlier one.
                    retval.purchaseCosts = purchaseCosts.ToArray();
                    break;
                case 9:
                    retval.levelUnlock = reader.ReadInt32();
                    break;
                case 15:
                    retval.icon = reader.ReadString();
                    break;
                case 16:
                    retval.showInBarn = reader.ReadBoolean();
                    break;
                case 17:
                    retval.showInSilo = reader.ReadBoolean();
                    break;
                case 19:
                    retval.source1 = reader.ReadString();
                    break;
                case 20:
                    retval.source2 = reader.ReadString();
                    break;
                case 21:
                    retval.source3 = reader.ReadString();
                    break;
                case 22:
                    retval.creationTimeSeconds = reader.ReadInt32();
                    break;
                case 23:
                    retval.creationAccelerationCashCost = reader.ReadInt32();
                    break;
                case 24:
                    retval.sellPrice = reader.ReadInt32();
                    break;
                case 25:
                    retval.hardCashPrice = reader.ReadInt32();
                    break;
                case 26:
                    retval.craftingLoot = reader.ReadString();
                    break;
                case 27:
                    retval.creationTimeFromScratchSeconds = reader.ReadInt32();
                    break;
                case 28:
                    retval.storageLimit = reader.ReadInt32();
                    break;
                case 30:
                    // The visibility expression is a nested message. It is read into a fresh
                    // ProtoExpression inside its own sub-item, so ReadProtoExpression's loop stops
                    // at the end of this field rather than consuming the item's remaining fields.
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.visibleExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 31:
                    retval.canBeVisibleBeforeAlmostUnlocked = reader.ReadBoolean();
                    break;
                case 32:
                    retval.minSeafaringAmount = reader.ReadInt32();
                    break;
                case 33:
                    retval.maxSeafaringAmount = reader.ReadInt32();
                    break;
                case 35:
                    retval.seafaringBlackList = reader.ReadBoolean();
                    break;
                case 38:
                    retval.dooberCollectSound = reader.ReadString();
                    break;
                case 43:
                    retval.hideInMerchantLevel = reader.ReadInt32();
                    break;
                case 44:
                    retval.difficulty = reader.ReadInt32();
                    break;
                case 45:
                    retval.offerPrice = reader.ReadInt32();
                    break;
                case 46:
                    retval.offerXp = reader.ReadInt32();
                    break;
                case 47:
                    retval.hideInDragonMerchantLevel = reader.ReadInt32();
                    break;
                case 49:
                    retval.maxInventoryCount = reader.ReadInt32();
                    break;
                case 50:
                    retval.canSendToBackForty = reader.ReadBoolean();
                    break;
                case 51:
                    retval.isBasic = reader.ReadBoolean();
                    break;
                case 52:
                    retval.craftingRewardOverride = reader.ReadString();
                    break;
                case 53:
                    retval.craftingRewardAmountOverride = reader.ReadInt32();
                    break;
                case 54:
                    retval.craftingLocationOverride = reader.ReadString();
                    break;
                case 55:
                    retval.isRare = reader.ReadBoolean();
                    break;
                case 56:
                    retval.minSeafaringPrice = reader.ReadInt32();
                    break;
                case 57:
                    retval.maxSeafaringPrice = reader.ReadInt32();
                    break;
                case 58:
                    retval.expansion1 = reader.ReadString();
                    break;
                case 59:
                    retval.expansion2 = reader.ReadString();
                    break;
                case 60:
                    retval.allowMaxOverflow = reader.ReadBoolean();
                    break;
                case 61:
                    retval.forEventId = reader.ReadString();
                    break;
                case 62:
                    retval.ordersBonusBarPoints = reader.ReadInt32();
                    break;
                case 63:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.customGrantExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 64:
                    retval.dooberOverride = reader.ReadString();
                    break;
                case 65:
                    retval.masteryId = reader.ReadString();
                    break;
                case 66:
                    retval.dooberPrefab = reader.ReadString();
                    break;
                case 67:
                    retval.millSource = reader.ReadString();
                    break;
                case 69:
                    retval.eventMilestoneGroup = reader.ReadString();
                    break;
                case 70:
                    retval.altIcon = reader.ReadString();
                    break;
                case 71:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.altVisualExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 72:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.eventCleanupExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 73:
                    retval.prizeBoxStack = reader.ReadBoolean();
                    break;
                case 74:
                    retval.selfDestructSeconds = reader.ReadInt32();
                    break;
                case 75:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.customNotifyExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 76:
                    retval.customNotifyPrefab = reader.ReadString();
                    break;
                case 77:
                    retval.poiDooberPrefab = reader.ReadString();
                    break;
                case 78:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.selfDestructExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 79:
                    retval.hideUpgradePanel = reader.ReadBoolean();
                    break;
                case 80:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.customUnlockExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 81:
                    retval.customUnlockText = reader.ReadString();
                    break;
                case 82:
                    retval.hideTimer = reader.ReadBoolean();
                    break;
                case 83:
                    retval.prizeBoxId = reader.ReadString();
                    break;
                case 84:
                    retval.usePrizeBoxV2 = reader.ReadBoolean();
                    break;
                case 85:
                    retval.visual3D = reader.ReadString();
                    break;
                case 86:
                    retval.iconPrefab = reader.ReadString();
                    break;
                case 87:
                    retval.themedItem = reader.ReadBoolean();
                    break;
                case 88:
                    retval.NPCSellerCoinMultiplier = reader.ReadInt32();
                    break;
                case 89:
                    retval.craftingLevelUnlockOverride = reader.ReadInt32();
                    break;
                case 90:
                    retval.craftingMaxOverflow = reader.ReadBoolean();
                    break;
                case 91:
                    // This is the one field in this reader read as a 64-bit integer. Reading it
                    // with ReadInt32 would fail or truncate for values beyond the 32-bit range.
                    retval.endTradeTimeStamp = reader.ReadInt64();
                    break;
                case 92:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.showInStorageExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 93:
                    retval.isEventPoint = reader.ReadBoolean();
                    break;
                case 94:
                    retval.dooberTweenCompleteSound = reader.ReadString();
                    break;
                case 95:
                    retval.forCruiseShip = reader.ReadBoolean();
                    break;
                default:
                    // Unknown field numbers are passed over using their wire type, which keeps the
                    // reader aligned on the next header instead of misreading payload bytes as a
                    // header.
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a bundle whose only recognised content is field 2, an item map from string to int.
    /// Every other field is skipped.
    /// </summary>
    private static ProtoInventoryBundle ReadProtoInventoryBundle(global::ProtoBuf.ProtoReader reader, ProtoInventoryBundle retval = null)
    {
        if (retval == null) retval = new ProtoInventoryBundle();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 2:
                    // No sub-item token is opened here. The dictionary helper is called with the
                    // reader just past the field header and must consume that field's payload
                    // itself. If field 2 appears again, a new dictionary from that occurrence
                    // replaces this one.
                    retval.items = ReadDictionary_System_String_System_Int32_(reader);
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads map obstruction data as two parallel collections: integer coordinate keys from field 2
    /// and terrain values from field 3. Both are filled by list helpers.
    /// </summary>
    private static ProtoMapObstruction ReadProtoMapObstruction(global::ProtoBuf.ProtoReader reader, ProtoMapObstruction retval = null)
    {
        if (retval == null) retval = new ProtoMapObstruction();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 2:
                    // The list helpers read from the current field header without a token opened
                    // here. Nothing in this method ties the lengths of coordinateKeys and
                    // terrainData together, so any pairing between them depends on the data.
                    retval.coordinateKeys = ReadList_System_Int32_(reader);
                    break;
                case 3:
                    retval.terrainData = ReadList_SVObstructionManager_TerrainType_(reader);
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads debris positions as two separate integer arrays, x from field 2 and y from field 3.
    /// Each array is built from its own run of repeated values.
    /// </summary>
    private static ProtoMapDebris ReadProtoMapDebris(global::ProtoBuf.ProtoReader reader, ProtoMapDebris retval = null)
    {
        if (retval == null) retval = new ProtoMapDebris();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 2:
                    // Each entry is one varint read directly, not a sub-message, so no token is
                    // needed. For fields 2, 2, 2, 3, 3, xcoords becomes a three-element array and
                    // ycoords a two-element array.
                    global::System.Collections.Generic.List<int> xcoords = new global::System.Collections.Generic.List<int>(0);
                    var field = reader.FieldNumber;
                    do
                    {
                        xcoords.Add(reader.ReadInt32());
                    } while (reader.TryReadFieldHeader(field));
                    retval.xcoords = xcoords.ToArray();
                    break;
                case 3:
                    global::System.Collections.Generic.List<int> ycoords = new global::System.Collections.Generic.List<int>(0);
                    // The capture needs its own name because the case 2 section already declares
                    // field in the switch's shared scope. Reusing the name would not compile.
                    var ycoordsFieldNumber = reader.FieldNumber;
                    do
                    {
                        ycoords.Add(reader.ReadInt32());
                    } while (reader.TryReadFieldHeader(ycoordsFieldNumber));
                    // The two arrays are assigned independently. Their lengths come only from how
                    // many entries each field carried, and a later separate run of either field
                    // replaces that array.
                    retval.ycoords = ycoords.ToArray();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads one level's numeric settings. Field 6 and any number not listed fall to the default
    /// and are skipped.
    /// </summary>
    private static ProtoLevel ReadProtoLevel(global::ProtoBuf.ProtoReader reader, ProtoLevel retval = null)
    {
        if (retval == null) retval = new ProtoLevel();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 2:
                    retval.level = reader.ReadInt32();
                    break;
                case 3:
                    retval.xpRequirement = reader.ReadInt32();
                    break;
                case 4:
                    retval.desiredMins = reader.ReadInt32();
                    break;
                case 5:
                    // The float is decoded by the shared ReadFloat helper rather than a
                    // ProtoReader call directly. It consumes the field's payload in the same way
                    // the Int32 reads do.
                    retval.coinsPerCrown = ReadFloat(reader);
                    break;
                case 7:
                    retval.crateSize = reader.ReadInt32();
                    break;
                case 8:
                    retval.boostCoinPriceMultiplier = reader.ReadInt32();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a setting that can carry a string from field 2 and an expression from field 3. The
    /// cases are independent, so a message containing both fields fills both members.
    /// </summary>
    private static ProtoSetting ReadProtoSetting(global::ProtoBuf.ProtoReader reader, ProtoSetting retval = null)
    {
        if (retval == null) retval = new ProtoSetting();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            global::ProtoBuf.SubItemToken token;
            switch (fieldNumber)
            {
                case 2:
                    retval.stringValue = reader.ReadString();
                    break;
                case 3:
                    // The expression is bounded by its own sub-item, so that reader stops at its
                    // end and control returns here for any fields that follow.
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.expressionValue = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads an experiment's default integer value and whether it should be fetched from the
    /// server. Any other field is skipped.
    /// </summary>
    private static ProtoExperiment ReadProtoExperiment(global::ProtoBuf.ProtoReader reader, ProtoExperiment retval = null)
    {
        if (retval == null) retval = new ProtoExperiment();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 2:
                    retval.defaultValue = reader.ReadInt32();
                    break;
                case 3:
                    retval.fetchFromServer = reader.ReadBoolean();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a marketing popup's two expressions, requirements from field 2 and action from field
    /// 7, along with a retry flag. Fields 4 to 6 are not handled and are skipped.
    /// </summary>
    private static ProtoMarketingPopup ReadProtoMarketingPopup(global::ProtoBuf.ProtoReader reader, ProtoMarketingPopup retval = null)
    {
        if (retval == null) retval = new ProtoMarketingPopup();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            global::ProtoBuf.SubItemToken token;
            switch (fieldNumber)
            {
                case 2:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.requirements = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 3:
                    retval.retry = reader.ReadBoolean();
                    break;
                case 7:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.action = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads one quest reward: an item, an amount, a group id, a loot table and an ignore-storage
    /// flag. Field 3 is not handled and is skipped. ReadProtoQuest calls this inside a sub-item for
    /// each entry of its rewards field.
    /// </summary>
    private static ProtoQuestReward ReadProtoQuestReward(global::ProtoBuf.ProtoReader reader, ProtoQuestReward retval = null)
    {
        if (retval == null) retval = new ProtoQuestReward();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.item = reader.ReadString();
                    break;
                case 2:
                    retval.amount = reader.ReadInt32();
                    break;
                case 4:
                    retval.groupId = reader.ReadString();
                    break;
                case 5:
                    retval.lootTable = reader.ReadString();
                    break;
                case 6:
                    retval.ignoreStorageLimit = reader.ReadBoolean();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a quest group with an id, display strings, and two expressions for requirements and
    /// visibility. ReadProtoQuest calls it inside a sub-item for each element of its rewardGroups
    /// field.
    /// </summary>
    private static ProtoQuestGroup ReadProtoQuestGroup(global::ProtoBuf.ProtoReader reader, ProtoQuestGroup retval = null)
    {
        if (retval == null) retval = new ProtoQuestGroup();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            global::ProtoBuf.SubItemToken token;
            switch (fieldNumber)
            {
                case 1:
                    retval.id = reader.ReadString();
                    break;
                case 2:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.requirements = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 3:
                    retval.icon = reader.ReadString();
                    break;
                case 4:
                    retval.locKey = reader.ReadString();
                    break;
                case 5:
                    retval.shortKey = reader.ReadString();
                    break;
                case 6:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.visibleExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a quest definition. Each expression field is read through ReadProtoExpression inside
    /// its own sub-item. The tasks, start actions, complete actions, rewards and reward groups are
    /// repeated sub-messages, each gathered into an array. Field numbers not listed, such as 1, 6
    /// or 13, are skipped.
    /// </summary>
    private static ProtoQuest ReadProtoQuest(global::ProtoBuf.ProtoReader reader, ProtoQuest retval = null)
    {
        if (retval == null) retval = new ProtoQuest();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            global::ProtoBuf.SubItemToken token;
            switch (fieldNumber)
            {
                case 2:
                    retval.visible = reader.ReadBoolean();
                    break;
                case 3:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.requirements = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 4:
                    retval.spawnsFrom = reader.ReadString();
                    break;
                case 5:
                    retval.questLine = reader.ReadString();
                    break;
                case 8:
                    retval.durationSeconds = reader.ReadInt32();
                    break;
                case 9:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.startAfter = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 10:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.startBy = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 11:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.finishBy = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 12:
                    // Each task is its own length-delimited message. ReadProtoQuestTask runs
                    // inside a token so it stops at that task's end, and EndSubItem must follow
                    // before TryReadFieldHeader can see the next field-12 header.
                    global::System.Collections.Generic.List<ProtoQuestTask> tasks = new global::System.Collections.Generic.List<ProtoQuestTask>(0);
                    // Only an unbroken run of field 12 is collected. If another field number comes
                    // between two runs, the second run builds a new array that replaces this one.
                    var field = reader.FieldNumber;
                    do
                    {
                        token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        tasks.Add(ReadProtoQuestTask(reader, null));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(field));
                    retval.tasks = tasks.ToArray();
                    break;
                case 14:
                    retval.showIntroDialog = reader.ReadBoolean();
                    break;
                case 15:
                    retval.introDialog = reader.ReadString();
                    break;
                case 16:
                    retval.progressDialog = reader.ReadString();
                    break;
                case 17:
                    retval.completeDialog = reader.ReadString();
                    break;
                case 18:
                    retval.expiringDialog = reader.ReadString();
                    break;
                case 19:
                    retval.expiredDialog = reader.ReadString();
                    break;
                case 23:
                    retval.questIcon = reader.ReadString();
                    break;
                case 25:
                    retval.giverName = reader.ReadString();
                    break;
                case 26:
                    retval.autoStart = reader.ReadBoolean();
                    break;
                case 27:
                    retval.autoSpawn = reader.ReadBoolean();
                    break;
                case 28:
                    global::System.Collections.Generic.List<SVProtoAction> onStartActions = new global::System.Collections.Generic.List<SVProtoAction>(0);
                    // Each repeated field in this switch needs a distinct variable for its
                    // captured number, because all case sections share one scope with the field
                    // variable from case 12.
                    var onStartActionsFieldNumber = reader.FieldNumber;
                    do
                    {
                        token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        // Start actions and complete actions use the same element reader. They
                        // differ only by field number, 28 versus 29, which decides which array
                        // each run fills.
                        onStartActions.Add(ReadSVProtoAction(reader, null));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(onStartActionsFieldNumber));
                    retval.onStartActions = onStartActions.ToArray();
                    break;
                case 29:
                    global::System.Collections.Generic.List<SVProtoAction> onCompleteActions = new global::System.Collections.Generic.List<SVProtoAction>(0);
                    var onCompleteActionsFieldNumber = reader.FieldNumber;
                    do
                    {
                        token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        onCompleteActions.Add(ReadSVProtoAction(reader, null));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(onCompleteActionsFieldNumber));
                    retval.onCompleteActions = onCompleteActions.ToArray();
                    break;
                case 30:
                    retval.autoComplete = reader.ReadBoolean();
                    break;
                case 31:
                    retval.giverIntroAnimation = reader.ReadString();
                    break;
                case 32:
                    retval.giverProgressAnimation = reader.ReadString();
                    break;
                case 33:
                    retval.giverCompletionAnimation = reader.ReadString();
                    break;
                case 34:
                    retval.completeSoundId = reader.ReadString();
                    break;
                case 35:
                    global::System.Collections.Generic.List<ProtoQuestReward> rewards = new global::System.Collections.Generic.List<ProtoQuestReward>(0);
                    var rewardsFieldNumber = reader.FieldNumber;
                    do
                    {
                        token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        // Passing null makes ReadProtoQuestReward create a new reward for each
                        // element, so no state is carried over between rewards in the same run.
                        rewards.Add(ReadProtoQuestReward(reader, null));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(rewardsFieldNumber));
                    retval.rewards = rewards.ToArray();
                    break;
                case 37:
                    retval.timerIcon = reader.ReadString();
                    break;
                case 38:
                    retval.questLogCellBackground = reader.ReadString();
                    break;
                case 39:
                    global::System.Collections.Generic.List<ProtoQuestGroup> rewardGroups = new global::System.Collections.Generic.List<ProtoQuestGroup>(0);
                    var rewardGroupsFieldNumber = reader.FieldNumber;
                    do
                    {
                        token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        // Reward groups are full ProtoQuestGroup messages, each bounded by its own
                        // token, so their nested expressions are read inside a second level of
                        // sub-items.
                        rewardGroups.Add(ReadProtoQuestGroup(reader, null));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while (reader.TryReadFieldHeader(rewardGroupsFieldNumber));
                    retval.rewardGroups = rewardGroups.ToArray();
                    break;
                case 41:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.showInUI = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 42:
                    retval.showQuestHudTimer = reader.ReadBoolean();
                    break;
                case 43:
                    retval.autoPopExpiring = reader.ReadBoolean();
                    break;
                case 44:
                    retval.autoPopExpired = reader.ReadBoolean();
                    break;
                case 45:
                    retval.inheritStartTime = reader.ReadBoolean();
                    break;
                case 46:
                    // Like coinsPerCrown in ReadProtoLevel, this float is decoded through the
                    // shared ReadFloat helper.
                    retval.questLogCellBGScaleOverride = ReadFloat(reader);
                    break;
                case 47:
                    retval.isFTUE = reader.ReadBoolean();
                    break;
                case 48:
                    retval.invisibleAutoComplete = reader.ReadBoolean();
                    break;
                case 49:
                    retval.expireSilently = reader.ReadBoolean();
                    break;
                case 50:
                    retval.markCompleteOnExpire = reader.ReadBoolean();
                    break;
                case 51:
                    retval.logPriority = reader.ReadInt32();
                    break;
                case 52:
                    retval.rewardIconOverride = reader.ReadString();
                    break;
                case 53:
                    retval.rewardTextOverride = reader.ReadString();
                    break;
                case 54:
                    retval.resetTimerOnFirstSight = reader.ReadBoolean();
                    break;
                case 55:
                    retval.showAfterCompleteUntilExpire = reader.ReadBoolean();
                    break;
                case 56:
                    retval.isStoryMoment = reader.ReadBoolean();
                    break;
                case 57:
                    retval.questLogCellPrefab = reader.ReadString();
                    break;
                case 58:
                    retval.consumeTaskItems = reader.ReadBoolean();
                    break;
                case 59:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.autoCompleteExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads one quest task's strings, counts and flags. The task type is decoded through an enum
    /// helper, and fields 8, 9, 11, 12 and 15 are skipped.
    /// </summary>
    private static ProtoQuestTask ReadProtoQuestTask(global::ProtoBuf.ProtoReader reader, ProtoQuestTask retval = null)
    {
        // A new task is built through its two-argument constructor with both arguments null. The
        // fields read below then overwrite whatever members they name.
        if (retval == null) retval = new ProtoQuestTask(null, null);
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.id = reader.ReadString();
                    break;
                case 2:
                    retval.quest = reader.ReadString();
                    break;
                case 3:
                    // The type field is turned into QuestTaskType by the ReadQuestTaskType helper,
                    // which reads the field's payload rather than ReadInt32 being called here.
                    retval.type = ReadQuestTaskType(reader);
                    break;
                case 4:
                    retval.subtype = reader.ReadString();
                    break;
                case 5:
                    retval.param = reader.ReadString();
                    break;
                case 6:
                    retval.amount = reader.ReadInt32();
                    break;
                case 7:
                    retval.history = reader.ReadBoolean();
                    break;
                case 10:
                    retval.icon = reader.ReadString();
                    break;
                case 13:
                    retval.hardCash = reader.ReadInt32();
                    break;
                case 14:
                    retval.param2 = reader.ReadString();
                    break;
                case 16:
                    retval.softCash = reader.ReadInt32();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a map zone: scene names, an active flag, a tile origin and extent, an everything flag,
    /// and a content map.
    /// </summary>
    private static ProtoMapZone ReadProtoMapZone(global::ProtoBuf.ProtoReader reader, ProtoMapZone retval = null)
    {
        if (retval == null) retval = new ProtoMapZone();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 2:
                    retval.sceneFileName = reader.ReadString();
                    break;
                case 3:
                    retval.sceneRootNode = reader.ReadString();
                    break;
                case 4:
                    retval.isActive = reader.ReadBoolean();
                    break;
                case 5:
                    retval.xTileOrigin = reader.ReadInt32();
                    break;
                case 6:
                    retval.yTileOrigin = reader.ReadInt32();
                    break;
                case 7:
                    retval.tilesX = reader.ReadInt32();
                    break;
                case 8:
                    retval.tilesY = reader.ReadInt32();
                    break;
                case 9:
                    // Content maps string keys to byte arrays and is read by the dictionary helper
                    // without a token opened here. A repeated field 9 replaces the earlier
                    // dictionary rather than merging into it.
                    retval.content = ReadDictionary_System_String_System_Byte___(reader);
                    break;
                case 10:
                    retval.isEverything = reader.ReadBoolean();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads UI manager data as three string arrays plus a string-to-string map, keyed by fields 2
    /// to 5.
    /// </summary>
    private static ProtoUIManagerData ReadProtoUIManagerData(global::ProtoBuf.ProtoReader reader, ProtoUIManagerData retval = null)
    {
        if (retval == null) retval = new ProtoUIManagerData();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 2:
                    global::System.Collections.Generic.List<string> atlasPrefabs = new global::System.Collections.Generic.List<string>(0);
                    var field = reader.FieldNumber;
                    do
                    {
                        // Strings are read directly with no sub-item token, so each value ends at
                        // its own length prefix. For fields 2, 2, 3, atlasPrefabs gets two names
                        // and dialogPrefabs one.
                        atlasPrefabs.Add(reader.ReadString());
                    } while (reader.TryReadFieldHeader(field));
                    retval.atlasPrefabs = atlasPrefabs.ToArray();
                    break;
                case 3:
                    global::System.Collections.Generic.List<string> dialogPrefabs = new global::System.Collections.Generic.List<string>(0);
                    // Named apart from field for the same shared switch scope reason that applies
                    // in the other readers with more than one repeated field.
                    var dialogPrefabsFieldNumber = reader.FieldNumber;
                    do
                    {
                        dialogPrefabs.Add(reader.ReadString());
                    } while (reader.TryReadFieldHeader(dialogPrefabsFieldNumber));
                    retval.dialogPrefabs = dialogPrefabs.ToArray();
                    break;
                case 4:
                    global::System.Collections.Generic.List<string> alphaSplittedAtlases = new global::System.Collections.Generic.List<string>(0);
                    var alphaSplittedAtlasesFieldNumber = reader.FieldNumber;
                    do
                    {
                        alphaSplittedAtlases.Add(reader.ReadString());
                    } while (reader.TryReadFieldHeader(alphaSplittedAtlasesFieldNumber));
                    retval.alphaSplittedAtlases = alphaSplittedAtlases.ToArray();
                    break;
                case 5:
                    retval.prefabNameFromComponentType = ReadDictionary_System_String_System_String_(reader);
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a language entry whose only recognised content is a byte payload in field 2.
    /// </summary>
    private static ProtoLanguage ReadProtoLanguage(global::ProtoBuf.ProtoReader reader, ProtoLanguage retval = null)
    {
        if (retval == null) retval = new ProtoLanguage();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 2:
                    // Passing null to AppendBytes yields a new array holding just this field's
                    // bytes. If field 2 appears again, the later array replaces the earlier one
                    // rather than being joined to it.
                    retval.data = global::ProtoBuf.ProtoReader.AppendBytes(null, reader);
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads an expression as the repeated strings of field 1, stored as rpnStream. Nearly every
    /// other reader here calls this inside a sub-item, so its loop ends at that sub-item's
    /// boundary. If field 1 never appears, rpnStream is left as the new instance had it.
    /// </summary>
    private static ProtoExpression ReadProtoExpression(global::ProtoBuf.ProtoReader reader, ProtoExpression retval = null)
    {
        if (retval == null) retval = new ProtoExpression();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    global::System.Collections.Generic.List<string> rpnStream = new global::System.Collections.Generic.List<string>(0);
                    var field = reader.FieldNumber;
                    do
                    {
                        // Strings are added in stream order, so the array keeps the exact token
                        // sequence. For three consecutive field-1 strings, rpnStream holds those
                        // three in the order written.
                        rpnStream.Add(reader.ReadString());
                    } while (reader.TryReadFieldHeader(field));
                    retval.rpnStream = rpnStream.ToArray();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads an achievement: two expressions for progress (field 2) and active (field 15), platform
    /// ids, loot names, an icon, a reward item, and integer step, unlock level and sequence values.
    /// </summary>
    private static ProtoAchievement ReadProtoAchievement(global::ProtoBuf.ProtoReader reader, ProtoAchievement retval = null)
    {
        if (retval == null) retval = new ProtoAchievement();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            global::ProtoBuf.SubItemToken token;
            switch (fieldNumber)
            {
                case 2:
                    // The progress expression is bounded by its own token, so the following fields
                    // 3 to 14 are read by this method's loop and not by ReadProtoExpression.
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.progress = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                case 3:
                    retval.disableOnVisit = reader.ReadBoolean();
                    break;
                case 4:
                    retval.gameCenterId = reader.ReadString();
                    break;
                case 5:
                    retval.googlePlayId = reader.ReadString();
                    break;
                case 6:
                    retval.loot = reader.ReadString();
                    break;
                case 7:
                    retval.googlePlayIdProduction = reader.ReadString();
                    break;
                case 8:
                    retval.icon = reader.ReadString();
                    break;
                case 9:
                    retval.rewardItem = reader.ReadString();
                    break;
                case 10:
                    retval.steps = reader.ReadInt32();
                    break;
                case 11:
                    retval.levelUnlock = reader.ReadInt32();
                    break;
                case 12:
                    retval.group = reader.ReadString();
                    break;
                case 13:
                    retval.sequence = reader.ReadInt32();
                    break;
                case 14:
                    retval.altLoot = reader.ReadString();
                    break;
                case 15:
                    token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.active = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }
}
#pragma warning restore CS1591, CS0612, CS3021, IDE1006
