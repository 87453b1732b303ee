/*
 * Decodes protobuf-net wire data into map-entry pairs and enum values for the rest of the
 * serializer. Each map-entry reader walks the fields of one entry message, taking field 1 as a
 * string key and field 2 as a nested message that it hands to the matching message reader. It then
 * packs both into a KeyValuePair, which the caller adds to its dictionary. Each enum reader reads
 * one int32 from the current field and casts it to the target enum. All methods are static, hold
 * no shared state, and expect the reader to be positioned at the value they decode.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ProtoBuf;
using ProtoBuf.Meta;
public partial class SVProtoSerializer2 : TypeModel
{
	/// <summary>
	/// Reads one entry of a string-keyed map whose values are SpecialItem messages. The caller must
	/// already have entered the entry's length-delimited scope, so that ReadFieldHeader returns 0
	/// at the entry's end instead of running into the next entry.
	/// </summary>
	private static KeyValuePair<string, ProtoGameOfChanceGlobalSettings.SpecialItem> ReadKeyValuePair_System_String_ProtoGameOfChanceGlobalSettings_SpecialItem_(ProtoReader reader)
	{
		string key = null;
		ProtoGameOfChanceGlobalSettings.SpecialItem specialItem = null;
		int fieldNumber;
		// A header of 0 ends the loop, meaning the entry has no more fields. Fields may arrive in
		// any order, and a field that appears twice overwrites the earlier value, so the last one
		// wins.
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			switch (fieldNumber)
			{
			case 1:
				// If field 1 never appears, key stays null and the caller receives a pair with a
				// null key.
				key = reader.ReadString();
				break;
			case 2:
			{
				// The token bounds the nested value to its length prefix, so the inner reader
				// cannot read past it. EndSubItem must get this same token and run after the inner
				// read, which returns the reader to the entry's scope.
				SubItemToken token = ProtoReader.StartSubItem(reader);
				specialItem = SVProtoSerializer2.ReadProtoGameOfChanceGlobalSettings_SpecialItem(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			default:
				// Unknown field numbers are skipped rather than rejected, so entries that carry
				// extra fields still decode.
				reader.SkipField();
				break;
			}
		}
		// If field 2 is absent, the pair holds a null value. No check is made here on either half
		// of the pair.
		KeyValuePair<string, ProtoGameOfChanceGlobalSettings.SpecialItem> result = new KeyValuePair<string, ProtoGameOfChanceGlobalSettings.SpecialItem>(key, specialItem);
		return result;
	}

	/// <summary>
	/// Same key/value layout as the SpecialItem reader, but the value is decoded as a
	/// ProtoCritterHabitatFeed.
	/// </summary>
	private static KeyValuePair<string, ProtoCritterHabitatFeed> ReadKeyValuePair_System_String_ProtoCritterHabitatFeed_(ProtoReader reader)
	{
		string key = null;
		ProtoCritterHabitatFeed protoCritterHabitatFeed = null;
		int fieldNumber;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			switch (fieldNumber)
			{
			case 1:
				key = reader.ReadString();
				break;
			case 2:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				// The second argument is null, so a repeated field 2 does not build on the earlier
				// value. The variable is simply reassigned to the new result.
				protoCritterHabitatFeed = SVProtoSerializer2.ReadProtoCritterHabitatFeed(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			default:
				reader.SkipField();
				break;
			}
		}
		KeyValuePair<string, ProtoCritterHabitatFeed> result = new KeyValuePair<string, ProtoCritterHabitatFeed>(key, protoCritterHabitatFeed);
		return result;
	}

	/// <summary>
	/// Same layout again, with the value decoded by ReadProtoExpression inside its own sub-item
	/// scope.
	/// </summary>
	private static KeyValuePair<string, ProtoExpression> ReadKeyValuePair_System_String_ProtoExpression_(ProtoReader reader)
	{
		string key = null;
		ProtoExpression protoExpression = null;
		int fieldNumber;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			switch (fieldNumber)
			{
			case 1:
				key = reader.ReadString();
				break;
			case 2:
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				protoExpression = SVProtoSerializer2.ReadProtoExpression(reader, null);
				ProtoReader.EndSubItem(token, reader);
				break;
			}
			default:
				reader.SkipField();
				break;
			}
		}
		KeyValuePair<string, ProtoExpression> result = new KeyValuePair<string, ProtoExpression>(key, protoExpression);
		return result;
	}

	/// <summary>
	/// Enum fields are stored on the wire as plain int32 varints, and this and the readers below
	/// convert them directly.
	/// </summary>
	private static ProtoSoundGroup ReadProtoSoundGroup(ProtoReader reader)
	{
		// The cast does no range check, so an unrecognized number passes through. For example, a
		// wire value of 999 becomes (ProtoSoundGroup)999 even if the enum has no member with that
		// value.
		return (ProtoSoundGroup)reader.ReadInt32();
	}

	/// <summary>
	/// Like every enum reader here, this reads exactly one int32 and consumes nothing beyond it.
	/// </summary>
	private static QuestTaskType ReadQuestTaskType(ProtoReader reader)
	{
		return (QuestTaskType)reader.ReadInt32();
	}

	private static ArtScheduleUpdateEventTypes ReadArtScheduleUpdateEventTypes(ProtoReader reader)
	{
		return (ArtScheduleUpdateEventTypes)reader.ReadInt32();
	}

	private static HeroType ReadHeroType(ProtoReader reader)
	{
		return (HeroType)reader.ReadInt32();
	}

	private static OrderItemSourceType ReadOrderItemSourceType(ProtoReader reader)
	{
		return (OrderItemSourceType)reader.ReadInt32();
	}

	private static RewardCalculatorType ReadRewardCalculatorType(ProtoReader reader)
	{
		return (RewardCalculatorType)reader.ReadInt32();
	}

	private static RuinType ReadRuinType(ProtoReader reader)
	{
		return (RuinType)reader.ReadInt32();
	}

	private static FarmStorageType ReadFarmStorageType(ProtoReader reader)
	{
		return (FarmStorageType)reader.ReadInt32();
	}

	private static IAPCardType ReadIAPCardType(ProtoReader reader)
	{
		return (IAPCardType)reader.ReadInt32();
	}

	private static MotdCardType ReadMotdCardType(ProtoReader reader)
	{
		return (MotdCardType)reader.ReadInt32();
	}

	private static SocialDailyBonusRewardType ReadSocialDailyBonusRewardType(ProtoReader reader)
	{
		return (SocialDailyBonusRewardType)reader.ReadInt32();
	}

	private static TargetedIAPType ReadTargetedIAPType(ProtoReader reader)
	{
		return (TargetedIAPType)reader.ReadInt32();
	}

	private static PlayerPurchaseCategory ReadPlayerPurchaseCategory(ProtoReader reader)
	{
		return (PlayerPurchaseCategory)reader.ReadInt32();
	}

	private static PlayerPurchaseTier ReadPlayerPurchaseTier(ProtoReader reader)
	{
		return (PlayerPurchaseTier)reader.ReadInt32();
	}

	private static CustomLevelUpDialogType ReadCustomLevelUpDialogType(ProtoReader reader)
	{
		return (CustomLevelUpDialogType)reader.ReadInt32();
	}

	private static BoostModifierType ReadBoostModifierType(ProtoReader reader)
	{
		return (BoostModifierType)reader.ReadInt32();
	}

	private static ProtoEventV2State ReadProtoEventV2State(ProtoReader reader)
	{
		return (ProtoEventV2State)reader.ReadInt32();
	}

	private static Connect4OfferState ReadConnect4OfferState(ProtoReader reader)
	{
		return (Connect4OfferState)reader.ReadInt32();
	}

	private static EventBoardType ReadEventBoardType(ProtoReader reader)
	{
		return (EventBoardType)reader.ReadInt32();
	}

	/// <summary>
	/// Nested enum types are read the same way. The underscore in the method name stands for the
	/// dot in the type name.
	/// </summary>
	private static GenericLockedPanel.IconType ReadGenericLockedPanel_IconType(ProtoReader reader)
	{
		return (GenericLockedPanel.IconType)reader.ReadInt32();
	}

	private static QuestFictionFilterType ReadQuestFictionFilterType(ProtoReader reader)
	{
		return (QuestFictionFilterType)reader.ReadInt32();
	}

	private static ParamChoiceTarget ReadParamChoiceTarget(ProtoReader reader)
	{
		return (ParamChoiceTarget)reader.ReadInt32();
	}

	private static ParamChoiceType ReadParamChoiceType(ProtoReader reader)
	{
		return (ParamChoiceType)reader.ReadInt32();
	}

	private static ParamLocClass ReadParamLocClass(ProtoReader reader)
	{
		return (ParamLocClass)reader.ReadInt32();
	}

	private static LeagueCategory ReadLeagueCategory(ProtoReader reader)
	{
		return (LeagueCategory)reader.ReadInt32();
	}

	/// <summary>
	/// The value is cast straight from the wire int32, exactly as for top-level enums.
	/// </summary>
	private static ProtoCritterHabitat.UI_BACKGROUND ReadProtoCritterHabitat_UI_BACKGROUND(ProtoReader reader)
	{
		return (ProtoCritterHabitat.UI_BACKGROUND)reader.ReadInt32();
	}

	private static ProtoCritter.RARITY ReadProtoCritter_RARITY(ProtoReader reader)
	{
		return (ProtoCritter.RARITY)reader.ReadInt32();
	}

	private static ProtoBoostConfig.Group ReadProtoBoostConfig_Group(ProtoReader reader)
	{
		return (ProtoBoostConfig.Group)reader.ReadInt32();
	}

	private static ProtoBoostConfig.Rarity ReadProtoBoostConfig_Rarity(ProtoReader reader)
	{
		return (ProtoBoostConfig.Rarity)reader.ReadInt32();
	}

	private static ProtoBoostConfig.VFX_TYPE ReadProtoBoostConfig_VFX_TYPE(ProtoReader reader)
	{
		return (ProtoBoostConfig.VFX_TYPE)reader.ReadInt32();
	}

	private static ProtoGameNews.NEWSTYPE ReadProtoGameNews_NEWSTYPE(ProtoReader reader)
	{
		return (ProtoGameNews.NEWSTYPE)reader.ReadInt32();
	}

	private static ProtoLoginSeriesReward_Reward.Type ReadProtoLoginSeriesReward_Reward_Type(ProtoReader reader)
	{
		return (ProtoLoginSeriesReward_Reward.Type)reader.ReadInt32();
	}

	/// <summary>
	/// The Operation and OPERATION enums of different boost modifier types each get their own
	/// reader, even though the decoding is the same int32 cast.
	/// </summary>
	private static BoostModCost.Operation ReadBoostModCost_Operation(ProtoReader reader)
	{
		return (BoostModCost.Operation)reader.ReadInt32();
	}

	private static BoostModDoobers.OPERATION ReadBoostModDoobers_OPERATION(ProtoReader reader)
	{
		return (BoostModDoobers.OPERATION)reader.ReadInt32();
	}

	private static BoostModLTBonusHeroDropRate.Operation ReadBoostModLTBonusHeroDropRate_Operation(ProtoReader reader)
	{
		return (BoostModLTBonusHeroDropRate.Operation)reader.ReadInt32();
	}

	private static BoostCategory ReadBoostCategory(ProtoReader reader)
	{
		return (BoostCategory)reader.ReadInt32();
	}

	/// <summary>
	/// Same single-int32 cast applied to the terrain type nested in the obstruction manager.
	/// </summary>
	private static SVObstructionManager.TerrainType ReadSVObstructionManager_TerrainType(ProtoReader reader)
	{
		return (SVObstructionManager.TerrainType)reader.ReadInt32();
	}
}
