/*
 * Decodes protobuf-net wire data by hand into boost, boost-modifier and crop objects, plus the
 * list, dictionary, key/value and range shapes that other readers of SVProtoSerializer2 call. Each
 * message reader loops on ReadFieldHeader until it returns zero, switches on the field number, and
 * skips numbers it does not map. Nested messages are wrapped in StartSubItem and EndSubItem, so
 * the inner reader sees only that message's bytes. Collection readers expect the caller to have
 * already read the first header of a repeated field, and they keep reading while
 * TryReadFieldHeader finds that same number again. Some high field numbers either merge a nested
 * message into the object being built or swap in a more specific object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf.Meta;
using ProtoBuf;
public partial class SVProtoSerializer2 : ProtoBuf.Meta.TypeModel {
	/// <summary>
	/// Reads one boost message from the reader's current position until ReadFieldHeader returns
	/// zero, writing each recognized field onto retval. Passing in an existing instance lets a
	/// caller, including this method's own case 242, layer more fields onto one object. A field
	/// that never appears leaves its member at whatever the instance already held.
	/// </summary>
	private static ProtoBoost ReadProtoBoost(ProtoReader reader, ProtoBoost retval = null) {
		if(retval == null) {
			retval = new ProtoBoost();
		}
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				// Field 242 holds a nested message whose fields are merged into this same instance
				// by recursing with retval. StartSubItem and EndSubItem limit the recursion to
				// that message's length, so the inner loop stops at its end instead of consuming
				// the outer fields.
				case 242: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadProtoBoost(reader, retval);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				// Field 1001 is decoded by the market-item reader into this same object, and the
				// returned reference is cast back to ProtoBoost. The cast succeeds only when that
				// reader hands back a ProtoBoost, such as the instance passed in.
				case 1001: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = (ProtoBoost)ReadProtoMarketItem(reader, retval);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 2:
					retval.typeID = reader.ReadString();
					break;
				case 3:
					retval.icon = reader.ReadString();
					break;
				case 4:
					retval.prefabs = reader.ReadString();
					break;
				case 5:
					retval.currency = reader.ReadString();
					break;
				case 6:
					retval.price = reader.ReadInt32();
					break;
				case 7:
					retval.duration = reader.ReadInt32();
					break;
				case 9:
					retval.color = reader.ReadString();
					break;
				// Repeated modifier messages arrive as consecutive field-10 entries. The do/while
				// reads the first entry under the header the switch already consumed, then
				// TryReadFieldHeader(10) takes further headers only while they match. Example:
				// entries ordered 10,10,10 give mods three elements. Entries ordered 10,10,11,10
				// re-enter this case for the last entry, build a new list, and leave mods with one
				// element in place of the earlier two.
				case 10: {
					List<ProtoBoostModifier> tmpList = new List<ProtoBoostModifier>(0);
					int field = reader.FieldNumber;
					do {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						tmpList.Add(ReadProtoBoostModifier(reader));
						ProtoReader.EndSubItem(token, reader);
					} while(reader.TryReadFieldHeader(field));
					retval.mods = tmpList.ToArray();
					break;
				}
				case 11:
					retval.consumableItemId = reader.ReadString();
					break;
				case 12:
					retval.consumableAmount = reader.ReadInt32();
					break;
				case 13:
					retval.buyDiscount = ReadFloat(reader);
					break;
				case 14:
					retval.bannerPrefab = reader.ReadString();
					break;
				case 15:
					retval.allowFirstFreeBoost = reader.ReadBoolean();
					break;
				case 16:
					retval.boostCategory = ReadBoostCategory(reader);
					break;
				// The same run-based collection applies to strings, but without sub-item framing,
				// because each entry is a plain string. A later run separated by another field
				// replaces the array.
				case 17: {
					List<string> tmpList = new List<string>(0);
					int field = reader.FieldNumber;
					do {
						tmpList.Add(reader.ReadString());
					} while(reader.TryReadFieldHeader(field));
					retval.incompatibleIds = tmpList.ToArray();
					break;
				}
				case 18:
					retval.groupId = reader.ReadString();
					break;
				// Each expression field (19, 20, 106, 107, 119, 123, 125, 130, 131) is decoded
				// into a new object by passing null. A repeated occurrence therefore replaces the
				// earlier value instead of merging into it.
				case 19: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval.unlockAfterTimestamp = ReadProtoExpression(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 20: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval.requirements = ReadProtoExpression(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 21:
					retval.purchaseDialog = reader.ReadString();
					break;
				case 22:
					retval.applyOrder = reader.ReadInt32();
					break;
				case 102:
					retval.marketIcon = reader.ReadString();
					break;
				// Each cost is a length-delimited key/value sub-message decoded by the pair
				// reader. Because the result is an array and not a dictionary, two entries with
				// the same key are both kept, in input order.
				case 103: {
					List<KeyValuePair<string, int>> tmpList = new List<KeyValuePair<string, int>>(0);
					int field = reader.FieldNumber;
					do {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						tmpList.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
						ProtoReader.EndSubItem(token, reader);
					} while(reader.TryReadFieldHeader(field));
					retval.purchaseCosts = tmpList.ToArray();
					break;
				}
				case 104:
					retval.levelUnlock = reader.ReadInt32();
					break;
				case 105:
					retval.showInMarket = reader.ReadBoolean();
					break;
				case 106: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval.visibleExpression = ReadProtoExpression(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 107: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval.buyableExpression = ReadProtoExpression(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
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
				case 119: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval.customMarketPrefabExpression = ReadProtoExpression(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 120:
					retval.customMarketPrefab = reader.ReadString();
					break;
				case 121:
					retval.overrideMarketPrefab = reader.ReadString();
					break;
				case 122:
					retval.cardDataProtoId = reader.ReadString();
					break;
				case 123: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval.visibleEndtimeExpression = ReadProtoExpression(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 124:
					retval.expiringTimeKey = reader.ReadString();
					break;
				case 125: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval.expiringEndtimeExpression = ReadProtoExpression(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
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
				case 130: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 131: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval.overrideMarketPrefabExpression = ReadProtoExpression(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				// Skipping consumes the whole field, including any nested content, so reading
				// continues at the next header.
				default:
					reader.SkipField();
					break;
			}
		}
		return retval;
	}
	/// <summary>
	/// Reads a boost modifier. Fields 777 through 793 each select a more specific modifier, whose
	/// reader starts from null; its result replaces retval outright.
	/// </summary>
	private static ProtoBoostModifier ReadProtoBoostModifier(ProtoReader reader, ProtoBoostModifier retval = null) {
		if(retval == null) {
			retval = new ProtoBoostModifier();
		}
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				// Because retval is reassigned here, any of fields 1 to 4 read before this field
				// stay on the discarded instance, and those read after it land on the new object.
				// Example: the order 784 then 4 yields the grow-time object with amount set, while
				// 4 then 784 loses amount. If two of these fields appear, the last one decides the
				// returned object.
				case 777: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModLTBonusHeroDropRate(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 778: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModLTDropMultiplier(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 779: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModLTAddRandomDrop(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 780: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModOrderboardOfferBonus(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 781: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModSocialDailySpins(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 782: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModRuinWaitTime(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 783: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModLTDropAmount(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 784: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModGrowTime(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 785: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModSellItemCoinBonus(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 786: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModSpawnHero(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 787: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModHelpingHandInterval(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 788: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModAsymDrop(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 789: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModInstantFinish(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 790: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModCraftingFrenzy(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 791: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModDoobers(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 792: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModCost(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 793: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadBoostModEventPoints(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				// These fields are shared by every modifier kind and are written onto whatever
				// object retval currently refers to.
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
	/// <summary>
	/// Reads a crop record with the same loop-and-switch scheme. Field 133 merges a nested message
	/// into the same instance through recursion bounded by its sub-item. Fields 2 to 13 fill scalar
	/// members, and unlisted numbers are skipped.
	/// </summary>
	private static ProtoCrop ReadProtoCrop(ProtoReader reader, ProtoCrop retval = null) {
		if(retval == null) {
			retval = new ProtoCrop();
		}
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 133: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					retval = ReadProtoCrop(reader, retval);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				case 2:
					retval.levelUnlock = reader.ReadInt32();
					break;
				case 3:
					retval.prefab = reader.ReadString();
					break;
				case 4:
					retval.icon = reader.ReadString();
					break;
				case 5:
					retval.lootTableId = reader.ReadString();
					break;
				case 6:
					retval.lootItem = reader.ReadString();
					break;
				case 7:
					retval.collectSound = reader.ReadString();
					break;
				case 8:
					retval.waitTime = reader.ReadInt32();
					break;
				case 9:
					retval.costType = reader.ReadString();
					break;
				case 10:
					retval.costAmount = reader.ReadInt32();
					break;
				case 11:
					retval.onTapToolInteractSound = reader.ReadString();
					break;
				case 12:
					retval.onTapToolCompleteSound = reader.ReadString();
					break;
				case 13:
					retval.allowKeyBuyout = reader.ReadBoolean();
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return retval;
	}
	/// <summary>
	/// Decodes an entry message, with field 1 as the key and field 2 as the value. Missing fields
	/// leave the key null and the value 0, and when a field repeats, its last occurrence wins.
	/// Callers open the sub-item first, so the loop ends at this entry's boundary.
	/// </summary>
	private static KeyValuePair<string, int> ReadKeyValuePair_System_String_System_Int32_(ProtoReader reader) {
		string key = null;
		int value = 0;
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
					key = reader.ReadString();
					break;
				case 2:
					value = reader.ReadInt32();
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return new KeyValuePair<string, int>(key, value);
	}
	/// <summary>
	/// Builds a dictionary from consecutive entries of the current field. The first entry is read
	/// without reading another header, so the caller must have just read that field's header.
	/// Dictionary.Add throws ArgumentException on a repeated key, and ArgumentNullException when an
	/// entry lacked field 1 and its key stayed null.
	/// </summary>
	private static Dictionary<string, ProtoData> ReadDictionary_System_String_ProtoData_(ProtoReader reader) {
		Dictionary<string, ProtoData> map = new Dictionary<string, ProtoData>();
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			KeyValuePair<string, ProtoData> kvp = ReadKeyValuePair_System_String_ProtoData_(reader);
			ProtoReader.EndSubItem(token, reader);
			map.Add(kvp.Key, kvp.Value);
		} while(reader.TryReadFieldHeader(field));
		return map;
	}
	/// <summary>
	/// Same scheme for string-to-int maps. An entry with only a key maps to 0, while an entry with
	/// only a value fails at Add on its null key.
	/// </summary>
	private static Dictionary<string, int> ReadDictionary_System_String_System_Int32_(ProtoReader reader) {
		Dictionary<string, int> map = new Dictionary<string, int>();
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			KeyValuePair<string, int> kvp = ReadKeyValuePair_System_String_System_Int32_(reader);
			ProtoReader.EndSubItem(token, reader);
			map.Add(kvp.Key, kvp.Value);
		} while(reader.TryReadFieldHeader(field));
		return map;
	}
	/// <summary>
	/// Collects one Int32 per consecutive occurrence of the current field. The do/while reads
	/// before checking for more, so the list always has at least one element.
	/// </summary>
	private static List<int> ReadList_System_Int32_(ProtoReader reader) {
		List<int> list = new List<int>(0);
		int field = reader.FieldNumber;
		do {
			int tmpEntity = reader.ReadInt32();
			list.Add(tmpEntity);
		} while(reader.TryReadFieldHeader(field));
		return list;
	}
	/// <summary>
	/// Terrain values are read directly by their helper with no sub-item framing, unlike the
	/// message-typed lists below, so each occurrence contributes one value.
	/// </summary>
	private static List<SVObstructionManager.TerrainType> ReadList_SVObstructionManager_TerrainType_(ProtoReader reader) {
		List<SVObstructionManager.TerrainType> list = new List<SVObstructionManager.TerrainType>(0);
		int field = reader.FieldNumber;
		do {
			SVObstructionManager.TerrainType tmpEntity = ReadSVObstructionManager_TerrainType(reader);
			list.Add(tmpEntity);
		} while(reader.TryReadFieldHeader(field));
		return list;
	}
	/// <summary>
	/// Keys follow the same rules as the other maps. A missing field 2 gives a null byte array,
	/// which Dictionary accepts as a value.
	/// </summary>
	private static Dictionary<string, byte[]> ReadDictionary_System_String_System_Byte___(ProtoReader reader) {
		Dictionary<string, byte[]> map = new Dictionary<string, byte[]>();
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			KeyValuePair<string, byte[]> kvp = ReadKeyValuePair_System_String_System_Byte___(reader);
			ProtoReader.EndSubItem(token, reader);
			map.Add(kvp.Key, kvp.Value);
		} while(reader.TryReadFieldHeader(field));
		return map;
	}
	/// <summary>
	/// A missing value is stored as null, while a missing key makes Add throw.
	/// </summary>
	private static Dictionary<string, string> ReadDictionary_System_String_System_String_(ProtoReader reader) {
		Dictionary<string, string> map = new Dictionary<string, string>();
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			KeyValuePair<string, string> kvp = ReadKeyValuePair_System_String_System_String_(reader);
			ProtoReader.EndSubItem(token, reader);
			map.Add(kvp.Key, kvp.Value);
		} while(reader.TryReadFieldHeader(field));
		return map;
	}
	/// <summary>
	/// Like the other message-typed list readers in this class, this one wraps each element in
	/// StartSubItem/EndSubItem and decodes it into a new object by passing null. The list keeps
	/// input order and duplicates.
	/// </summary>
	private static List<ProtoHeroHouse.TypeOfHero> ReadList_ProtoHeroHouse_TypeOfHero_(ProtoReader reader) {
		List<ProtoHeroHouse.TypeOfHero> list = new List<ProtoHeroHouse.TypeOfHero>(0);
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			ProtoHeroHouse.TypeOfHero tmpEntity = ReadProtoHeroHouse_TypeOfHero(reader, null);
			ProtoReader.EndSubItem(token, reader);
			list.Add(tmpEntity);
		} while(reader.TryReadFieldHeader(field));
		return list;
	}
	/// <summary>
	/// Field 1 sets min and field 2 sets max, and absent fields default to 0, so an empty message
	/// gives Range(0, 0). The two values are passed through as read, with no check between them.
	/// </summary>
	private static Range<int> ReadRange_System_Int32_(ProtoReader reader) {
		int min = 0;
		int max = 0;
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
					min = reader.ReadInt32();
					break;
				case 2:
					max = reader.ReadInt32();
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return new Range<int>(min, max);
	}
	/// <summary>
	/// This float version has the same defaults and ordering rules as the Int32 range, with each
	/// bound decoded by ReadFloat.
	/// </summary>
	private static Range<float> ReadRange_System_Single_(ProtoReader reader) {
		float min = 0f;
		float max = 0f;
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
					min = ReadFloat(reader);
					break;
				case 2:
					max = ReadFloat(reader);
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return new Range<float>(min, max);
	}
	/// <summary>
	/// Both parts default to null when their field is absent, and a repeated field keeps its last
	/// value.
	/// </summary>
	private static KeyValuePair<string, string> ReadKeyValuePair_System_String_System_String_(ProtoReader reader) {
		string key = null;
		string value = null;
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
					key = reader.ReadString();
					break;
				case 2:
					value = reader.ReadString();
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return new KeyValuePair<string, string>(key, value);
	}
	private static List<ProtoGameOfChance.PurchaseCost> ReadList_ProtoGameOfChance_PurchaseCost_(ProtoReader reader) {
		List<ProtoGameOfChance.PurchaseCost> list = new List<ProtoGameOfChance.PurchaseCost>(0);
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			ProtoGameOfChance.PurchaseCost tmpEntity = ReadProtoGameOfChance_PurchaseCost(reader, null);
			ProtoReader.EndSubItem(token, reader);
			list.Add(tmpEntity);
		} while(reader.TryReadFieldHeader(field));
		return list;
	}
	private static List<ProtoWeightedListOfProtoIds.Entry> ReadList_ProtoWeightedListOfProtoIds_Entry_(ProtoReader reader) {
		List<ProtoWeightedListOfProtoIds.Entry> list = new List<ProtoWeightedListOfProtoIds.Entry>(0);
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			ProtoWeightedListOfProtoIds.Entry tmpEntity = ReadProtoWeightedListOfProtoIds_Entry(reader, null);
			ProtoReader.EndSubItem(token, reader);
			list.Add(tmpEntity);
		} while(reader.TryReadFieldHeader(field));
		return list;
	}
	private static List<ProtoGameOfChanceGlobalSettings.Range> ReadList_ProtoGameOfChanceGlobalSettings_Range_(ProtoReader reader) {
		List<ProtoGameOfChanceGlobalSettings.Range> list = new List<ProtoGameOfChanceGlobalSettings.Range>(0);
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			ProtoGameOfChanceGlobalSettings.Range tmpEntity = ReadProtoGameOfChanceGlobalSettings_Range(reader, null);
			ProtoReader.EndSubItem(token, reader);
			list.Add(tmpEntity);
		} while(reader.TryReadFieldHeader(field));
		return list;
	}
	/// <summary>
	/// Each entry's special item is decoded by the pair reader inside its own sub-item. A repeated
	/// key makes Add throw, as in the other maps.
	/// </summary>
	private static Dictionary<string, ProtoGameOfChanceGlobalSettings.SpecialItem> ReadDictionary_System_String_ProtoGameOfChanceGlobalSettings_SpecialItem_(ProtoReader reader) {
		Dictionary<string, ProtoGameOfChanceGlobalSettings.SpecialItem> map = new Dictionary<string, ProtoGameOfChanceGlobalSettings.SpecialItem>();
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			KeyValuePair<string, ProtoGameOfChanceGlobalSettings.SpecialItem> kvp = ReadKeyValuePair_System_String_ProtoGameOfChanceGlobalSettings_SpecialItem_(reader);
			ProtoReader.EndSubItem(token, reader);
			map.Add(kvp.Key, kvp.Value);
		} while(reader.TryReadFieldHeader(field));
		return map;
	}
	private static List<ProtoGameOfChanceGlobalSettings.CreditPackage> ReadList_ProtoGameOfChanceGlobalSettings_CreditPackage_(ProtoReader reader) {
		List<ProtoGameOfChanceGlobalSettings.CreditPackage> list = new List<ProtoGameOfChanceGlobalSettings.CreditPackage>(0);
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			ProtoGameOfChanceGlobalSettings.CreditPackage tmpEntity = ReadProtoGameOfChanceGlobalSettings_CreditPackage(reader, null);
			ProtoReader.EndSubItem(token, reader);
			list.Add(tmpEntity);
		} while(reader.TryReadFieldHeader(field));
		return list;
	}
	private static List<ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry> ReadList_ProtoBlobEntityTransformsUpgrade_ProtoBlobEntityTransformsUpgradeEntry_(ProtoReader reader) {
		List<ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry> list = new List<ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry>(0);
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry tmpEntity = ReadProtoBlobEntityTransformsUpgrade_ProtoBlobEntityTransformsUpgradeEntry(reader, null);
			ProtoReader.EndSubItem(token, reader);
			list.Add(tmpEntity);
		} while(reader.TryReadFieldHeader(field));
		return list;
	}
	/// <summary>
	/// Same dictionary pattern: one sub-item per entry, read until the field number changes.
	/// Duplicate or null keys make Add throw.
	/// </summary>
	private static Dictionary<string, ProtoCritterHabitatFeed> ReadDictionary_System_String_ProtoCritterHabitatFeed_(ProtoReader reader) {
		Dictionary<string, ProtoCritterHabitatFeed> map = new Dictionary<string, ProtoCritterHabitatFeed>();
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			KeyValuePair<string, ProtoCritterHabitatFeed> kvp = ReadKeyValuePair_System_String_ProtoCritterHabitatFeed_(reader);
			ProtoReader.EndSubItem(token, reader);
			map.Add(kvp.Key, kvp.Value);
		} while(reader.TryReadFieldHeader(field));
		return map;
	}
	/// <summary>
	/// Expression values are decoded per entry by the pair reader. An entry without a value field
	/// stores null for its key.
	/// </summary>
	private static Dictionary<string, ProtoExpression> ReadDictionary_System_String_ProtoExpression_(ProtoReader reader) {
		Dictionary<string, ProtoExpression> map = new Dictionary<string, ProtoExpression>();
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			KeyValuePair<string, ProtoExpression> kvp = ReadKeyValuePair_System_String_ProtoExpression_(reader);
			ProtoReader.EndSubItem(token, reader);
			map.Add(kvp.Key, kvp.Value);
		} while(reader.TryReadFieldHeader(field));
		return map;
	}
	private static List<ProtoThemedContentPhase> ReadList_ProtoThemedContentPhase_(ProtoReader reader) {
		List<ProtoThemedContentPhase> list = new List<ProtoThemedContentPhase>(0);
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			ProtoThemedContentPhase tmpEntity = ReadProtoThemedContentPhase(reader, null);
			ProtoReader.EndSubItem(token, reader);
			list.Add(tmpEntity);
		} while(reader.TryReadFieldHeader(field));
		return list;
	}
	private static List<ProtoThemedContentSocialGiftLoots> ReadList_ProtoThemedContentSocialGiftLoots_(ProtoReader reader) {
		List<ProtoThemedContentSocialGiftLoots> list = new List<ProtoThemedContentSocialGiftLoots>(0);
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			ProtoThemedContentSocialGiftLoots tmpEntity = ReadProtoThemedContentSocialGiftLoots(reader, null);
			ProtoReader.EndSubItem(token, reader);
			list.Add(tmpEntity);
		} while(reader.TryReadFieldHeader(field));
		return list;
	}
	private static List<ProtoCruiseShipVisitor> ReadList_ProtoCruiseShipVisitor_(ProtoReader reader) {
		List<ProtoCruiseShipVisitor> list = new List<ProtoCruiseShipVisitor>(0);
		int field = reader.FieldNumber;
		do {
			SubItemToken token = ProtoReader.StartSubItem(reader);
			ProtoCruiseShipVisitor tmpEntity = ReadProtoCruiseShipVisitor(reader, null);
			ProtoReader.EndSubItem(token, reader);
			list.Add(tmpEntity);
		} while(reader.TryReadFieldHeader(field));
		return list;
	}
	/// <summary>
	/// The value in field 2 is a nested message opened with its own sub-item before ReadProtoData,
	/// which starts from null. A missing field 2 therefore leaves the value null.
	/// </summary>
	private static KeyValuePair<string, ProtoData> ReadKeyValuePair_System_String_ProtoData_(ProtoReader reader) {
		string key = null;
		ProtoData value = null;
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
					key = reader.ReadString();
					break;
				case 2: {
					SubItemToken token = ProtoReader.StartSubItem(reader);
					value = ReadProtoData(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				default:
					reader.SkipField();
					break;
			}
		}
		return new KeyValuePair<string, ProtoData>(key, value);
	}
	/// <summary>
	/// AppendBytes with a null target returns a new array holding the field's bytes. If field 2
	/// repeats, each call starts from null, so only the last payload is kept.
	/// </summary>
	private static KeyValuePair<string, byte[]> ReadKeyValuePair_System_String_System_Byte___(ProtoReader reader) {
		string key = null;
		byte[] value = null;
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
					key = reader.ReadString();
					break;
				case 2:
					value = ProtoReader.AppendBytes(null, reader);
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return new KeyValuePair<string, byte[]>(key, value);
	}
}
