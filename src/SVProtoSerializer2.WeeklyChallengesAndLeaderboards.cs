/*
 * Deserializes weekly challenge events, tournaments, reward reels, blob upgrades,
 * message-of-the-day data, community links, leaderboards, leagues and faux leaderboard members
 * from a protobuf-net ProtoReader, as static methods on a partial TypeModel. Every reader takes an
 * optional instance or creates one, reads field headers until ReadFieldHeader returns zero,
 * dispatches on the field number, and skips unknown numbers. Nested messages are bracketed by
 * StartSubItem and EndSubItem around the matching reader. Repeated fields are gathered while the
 * next header keeps the same number. Type hierarchies travel as extra high-numbered fields that
 * either merge into the current object or swap in a derived one.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System.Collections.Generic;

public partial class SVProtoSerializer2 : TypeModel
{
    
    /// <summary>
    /// Fills the given validator, or a new one when null is passed, so one object can absorb
    /// several encodings of the same message; any field missing from the stream keeps whatever
    /// value the object already held.
    /// </summary>
    private static ProtoEosExperiment.ValueValidator ReadProtoEosExperiment_ValueValidator(ProtoReader reader, ProtoEosExperiment.ValueValidator retval = null)
    {
        if (retval == null) retval = new ProtoEosExperiment.ValueValidator();
        // ReadFieldHeader returns the next field number, or zero once the enclosing sub-item or
        // the stream ends, and that zero is what ends the loop; the wire type read with the header
        // stays on the reader and governs the following Read call.
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 1:
                    retval.variants = reader.ReadString();
                    break;
                case 2:
                    retval.variables = reader.ReadString();
                    break;
                case 3:
                {
                    // StartSubItem reads the length prefix and limits the reader to that many
                    // bytes, so ReadProtoExpression's own header loop stops at the end of the
                    // expression; EndSubItem with the same token restores the outer limit and has
                    // to run before the next outer header is read.
                    var _token = ProtoReader.StartSubItem(reader);
                    retval.validator = ReadProtoExpression(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                default:
                    // An unknown field number is skipped according to its wire type, so data
                    // carrying extra fields still loads; without this skip the unread payload
                    // bytes would be decoded as the next header.
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }
    
    /// <summary>
    /// All nine fields are scalars read in place with no sub-items, so a number that appears twice
    /// simply overwrites the earlier value and the last occurrence wins.
    /// </summary>
    private static ProtoRewardReel ReadProtoRewardReel(ProtoReader reader, ProtoRewardReel retval = null)
    {
        if (retval == null) retval = new ProtoRewardReel();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 1:
                    // The loot table, the cost items and the free spin item are kept as id
                    // strings; nothing here resolves them to other objects.
                    retval.lootTableId = reader.ReadString();
                    break;
                case 2:
                    retval.spinCostItem = reader.ReadString();
                    break;
                case 3:
                    // spinCostAmount and respinCostAmount pair with the item ids at fields 2 and
                    // 4, but each of the four fields is stored on its own and any of them may be
                    // absent.
                    retval.spinCostAmount = reader.ReadInt32();
                    break;
                case 4:
                    retval.respinCostItem = reader.ReadString();
                    break;
                case 5:
                    retval.respinCostAmount = reader.ReadInt32();
                    break;
                case 6:
                    retval.freeSpinItem = reader.ReadString();
                    break;
                case 7:
                    retval.teaserLootTableId = reader.ReadString();
                    break;
                case 8:
                    retval.minTeaserCount = reader.ReadInt32();
                    break;
                case 9:
                    retval.firstTeaserItemId = reader.ReadString();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }
    
    /// <summary>
    /// Field numbers fall into ranges: 2 to 12 for state, schedule, requirements and content lists,
    /// 100 to 104 for dialog and panel names, and 1000 to 1007 for challenge timing, points item,
    /// slots, thresholds, reward tiers, icon and tournaments. Tags 258 and 237 carry hierarchy data
    /// instead of values.
    /// </summary>
    private static ProtoWeeklyChallengeEventV2 ReadProtoWeeklyChallengeEventV2(ProtoReader reader, ProtoWeeklyChallengeEventV2 retval = null)
    {
        if (retval == null) retval = new ProtoWeeklyChallengeEventV2();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                // Field 258 wraps another encoding of this same type; recursing with retval merges
                // its fields into the current object instead of building a second one.
                case 258:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = ReadProtoWeeklyChallengeEventV2(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                // Field 237 passes this same object to the EventV2 reader and casts the result
                // back, so fields decoded there land on the weekly challenge object; the cast
                // throws if that reader returns an object of an unrelated type.
                case 237:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = (ProtoWeeklyChallengeEventV2)ReadProtoEventV2(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 2:
                    // The state is decoded straight from the current field with no StartSubItem,
                    // unlike the expression fields that follow.
                    retval.state = ReadProtoEventV2State(reader);
                    break;
                case 3:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    // startTimestamp, endTimestamp and requirements are each nested expression
                    // messages rather than plain numbers, so each needs its own sub-item bracket.
                    retval.startTimestamp = ReadProtoExpression(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 4:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval.endTimestamp = ReadProtoExpression(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 5:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval.requirements = ReadProtoExpression(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 6:
                    retval.levelUnlock = reader.ReadInt32();
                    break;
                case 7:
                {
                    // A repeated field arrives as consecutive entries sharing one number; saving
                    // that number lets TryReadFieldHeader keep consuming while the next header
                    // matches and leave a non-matching header for the outer loop. The do-while
                    // form is needed because the outer loop has already read the first entry's
                    // header.
                    var items = new List<ProtoEventV2GemTab>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        var _token = ProtoReader.StartSubItem(reader);
                        items.Add(ReadProtoEventV2GemTab(reader));
                        ProtoReader.EndSubItem(_token, reader);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    // The list is created anew each time this case runs, so with two gem tabs,
                    // then field 8, then one more gem tab, gemTabs ends holding only that last
                    // single tab.
                    retval.gemTabs = items.ToArray();
                    break;
                }
                case 8:
                    retval.introFTUEQuestId = reader.ReadString();
                    break;
                case 9:
                    retval.endFTUEQuestId = reader.ReadString();
                    break;
                case 10:
                {
                    // Bonus quests, and below them temp buildings, thresholds, reward tiers and
                    // tournaments, follow the same run-by-run pattern, each entry wrapped in its
                    // own sub-item.
                    var items = new List<ProtoEventV2BonusQuest>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        var _token = ProtoReader.StartSubItem(reader);
                        items.Add(ReadProtoEventV2BonusQuest(reader));
                        ProtoReader.EndSubItem(_token, reader);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    retval.bonusQuests = items.ToArray();
                    break;
                }
                case 11:
                    // The experiment is kept as a name string; this reader does not look it up.
                    retval.experiment = reader.ReadString();
                    break;
                case 12:
                {
                    var items = new List<ProtoEventV2TempBuilding>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        var _token = ProtoReader.StartSubItem(reader);
                        items.Add(ReadProtoEventV2TempBuilding(reader));
                        ProtoReader.EndSubItem(_token, reader);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    retval.tempBuildings = items.ToArray();
                    break;
                }
                case 100:
                    // Fields 100 to 104 are strings naming dialogs and a progress panel, stored
                    // exactly as read.
                    retval.GemDialog = reader.ReadString();
                    break;
                case 101:
                    retval.RewardDialog = reader.ReadString();
                    break;
                case 102:
                    retval.CleanupDialog = reader.ReadString();
                    break;
                case 103:
                    retval.BonusRewardDialog = reader.ReadString();
                    break;
                case 104:
                    retval.BonusQuestProgressPanel = reader.ReadString();
                    break;
                case 1000:
                    // Both durations are read as 64-bit integers, unlike the 32-bit levelUnlock
                    // and numSlotsPerTier.
                    retval.challengeTimeSeconds = reader.ReadInt64();
                    break;
                case 1001:
                    retval.coolDownTimeSeconds = reader.ReadInt64();
                    break;
                case 1002:
                    retval.eventPointsItemId = reader.ReadString();
                    break;
                case 1003:
                    retval.numSlotsPerTier = reader.ReadInt32();
                    break;
                case 1004:
                {
                    // Each threshold goes through the same reader that the faux league uses for
                    // its tuning thresholds, so a change to that message affects both callers.
                    var items = new List<ProtoWeeklyChallengeEventV2Threshold>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        var _token = ProtoReader.StartSubItem(reader);
                        items.Add(ReadProtoWeeklyChallengeEventV2Threshold(reader));
                        ProtoReader.EndSubItem(_token, reader);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    retval.thresholds = items.ToArray();
                    break;
                }
                case 1005:
                {
                    var items = new List<ProtoWeeklyChallengeRewardTier>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        var _token = ProtoReader.StartSubItem(reader);
                        items.Add(ReadProtoWeeklyChallengeRewardTier(reader));
                        ProtoReader.EndSubItem(_token, reader);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    retval.rewardTiers = items.ToArray();
                    break;
                }
                case 1006:
                    retval.challengeIcon = reader.ReadString();
                    break;
                case 1007:
                {
                    // Each tournament config nests one level further, because every tournament
                    // carries its own repeated reward reels.
                    var items = new List<ProtoWeeklyChallengeTournament>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        var _token = ProtoReader.StartSubItem(reader);
                        items.Add(ReadProtoWeeklyChallengeTournament(reader));
                        ProtoReader.EndSubItem(_token, reader);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    retval.tournamentConfigs = items.ToArray();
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
    /// Field numbers start at 3 here, so numbers 1 and 2, like any other unknown number, fall to
    /// the default skip.
    /// </summary>
    private static ProtoWeeklyChallengeEventV2Threshold ReadProtoWeeklyChallengeEventV2Threshold(ProtoReader reader, ProtoWeeklyChallengeEventV2Threshold retval = null)
    {
        if (retval == null) retval = new ProtoWeeklyChallengeEventV2Threshold();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 3:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    // tierBaseValue is a nested expression, while the multipliers and percentages
                    // below are plain numbers.
                    retval.tierBaseValue = ReadProtoExpression(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 4:
                {
                    // Floats are collected one per header while the number stays 4; ReadFloat runs
                    // without a sub-item, so each entry is a bare value and not a nested message.
                    var items = new List<float>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        items.Add(ReadFloat(reader));
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    // tierMultipliers and madMultipliers come from separate field numbers and
                    // never mix, and as with every repeated case a later, non-adjacent run of the
                    // same number replaces the array built earlier.
                    retval.tierMultipliers = items.ToArray();
                    break;
                }
                case 5:
                    retval.prevProgressPercentSubtract = ReadFloat(reader);
                    break;
                case 6:
                    retval.prevProgressPercentMultiplier = ReadFloat(reader);
                    break;
                case 7:
                    // The four LvlPctAdd values arrive as separate scalar fields, 7 and 8 as
                    // integers and 9 and 10 as floats, and each is stored as it comes, in whatever
                    // order it arrives.
                    retval.LvlPctAdd_MinLvl = reader.ReadInt32();
                    break;
                case 8:
                    retval.LvlPctAdd_MaxLvl = reader.ReadInt32();
                    break;
                case 9:
                    retval.LvlPctAdd_MinPct = ReadFloat(reader);
                    break;
                case 10:
                    retval.LvlPctAdd_MaxPct = ReadFloat(reader);
                    break;
                case 11:
                {
                    var items = new List<float>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        items.Add(ReadFloat(reader));
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    retval.madMultipliers = items.ToArray();
                    break;
                }
                case 12:
                    // experimentName and the variants list at field 13 are read independently; any
                    // link between them is left to code that uses the threshold.
                    retval.experimentName = reader.ReadString();
                    break;
                case 13:
                {
                    var items = new List<int>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        // Variants are read as bare 32-bit integers, one per header, with the same
                        // run-gathering rule as the float lists.
                        items.Add(reader.ReadInt32());
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    retval.variants = items.ToArray();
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
    /// Reads a tournament config made of an id, a repeated list of reward reels and two leaderboard
    /// id strings; the leaderboard ids are kept as text and not resolved here.
    /// </summary>
    private static ProtoWeeklyChallengeTournament ReadProtoWeeklyChallengeTournament(ProtoReader reader, ProtoWeeklyChallengeTournament retval = null)
    {
        if (retval == null) retval = new ProtoWeeklyChallengeTournament();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 1:
                    retval.id = reader.ReadString();
                    break;
                case 2:
                {
                    var items = new List<ProtoRewardReel>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        // Each reel is its own sub-item, so ReadProtoRewardReel stops at that
                        // reel's end rather than running into the next one.
                        var _token = ProtoReader.StartSubItem(reader);
                        items.Add(ReadProtoRewardReel(reader));
                        ProtoReader.EndSubItem(_token, reader);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    retval.tournamentBuffReels = items.ToArray();
                    break;
                }
                case 3:
                    retval.fauxLeaderboardId = reader.ReadString();
                    break;
                case 4:
                    retval.realLeaderboardId = reader.ReadString();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }
    
    /// <summary>
    /// tierIdx is stored as read; nothing here sorts tiers or matches them to thresholds, and field
    /// 1 is skipped as unknown.
    /// </summary>
    private static ProtoWeeklyChallengeRewardTier ReadProtoWeeklyChallengeRewardTier(ProtoReader reader, ProtoWeeklyChallengeRewardTier retval = null)
    {
        if (retval == null) retval = new ProtoWeeklyChallengeRewardTier();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 2:
                    retval.tierIdx = reader.ReadInt32();
                    break;
                case 3:
                    retval.lootTableId = reader.ReadString();
                    break;
                case 4:
                    retval.experimentName = reader.ReadString();
                    break;
                case 5:
                {
                    var items = new List<int>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        // The variants list at field 5 follows the same run-gathering rule as the
                        // other repeated integer fields.
                        items.Add(reader.ReadInt32());
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    retval.variants = items.ToArray();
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
    /// Field 259 merges another encoding into the same object, and fields 4 to 7 each hold one
    /// nested upgrade part read by its own reader inside a sub-item.
    /// </summary>
    private static ProtoBlobUpgrade ReadProtoBlobUpgrade(ProtoReader reader, ProtoBlobUpgrade retval = null)
    {
        if (retval == null) retval = new ProtoBlobUpgrade();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 259:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = ReadProtoBlobUpgrade(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 2:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    // fromVersions is a nested range message read by ReadRange_System_Int32_,
                    // whereas toVersion at field 3 is a single integer read in place.
                    retval.fromVersions = ReadRange_System_Int32_(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 3:
                    retval.toVersion = reader.ReadInt32();
                    break;
                case 4:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval.expansionsUpgrade = ReadProtoBlobExpansionsUpgrade(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 5:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval.entitiesUpgrade = ReadProtoBlobEntitiesUpgrade(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 6:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval.heroesUpgrade = ReadProtoBlobHeroesUpgrade(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 7:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval.entityTransformsUpgrade = ReadProtoBlobEntityTransformsUpgrade(reader);
                    ProtoReader.EndSubItem(_token, reader);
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
    /// Apart from the self-merge at 260, every field is a scalar: strings for fields 2 to 18 and
    /// floats for the three target offsets at 19 to 21.
    /// </summary>
    private static ProtoGenericMotdData ReadProtoGenericMotdData(ProtoReader reader, ProtoGenericMotdData retval = null)
    {
        if (retval == null) retval = new ProtoGenericMotdData();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 260:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = ReadProtoGenericMotdData(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 2:
                    retval.title_locKey = reader.ReadString();
                    break;
                case 3:
                    retval.subtitle_locKey = reader.ReadString();
                    break;
                case 4:
                    retval.button_locKey = reader.ReadString();
                    break;
                case 5:
                    retval.button_messageName = reader.ReadString();
                    break;
                case 6:
                    // The three content blocks use consecutive numbers 6 to 9, 10 to 13 and 14 to
                    // 17 for title key, description key, image and visual head in the same order.
                    retval.content1_title_locKey = reader.ReadString();
                    break;
                case 7:
                    retval.content1_desc_locKey = reader.ReadString();
                    break;
                case 8:
                    retval.content1_image = reader.ReadString();
                    break;
                case 9:
                    retval.content1_visualHeadUI = reader.ReadString();
                    break;
                case 10:
                    retval.content2_title_locKey = reader.ReadString();
                    break;
                case 11:
                    retval.content2_desc_locKey = reader.ReadString();
                    break;
                case 12:
                    retval.content2_image = reader.ReadString();
                    break;
                case 13:
                    retval.content2_visualHeadUI = reader.ReadString();
                    break;
                case 14:
                    retval.content3_title_locKey = reader.ReadString();
                    break;
                case 15:
                    retval.content3_desc_locKey = reader.ReadString();
                    break;
                case 16:
                    retval.content3_image = reader.ReadString();
                    break;
                case 17:
                    retval.content3_visualHeadUI = reader.ReadString();
                    break;
                case 18:
                    retval.target_map_entity = reader.ReadString();
                    break;
                case 19:
                    // The target offsets go through ReadFloat like the other float fields in this
                    // reader family, with no sub-item.
                    retval.target_offset_x = ReadFloat(reader);
                    break;
                case 20:
                    retval.target_offset_y = ReadFloat(reader);
                    break;
                case 21:
                    retval.target_offset_zoom = ReadFloat(reader);
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }
    
    /// <summary>
    /// Reads a link with a title key, an image name and a URL string; 261 merges another encoding
    /// into the same object.
    /// </summary>
    private static ProtoCommunityLink ReadProtoCommunityLink(ProtoReader reader, ProtoCommunityLink retval = null)
    {
        if (retval == null) retval = new ProtoCommunityLink();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 261:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = ReadProtoCommunityLink(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 2:
                    retval.title_locKey = reader.ReadString();
                    break;
                case 3:
                    retval.image_name = reader.ReadString();
                    break;
                case 4:
                    retval.link_URL = reader.ReadString();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }
    
    /// <summary>
    /// The concrete type is decided by the data: tags 263, 264 and 270 replace retval with a new
    /// object from the periodic, faux or real reader, while 262 merges into the current object.
    /// </summary>
    private static ProtoAbstractLeaderboard ReadProtoAbstractLeaderboard(ProtoReader reader, ProtoAbstractLeaderboard retval = null)
    {
        if (retval == null) retval = new ProtoAbstractLeaderboard();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                // The periodic reader is called without retval, so it allocates a new object;
                // because of this, only fields 2 to 4 that come after this tag end up on the
                // returned leaderboard.
                case 263:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = (ProtoAbstractLeaderboard)ReadProtoPeriodicLeaderboard(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 264:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = (ProtoAbstractLeaderboard)ReadProtoFauxPeriodicLeaderboard(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 270:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = (ProtoAbstractLeaderboard)ReadProtoRealLeaderboard(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 262:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = ReadProtoAbstractLeaderboard(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 2:
                    // durationSeconds, startDateTimestamp and updateFrequencySeconds use numbers 2
                    // to 4 in every leaderboard reader here, so whichever reader is active can
                    // store them; only the start timestamp is 64-bit.
                    retval.durationSeconds = reader.ReadInt32();
                    break;
                case 3:
                    retval.startDateTimestamp = reader.ReadInt64();
                    break;
                case 4:
                    retval.updateFrequencySeconds = reader.ReadInt32();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }
    
    /// <summary>
    /// Adds periodSeconds at field 100 to the shared fields: 264 and 270 switch to new faux or real
    /// objects, 263 merges recursively, and 262 hands the current object to the abstract reader.
    /// </summary>
    private static ProtoPeriodicLeaderboard ReadProtoPeriodicLeaderboard(ProtoReader reader, ProtoPeriodicLeaderboard retval = null)
    {
        if (retval == null) retval = new ProtoPeriodicLeaderboard();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 264:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = (ProtoPeriodicLeaderboard)ReadProtoFauxPeriodicLeaderboard(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 270:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = (ProtoPeriodicLeaderboard)ReadProtoRealLeaderboard(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 263:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = ReadProtoPeriodicLeaderboard(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 262:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    // The abstract reader can itself meet a derived tag inside this sub-item and
                    // return a different object, so the value assigned back to retval may not be
                    // the one passed in.
                    retval = (ProtoPeriodicLeaderboard)ReadProtoAbstractLeaderboard(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 2:
                    retval.durationSeconds = reader.ReadInt32();
                    break;
                case 3:
                    retval.startDateTimestamp = reader.ReadInt64();
                    break;
                case 4:
                    retval.updateFrequencySeconds = reader.ReadInt32();
                    break;
                case 100:
                    retval.periodSeconds = reader.ReadInt32();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }
    
    /// <summary>
    /// Adds participant and league proto id lists at 200 and 202 and a curves prefab name at 201 on
    /// top of the periodic fields; 264 merges, while 263 and 262 pass this object to the base
    /// readers and cast the result back.
    /// </summary>
    private static ProtoFauxPeriodicLeaderboard ReadProtoFauxPeriodicLeaderboard(ProtoReader reader, ProtoFauxPeriodicLeaderboard retval = null)
    {
        if (retval == null) retval = new ProtoFauxPeriodicLeaderboard();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 264:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = ReadProtoFauxPeriodicLeaderboard(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 263:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    // Passing retval lets the base readers fill this faux object in place;
                    // whatever they return is cast back to the faux type before reading continues.
                    retval = (ProtoFauxPeriodicLeaderboard)ReadProtoPeriodicLeaderboard(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 262:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = (ProtoFauxPeriodicLeaderboard)ReadProtoAbstractLeaderboard(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 2:
                    retval.durationSeconds = reader.ReadInt32();
                    break;
                case 3:
                    retval.startDateTimestamp = reader.ReadInt64();
                    break;
                case 4:
                    retval.updateFrequencySeconds = reader.ReadInt32();
                    break;
                case 100:
                    retval.periodSeconds = reader.ReadInt32();
                    break;
                case 200:
                {
                    // Participant ids are read as bare strings, one per header, gathered while the
                    // number stays 200.
                    var items = new List<string>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        items.Add(reader.ReadString());
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    retval.potentialParticipantProtoIds = items.ToArray();
                    break;
                }
                case 201:
                    retval.curvesPrefabName = reader.ReadString();
                    break;
                case 202:
                {
                    var items = new List<string>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        items.Add(reader.ReadString());
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    // League proto ids are stored as strings; matching them to league objects
                    // happens outside this reader.
                    retval.leagueProtoIds = items.ToArray();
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
    /// As with the abstract leaderboard, 266 and 271 replace retval with a new faux or real league,
    /// so only fields 2 and 4 read after such a tag reach the returned object, while 265 merges
    /// into the current one.
    /// </summary>
    private static ProtoLeague ReadProtoLeague(ProtoReader reader, ProtoLeague retval = null)
    {
        if (retval == null) retval = new ProtoLeague();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 266:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = (ProtoLeague)ReadProtoFauxLeague(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 271:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = (ProtoLeague)ReadProtoRealLeague(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 265:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = ReadProtoLeague(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 2:
                    retval.numParticipants = reader.ReadInt32();
                    break;
                // Field 3 has no case here, so it is skipped like any unknown number.
                case 4:
                    retval.iconName = reader.ReadString();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }
    
    /// <summary>
    /// Extends the league fields with entry requirements, rank reward loot ids and tuning
    /// thresholds; 266 merges and 265 passes this object to the league reader and casts the result
    /// back.
    /// </summary>
    private static ProtoFauxLeague ReadProtoFauxLeague(ProtoReader reader, ProtoFauxLeague retval = null)
    {
        if (retval == null) retval = new ProtoFauxLeague();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 266:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = ReadProtoFauxLeague(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 265:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = (ProtoFauxLeague)ReadProtoLeague(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 2:
                    retval.numParticipants = reader.ReadInt32();
                    break;
                case 4:
                    retval.iconName = reader.ReadString();
                    break;
                case 100:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    // entryRequirements is a nested expression and needs its sub-item bracket for
                    // the same reason as the expression fields above.
                    retval.entryRequirements = ReadProtoExpression(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 101:
                {
                    var items = new List<string>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        items.Add(reader.ReadString());
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    // Rank reward loot ids form a plain string list, one entry per header.
                    retval.rankRewardLootIds = items.ToArray();
                    break;
                }
                case 102:
                {
                    // Reuses the weekly challenge threshold reader, so a league's tuning
                    // thresholds share the layout of an event's thresholds.
                    var items = new List<ProtoWeeklyChallengeEventV2Threshold>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        var _token = ProtoReader.StartSubItem(reader);
                        items.Add(ReadProtoWeeklyChallengeEventV2Threshold(reader));
                        ProtoReader.EndSubItem(_token, reader);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    retval.weeklychallengeTuningThreshholds = items.ToArray();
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
    /// Reads a faux member's portrait, name key and score update settings; 267 merges another
    /// encoding into the same object.
    /// </summary>
    private static ProtoFauxLeaderboardMember ReadProtoFauxLeaderboardMember(ProtoReader reader, ProtoFauxLeaderboardMember retval = null)
    {
        if (retval == null) retval = new ProtoFauxLeaderboardMember();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 267:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = ReadProtoFauxLeaderboardMember(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 2:
                    retval.portraitName = reader.ReadString();
                    break;
                case 3:
                    retval.nameLocKey = reader.ReadString();
                    break;
                case 4:
                    // The score update interval and curve id are stored as separate fields, with
                    // no check here that both are present.
                    retval.scoreUpdateIntervalSeconds = reader.ReadInt32();
                    break;
                case 5:
                    retval.scoreUpdateCurveId = reader.ReadString();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }
    
    /// <summary>
    /// Adds a server key, league id list, matchmaking expression and no-leagues id at 200 to 203;
    /// 270 merges, while 263 and 262 pass this object to the base readers and cast the result back.
    /// </summary>
    private static ProtoRealLeaderboard ReadProtoRealLeaderboard(ProtoReader reader, ProtoRealLeaderboard retval = null)
    {
        if (retval == null) retval = new ProtoRealLeaderboard();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 270:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = ReadProtoRealLeaderboard(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 263:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = (ProtoRealLeaderboard)ReadProtoPeriodicLeaderboard(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 262:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    retval = (ProtoRealLeaderboard)ReadProtoAbstractLeaderboard(reader, retval);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 2:
                    retval.durationSeconds = reader.ReadInt32();
                    break;
                case 3:
                    retval.startDateTimestamp = reader.ReadInt64();
                    break;
                case 4:
                    retval.updateFrequencySeconds = reader.ReadInt32();
                    break;
                case 100:
                    retval.periodSeconds = reader.ReadInt32();
                    break;
                case 200:
                    // leaderboardServerKey is a plain string that this reader only stores.
                    retval.leaderboardServerKey = reader.ReadString();
                    break;
                case 201:
                {
                    var items = new List<string>();
                    int fieldNumber = reader.FieldNumber;
                    do
                    {
                        items.Add(reader.ReadString());
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    retval.leagueProtoIds = items.ToArray();
                    break;
                }
                case 202:
                {
                    var _token = ProtoReader.StartSubItem(reader);
                    // matchmakingScore is a nested expression read inside its own sub-item.
                    retval.matchmakingScore = ReadProtoExpression(reader);
                    ProtoReader.EndSubItem(_token, reader);
                    break;
                }
                case 203:
                    // noLeaguesId is kept as a string id and not resolved here.
                    retval.noLeaguesId = reader.ReadString();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }
}
