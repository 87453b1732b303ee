#pragma warning disable CS1591, CS0612, CS3021, IDE1006
using global::System;
using global::System.Collections.Generic;

public partial class SVProtoSerializer2 : global::ProtoBuf.Meta.TypeModel {
    /// <summary>
    /// Fills a ProtoRealLeague from the fields of the current message. Passing an existing instance
    /// as retval merges into it rather than allocating, which is how the nested cases re-enter the
    /// method. Scalar fields are overwritten each time they appear, so the last value on the wire
    /// wins. Fields that never appear keep whatever the constructor set.
    /// </summary>
    private static global::ProtoRealLeague ReadProtoRealLeague(global::ProtoBuf.ProtoReader reader, global::ProtoRealLeague retval = null)
    {
        // A null retval means a top-level or list-element read, so a new object is made. A
        // non-null one comes from a merge and must be kept as is.
        if(retval == null) retval = new global::ProtoRealLeague();
        int fieldNumber;
        // ReadFieldHeader returns zero when the current sub-item or stream ends, and that ends the
        // loop. Each positive value is the number of the next field, and exactly one branch below
        // must consume that field's payload before the next header can be read.
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                // Field 271 wraps more fields of this same object in a length-delimited sub-item.
                // The recursive call gets retval, so those fields land on the same instance.
                // EndSubItem then moves the reader to the sub-item's end, and the outer loop goes
                // on with the enclosing message.
                case 271: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    // Assigning the result keeps retval correct. The shown readers return the
                    // object they were given when it is not null.
                    retval = ReadProtoRealLeague(reader, retval);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                // Field 265 passes this same instance to the ProtoLeague reader so its fields are
                // filled in place. The cast back means that reader must return an object that is a
                // ProtoRealLeague, or an InvalidCastException is thrown.
                case 265: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval = (global::ProtoRealLeague)global::SVProtoSerializer2.ReadProtoLeague(reader, retval);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 2: retval.numParticipants = reader.ReadInt32(); break;
                case 4: retval.iconName = reader.ReadString(); break;
                case 100: retval.tierPrefix = reader.ReadString(); break;
                // Each tier message sits in its own sub-item. TryReadFieldHeader keeps the loop
                // going only while the very next header has the same field number. For example,
                // three tier entries in a row become an array of length 3.
                case 101: {
                    var __pbn__tiers = new System.Collections.Generic.List<ProtoRealLeagueTier>();
                    // The field number is saved before the loop because TryReadFieldHeader
                    // compares each following header against it. When the numbers do not match,
                    // that header is left for the outer loop.
                    int lastFieldNumberRead = reader.FieldNumber;
                    do {
                        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        // The tier reader is called with its default null retval, so each element
                        // is a new object.
                        __pbn__tiers.Add(ReadProtoRealLeagueTier(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while(reader.TryReadFieldHeader(lastFieldNumberRead));
                    // The array holds this run only. If field 101 shows up again after some other
                    // field, a new list is started and this assignment replaces the earlier array
                    // instead of adding to it.
                    retval.tiers = __pbn__tiers.ToArray();
                    break;
                }
                // Rewards follow the same run-of-adjacent-entries rule as tiers. Each reward is
                // its own sub-item read into a new object.
                case 102: {
                    var __pbn__rewards = new System.Collections.Generic.List<ProtoRealLeagueReward>();
                    int lastFieldNumberRead = reader.FieldNumber;
                    do {
                        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        __pbn__rewards.Add(ReadProtoRealLeagueReward(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while(reader.TryReadFieldHeader(lastFieldNumberRead));
                    // As with tiers, a later non-adjacent run of field 102 replaces this array.
                    retval.rewards = __pbn__rewards.ToArray();
                    break;
                }
                case 104: retval.promoteRank = reader.ReadInt32(); break;
                case 105: retval.demoteRank = reader.ReadInt32(); break;
                case 107: retval.leagueIcon = reader.ReadString(); break;
                // The league category goes through its own enum helper, not ReadInt32 like the
                // integer fields around it.
                case 108: retval.leagueCategory = ReadLeagueCategory(reader); break;
                case 109: retval.leagueLevel = reader.ReadInt32(); break;
                case 110: retval.promoteLootTableId = reader.ReadString(); break;
                // Unknown field numbers are skipped whole, so data that carries more fields than
                // this reader knows can still be read. SkipField uses the wire type from the
                // header just read.
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads one tier. The tiers loop calls it once per element inside the sub-item that loop
    /// opened, so this header loop stops at that element's end.
    /// </summary>
    private static global::ProtoRealLeagueTier ReadProtoRealLeagueTier(global::ProtoBuf.ProtoReader reader, global::ProtoRealLeagueTier retval = null)
    {
        if(retval == null) retval = new global::ProtoRealLeagueTier();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 2: retval.tierPrefix = reader.ReadString(); break;
                case 3: retval.tierId = reader.ReadString(); break;
                // The requirements expression is a nested message in its own sub-item. Null is
                // passed instead of the current value, so whatever object the call returns is
                // assigned to requirements each time field 4 appears.
                case 4: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.requirements = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads one league reward, called once per element by the rewards loop. It has no self-merging
    /// field, and anything other than fields 2, 3 and 5 is skipped.
    /// </summary>
    private static global::ProtoRealLeagueReward ReadProtoRealLeagueReward(global::ProtoBuf.ProtoReader reader, global::ProtoRealLeagueReward retval = null)
    {
        if(retval == null) retval = new global::ProtoRealLeagueReward();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 2: retval.id = reader.ReadString(); break;
                case 3: retval.rank = reader.ReadInt32(); break;
                case 5: retval.lootTableId = reader.ReadString(); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Knows only field 1, a string-to-string map. The map helper is called right after the header
    /// without a sub-item opened here. Its result is assigned to mappings, so a later field 1
    /// overwrites the reference set by an earlier one.
    /// </summary>
    private static global::ProtoBlobExpansionsUpgrade ReadProtoBlobExpansionsUpgrade(global::ProtoBuf.ProtoReader reader, global::ProtoBlobExpansionsUpgrade retval = null)
    {
        if(retval == null) retval = new global::ProtoBlobExpansionsUpgrade();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 1: retval.mappings = ReadDictionary_System_String_System_String_(reader); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Same shape as the expansions upgrade reader: field 1 is the only known field and goes to the
    /// string-to-string map helper.
    /// </summary>
    private static global::ProtoBlobEntitiesUpgrade ReadProtoBlobEntitiesUpgrade(global::ProtoBuf.ProtoReader reader, global::ProtoBlobEntitiesUpgrade retval = null)
    {
        if(retval == null) retval = new global::ProtoBlobEntitiesUpgrade();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 1: retval.mappings = ReadDictionary_System_String_System_String_(reader); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Field 1 is handed to a list helper that returns the transform entries. As with the maps, no
    /// sub-item is opened here, and the result is assigned to transforms.
    /// </summary>
    private static global::ProtoBlobEntityTransformsUpgrade ReadProtoBlobEntityTransformsUpgrade(global::ProtoBuf.ProtoReader reader, global::ProtoBlobEntityTransformsUpgrade retval = null)
    {
        if(retval == null) retval = new global::ProtoBlobEntityTransformsUpgrade();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 1: retval.transforms = ReadList_ProtoBlobEntityTransformsUpgrade_ProtoBlobEntityTransformsUpgradeEntry_(reader); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads one entity transform entry made of three strings in fields 1 to 3. Any other field is
    /// skipped, and a repeated field keeps its last value.
    /// </summary>
    private static global::ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry ReadProtoBlobEntityTransformsUpgrade_ProtoBlobEntityTransformsUpgradeEntry(global::ProtoBuf.ProtoReader reader, global::ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry retval = null)
    {
        if(retval == null) retval = new global::ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 1: retval.entityName = reader.ReadString(); break;
                case 2: retval.propertyName = reader.ReadString(); break;
                case 3: retval.propertyValue = reader.ReadString(); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// A third reader with the same single-map layout as the expansions and entities upgrade
    /// readers.
    /// </summary>
    private static global::ProtoBlobHeroesUpgrade ReadProtoBlobHeroesUpgrade(global::ProtoBuf.ProtoReader reader, global::ProtoBlobHeroesUpgrade retval = null)
    {
        if(retval == null) retval = new global::ProtoBlobHeroesUpgrade();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 1: retval.mappings = ReadDictionary_System_String_System_String_(reader); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a habitat definition. Field 268 merges a nested message into the same instance, as
    /// field 271 does for leagues. The other fields mix maps, a repeated level list and scalars.
    /// </summary>
    private static global::ProtoCritterHabitat ReadProtoCritterHabitat(global::ProtoBuf.ProtoReader reader, global::ProtoCritterHabitat retval = null)
    {
        if(retval == null) retval = new global::ProtoCritterHabitat();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 268: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval = ReadProtoCritterHabitat(reader, retval);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                // Feeds is a map from string to feed message read by a helper. Each feed value is
                // the kind of object ReadProtoCritterHabitatFeed builds.
                case 2: retval.feeds = ReadDictionary_System_String_ProtoCritterHabitatFeed_(reader); break;
                case 3: retval.icon = reader.ReadString(); break;
                case 4: retval.xpItem = reader.ReadString(); break;
                // Levels keep wire order: the first adjacent entry becomes levels[0]. Each level
                // is its own sub-item read into a new object.
                case 5: {
                    var __pbn__levels = new System.Collections.Generic.List<ProtoCritterHabitatLevel>();
                    int lastFieldNumberRead = reader.FieldNumber;
                    do {
                        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        __pbn__levels.Add(ReadProtoCritterHabitatLevel(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while(reader.TryReadFieldHeader(lastFieldNumberRead));
                    retval.levels = __pbn__levels.ToArray();
                    break;
                }
                // Expansion costs map strings to 32-bit integers through a helper. Its result
                // replaces the whole dictionary reference each time field 6 appears.
                case 6: retval.expansionCosts = ReadDictionary_System_String_System_Int32_(reader); break;
                // The background enum is read by its own helper, like the other enum-typed fields
                // in this file.
                case 7: retval.uiBackground = ReadProtoCritterHabitat_UI_BACKGROUND(reader); break;
                case 9: retval.levelUnlock = reader.ReadInt32(); break;
                case 10: retval.constructionTimeSeconds = reader.ReadInt32(); break;
                case 11: retval.constructionAccelerationCashCost = reader.ReadInt32(); break;
                case 12: retval.constructionLoot = reader.ReadString(); break;
                case 13: retval.defaultCritterUIBackground = reader.ReadString(); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads one habitat level, called per element of the levels loop. Xp is its only integer
    /// field; the other three are strings.
    /// </summary>
    private static global::ProtoCritterHabitatLevel ReadProtoCritterHabitatLevel(global::ProtoBuf.ProtoReader reader, global::ProtoCritterHabitatLevel retval = null)
    {
        if(retval == null) retval = new global::ProtoCritterHabitatLevel();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 1: retval.xp = reader.ReadInt32(); break;
                case 2: retval.rewardLocKey = reader.ReadString(); break;
                case 3: retval.rewardIcon = reader.ReadString(); break;
                case 4: retval.bonusLootTable = reader.ReadString(); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a critter definition. Field 269 merges a nested message into the same instance, the
    /// same way the habitat and league readers do.
    /// </summary>
    private static global::ProtoCritter ReadProtoCritter(global::ProtoBuf.ProtoReader reader, global::ProtoCritter retval = null)
    {
        if(retval == null) retval = new global::ProtoCritter();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 269: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval = ReadProtoCritter(reader, retval);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 2: retval.visual = reader.ReadString(); break;
                case 3: retval.visualUI = reader.ReadString(); break;
                case 4: retval.visualUIBackground = reader.ReadString(); break;
                case 5: retval.visualController = reader.ReadString(); break;
                case 6: retval.overrideController = reader.ReadString(); break;
                case 7: retval.lootTableId = reader.ReadString(); break;
                // Rarity is read by a critter-specific enum helper, not the boost rarity helper
                // used further down.
                case 8: retval.rarity = ReadProtoCritter_RARITY(reader); break;
                case 9: retval.habitatLevelRequired = reader.ReadInt32(); break;
                case 10: retval.photoItem = reader.ReadString(); break;
                case 11: retval.favoriteFeedIcon = reader.ReadString(); break;
                // Repeated strings have no sub-item: each element is a length-prefixed string read
                // directly. Adjacent occurrences of field 12 are collected, so two icon names in a
                // row give an array of length 2.
                case 12: {
                    var __pbn__specialDropIcons = new System.Collections.Generic.List<string>();
                    int lastFieldNumberRead = reader.FieldNumber;
                    do {
                        __pbn__specialDropIcons.Add(reader.ReadString());
                    } while(reader.TryReadFieldHeader(lastFieldNumberRead));
                    retval.specialDropIcons = __pbn__specialDropIcons.ToArray();
                    break;
                }
                case 13: retval.soundIdEnter = reader.ReadString(); break;
                case 14: retval.lockScreenPriority = reader.ReadInt32(); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads one feed, the value type of a habitat's feeds map. It has no self-merging field.
    /// </summary>
    private static global::ProtoCritterHabitatFeed ReadProtoCritterHabitatFeed(global::ProtoBuf.ProtoReader reader, global::ProtoCritterHabitatFeed retval = null)
    {
        if(retval == null) retval = new global::ProtoCritterHabitatFeed();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 1: retval.waitTime = reader.ReadInt32(); break;
                // Weight and filter expressions are two separate fields read by the same
                // string-to-expression map helper. Each result is assigned on its own.
                case 2: retval.critterWeightExpressions = ReadDictionary_System_String_ProtoExpression_(reader); break;
                case 3: retval.critterFilterExpressions = ReadDictionary_System_String_ProtoExpression_(reader); break;
                // The UI critter names are gathered from adjacent field 4 entries, the same way as
                // the critter's special drop icons.
                case 4: {
                    var __pbn__uiCritters = new System.Collections.Generic.List<string>();
                    int lastFieldNumberRead = reader.FieldNumber;
                    do {
                        __pbn__uiCritters.Add(reader.ReadString());
                    } while(reader.TryReadFieldHeader(lastFieldNumberRead));
                    retval.uiCritters = __pbn__uiCritters.ToArray();
                    break;
                }
                case 5: retval.uiPhotos = reader.ReadInt32(); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads themed content. Field 272 merges a nested message into the same instance. Four
    /// different fields each hold an expression, and each is read in its own sub-item.
    /// </summary>
    private static global::ProtoThemedContent ReadProtoThemedContent(global::ProtoBuf.ProtoReader reader, global::ProtoThemedContent retval = null)
    {
        if(retval == null) retval = new global::ProtoThemedContent();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 272: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval = ReadProtoThemedContent(reader, retval);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 2: retval.nameLocKey = reader.ReadString(); break;
                // The start and end time expressions are read the same way, each in its own
                // sub-item with a null retval. Either one stays at its default when its field is
                // missing.
                case 3: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.startTimeExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 4: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.endTimeExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 5: retval.iconName = reader.ReadString(); break;
                case 6: retval.eventOverLocKey = reader.ReadString(); break;
                case 7: retval.finalFTUEQuestId = reader.ReadString(); break;
                // The art and quest toggle expressions are read the same way as the time
                // expressions, and each one that appears is replaced by the returned object.
                case 8: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.artOnOffExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 9: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.questOnOffExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 10: retval.socialGiftItemId = reader.ReadString(); break;
                // Phases and social gift loots use list helpers with no sub-item opened here.
                // Their elements are the objects built by the two small readers after this method.
                case 11: retval.phases = ReadList_ProtoThemedContentPhase_(reader); break;
                case 12: retval.socialGiftLoots = ReadList_ProtoThemedContentSocialGiftLoots_(reader); break;
                // Stored item ids are collected as a run of adjacent field 13 strings, in wire
                // order.
                case 13: {
                    var __pbn__topSortedStoredItems = new System.Collections.Generic.List<string>();
                    int lastFieldNumberRead = reader.FieldNumber;
                    do {
                        __pbn__topSortedStoredItems.Add(reader.ReadString());
                    } while(reader.TryReadFieldHeader(lastFieldNumberRead));
                    retval.topSortedStoredItems = __pbn__topSortedStoredItems.ToArray();
                    break;
                }
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads one themed content phase: a quest id and an icon name. Any other field is skipped.
    /// </summary>
    private static global::ProtoThemedContentPhase ReadProtoThemedContentPhase(global::ProtoBuf.ProtoReader reader, global::ProtoThemedContentPhase retval = null)
    {
        if(retval == null) retval = new global::ProtoThemedContentPhase();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 1: retval.questId = reader.ReadString(); break;
                case 2: retval.iconName = reader.ReadString(); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads one social gift loot entry: a loot table id and the number of gifts it needs, read as
    /// a 32-bit integer.
    /// </summary>
    private static global::ProtoThemedContentSocialGiftLoots ReadProtoThemedContentSocialGiftLoots(global::ProtoBuf.ProtoReader reader, global::ProtoThemedContentSocialGiftLoots retval = null)
    {
        if(retval == null) retval = new global::ProtoThemedContentSocialGiftLoots();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 1: retval.lootTableId = reader.ReadString(); break;
                case 2: retval.socialGiftsNeeded = reader.ReadInt32(); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a boost template. Field 274 merges a nested message into the same instance. The
    /// template itself is a string-to-string map, and applyOrder is a plain integer.
    /// </summary>
    private static global::ProtoBoostTemplate ReadProtoBoostTemplate(global::ProtoBuf.ProtoReader reader, global::ProtoBoostTemplate retval = null)
    {
        if(retval == null) retval = new global::ProtoBoostTemplate();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 274: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval = ReadProtoBoostTemplate(reader, retval);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 2: retval.type = ReadBoostModifierType(reader); break;
                case 3: retval.template = ReadDictionary_System_String_System_String_(reader); break;
                case 4: retval.applyOrder = reader.ReadInt32(); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a boost config. Field 275 merges a nested message into the same instance. It holds
    /// strings, a parameter map, three enums, a duration, a list of extra costs and a nested type
    /// config.
    /// </summary>
    private static global::ProtoBoostConfig ReadProtoBoostConfig(global::ProtoBuf.ProtoReader reader, global::ProtoBoostConfig retval = null)
    {
        if(retval == null) retval = new global::ProtoBoostConfig();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 275: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval = ReadProtoBoostConfig(reader, retval);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 2: retval.item = reader.ReadString(); break;
                case 3: retval.target = reader.ReadString(); break;
                case 4: retval.template = reader.ReadString(); break;
                case 5: retval.templateParams = ReadDictionary_System_String_System_String_(reader); break;
                case 6: retval.groupType = ReadProtoBoostConfig_Group(reader); break;
                case 7: retval.duration = reader.ReadInt32(); break;
                case 8: retval.rarity = ReadProtoBoostConfig_Rarity(reader); break;
                case 9: retval.icon = reader.ReadString(); break;
                case 10: retval.vfxType = ReadProtoBoostConfig_VFX_TYPE(reader); break;
                // Each extra cost is a key/value message in its own sub-item, read by the pair
                // helper. The result is an array, not a dictionary, so it keeps wire order and can
                // hold the same key more than once.
                case 11: {
                    var __pbn__additionalActivationCosts = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, int>>();
                    int lastFieldNumberRead = reader.FieldNumber;
                    do {
                        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        __pbn__additionalActivationCosts.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while(reader.TryReadFieldHeader(lastFieldNumberRead));
                    retval.additionalActivationCosts = __pbn__additionalActivationCosts.ToArray();
                    break;
                }
                // The config's own socialboostType string is read separately from the one inside
                // typeData, and nothing here checks that the two agree.
                case 12: retval.socialboostType = reader.ReadString(); break;
                // The nested type config is read with a null retval, so its result replaces
                // typeData on each occurrence instead of being merged into the existing one.
                case 13: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.typeData = ReadProtoBoostTypeConfig(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a boost type config. Field 287 merges a nested message into the same instance, and the
    /// three known fields are two strings and a toaster weight.
    /// </summary>
    private static global::ProtoBoostTypeConfig ReadProtoBoostTypeConfig(global::ProtoBuf.ProtoReader reader, global::ProtoBoostTypeConfig retval = null)
    {
        if(retval == null) retval = new global::ProtoBoostTypeConfig();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 287: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval = ReadProtoBoostTypeConfig(reader, retval);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 2: retval.socialboostType = reader.ReadString(); break;
                case 3: retval.toasterWeight = reader.ReadInt32(); break;
                case 4: retval.textKey = reader.ReadString(); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads one buy offer, called once per element by the manager's buyOffers loop. It has no
    /// self-merging field.
    /// </summary>
    private static global::SocialBoostBuyOffer ReadSocialBoostBuyOffer(global::ProtoBuf.ProtoReader reader, global::SocialBoostBuyOffer retval = null)
    {
        if(retval == null) retval = new global::SocialBoostBuyOffer();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 2: retval.item = reader.ReadString(); break;
                case 3: retval.costCurrency = reader.ReadString(); break;
                // The cost count is an expression message read in its own sub-item, not a fixed
                // integer, so the returned object is stored as is.
                case 4: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.costCountExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 5: retval.cooldown = reader.ReadInt32(); break;
                case 6: retval.scrollCount = reader.ReadInt32(); break;
                // The guaranteed type uses the same rarity enum helper as the boost config's
                // rarity field.
                case 7: retval.guaranteedType = ReadProtoBoostConfig_Rarity(reader); break;
                case 8: retval.guaranteedCount = reader.ReadInt32(); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads the social boost manager. Field 277 merges a nested message into the same instance,
    /// and field 2 collects adjacent buy-offer sub-items into an array.
    /// </summary>
    private static global::ProtoSocialBoostManager ReadProtoSocialBoostManager(global::ProtoBuf.ProtoReader reader, global::ProtoSocialBoostManager retval = null)
    {
        if(retval == null) retval = new global::ProtoSocialBoostManager();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 277: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval = ReadProtoSocialBoostManager(reader, retval);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 2: {
                    var __pbn__buyOffers = new System.Collections.Generic.List<SocialBoostBuyOffer>();
                    int lastFieldNumberRead = reader.FieldNumber;
                    do {
                        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        __pbn__buyOffers.Add(ReadSocialBoostBuyOffer(reader));
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    } while(reader.TryReadFieldHeader(lastFieldNumberRead));
                    retval.buyOffers = __pbn__buyOffers.ToArray();
                    break;
                }
                case 3: retval.levelLock = reader.ReadInt32(); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a news entry. Field 278 merges a nested message into the same instance, and
    /// showRequirements is an expression read in its own sub-item.
    /// </summary>
    private static global::ProtoGameNews ReadProtoGameNews(global::ProtoBuf.ProtoReader reader, global::ProtoGameNews retval = null)
    {
        if(retval == null) retval = new global::ProtoGameNews();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 278: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval = ReadProtoGameNews(reader, retval);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 2: retval.type = ReadProtoGameNews_NEWSTYPE(reader); break;
                case 3: retval.icon = reader.ReadString(); break;
                case 4: retval.motdId = reader.ReadString(); break;
                case 5: retval.externalURL = reader.ReadString(); break;
                case 6: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.showRequirements = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads an avatar. Field 279 merges a nested message into the same instance. Currency and
    /// amount are separate fields, and unlockExpression is a nested expression.
    /// </summary>
    private static global::ProtoAvatar ReadProtoAvatar(global::ProtoBuf.ProtoReader reader, global::ProtoAvatar retval = null)
    {
        if(retval == null) retval = new global::ProtoAvatar();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 279: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval = ReadProtoAvatar(reader, retval);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 2: retval.currency = reader.ReadString(); break;
                case 3: retval.amount = reader.ReadInt32(); break;
                case 4: retval.icon = reader.ReadString(); break;
                case 5: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.unlockExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads matchmaking settings. Field 280 merges a nested message into the same instance. Fields
    /// 2 to 29 are read straight into strings or integers, and only fields 18 and 24 use 64-bit
    /// reads.
    /// </summary>
    private static global::ProtoMatchmaking ReadProtoMatchmaking(global::ProtoBuf.ProtoReader reader, global::ProtoMatchmaking retval = null)
    {
        if(retval == null) retval = new global::ProtoMatchmaking();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 280: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval = ReadProtoMatchmaking(reader, retval);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 2: retval.incentivizedKeyGrantFlag = reader.ReadString(); break;
                case 3: retval.coOpIncentiveReward = reader.ReadString(); break;
                case 4: retval.coOpIncentiveAmount = reader.ReadInt32(); break;
                case 5: retval.incentivizedkeyGrantIcon = reader.ReadString(); break;
                case 6: retval.MADBuckets = reader.ReadString(); break;
                case 7: retval.LoginsBuckets = reader.ReadString(); break;
                case 8: retval.LevelBuckets = reader.ReadString(); break;
                case 9: retval.masterOnOff = reader.ReadString(); break;
                case 10: retval.madBucketKey = reader.ReadString(); break;
                case 11: retval.loginBucketKey = reader.ReadString(); break;
                case 12: retval.levelBucketKey = reader.ReadString(); break;
                case 13: retval.timestampKey = reader.ReadString(); break;
                case 14: retval.dataCollectionExperiment = reader.ReadString(); break;
                case 15: retval.medianMadBucketKey = reader.ReadString(); break;
                case 16: retval.medianLoginBucketKey = reader.ReadString(); break;
                case 17: retval.medianLevelBucketKey = reader.ReadString(); break;
                // ReadInt64 keeps update-frequency values outside the 32-bit range, unlike the
                // Int32 fields around it.
                case 18: retval.alliancePlayerValuesUpdateFrequency = reader.ReadInt64(); break;
                case 19: retval.coOpsFTUEID = reader.ReadString(); break;
                case 20: retval.MADWeightFallback = reader.ReadString(); break;
                case 21: retval.LoginsWeightFallback = reader.ReadString(); break;
                case 22: retval.CurrentLevelWeightFallback = reader.ReadString(); break;
                case 23: retval.coOpStateDuringRampFlag = reader.ReadString(); break;
                // The cooldown also uses ReadInt64, so it has the same 64-bit range as field 18.
                case 24: retval.keyPickIncentiveCoolDown = reader.ReadInt64(); break;
                case 25: retval.keyPickIncentiveKey = reader.ReadString(); break;
                case 26: retval.joinCoOpMOTDExperiment = reader.ReadString(); break;
                // Minimum and maximum member counts are stored as read. Nothing here checks that
                // the minimum is no greater than the maximum.
                case 27: retval.minimumNumberOfMembers = reader.ReadInt32(); break;
                case 28: retval.maximumNumberOfMembers = reader.ReadInt32(); break;
                case 29: retval.guildInviteStatus = reader.ReadString(); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads one login-series reward. Field 281 merges a nested message into the same instance. The
    /// reward type enum is read by its own helper, and the other fields are ids, counts, a duration
    /// and localisation keys.
    /// </summary>
    private static global::ProtoLoginSeriesReward_Reward ReadProtoLoginSeriesReward_Reward(global::ProtoBuf.ProtoReader reader, global::ProtoLoginSeriesReward_Reward retval = null)
    {
        if(retval == null) retval = new global::ProtoLoginSeriesReward_Reward();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 281: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval = ReadProtoLoginSeriesReward_Reward(reader, retval);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 2: retval.type = ReadProtoLoginSeriesReward_Reward_Type(reader); break;
                case 3: retval.rewardId = reader.ReadString(); break;
                case 4: retval.count = reader.ReadInt32(); break;
                case 5: retval.titleKey = reader.ReadString(); break;
                case 6: retval.descriptionKey = reader.ReadString(); break;
                case 7: retval.duration = reader.ReadInt32(); break;
                case 8: retval.iapId = reader.ReadString(); break;
                case 9: retval.titleActiveKey = reader.ReadString(); break;
                case 10: retval.descriptionActiveKey = reader.ReadString(); break;
                case 11: retval.bonusKey = reader.ReadString(); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a login-series date window. Field 282 merges a nested message into the same instance,
    /// and the start and end expressions are each read in their own sub-item with a null retval.
    /// </summary>
    private static global::ProtoLoginSeriesReward_Date ReadProtoLoginSeriesReward_Date(global::ProtoBuf.ProtoReader reader, global::ProtoLoginSeriesReward_Date retval = null)
    {
        if(retval == null) retval = new global::ProtoLoginSeriesReward_Date();
        int fieldNumber;
        while((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch(fieldNumber)
            {
                case 282: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval = ReadProtoLoginSeriesReward_Date(reader, retval);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 2: retval.seriesId = reader.ReadString(); break;
                case 3: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.startTimeExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 4: {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    retval.endTimeExpression = ReadProtoExpression(reader, null);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    break;
                }
                case 5: retval.rewardId = reader.ReadString(); break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

}
#pragma warning restore CS1591, CS0612, CS3021, IDE1006
