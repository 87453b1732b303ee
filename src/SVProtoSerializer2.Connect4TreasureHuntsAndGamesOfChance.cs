/*
 * Reads game configuration from protobuf-net's ProtoReader into objects: Connect4 and leaderboard
 * events, leaderboards, treasure hunts, prize boxes, games of chance and their parts, with one
 * static method per type. Every method has the same shape. It takes the target object or creates
 * one, then loops over field headers until the reader returns 0. Each known field number is
 * assigned to a member and any other number is skipped. Nested messages sit between StartSubItem
 * and EndSubItem, so the called reader's loop stops at the nested message's end. Several readers
 * call themselves, or ReadProtoEventV2, on the same object to merge a nested message into it.
 * Repeated fields are gathered from consecutive headers into arrays.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System.Collections.Generic;

public partial class SVProtoSerializer2 : TypeModel
{

    /// <summary>
    /// Builds or fills a ProtoConnect4EventV2. A caller may pass an existing object to merge
    /// another message into it. Fields absent from the input are never assigned, so they keep the
    /// object's prior values. Scalars present in the input overwrite, and arrays are replaced
    /// rather than appended.
    /// </summary>
    static ProtoConnect4EventV2 ReadProtoConnect4EventV2(ProtoReader reader, ProtoConnect4EventV2 retval = null)
    {
		// A null target means a fresh object. The recursive cases below always pass the current
		// one, so every level writes into the same instance.
		if (retval == null)
		{
			retval = new ProtoConnect4EventV2();
		}
		int field;
		// ReadFieldHeader returns 0 at the end of the current sub-item or of the stream, which
		// ends the loop. Inside a StartSubItem bracket that is the nested message's end, not the
		// outer one's.
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			// Field 0xf6 (246) holds a nested message whose fields belong to this same event. The
			// method recurses with retval, so values inside it land on this object, and the
			// returned reference is the one passed in.
			case 0xf6:
			{
				// The token limits reading to the nested message's length. EndSubItem with that
				// same token restores the outer limit; without it the outer loop would resume at
				// the wrong position.
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoConnect4EventV2(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			// 0xed is 237, the number the leaderboard reader also uses for its ReadProtoEventV2
			// case. The result is cast back, so ReadProtoEventV2 must return a
			// ProtoConnect4EventV2, such as the instance passed in, or the cast throws.
			case 0xed:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = (ProtoConnect4EventV2)ReadProtoEventV2(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 2:
				// No sub-item bracket is opened here; ReadProtoEventV2State reads from the current
				// field directly.
				retval.state = ReadProtoEventV2State(reader);
				break;
			// Timestamps and requirements are expression messages. Each is read inside its own
			// bracket so that ReadProtoExpression's loop ends at that message's boundary.
			case 3:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.startTimestamp = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 4:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.endTimestamp = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 5:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.requirements = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 6:
				retval.levelUnlock = reader.ReadInt32();
				break;
			// Repeated entries arrive as consecutive headers with the same number. The do-while
			// reads the first entry, whose header is already consumed. TryReadFieldHeader then
			// consumes the next header only if it has the same number; otherwise it leaves it for
			// the outer loop. Three gem tabs in a row give a three-element array.
			case 7:
				{
					List<ProtoEventV2GemTab> list = new List<ProtoEventV2GemTab>(0);
					// FieldNumber is the number of the header just read (7 here). It is captured
					// so the loop continues only over entries of this field.
					int fieldNumber = reader.FieldNumber;
					do
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoEventV2GemTab(reader));
						ProtoReader.EndSubItem(token, reader);
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					// Assigning a fresh array replaces any earlier gemTabs. A second run of field
					// 7, separated by other fields, keeps only the entries of the last run.
					retval.gemTabs = list.ToArray();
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
					List<ProtoEventV2BonusQuest> list = new List<ProtoEventV2BonusQuest>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoEventV2BonusQuest(reader));
						ProtoReader.EndSubItem(token, reader);
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					retval.bonusQuests = list.ToArray();
					break;
				}
			case 11:
				retval.experiment = reader.ReadString();
				break;
			case 12:
				{
					List<ProtoEventV2TempBuilding> list = new List<ProtoEventV2TempBuilding>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoEventV2TempBuilding(reader));
						ProtoReader.EndSubItem(token, reader);
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					retval.tempBuildings = list.ToArray();
					break;
				}
			case 100:
				// Fields 100 to 104 are plain strings, each overwriting its member if the field
				// appears more than once.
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
				{
					// Phases use the same consecutive-header grouping as gem tabs, with each entry
					// a sub-message for ReadProtoConnect4EventV2Phase.
					List<ProtoConnect4EventV2Phase> list = new List<ProtoConnect4EventV2Phase>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoConnect4EventV2Phase(reader));
						ProtoReader.EndSubItem(token, reader);
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					retval.phases = list.ToArray();
					break;
				}
			// Strings are length-delimited values in their own right, so each offer set entry is
			// read without a sub-item bracket. The loop still groups consecutive field 1001
			// headers.
			case 1001:
				{
					List<string> list = new List<string>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						list.Add(reader.ReadString());
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					retval.offerSets = list.ToArray();
					break;
				}
			case 1002:
				retval.eventPointsItem = reader.ReadString();
				break;
			case 1003:
				retval.OrderBoardDialog = reader.ReadString();
				break;
			case 1004:
				// Fields 1004 to 1006 and 1007 to 1009 are parallel 1x, 2x and 3x members: integer
				// point rewards and string prize box rewards.
				retval.pointsReward1x = reader.ReadInt32();
				break;
			case 1005:
				retval.pointsReward2x = reader.ReadInt32();
				break;
			case 1006:
				retval.pointsReward3x = reader.ReadInt32();
				break;
			case 1007:
				retval.prizeBoxReward1x = reader.ReadString();
				break;
			case 1008:
				retval.prizeBoxReward2x = reader.ReadString();
				break;
			case 1009:
				retval.prizeBoxReward3x = reader.ReadString();
				break;
			case 1010:
				{
					List<ProtoConnect4SubReward> list = new List<ProtoConnect4SubReward>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoConnect4SubReward(reader));
						ProtoReader.EndSubItem(token, reader);
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					// subRewards is built from consecutive field 1010 entries, each parsed by
					// ReadProtoConnect4SubReward inside its own bracket.
					retval.subRewards = list.ToArray();
					break;
				}
			case 1011:
				retval.sideQuestLine = reader.ReadString();
				break;
			// Field numbers without a case, such as 1 or 13 to 99, are skipped whole, so input
			// carrying extra fields still loads.
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

    /// <summary>
    /// Reads one sub reward: a points id, a points amount and a prize box id. Field 1 has no case
    /// and is skipped. The field 1010 case above opens the sub-item first, so this loop stops at
    /// the reward's end.
    /// </summary>
    static ProtoConnect4SubReward ReadProtoConnect4SubReward(ProtoReader reader, ProtoConnect4SubReward retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoConnect4SubReward();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 2:
				retval.pointsId = reader.ReadString();
				break;
			case 3:
				retval.pointsAmount = reader.ReadInt32();
				break;
			case 4:
				retval.prizeBoxId = reader.ReadString();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

    /// <summary>
    /// Reads one phase entry, fields 2 to 4, all strings. Like the other leaf readers it has no
    /// self-merging case.
    /// </summary>
    static ProtoConnect4EventV2Phase ReadProtoConnect4EventV2Phase(ProtoReader reader, ProtoConnect4EventV2Phase retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoConnect4EventV2Phase();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 2:
				retval.phaseId = reader.ReadString();
				break;
			case 3:
				retval.rewardsLootTableId = reader.ReadString();
				break;
			case 4:
				retval.phaseQuestId = reader.ReadString();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

    /// <summary>
    /// Reads a Connect4 offer set. Field 0xf7 (247) merges a nested message into this object like
    /// the event's 0xf6 case. Field 10 gathers consecutive offers into an array.
    /// </summary>
    static ProtoConnect4OfferSet ReadProtoConnect4OfferSet(ProtoReader reader, ProtoConnect4OfferSet retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoConnect4OfferSet();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 0xf7:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoConnect4OfferSet(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 2:
				retval.minLevel = reader.ReadInt32();
				break;
			case 3:
				retval.maxLevel = reader.ReadInt32();
				break;
			case 4:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.requirements = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 5:
				retval.fastFinishTimeSeconds = reader.ReadInt32();
				break;
			case 6:
				retval.fastFinishBonus = reader.ReadInt32();
				break;
			case 7:
				retval.buyThroughPrice = reader.ReadInt32();
				break;
			// Field numbers 8 and 9 have no case in this reader, so such fields fall to SkipField.
			case 10:
				{
					List<ProtoConnect4Offer> list = new List<ProtoConnect4Offer>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoConnect4Offer(reader));
						ProtoReader.EndSubItem(token, reader);
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					retval.offers = list.ToArray();
					break;
				}
			case 11:
				retval.priority = reader.ReadInt32();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

    /// <summary>
    /// Reads one offer, called from the offer set's field 10 loop. Field 7 is read as a boolean,
    /// and field 8 through ReadConnect4OfferState from the current field. The rest are strings or
    /// 32-bit integers.
    /// </summary>
    static ProtoConnect4Offer ReadProtoConnect4Offer(ProtoReader reader, ProtoConnect4Offer retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoConnect4Offer();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 1:
				retval.id = reader.ReadString();
				break;
			case 2:
				retval.item = reader.ReadString();
				break;
			case 3:
				retval.amount = reader.ReadInt32();
				break;
			case 4:
				retval.points = reader.ReadInt32();
				break;
			case 5:
				retval.coins = reader.ReadInt32();
				break;
			case 6:
				retval.xp = reader.ReadInt32();
				break;
			case 7:
				retval.isJackpot = reader.ReadBoolean();
				break;
			case 8:
				retval.initialState = ReadConnect4OfferState(reader);
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

    /// <summary>
    /// Reads a leaderboard event. Fields 2 to 12 and 100 to 104 are handled exactly as in
    /// ReadProtoConnect4EventV2. The part specific to this event is field 1000, leaderboard stages,
    /// and field 1002, the points item id. Fields 1001 and 1003 upward are skipped here.
    /// </summary>
    static ProtoLeaderboardEventV2 ReadProtoLeaderboardEventV2(ProtoReader reader, ProtoLeaderboardEventV2 retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoLeaderboardEventV2();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			// 240 is this type's self-merging case, written in decimal where the Connect4 reader
			// writes 0xf6. The 237 below matches that reader's 0xed.
			case 240:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoLeaderboardEventV2(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 237:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				// As in the Connect4 reader, the cast requires ReadProtoEventV2 to return a
				// ProtoLeaderboardEventV2.
				retval = (ProtoLeaderboardEventV2)ReadProtoEventV2(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 2:
				retval.state = ReadProtoEventV2State(reader);
				break;
			case 3:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.startTimestamp = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 4:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.endTimestamp = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 5:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.requirements = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 6:
				retval.levelUnlock = reader.ReadInt32();
				break;
			case 7:
				{
					List<ProtoEventV2GemTab> list = new List<ProtoEventV2GemTab>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoEventV2GemTab(reader));
						ProtoReader.EndSubItem(token, reader);
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					retval.gemTabs = list.ToArray();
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
					List<ProtoEventV2BonusQuest> list = new List<ProtoEventV2BonusQuest>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoEventV2BonusQuest(reader));
						ProtoReader.EndSubItem(token, reader);
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					retval.bonusQuests = list.ToArray();
					break;
				}
			case 11:
				retval.experiment = reader.ReadString();
				break;
			case 12:
				{
					List<ProtoEventV2TempBuilding> list = new List<ProtoEventV2TempBuilding>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoEventV2TempBuilding(reader));
						ProtoReader.EndSubItem(token, reader);
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					retval.tempBuildings = list.ToArray();
					break;
				}
			case 100:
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
			// Stages arrive as consecutive field 1000 entries, each its own sub-message read by
			// ReadProtoLeaderboardStage.
			case 1000:
				{
					List<ProtoLeaderboardStage> list = new List<ProtoLeaderboardStage>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoLeaderboardStage(reader));
						ProtoReader.EndSubItem(token, reader);
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					retval.leaderboardStages = list.ToArray();
					break;
				}
			case 1002:
				retval.eventPointsItemId = reader.ReadString();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

    /// <summary>
    /// Reads one stage: a leaderboard id in field 2 and an intro quest id in field 3.
    /// </summary>
    static ProtoLeaderboardStage ReadProtoLeaderboardStage(ProtoReader reader, ProtoLeaderboardStage retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoLeaderboardStage();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 2:
				retval.leaderboardId = reader.ReadString();
				break;
			case 3:
				retval.introFTUEQuestId = reader.ReadString();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

    /// <summary>
    /// Reads a leaderboard definition. Field 241 merges a nested message into the same object.
    /// Fields 1, 2, 4 and 8 are expression sub-messages, 3 and 7 are plain strings, and 6 is a run
    /// of reward tiers. Field 5 has no case and is skipped.
    /// </summary>
    static ProtoLeaderboard ReadProtoLeaderboard(ProtoReader reader, ProtoLeaderboard retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoLeaderboard();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 241:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoLeaderboard(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 1:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.startTime = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 2:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.endTime = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 3:
				retval.leaderboardServerKey = reader.ReadString();
				break;
			case 4:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.tierSelector = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 6:
				{
					List<ProtoLeaderboardRewardTier> list = new List<ProtoLeaderboardRewardTier>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoLeaderboardRewardTier(reader));
						ProtoReader.EndSubItem(token, reader);
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					retval.rewardTiers = list.ToArray();
					break;
				}
			case 7:
				retval.inventoryPointKey = reader.ReadString();
				break;
			case 8:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				// The server key suffix is an expression message, unlike the plain string server
				// key in field 3. The two are kept as separate members.
				retval.leaderboardServerKeySuffix = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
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
    /// Reads one reward tier. rankPercentile goes through the ReadFloat helper rather than a
    /// ProtoReader method.
    /// </summary>
    static ProtoLeaderboardRewardTier ReadProtoLeaderboardRewardTier(ProtoReader reader, ProtoLeaderboardRewardTier retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoLeaderboardRewardTier();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 2:
				retval.tierId = reader.ReadString();
				break;
			case 3:
				retval.lootTableId = reader.ReadString();
				break;
			case 4:
				retval.iconName = reader.ReadString();
				break;
			case 5:
				retval.rankPercentile = ReadFloat(reader);
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

    /// <summary>
    /// Reads a boost group. Field 0xf3 (243) merges nested data into the same object, field 2 sets
    /// limit, and everything else is skipped.
    /// </summary>
    static ProtoBoostGroup ReadProtoBoostGroup(ProtoReader reader, ProtoBoostGroup retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoBoostGroup();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 0xf3:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoBoostGroup(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 2:
				retval.limit = reader.ReadInt32();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

    /// <summary>
    /// Has the same shape as the boost group reader, with self-merging field 0xf4 (244) and one
    /// string field, hero.
    /// </summary>
    static ProtoSeaSector ReadProtoSeaSector(ProtoReader reader, ProtoSeaSector retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoSeaSector();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 0xf4:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoSeaSector(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 2:
				retval.hero = reader.ReadString();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

    /// <summary>
    /// Reads one search tool of a treasure hunt. searchTime is a plain integer from field 2, while
    /// field 4 carries an expression read in its own sub-item. Both can be present and are stored
    /// separately.
    /// </summary>
    static ProtoTreasureHuntTool ReadProtoTreasureHuntTool(ProtoReader reader, ProtoTreasureHuntTool retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoTreasureHuntTool();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 1:
				retval.tool = reader.ReadString();
				break;
			case 2:
				retval.searchTime = reader.ReadInt32();
				break;
			case 3:
				retval.lootTableId = reader.ReadString();
				break;
			case 4:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.searchTimeExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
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
    /// Reads one animation entry for a treasure hunt's searchAnims: four strings, an integer
    /// priority in field 5 and a string multiGroup in field 6.
    /// </summary>
    static ProtoTreasureHuntAnim ReadProtoTreasureHuntAnim(ProtoReader reader, ProtoTreasureHuntAnim retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoTreasureHuntAnim();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 1:
				retval.id = reader.ReadString();
				break;
			case 2:
				retval.prefabPath = reader.ReadString();
				break;
			case 3:
				retval.parent = reader.ReadString();
				break;
			case 4:
				retval.attachPoint = reader.ReadString();
				break;
			case 5:
				retval.priority = reader.ReadInt32();
				break;
			case 6:
				retval.multiGroup = reader.ReadString();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

    /// <summary>
    /// Reads a treasure hunt. 0xf5 (245) merges a nested message into this object. Fields 2, 4 and
    /// 5 are expressions, 3 is an integer, and 6 and 7 are runs of tools and animations.
    /// </summary>
    static ProtoTreasureHunt ReadProtoTreasureHunt(ProtoReader reader, ProtoTreasureHunt retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoTreasureHunt();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 0xf5:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoTreasureHunt(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 2:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.requirements = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 3:
				retval.experimentVariant = reader.ReadInt32();
				break;
			case 4:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.progressExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 5:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.completeExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 6:
				{
					// Each tool is its own length-delimited message, so every iteration opens and
					// closes a sub-item before the next header check.
					List<ProtoTreasureHuntTool> list = new List<ProtoTreasureHuntTool>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoTreasureHuntTool(reader));
						ProtoReader.EndSubItem(token, reader);
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					retval.searchTools = list.ToArray();
					break;
				}
			case 7:
				{
					List<ProtoTreasureHuntAnim> list = new List<ProtoTreasureHuntAnim>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoTreasureHuntAnim(reader));
						ProtoReader.EndSubItem(token, reader);
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					retval.searchAnims = list.ToArray();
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
    /// Reads a prize box. Field 0xf8 (248) merges nested data into this object. Fields 3 and 6 are
    /// repeated strings and integers, and the rest are single strings or booleans.
    /// </summary>
    static ProtoPrizeBox ReadProtoPrizeBox(ProtoReader reader, ProtoPrizeBox retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoPrizeBox();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 0xf8:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoPrizeBox(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 2:
				retval.prizeBoxDialogPrefab = reader.ReadString();
				break;
			// Ids and amounts come from separate fields 3 and 6 and are built independently, so
			// each array's length follows only its own run in the input.
			case 3:
				{
					List<string> list = new List<string>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						list.Add(reader.ReadString());
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					retval.lootOrDeckIds = list.ToArray();
					break;
				}
			case 4:
				retval.prizeBoxPrefab = reader.ReadString();
				break;
			case 5:
				retval.groupId = reader.ReadString();
				break;
			case 6:
				{
					// Each integer is read from its own field 6 header, and the loop continues
					// while the next header is also field 6.
					List<int> list = new List<int>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						list.Add(reader.ReadInt32());
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					retval.lootOrDeckAmounts = list.ToArray();
					break;
				}
			case 7:
				retval.statKingdom = reader.ReadString();
				break;
			case 8:
				retval.ignoreBlobSave = reader.ReadBoolean();
				break;
			case 9:
				retval.showDialogImmediately = reader.ReadBoolean();
				break;
			case 10:
				retval.icon = reader.ReadString();
				break;
			case 11:
				retval.visual3D = reader.ReadString();
				break;
			case 12:
				retval.consumeItem = reader.ReadBoolean();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

    /// <summary>
    /// Reads a game of chance. 0xf9 (249) merges a nested message into this object. Fields 3, 12
    /// and 17 are expressions and 10 is a run of pick costs. Field 11 is handed to a list helper,
    /// fields 14 and 15 are 64-bit integers, and 5 and 6 have no case.
    /// </summary>
    static ProtoGameOfChance ReadProtoGameOfChance(ProtoReader reader, ProtoGameOfChance retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoGameOfChance();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 0xf9:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoGameOfChance(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 2:
				retval.weightedListOfLootTables = reader.ReadString();
				break;
			case 3:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.enabledExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 4:
				retval.initialPickCount = reader.ReadInt32();
				break;
			case 7:
				// chanceOfRevealAll is read through ReadFloat, like the leaderboard tier's
				// percentile.
				retval.chanceOfRevealAll = ReadFloat(reader);
				break;
			case 8:
				retval.canUseCredits = reader.ReadBoolean();
				break;
			case 9:
				retval.revealAllIcon = reader.ReadString();
				break;
			case 10:
				{
					List<ProtoGameOfChance.PickCost> list = new List<ProtoGameOfChance.PickCost>(0);
					int fieldNumber = reader.FieldNumber;
					do
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoGameOfChance_PickCost(reader));
						ProtoReader.EndSubItem(token, reader);
					}
					while (reader.TryReadFieldHeader(fieldNumber));
					retval.pickCosts = list.ToArray();
					break;
				}
			case 11:
				// Unlike field 10, the purchase cost list is neither bracketed nor looped here.
				// ReadList_ProtoGameOfChance_PurchaseCost_ is called once per field 11 header, and
				// its result replaces purchaseCosts.
				retval.purchaseCosts = ReadList_ProtoGameOfChance_PurchaseCost_(reader);
				break;
			case 12:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.costModifierExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 13:
				retval.numberOfRewards = reader.ReadInt32();
				break;
			case 14:
				// Fields 14 and 15 use ReadInt64, so these values keep the full 64-bit range;
				// nothing here attaches a unit to them.
				retval.purchaseCostResetDuration = reader.ReadInt64();
				break;
			case 15:
				retval.freeGameCooldown = reader.ReadInt64();
				break;
			case 16:
				retval.gameName = reader.ReadString();
				break;
			case 17:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval.visibleExpression = ReadProtoExpression(reader);
				ProtoReader.EndSubItem(token, reader);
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
    /// Reads one purchase cost: an item name in field 1 and an amount in field 2. The layout is
    /// identical to PickCost's, but the two readers produce distinct nested types.
    /// </summary>
    static ProtoGameOfChance.PurchaseCost ReadProtoGameOfChance_PurchaseCost(ProtoReader reader, ProtoGameOfChance.PurchaseCost retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoGameOfChance.PurchaseCost();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 1:
				retval.itemName = reader.ReadString();
				break;
			case 2:
				retval.itemAmount = reader.ReadInt32();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

    /// <summary>
    /// Reads one pick cost for the field 10 loop of ReadProtoGameOfChance, with the same two fields
    /// as PurchaseCost.
    /// </summary>
    static ProtoGameOfChance.PickCost ReadProtoGameOfChance_PickCost(ProtoReader reader, ProtoGameOfChance.PickCost retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoGameOfChance.PickCost();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 1:
				retval.itemName = reader.ReadString();
				break;
			case 2:
				retval.itemAmount = reader.ReadInt32();
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		return retval;
	}

    /// <summary>
    /// Reads a weighted list. Field 0xfa (250) merges nested data into this object. Field 2 is
    /// handed to ReadList_ProtoWeightedListOfProtoIds_Entry_ with no bracket or loop here, so each
    /// field 2 header replaces weightedList with that helper's result.
    /// </summary>
    static ProtoWeightedListOfProtoIds ReadProtoWeightedListOfProtoIds(ProtoReader reader, ProtoWeightedListOfProtoIds retval = null)
    {
		if (retval == null)
		{
			retval = new ProtoWeightedListOfProtoIds();
		}
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 0xfa:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				retval = ReadProtoWeightedListOfProtoIds(reader, retval);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			case 2:
				retval.weightedList = ReadList_ProtoWeightedListOfProtoIds_Entry_(reader);
				break;
			default:
				reader.SkipField();
				break;
			}
		}
		// Returns the filled instance, whether it was passed in or created above.
		return retval;
	}
}
