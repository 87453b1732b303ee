/*
 * Deserializes protobuf data by hand with protobuf-net's ProtoReader. ReadProtoData reads a
 * wrapper message in which the field number alone tells which concrete record is present. It opens
 * that field as a nested message and hands it to a type-specific reader such as ReadProtoSound.
 * Each reader loops over field headers until the current message ends, sets the fields it
 * recognises and skips the rest, so unknown numbers don't stop the read. The readers share no
 * state beyond the ProtoReader, whose position and nesting limit every call advances, and
 * StartSubItem and EndSubItem must bracket each nested read in that order.
 */
using Heroes.ProtoModel;
using ProtoBuf.Meta;
using Heroes;
using System.Collections.Generic;
using ProtoBuf;

public partial class SVProtoSerializer2 : TypeModel
{
    // reader family

    private static ProtoData ReadProtoData(ProtoReader reader, ProtoData retval = null)
    {
        // When the stream holds no recognised field, this instance (new or the caller's) is what
        // comes back. Any matching field replaces it rather than filling it in.
        if (retval == null) retval = new ProtoData();

        // Holds the number of the header just read. ReadFieldHeader returns zero once the current
        // message, or the enclosing nested item's length, is used up, and that ends the loop.
        int fieldNumber;
        // One header is read per pass, and the switch below must consume or skip that field's
        // payload before the next pass reads another header.
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            // The field number alone picks the concrete reader. The wire type is left for
            // StartSubItem to deal with.
            switch (fieldNumber)
            {
                // Every case below follows the same three steps. The labels are not in strict
                // numeric order (131 follows 132, 1001 sits before 238), which changes nothing
                // because a switch matches by value. A new number must not repeat an existing
                // label, or the code won't compile.
                case 105:
                    {
                        // StartSubItem reads the nested message's length prefix and narrows the
                        // reader to it. It returns a token that records the outer limit.
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        // Passing null makes the sub-reader build a fresh object, so whatever
                        // retval held before is dropped. If the stream carries several of these
                        // fields, the last one read wins: fields 105 then 110 leave the inventory
                        // item result.
                        retval = ReadProtoSound(reader, null);
                        // EndSubItem must get the token from the matching StartSubItem. It
                        // restores the outer limit; without it, later header reads would stay
                        // bounded by the nested message's end.
                        ProtoReader.EndSubItem(subToken, reader);
                        // This break leaves only the switch, so the loop goes on to read any
                        // further fields of the wrapper.
                        break;
                    }
                case 110:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoInventoryItem(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                // The wrapper contributes no members of its own to the result. Everything returned
                // comes from the sub-reader chosen here.
                case 111:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoLevel(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                // There is no case for 112, so a field numbered 112 falls to the default branch
                // and is skipped whole.
                case 113:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoSetting(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 114:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMarketingPopup(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 115:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoQuest(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                // Numbers 116 to 118 have no case either. Like every unlisted number, they are
                // skipped rather than treated as an error.
                case 119:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMapZone(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 120:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoUIManagerData(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 122:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMapObstruction(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 123:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoLanguage(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 125:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoAchievement(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 126:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMapDebris(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                // Each sub-reader's result is stored in a ProtoData variable. Whatever type a
                // reader returns must therefore be assignable to ProtoData for the assignment to
                // compile.
                case 127:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoInventoryBundle(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 128:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoEvent(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                // Field 130 is listed before 132 and 131. Lookup is by value, so moving these
                // blocks around would not change which reader runs.
                case 130:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoArtSchedule(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 132:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoExperiment(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 131:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoEosExperiment(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 133:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCrop(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                // Numbers jump from 133 to 201 here, and anything in between reaches the default
                // branch. A header packs the field number and wire type as (number << 3) | type:
                // for field 201 as a nested message that is 201*8+2 = 1610, a two-byte varint.
                case 201:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoLootTable(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 207:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoLandExpansion(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 211:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoStorageLevel(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 213:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoSeafaringOffer(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 214:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoInAppPurchase(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 216:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMotd(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 218:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoBuilding(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 219:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoTreasureChest(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 220:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMerchantStackSizeCalculationTable(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 221:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoSocialDailyBonusReward(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 223:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoFacebookObject(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 224:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoTargetedIAP(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 226:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoWorkshopLevel(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 227:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoTuning(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 228:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCustomLevelUpDialog(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 229:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoDataOverrideTable(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 230:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoDeckOfCards(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 232:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoOrderboardBonus(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 233:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCustomMidLevelDialog(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 234:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMastery(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 235:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoTwitterPackage(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 236:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoLootTableChanges(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                // Field 237 and field 128 are separate cases with different readers. A stream may
                // carry either, and whichever comes later replaces the other.
                case 237:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoEventV2(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 241:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoLeaderboard(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 243:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoBoostGroup(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 244:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoSeaSector(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 245:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoTreasureHunt(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 247:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoConnect4OfferSet(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 248:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoPrizeBox(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 249:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoGameOfChance(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 250:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoWeightedListOfProtoIds(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 251:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoGameOfChanceGlobalSettings(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 252:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoEventBoardEvent(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 253:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoOrderboard(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 254:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoOrderSchema(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 255:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoHirableForager(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 256:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoDynamicQuestSeries(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 257:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoDynamicQuestTask(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 259:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoBlobUpgrade(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 260:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoGenericMotdData(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 261:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCommunityLink(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 262:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoAbstractLeaderboard(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 265:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoLeague(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 267:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoFauxLeaderboardMember(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 268:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCritterHabitat(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 269:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCritter(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 272:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoThemedContent(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 273:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoArtScheduleRespawnGroup(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 274:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoBoostTemplate(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 275:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoBoostConfig(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 277:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoSocialBoostManager(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 278:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoGameNews(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 279:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoAvatar(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 280:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMatchmaking(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                // Fields 281, 282 and 283 each select a different reader. A stream carrying all
                // three still returns only the object from the last one read.
                case 281:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoLoginSeriesReward_Reward(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 282:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoLoginSeriesReward_Date(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 283:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoLoginSeriesReward_Series(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 284:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCruiseShip(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 285:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCruiseShipTheme(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 286:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoEventBoardEventPool(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 287:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoBoostTypeConfig(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                // For field 1001 the header is 1001*8+2 = 8010. That is still under 16384, so it
                // takes two varint bytes, as do the other numbers listed here (field 105 gives
                // 842).
                case 1001:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMarketItem(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                // Field 238 is listed after 1001. The switch matches by value, so its position has
                // no effect.
                case 238:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCoopEventV2(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 239:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCraftingEventV2(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 240:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoLeaderboardEventV2(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 246:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoConnect4EventV2(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 258:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoWeeklyChallengeEventV2(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 263:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoPeriodicLeaderboard(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 264:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoFauxPeriodicLeaderboard(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 270:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoRealLeaderboard(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                // Field 266 is listed after 270 and 271 after 266. Ordering here carries no
                // meaning.
                case 266:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoFauxLeague(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 271:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoRealLeague(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                // Field 202 is listed after 271, and no case exists for 203, so 203 is skipped by
                // default.
                case 202:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoDecoration(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 204:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMill(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 205:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoHero(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 206:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMerchant(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 208:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoObstacles(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 209:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoRuin(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 210:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoWorkshop(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 231:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoHeroHouse(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                case 242:
                    {
                        SubItemToken subToken = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoBoost(reader, null);
                        ProtoReader.EndSubItem(subToken, reader);
                        break;
                    }
                // Any number without a case lands here, including gaps such as 112 and 203.
                default:
                    // SkipField consumes the field's payload according to its wire type, so the
                    // next header read starts at the right byte.
                    reader.SkipField();
                    break;
            }
        }
        // Returns the last sub-reader result, or the instance from the start when no listed field
        // appeared.
        return retval;
    }

    /// <summary>
    /// Fills a ProtoSound from the current nested message. With a caller-supplied instance this is
    /// a merge: fields absent from the stream keep their existing values, and present ones
    /// overwrite them.
    /// </summary>
    private static ProtoSound ReadProtoSound(ProtoReader reader, ProtoSound retval = null)
    {
        // Set from reader.FieldNumber after each header, which holds the same number the header
        // call just returned.
        int fieldNumber;

        if (retval == null) retval = new ProtoSound();

        // The loop stops when ReadFieldHeader returns zero at the end of the nested item that the
        // caller's StartSubItem set up.
        while ((reader.ReadFieldHeader()) > 0)
        {
            fieldNumber = reader.FieldNumber;

            switch (fieldNumber)
            {
                // Field 2 is repeated, and each occurrence carries one string under its own
                // header.
                case 2:
                    {
                        // A fresh list is built per run of field 2. If the stream splits the
                        // values into runs such as 2, 2, 3, 2, the later run's single string
                        // replaces the array built from the first two.
                        List<string> gen = new List<string>(0);
                        // Remembered so that TryReadFieldHeader consumes the next header only when
                        // it has this same number. A different number is left for the outer loop.
                        int repeatedField = reader.FieldNumber;

                        // The loop already read the first value's header, so the body runs once
                        // before any check.
                        do
                        {
                            gen.Add(reader.ReadString());
                        } while (reader.TryReadFieldHeader(repeatedField));

                        // A run of n consecutive field-2 headers gives an array of length n. The
                        // list only buffers the run while it grows.
                        retval.soundFiles = gen.ToArray();
                    }
                    break;
                // Each scalar field overwrites a single member, so a repeated header for one of
                // them leaves the last value.
                case 3: retval.loop = reader.ReadBoolean(); break;
                // Field 4 goes through this class's ReadFloat helper rather than a reader method.
                case 4: retval.volume = ReadFloat(reader); break;
                // Field 5 is handed to ReadProtoSoundGroup directly, without a StartSubItem and
                // EndSubItem bracket around it here.
                case 5: retval.group = ReadProtoSoundGroup(reader); break;
                case 6: retval.forceStinger = reader.ReadBoolean(); break;
                case 7: retval.is3D = reader.ReadBoolean(); break;
                // Field 8 is the only integer field this reader handles.
                case 8: retval.overrideMaxDuplicates = reader.ReadInt32(); break;
                case 9: retval.overrideDuplicateOverlapFrames = reader.ReadBoolean(); break;
                case 10: retval.muteDuringGameLoad = reader.ReadBoolean(); break;
                // No case exists for field 1, so it is skipped like any unknown number.
                default: reader.SkipField(); break;
            }
        }
        // Returns the same object it filled, whether it was created here or passed in.
        return retval;
    }
}
