using System.Collections.Generic;
using UnityEngine;
using ProtoBuf.Meta;

// GENERATED, DO NOT EDIT!
public partial class SVProtoSerializer2 : TypeModel {

		private static ProtoLoginSeriesReward_Series ReadProtoLoginSeriesReward_Series(ProtoBuf.ProtoReader reader, ProtoLoginSeriesReward_Series retval = null) {

			if (retval == null) {
				retval = new ProtoLoginSeriesReward_Series();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 283:
						var loginSeriesReward_SeriesToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadProtoLoginSeriesReward_Series(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(loginSeriesReward_SeriesToken, reader);
						break;
					case 2:
						retval.rewardId = reader.ReadString();
						break;
					case 3:
						retval.titleKey = reader.ReadString();
						break;
					case 4:
						retval.rewardPossibleDescriptionKey = reader.ReadString();
						break;
					case 5:
						retval.rewardImpossibleDescriptionKey = reader.ReadString();
						break;
					case 6:
						retval.rewardImpossibleLastDateDescriptionKey = reader.ReadString();
						break;
					case 7:
						retval.cleanupTitleKey = reader.ReadString();
						break;
					case 8:
						retval.cleanupBonusDescriptionKey = reader.ReadString();
						break;
					case 9:
						retval.cleanupNoBonusDescriptionKey = reader.ReadString();
						break;
					case 10:
						var requirementsExpressionToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.requirementsExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(requirementsExpressionToken, reader);
						break;
					case 11:
						retval.skipFinalReward = reader.ReadBoolean();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static ProtoCruiseShip ReadProtoCruiseShip(ProtoBuf.ProtoReader reader, ProtoCruiseShip retval = null) {

			if (retval == null) {
				retval = new ProtoCruiseShip();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 284:
						var cruiseShipToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadProtoCruiseShip(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(cruiseShipToken, reader);
						break;
					case 2:
						retval.themeId = reader.ReadString();
						break;
					case 3:
						retval.startTimestamp = reader.ReadInt64();
						break;
					case 4:
						retval.durationSeconds = reader.ReadInt64();
						break;
					case 8:
						retval.endDay = reader.ReadString();
						break;
					case 9:
						var unlockExpressionToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.unlockExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(unlockExpressionToken, reader);
						break;
					case 10:
						retval.orderCooldownSeconds = reader.ReadInt64();
						break;
					case 11:
						retval.trashCooldownSeconds = reader.ReadInt64();
						break;
					case 12:
						retval.personalGoal = reader.ReadInt32();
						break;
					case 13:
						retval.numExcursion = reader.ReadInt32();
						break;
					case 14:
						retval.skipCoolDownCost = reader.ReadInt32();
						break;
					case 15:
						retval.skipTrashCooldownCost = reader.ReadInt32();
						break;
					case 16:
						retval.startNumOrderSlots = reader.ReadInt32();
						break;
					case 17:
						retval.maxNumOrderSlots = reader.ReadInt32();
						break;
					case 18:
						var slotGemCostExpressionToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.slotGemCostExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(slotGemCostExpressionToken, reader);
						break;
					case 19:
						retval.bonusHappiness = reader.ReadInt32();
						break;
					case 20:
						retval.introFtueId = reader.ReadString();
						break;
					case 21:
						retval.introMotd = reader.ReadString();
						break;
					case 22:
						retval.mainDialog = reader.ReadString();
						break;
					case 23:
						retval.cleanupDialog = reader.ReadString();
						break;
					case 24: {
							List<string> values = new List<string>(0);
							int tmpFieldNumber = reader.FieldNumber;
							do {
								values.Add(reader.ReadString());
							} while (reader.TryReadFieldHeader(tmpFieldNumber));
							retval.rewardMilestoneLootIds = values.ToArray();
						}
						break;
					case 25:
						retval.cruiseIcon = reader.ReadString();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static ProtoCruiseShipTheme ReadProtoCruiseShipTheme(ProtoBuf.ProtoReader reader, ProtoCruiseShipTheme retval = null) {

			if (retval == null) {
				retval = new ProtoCruiseShipTheme();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 285:
						var cruiseShipThemeToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadProtoCruiseShipTheme(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(cruiseShipThemeToken, reader);
						break;
					case 4:
						retval.dockDressingVisualPath = reader.ReadString();
						break;
					case 5:
						retval.shipVisualPath = reader.ReadString();
						break;
					case 6:
						retval.themeBundleName = reader.ReadString();
						break;
					case 7:
						retval.visitors = ReadList_ProtoCruiseShipVisitor_(reader);
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static ProtoCruiseShipVisitor ReadProtoCruiseShipVisitor(ProtoBuf.ProtoReader reader, ProtoCruiseShipVisitor retval = null) {

			if (retval == null) {
				retval = new ProtoCruiseShipVisitor();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 2:
						retval.themeId = reader.ReadString();
						break;
					case 4:
						retval.visitorPrefab = reader.ReadString();
						break;
					case 5:
						retval.visitorVisual = reader.ReadString();
						break;
					case 6:
						retval.visitorHeadVisual = reader.ReadString();
						break;
					case 7: {
							List<string> values = new List<string>(0);
							int tmpFieldNumber = reader.FieldNumber;
							do {
								values.Add(reader.ReadString());
							} while (reader.TryReadFieldHeader(tmpFieldNumber));
							retval.visitorNames = values.ToArray();
						}
						break;
					case 8: {
							List<string> values = new List<string>(0);
							int tmpFieldNumber = reader.FieldNumber;
							do {
								values.Add(reader.ReadString());
							} while (reader.TryReadFieldHeader(tmpFieldNumber));
							retval.requestDialogKeys = values.ToArray();
						}
						break;
					case 9: {
							List<string> values = new List<string>(0);
							int tmpFieldNumber = reader.FieldNumber;
							do {
								values.Add(reader.ReadString());
							} while (reader.TryReadFieldHeader(tmpFieldNumber));
							retval.rewardDialogKeys = values.ToArray();
						}
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModAsymDrop ReadBoostModAsymDrop(ProtoBuf.ProtoReader reader, BoostModAsymDrop retval = null) {

			if (retval == null) {
				retval = new BoostModAsymDrop();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 788:
						var boostModAsymDropToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModAsymDrop(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModAsymDropToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModCost ReadBoostModCost(ProtoBuf.ProtoReader reader, BoostModCost retval = null) {

			if (retval == null) {
				retval = new BoostModCost();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 792:
						var boostModCostToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModCost(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModCostToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					case 8:
						retval.currencyId = reader.ReadString();
						break;
					case 9:
						retval.operation = ReadBoostModCost_Operation(reader);
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModCraftingFrenzy ReadBoostModCraftingFrenzy(ProtoBuf.ProtoReader reader, BoostModCraftingFrenzy retval = null) {

			if (retval == null) {
				retval = new BoostModCraftingFrenzy();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 790:
						var boostModCraftingFrenzyToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModCraftingFrenzy(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModCraftingFrenzyToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					case 8:
						retval.itemId = reader.ReadString();
						break;
					case 9:
						retval.waitTimeType = reader.ReadString();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModDoobers ReadBoostModDoobers(ProtoBuf.ProtoReader reader, BoostModDoobers retval = null) {

			if (retval == null) {
				retval = new BoostModDoobers();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 791:
						var boostModDoobersToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModDoobers(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModDoobersToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					case 8: {
							List<string> values = new List<string>(0);
							int tmpFieldNumber = reader.FieldNumber;
							do {
								values.Add(reader.ReadString());
							} while (reader.TryReadFieldHeader(tmpFieldNumber));
							retval.sourceIds = values.ToArray();
						}
						break;
					case 9:
						retval.itemId = reader.ReadString();
						break;
					case 10:
						retval.operation = ReadBoostModDoobers_OPERATION(reader);
						break;
					case 11:
						retval.amountFromItemId = reader.ReadString();
						break;
					case 12:
						retval.filterExpression = reader.ReadString();
						break;
					case 13:
						retval.multiplier = ReadFloat(reader);
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModEventPoints ReadBoostModEventPoints(ProtoBuf.ProtoReader reader, BoostModEventPoints retval = null) {

			if (retval == null) {
				retval = new BoostModEventPoints();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 793:
						var boostModEventPointsToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModEventPoints(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModEventPointsToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModGrowTime ReadBoostModGrowTime(ProtoBuf.ProtoReader reader, BoostModGrowTime retval = null) {

			if (retval == null) {
				retval = new BoostModGrowTime();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 784:
						var boostModGrowTimeToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModGrowTime(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModGrowTimeToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					case 8:
						retval.itemId = reader.ReadString();
						break;
					case 9:
						retval.waitTimeType = reader.ReadString();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModHelpingHandInterval ReadBoostModHelpingHandInterval(ProtoBuf.ProtoReader reader, BoostModHelpingHandInterval retval = null) {

			if (retval == null) {
				retval = new BoostModHelpingHandInterval();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 787:
						var boostModHelpingHandIntervalToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModHelpingHandInterval(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModHelpingHandIntervalToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModInstantFinish ReadBoostModInstantFinish(ProtoBuf.ProtoReader reader, BoostModInstantFinish retval = null) {

			if (retval == null) {
				retval = new BoostModInstantFinish();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 789:
						var boostModInstantFinishToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModInstantFinish(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModInstantFinishToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModLTAddRandomDrop ReadBoostModLTAddRandomDrop(ProtoBuf.ProtoReader reader, BoostModLTAddRandomDrop retval = null) {

			if (retval == null) {
				retval = new BoostModLTAddRandomDrop();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 779:
						var boostModLTAddRandomDropToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModLTAddRandomDrop(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModLTAddRandomDropToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					case 8:
						retval.lootTableId = reader.ReadString();
						break;
					case 9:
						retval.itemId = reader.ReadString();
						break;
					case 10:
						retval.dropRateExpression = reader.ReadString();
						break;
					case 11:
						retval.firstTimeFlag = reader.ReadString();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModLTBonusHeroDropRate ReadBoostModLTBonusHeroDropRate(ProtoBuf.ProtoReader reader, BoostModLTBonusHeroDropRate retval = null) {

			if (retval == null) {
				retval = new BoostModLTBonusHeroDropRate();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 777:
						var boostModLTBonusHeroDropRateToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModLTBonusHeroDropRate(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModLTBonusHeroDropRateToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					case 8:
						retval.tableId = reader.ReadString();
						break;
					case 9:
						retval.itemId = reader.ReadString();
						break;
					case 10:
						retval.heroId = reader.ReadString();
						break;
					case 11:
						retval.replacementItemId = reader.ReadString();
						break;
					case 12:
						retval.operation = ReadBoostModLTBonusHeroDropRate_Operation(reader);
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModLTDropAmount ReadBoostModLTDropAmount(ProtoBuf.ProtoReader reader, BoostModLTDropAmount retval = null) {

			if (retval == null) {
				retval = new BoostModLTDropAmount();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 783:
						var boostModLTDropAmountToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModLTDropAmount(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModLTDropAmountToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					case 8:
						retval.tableId = reader.ReadString();
						break;
					case 9:
						retval.itemId = reader.ReadString();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModLTDropMultiplier ReadBoostModLTDropMultiplier(ProtoBuf.ProtoReader reader, BoostModLTDropMultiplier retval = null) {

			if (retval == null) {
				retval = new BoostModLTDropMultiplier();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 778:
						var boostModLTDropMultiplierToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModLTDropMultiplier(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModLTDropMultiplierToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					case 8:
						retval.tableId = reader.ReadString();
						break;
					case 9:
						retval.itemIds = reader.ReadString();
						break;
					case 10:
						retval.amountIsPct = reader.ReadBoolean();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModOrderboardOfferBonus ReadBoostModOrderboardOfferBonus(ProtoBuf.ProtoReader reader, BoostModOrderboardOfferBonus retval = null) {

			if (retval == null) {
				retval = new BoostModOrderboardOfferBonus();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 780:
						var boostModOrderboardOfferBonusToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModOrderboardOfferBonus(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModOrderboardOfferBonusToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					case 8:
						retval.orderboardId = reader.ReadString();
						break;
					case 9:
						retval.itemId = reader.ReadString();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModRuinWaitTime ReadBoostModRuinWaitTime(ProtoBuf.ProtoReader reader, BoostModRuinWaitTime retval = null) {

			if (retval == null) {
				retval = new BoostModRuinWaitTime();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 782:
						var boostModRuinWaitTimeToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModRuinWaitTime(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModRuinWaitTimeToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					case 8:
						retval.ruinId = reader.ReadString();
						break;
					case 9:
						retval.waitTimeType = reader.ReadString();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModSellItemCoinBonus ReadBoostModSellItemCoinBonus(ProtoBuf.ProtoReader reader, BoostModSellItemCoinBonus retval = null) {

			if (retval == null) {
				retval = new BoostModSellItemCoinBonus();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 785:
						var boostModSellItemCoinBonusToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModSellItemCoinBonus(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModSellItemCoinBonusToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					case 8:
						retval.itemId = reader.ReadString();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModSocialDailySpins ReadBoostModSocialDailySpins(ProtoBuf.ProtoReader reader, BoostModSocialDailySpins retval = null) {

			if (retval == null) {
				retval = new BoostModSocialDailySpins();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 781:
						var boostModSocialDailySpinsToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModSocialDailySpins(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModSocialDailySpinsToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
		private static BoostModSpawnHero ReadBoostModSpawnHero(ProtoBuf.ProtoReader reader, BoostModSpawnHero retval = null) {

			if (retval == null) {
				retval = new BoostModSpawnHero();
			}
			int fieldNumber;
			while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
				switch (fieldNumber) {
					case 786:
						var boostModSpawnHeroToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadBoostModSpawnHero(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(boostModSpawnHeroToken, reader);
						break;
					case 1:
						retval.id = reader.ReadString();
						break;
					case 2:
						retval.boostId = reader.ReadString();
						break;
					case 3:
						retval.type = ReadBoostModifierType(reader);
						break;
					case 4:
						retval.amount = reader.ReadInt32();
						break;
					case 8:
						retval.heroId = reader.ReadString();
						break;
					default:
						reader.SkipField();
						break;
				}
			}
			return retval;
		}
}
