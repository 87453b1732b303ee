/*
 * Reads protobuf wire data into merchant and order configuration objects. Each reader loops over
 * field headers and switches on the field number. Scalar values are assigned directly. Nested
 * messages are handed to sibling readers, wrapped in StartSubItem/EndSubItem so that each nested
 * read stops at its own length boundary. Repeated fields are collected from consecutive headers
 * with the same number into a list, which is then stored as an array. Field numbers a reader does
 * not recognise are skipped, so input that carries extra fields still loads.
 */
using ProtoBuf;
using ProtoBuf.Meta;

public partial class SVProtoSerializer2 : TypeModel
{
	/// <summary>
	/// Fills a merchant one field at a time. When retval is supplied, the fields read here
	/// overwrite that instance, which is how the 206 and 1001 cases merge nested data into one
	/// object. Reading stops when ReadFieldHeader returns 0, at the end of the current sub-item or
	/// of the stream. Any field absent from the input keeps the value the object already had. An
	/// input with no fields returns an untouched new ProtoMerchant.
	/// </summary>
	private static ProtoMerchant ReadProtoMerchant(ProtoBuf.ProtoReader reader, ProtoMerchant retval = null)
	{
		// A call without retval starts from a fresh instance, while the recursive case passes in
		// the object already being filled.
		if(retval == null)
		{
			retval = new ProtoMerchant();
		}
		int fieldNumber;
		// The header is assigned inside the condition so the switch can use the number just read,
		// and a value of 0 ends the loop. Fields are handled as they arrive, so their order in the
		// data does not matter. A scalar field that appears twice keeps the last value read.
		while((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			switch(fieldNumber)
			{
				case /* key: 206 type: baseType */ 206:
					{
						// Field 206 wraps further merchant fields in a nested message. Recursing
						// with the same retval merges them into this object instead of creating a
						// child. Without the sub-item token, the nested loop would keep reading
						// into the parent's remaining fields.
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval = ReadProtoMerchant(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 1001 type: baseType */ 1001:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						// The merchant is passed to the market-item reader so that the fields it
						// handles land on this same instance. The cast back restores the merchant
						// type for the rest of the loop.
						retval = (ProtoMerchant)ReadProtoMarketItem(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 17 type: String */ 17:
					retval.prefab = reader.ReadString();
					break;
				
				case /* key: 19 type: String */ 19:
					retval.icon = reader.ReadString();
					break;
				
				case /* key: 21 type: Int32 */ 21:
					retval.constructionTimeSeconds = reader.ReadInt32();
					break;
				
				case /* key: 22 type: Int32 */ 22:
					retval.constructionAccelerationCashCost = reader.ReadInt32();
					break;
				
				case /* key: 31 type: String */ 31:
					retval.constructionLoot = reader.ReadString();
					break;
				
				case /* key: 34 type: Int32 */ 34:
					retval.maxOffers = reader.ReadInt32();
					break;
				
				case /* key: 35 type: Int32 */ 35:
					retval.minOffers = reader.ReadInt32();
					break;
				
				case /* key: 36 type: Int32 */ 36:
					retval.offerWaitSeconds = reader.ReadInt32();
					break;
				
				case /* key: 38 type: Int32 */ 38:
					retval.activeSeconds = reader.ReadInt32();
					break;
				
				case /* key: 39 type: Int32 */ 39:
					retval.waitSeconds = reader.ReadInt32();
					break;
				
				case /* key: 40 type: Int32 */ 40:
					retval.canDismissLevel = reader.ReadInt32();
					break;
				
				case /* key: 46 type: Array */ 46:
					{
						// This repeated-field pattern recurs throughout the file. The header for
						// the first entry has already been read, so the loop body runs at least
						// once. FieldNumber is saved so that TryReadFieldHeader advances only when
						// the next header carries the same number. For example, three adjacent
						// field-46 entries produce three ReadProtoMerchantSource calls and a
						// three-element sources array. A header with a different number ends the
						// loop without being consumed, which leaves it for the outer
						// ReadFieldHeader.
						System.Collections.Generic.List<ProtoMerchantSource> list = new System.Collections.Generic.List<ProtoMerchantSource>(0);
						int field = reader.FieldNumber;

						do
						{
							ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
							// No retval is passed to the element reader, so each entry becomes its
							// own new object.
							list.Add(ReadProtoMerchantSource(reader));
							ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
						}
						while(reader.TryReadFieldHeader(field));

						// If field 46 appears again after other fields, that later run builds a
						// new array that replaces this one rather than adding to it.
						retval.sources = list.ToArray();
					}
					break;
				
				case /* key: 49 type: Single */ 49:
					// Every Single field in this file is read through the ReadFloat helper rather
					// than directly from the reader.
					retval.goldBonusMultiplier = ReadFloat(reader);
					break;
				
				case /* key: 50 type: Single */ 50:
					retval.xpBonusMultiplier = ReadFloat(reader);
					break;
				
				case /* key: 51 type: Boolean */ 51:
					retval.checkCraftingAbility = reader.ReadBoolean();
					break;
				
				case /* key: 52 type: baseType */ 52:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						// Expression fields are nested messages, so the expression reader is
						// bounded by the sub-item token. The same bracket surrounds every
						// expression field below.
						retval.openExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 53 type: Array */ 53:
					{
						// Levels are gathered the same way as sources. For example, two adjacent
						// field-53 entries give a two-element levels array, kept in wire order.
						System.Collections.Generic.List<ProtoMerchantLevel> list = new System.Collections.Generic.List<ProtoMerchantLevel>(0);
						int field = reader.FieldNumber;

						do
						{
							ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
							list.Add(ReadProtoMerchantLevel(reader));
							ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
						}
						while(reader.TryReadFieldHeader(field));

						retval.levels = list.ToArray();
					}
					break;
				
				case /* key: 102 type: String */ 102:
					retval.marketIcon = reader.ReadString();
					break;
				
				case /* key: 103 type: Array */ 103:
					{
						// Each purchase cost is its own sub-message, decoded into a string-to-int
						// pair. Pairs keep their wire order, and because the result is an array,
						// repeated keys stay as separate entries.
						System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, int>> list = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, int>>(0);
						int field = reader.FieldNumber;

						do
						{
							ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
							list.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
							ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
						}
						while(reader.TryReadFieldHeader(field));

						retval.purchaseCosts = list.ToArray();
					}
					break;
				
				case /* key: 104 type: Int32 */ 104:
					retval.levelUnlock = reader.ReadInt32();
					break;
				
				case /* key: 105 type: Boolean */ 105:
					retval.showInMarket = reader.ReadBoolean();
					break;
				
				case /* key: 106 type: baseType */ 106:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.visibleExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 107 type: baseType */ 107:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.buyableExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 108 type: Int32 */ 108:
					retval.marketPriority = reader.ReadInt32();
					break;
				
				case /* key: 109 type: Int32 */ 109:
					retval.maxInstances = reader.ReadInt32();
					break;
				
				case /* key: 110 type: String */ 110:
					retval.groupName = reader.ReadString();
					break;
				
				case /* key: 111 type: Int32 */ 111:
					retval.groupLimit = reader.ReadInt32();
					break;
				
				case /* key: 112 type: String */ 112:
					retval.buildItem = reader.ReadString();
					break;
				
				case /* key: 113 type: Int32 */ 113:
					retval.buildAmount = reader.ReadInt32();
					break;
				
				case /* key: 114 type: Int32 */ 114:
					retval.sellPrice = reader.ReadInt32();
					break;
				
				case /* key: 115 type: Boolean */ 115:
					retval.suppressAvailabilityAlert = reader.ReadBoolean();
					break;
				
				case /* key: 116 type: Int32 */ 116:
					retval.marketCategory = reader.ReadInt32();
					break;
				
				case /* key: 117 type: Int32 */ 117:
					retval.blobLoadLimit = reader.ReadInt32();
					break;
				
				case /* key: 118 type: Boolean */ 118:
					retval.isGranted = reader.ReadBoolean();
					break;
				
				case /* key: 119 type: baseType */ 119:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.customMarketPrefabExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 120 type: String */ 120:
					retval.customMarketPrefab = reader.ReadString();
					break;
				
				case /* key: 121 type: String */ 121:
					retval.overrideMarketPrefab = reader.ReadString();
					break;
				
				case /* key: 122 type: String */ 122:
					retval.cardDataProtoId = reader.ReadString();
					break;
				
				case /* key: 123 type: baseType */ 123:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.visibleEndtimeExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 124 type: String */ 124:
					retval.expiringTimeKey = reader.ReadString();
					break;
				
				case /* key: 125 type: baseType */ 125:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.expiringEndtimeExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 126 type: String */ 126:
					retval.lockedTextOverride = reader.ReadString();
					break;
				
				case /* key: 127 type: Boolean */ 127:
					retval.peepSpawner = reader.ReadBoolean();
					break;
				
				case /* key: 128 type: String */ 128:
					retval.expiredDialogPath = reader.ReadString();
					break;
				
				case /* key: 129 type: String */ 129:
					retval.backgroundColorOverride = reader.ReadString();
					break;
				
				case /* key: 130 type: baseType */ 130:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 131 type: baseType */ 131:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.overrideMarketPrefabExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				default:
					// SkipField consumes the payload of the unrecognised field according to its
					// wire type, so the next ReadFieldHeader lands on a real header instead of in
					// the middle of a value.
					reader.SkipField();
					break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Fills an order board using the same header loop as the merchant reader. Field 253 merges
	/// further order-board fields into the same instance. The array cases collect item sources,
	/// schema sources, scripted sequences, recipients and two string lists. Fields absent from the
	/// input keep their prior values, and an empty message returns a default ProtoOrderboard.
	/// </summary>
	private static ProtoOrderboard ReadProtoOrderboard(ProtoBuf.ProtoReader reader, ProtoOrderboard retval = null)
	{
		if(retval == null)
		{
			retval = new ProtoOrderboard();
		}
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			switch(fieldNumber)
			{
				case /* key: 253 type: baseType */ 253:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						// The recursion reuses retval, so nested and outer fields end up on one
						// object. A field set in both places keeps whichever value was read last.
						retval = ReadProtoOrderboard(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 2 type: Array */ 2:
					{
						System.Collections.Generic.List<ProtoOrderItemSource> list = new System.Collections.Generic.List<ProtoOrderItemSource>(0);
						// This has the same structure as the merchant arrays. Each adjacent
						// field-2 entry becomes one ProtoOrderItemSource, and the run ends at the
						// first header with another number.
						int field = reader.FieldNumber;

						do
						{
							ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
							// The same item-source decoder serves the order schema's field 3, so
							// default and extra item sources are decoded identically.
							list.Add(ReadProtoOrderItemSource(reader));
							ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
						}
						while(reader.TryReadFieldHeader(field));

						retval.defaultItemSources = list.ToArray();
					}
					break;
				
				case /* key: 3 type: Array */ 3:
					{
						System.Collections.Generic.List<ProtoOrderSchemaSource> list = new System.Collections.Generic.List<ProtoOrderSchemaSource>(0);
						// Schema sources are collected in wire order. For example, adjacent
						// entries A, B give orderSchemaSources {A, B}.
						int field = reader.FieldNumber;

						do
						{
							ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
							list.Add(ReadProtoOrderSchemaSource(reader));
							ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
						}
						while(reader.TryReadFieldHeader(field));

						retval.orderSchemaSources = list.ToArray();
					}
					break;
				
				case /* key: 4 type: Single */ 4:
					retval.rewardMultiplier = ReadFloat(reader);
					break;
				
				case /* key: 5 type: baseType */ 5:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.globalMaxNumTasksExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 6 type: baseType */ 6:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.allowWorkshopRepeatsExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 7 type: baseType */ 7:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.globalMaxNumRepeatsExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 8 type: baseType */ 8:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.reactivationTriggerExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 9 type: baseType */ 9:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.isUnlockedExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 10 type: Int32 */ 10:
					retval.orderLogMaxSeconds = reader.ReadInt32();
					break;
				
				case /* key: 11 type: String */ 11:
					retval.tuningsPrefix = reader.ReadString();
					break;
				
				case /* key: 12 type: String */ 12:
					retval.orderSequenceId = reader.ReadString();
					break;
				
				case /* key: 13 type: Array */ 13:
					{
						System.Collections.Generic.List<ProtoScriptedOrder> list = new System.Collections.Generic.List<ProtoScriptedOrder>(0);
						// Each scripted sequence entry is a nested message, read into a fresh
						// ProtoScriptedOrder.
						int field = reader.FieldNumber;

						do
						{
							ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
							list.Add(ReadProtoScriptedOrder(reader));
							ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
						}
						while(reader.TryReadFieldHeader(field));

						retval.scriptedOrderSequences = list.ToArray();
					}
					break;
				
				case /* key: 14 type: String */ 14:
					retval.scriptedRewardSchemaId = reader.ReadString();
					break;
				
				case /* key: 15 type: Boolean */ 15:
					retval.chooseSchemaByIndex = reader.ReadBoolean();
					break;
				
				case /* key: 21 type: Array */ 21:
					{
						System.Collections.Generic.List<ProtoOrderRecipient> list = new System.Collections.Generic.List<ProtoOrderRecipient>(0);
						// Recipients follow the same adjacent-run rule; a later non-adjacent run
						// of field 21 replaces this array.
						int field = reader.FieldNumber;

						do
						{
							ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
							list.Add(ReadProtoOrderRecipient(reader));
							ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
						}
						while(reader.TryReadFieldHeader(field));

						retval.possibleRecipients = list.ToArray();
					}
					break;
				
				case /* key: 22 type: String */ 22:
					retval.backupSchemaId = reader.ReadString();
					break;
				
				case /* key: 23 type: Single */ 23:
					retval.deliveryWaitSeconds = ReadFloat(reader);
					break;
				
				case /* key: 24 type: baseType */ 24:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.numOrderSlotsExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 25 type: baseType */ 25:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.allowSkippingExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 26 type: baseType */ 26:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.skipRefreshSecondsExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 31 type: Boolean */ 31:
					retval.sellOrdersWholesale = reader.ReadBoolean();
					break;
				
				case /* key: 32 type: Single */ 32:
					retval.successBonusXPRatio = ReadFloat(reader);
					break;
				
				case /* key: 33 type: Int32 */ 33:
					retval.cratesPerOrder = reader.ReadInt32();
					break;
				
				case /* key: 35 type: Array */ 35:
					{
						// Strings are length-delimited values in their own right, so the list is
						// filled with ReadString directly and needs no sub-item bracket. For
						// example, two adjacent field-35 strings yield a two-element
						// creationMinutesBucketSettings array.
						System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>(0);
						int field = reader.FieldNumber;

						do
						{
							list.Add(reader.ReadString());
						}
						while(reader.TryReadFieldHeader(field));

						retval.creationMinutesBucketSettings = list.ToArray();
					}
					break;
				
				case /* key: 36 type: Array */ 36:
					{
						// Field 36 uses the same direct string loop. Its array length is not
						// checked against field 35 here.
						System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>(0);
						int field = reader.FieldNumber;

						do
						{
							list.Add(reader.ReadString());
						}
						while(reader.TryReadFieldHeader(field));

						retval.schemaIdBucketMappings = list.ToArray();
					}
					break;
				
				case /* key: 37 type: baseType */ 37:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.shouldUseLastBucketExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 51 type: Boolean */ 51:
					retval.isTimed = reader.ReadBoolean();
					break;
				
				case /* key: 52 type: String */ 52:
					retval.bulkRewardLootTableId = reader.ReadString();
					break;
				
				case /* key: 53 type: Boolean */ 53:
					retval.shouldResetActiveTimeOnFirstSeen = reader.ReadBoolean();
					break;
				
				default:
					reader.SkipField();
					break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Decodes one item source; it is called for array entries of both the order board and the
	/// order schema. Field 2 is converted by the ReadOrderItemSourceType helper. The five
	/// expression fields are each read inside a bounded sub-item. No case exists for field 3, so if
	/// it is present it falls to SkipField.
	/// </summary>
	private static ProtoOrderItemSource ReadProtoOrderItemSource(ProtoBuf.ProtoReader reader, ProtoOrderItemSource retval = null)
	{
		if(retval == null)
		{
			retval = new ProtoOrderItemSource();
		}
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			switch(fieldNumber)
			{
				case /* key: 1 type: String */ 1:
					retval.itemId = reader.ReadString();
					break;
				
				case /* key: 2 type: enum */ 2:
					// The enum value is decoded by its own helper rather than a plain ReadInt32.
					retval.type = ReadOrderItemSourceType(reader);
					break;
				
				case /* key: 4 type: baseType */ 4:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.chooseWeight = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 5 type: baseType */ 5:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.maxGlobalRepeats = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 6 type: Int32 */ 6:
					// hideUntilLevel is the only plain integer field in this reader; all other
					// numeric settings here arrive as expressions.
					retval.hideUntilLevel = reader.ReadInt32();
					break;
				
				case /* key: 7 type: baseType */ 7:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.minQuantityExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 8 type: baseType */ 8:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.maxQuantityExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 9 type: baseType */ 9:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.rewardItemExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 10 type: baseType */ 10:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.rewardAmountExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				default:
					reader.SkipField();
					break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Reads a schema id string from field 1 and an expression from field 2, skipping anything
	/// else. An empty message leaves both at their constructor defaults.
	/// </summary>
	private static ProtoOrderSchemaSource ReadProtoOrderSchemaSource(ProtoBuf.ProtoReader reader, ProtoOrderSchemaSource retval = null)
	{
		if(retval == null)
		{
			retval = new ProtoOrderSchemaSource();
		}
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			switch(fieldNumber)
			{
				case /* key: 1 type: String */ 1:
					retval.schemaId = reader.ReadString();
					break;
				
				case /* key: 2 type: baseType */ 2:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						// The expression is a nested message, so it needs the sub-item bracket,
						// unlike the string field above.
						retval.percentChanceExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				default:
					reader.SkipField();
					break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Reads one order recipient: two strings, an int and an unlock expression. Fields not present
	/// keep their defaults, and unknown numbers are skipped.
	/// </summary>
	private static ProtoOrderRecipient ReadProtoOrderRecipient(ProtoBuf.ProtoReader reader, ProtoOrderRecipient retval = null)
	{
		if(retval == null)
		{
			retval = new ProtoOrderRecipient();
		}
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			switch(fieldNumber)
			{
				case /* key: 1 type: String */ 1:
					retval.orderRecipientId = reader.ReadString();
					break;
				
				case /* key: 2 type: String */ 2:
					retval.icon = reader.ReadString();
					break;
				
				case /* key: 3 type: baseType */ 3:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.unlockExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 4 type: Int32 */ 4:
					// pathIndex is read as a plain Int32. No range check is applied here, so any
					// value on the wire is stored as given.
					retval.pathIndex = reader.ReadInt32();
					break;
				
				default:
					reader.SkipField();
					break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Reads a scripted order made entirely of flat values, four strings and one int. Because none
	/// of them is a nested message, no sub-item handling is needed.
	/// </summary>
	private static ProtoScriptedOrder ReadProtoScriptedOrder(ProtoBuf.ProtoReader reader, ProtoScriptedOrder retval = null)
	{
		if(retval == null)
		{
			retval = new ProtoScriptedOrder();
		}
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			switch(fieldNumber)
			{
				case /* key: 1 type: String */ 1:
					retval.sequenceId = reader.ReadString();
					break;
				
				case /* key: 2 type: String */ 2:
					// tasks and rewards are each stored as a single string as read; no further
					// parsing happens in this reader.
					retval.tasks = reader.ReadString();
					break;
				
				case /* key: 3 type: String */ 3:
					retval.rewards = reader.ReadString();
					break;
				
				case /* key: 4 type: String */ 4:
					retval.recipientId = reader.ReadString();
					break;
				
				case /* key: 5 type: Int32 */ 5:
					retval.rushedTimeSeconds = reader.ReadInt32();
					break;
				
				default:
					reader.SkipField();
					break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Fills an order schema. Field 254 merges nested schema fields into the same instance. Arrays
	/// hold task builders, extra item sources and integer weights. Field 9 carries a nested reward
	/// calculator, and fields 111 and 131 carry a range and an expression. Reading ends at the
	/// message boundary, and unknown fields are skipped.
	/// </summary>
	private static ProtoOrderSchema ReadProtoOrderSchema(ProtoBuf.ProtoReader reader, ProtoOrderSchema retval = null)
	{
		if(retval == null)
		{
			retval = new ProtoOrderSchema();
		}
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			switch(fieldNumber)
			{
				case /* key: 254 type: baseType */ 254:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						// As with the merchant and order-board readers, recursion with the
						// existing retval merges rather than nests.
						retval = ReadProtoOrderSchema(reader, retval);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 2 type: Array */ 2:
					{
						System.Collections.Generic.List<ProtoOrderTaskBuilder> list = new System.Collections.Generic.List<ProtoOrderTaskBuilder>(0);
						int field = reader.FieldNumber;

						do
						{
							ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
							// Each task builder entry is decoded into a fresh object. For example,
							// three adjacent field-2 entries give a three-element taskBuilders
							// array.
							list.Add(ReadProtoOrderTaskBuilder(reader));
							ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
						}
						while(reader.TryReadFieldHeader(field));

						retval.taskBuilders = list.ToArray();
					}
					break;
				
				case /* key: 3 type: Array */ 3:
					{
						System.Collections.Generic.List<ProtoOrderItemSource> list = new System.Collections.Generic.List<ProtoOrderItemSource>(0);
						int field = reader.FieldNumber;

						do
						{
							ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
							// Extra item sources use the same decoder as the order board's default
							// item sources.
							list.Add(ReadProtoOrderItemSource(reader));
							ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
						}
						while(reader.TryReadFieldHeader(field));

						retval.extraItemSources = list.ToArray();
					}
					break;
				
				case /* key: 4 type: Boolean */ 4:
					retval.useItemsAsOverride = reader.ReadBoolean();
					break;
				
				case /* key: 5 type: Boolean */ 5:
					retval.shouldFailOnNullTask = reader.ReadBoolean();
					break;
				
				case /* key: 6 type: Boolean */ 6:
					retval.allowNestedCrafts = reader.ReadBoolean();
					break;
				
				case /* key: 7 type: Boolean */ 7:
					retval.allowLevelLockedItems = reader.ReadBoolean();
					break;
				
				case /* key: 8 type: Boolean */ 8:
					retval.shouldShareFirstQuantityChosen = reader.ReadBoolean();
					break;
				
				case /* key: 9 type: baseType */ 9:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						// A new calculator is built for each occurrence of field 9 because no
						// existing instance is passed. A second occurrence therefore replaces the
						// first rather than merging into it.
						retval.rewardCalculator = ReadProtoOrderRewardCalculator(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 10 type: Boolean */ 10:
					retval.rerollSchemasOnFail = reader.ReadBoolean();
					break;
				
				case /* key: 11 type: Boolean */ 11:
					retval.skipRandomizeTasks = reader.ReadBoolean();
					break;
				
				case /* key: 12 type: String */ 12:
					retval.completeTimestampId = reader.ReadString();
					break;
				
				case /* key: 13 type: String */ 13:
					retval.skipTimestampId = reader.ReadString();
					break;
				
				case /* key: 111 type: baseType */ 111:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						// The task-count range is a nested message read by the integer range
						// helper.
						retval.numTasksRange = ReadRange_System_Int32_(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 112 type: Array */ 112:
					{
						// One integer is read per header. For example, adjacent field-112 values
						// 5, 3, 2 give numTasksWeights {5, 3, 2} in that order. This array's
						// length is not compared with numTasksRange here.
						System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>(0);
						int field = reader.FieldNumber;

						do
						{
							list.Add(reader.ReadInt32());
						}
						while(reader.TryReadFieldHeader(field));

						retval.numTasksWeights = list.ToArray();
					}
					break;
				
				case /* key: 113 type: Int32 */ 113:
					retval.maxNumMillTasks = reader.ReadInt32();
					break;
				
				case /* key: 114 type: Int32 */ 114:
					retval.maxNumCraftTasks = reader.ReadInt32();
					break;
				
				case /* key: 115 type: Int32 */ 115:
					retval.maxNumPoiTasks = reader.ReadInt32();
					break;
				
				case /* key: 116 type: Int32 */ 116:
					retval.maxNumCropTasks = reader.ReadInt32();
					break;
				
				case /* key: 117 type: Int32 */ 117:
					retval.maxNumTreeTasks = reader.ReadInt32();
					break;
				
				case /* key: 118 type: Int32 */ 118:
					retval.maxNumAnimalTasks = reader.ReadInt32();
					break;
				
				case /* key: 121 type: Int32 */ 121:
					retval.maxCraftTimeSeconds = reader.ReadInt32();
					break;
				
				case /* key: 131 type: baseType */ 131:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.targetValueExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 132 type: Single */ 132:
					retval.targetRangeModifier = ReadFloat(reader);
					break;
				
				case /* key: 133 type: Int32 */ 133:
					retval.rushedTimeSeconds = reader.ReadInt32();
					break;
				
				default:
					reader.SkipField();
					break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Fills a task builder. It holds integer weights and limits, quantity ranges for three task
	/// kinds, two float ranges, float modifiers and several expressions. Each nested range or
	/// expression is read inside its own sub-item, while scalars are assigned directly. Absent
	/// fields keep their defaults, and unknown numbers are skipped.
	/// </summary>
	private static ProtoOrderTaskBuilder ReadProtoOrderTaskBuilder(ProtoBuf.ProtoReader reader, ProtoOrderTaskBuilder retval = null)
	{
		if(retval == null)
		{
			retval = new ProtoOrderTaskBuilder();
		}
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			switch(fieldNumber)
			{
				case /* key: 1 type: String */ 1:
					retval.optionalId = reader.ReadString();
					break;
				
				case /* key: 2 type: Boolean */ 2:
					retval.shouldCountAgainstTypeLimits = reader.ReadBoolean();
					break;
				
				case /* key: 11 type: Array */ 11:
					{
						System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>(0);
						// quantityWeights is collected from adjacent field-11 headers, one
						// ReadInt32 each, preserving order.
						int field = reader.FieldNumber;

						do
						{
							list.Add(reader.ReadInt32());
						}
						while(reader.TryReadFieldHeader(field));

						retval.quantityWeights = list.ToArray();
					}
					break;
				
				case /* key: 12 type: Boolean */ 12:
					retval.chooseMaxWeight = reader.ReadBoolean();
					break;
				
				case /* key: 21 type: baseType */ 21:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						// The mill, craft and point-of-interest quantity ranges each use the
						// integer range helper, each in its own sub-item.
						retval.millTaskQuantityRange = ReadRange_System_Int32_(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 22 type: baseType */ 22:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.craftTaskQuantityRange = ReadRange_System_Int32_(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 23 type: baseType */ 23:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.poiTaskQuantityRange = ReadRange_System_Int32_(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 31 type: Int32 */ 31:
					retval.maxCraftingTimeSeconds = reader.ReadInt32();
					break;
				
				case /* key: 41 type: Int32 */ 41:
					retval.lockedItemWeight = reader.ReadInt32();
					break;
				
				case /* key: 42 type: Int32 */ 42:
					retval.unpurchasedItemWeight = reader.ReadInt32();
					break;
				
				case /* key: 43 type: Int32 */ 43:
					retval.recentItemWeight = reader.ReadInt32();
					break;
				
				case /* key: 44 type: Int32 */ 44:
					retval.recentNumLevelsBehind = reader.ReadInt32();
					break;
				
				case /* key: 45 type: Int32 */ 45:
					retval.lockedNumLevelsAhead = reader.ReadInt32();
					break;
				
				case /* key: 51 type: baseType */ 51:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.minInventoryCountExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 52 type: baseType */ 52:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						// The two eat-percent ranges use the Single range helper instead of the
						// integer one, matching their float element type.
						retval.lowEatPercentRange = ReadRange_System_Single_(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 53 type: baseType */ 53:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.highEatPercentRange = ReadRange_System_Single_(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 54 type: Int32 */ 54:
					retval.highEatRangeWeight = reader.ReadInt32();
					break;
				
				case /* key: 55 type: Int32 */ 55:
					retval.lowEatRangeWeight = reader.ReadInt32();
					break;
				
				case /* key: 56 type: Single */ 56:
					retval.minInventoryWeightModifier = ReadFloat(reader);
					break;
				
				case /* key: 57 type: Single */ 57:
					retval.perInventoryAmountWeightModifier = ReadFloat(reader);
					break;
				
				case /* key: 58 type: Boolean */ 58:
					retval.isReverseThreshold = reader.ReadBoolean();
					break;
				
				case /* key: 61 type: baseType */ 61:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.workTimeSecondsExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 62 type: baseType */ 62:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.timeModifierExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 71 type: Single */ 71:
					retval.quantityPreCapModifier = ReadFloat(reader);
					break;
				
				case /* key: 72 type: baseType */ 72:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.capValueExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 81 type: baseType */ 81:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						// unmakeableWeightModifier is an expression, read like the other
						// expression fields despite its modifier name.
						retval.unmakeableWeightModifier = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 91 type: baseType */ 91:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.minEligibleTimeExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 92 type: baseType */ 92:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.maxEligibleTimeExpression = ReadProtoExpression(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 101 type: Boolean */ 101:
					// EnsureCompletable is read like any other Boolean field.
					retval.EnsureCompletable = reader.ReadBoolean();
					break;
				
				default:
					reader.SkipField();
					break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Fills a reward calculator. Its type comes from an enum helper, it has a float range, and it
	/// holds scalar floats and a loot-table id. Two parallel arrays hold the dynamic multipliers
	/// and their weights.
	/// </summary>
	private static ProtoOrderRewardCalculator ReadProtoOrderRewardCalculator(ProtoBuf.ProtoReader reader, ProtoOrderRewardCalculator retval = null)
	{
		if(retval == null)
		{
			retval = new ProtoOrderRewardCalculator();
		}
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			switch(fieldNumber)
			{
				case /* key: 1 type: enum */ 1:
					retval.type = ReadRewardCalculatorType(reader);
					break;
				
				case /* key: 11 type: baseType */ 11:
					{
						ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						retval.xpRatioRange = ReadRange_System_Single_(reader);
						ProtoBuf.ProtoReader.EndSubItem(subItemToken, reader);
					}
					break;
				
				case /* key: 12 type: Single */ 12:
					retval.staticMultiplier = ReadFloat(reader);
					break;
				
				case /* key: 13 type: Array */ 13:
					{
						// Multipliers and their weights are read from separate fields into
						// independent arrays. Nothing here checks that the two have the same
						// length or are paired by index.
						System.Collections.Generic.List<float> list = new System.Collections.Generic.List<float>(0);
						int field = reader.FieldNumber;

						do
						{
							list.Add(ReadFloat(reader));
						}
						while(reader.TryReadFieldHeader(field));

						retval.dynamicMultipliers = list.ToArray();
					}
					break;
				
				case /* key: 14 type: Array */ 14:
					{
						// Weights are read one Int32 per adjacent field-14 header.
						System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>(0);
						int field = reader.FieldNumber;

						do
						{
							list.Add(reader.ReadInt32());
						}
						while(reader.TryReadFieldHeader(field));

						retval.dynamicMultiplierWeights = list.ToArray();
					}
					break;
				
				case /* key: 21 type: Single */ 21:
					retval.specialChance = ReadFloat(reader);
					break;
				
				case /* key: 31 type: String */ 31:
					retval.additionalLootTable = reader.ReadString();
					break;
				
				case /* key: 32 type: Single */ 32:
					retval.lootTableChance = ReadFloat(reader);
					break;
				
				default:
					reader.SkipField();
					break;
			}
		}
		return retval;
	}

	/// <summary>
	/// Reads one merchant level made entirely of flat strings and ints, so no nested handling is
	/// needed. Unknown fields are skipped, and absent ones keep their defaults.
	/// </summary>
	private static ProtoMerchantLevel ReadProtoMerchantLevel(ProtoBuf.ProtoReader reader, ProtoMerchantLevel retval = null)
	{
		if(retval == null)
		{
			retval = new ProtoMerchantLevel();
		}
		int fieldNumber;
		while((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			switch(fieldNumber)
			{
				case /* key: 1 type: String */ 1:
					retval.merchantId = reader.ReadString();
					break;
				
				case /* key: 2 type: Int32 */ 2:
					// merchantLevel and totalOrdersCompleted are stored exactly as read, with no
					// ordering or range rule applied in this reader.
					retval.merchantLevel = reader.ReadInt32();
					break;
				
				case /* key: 3 type: Int32 */ 3:
					retval.totalOrdersCompleted = reader.ReadInt32();
					break;
				
				case /* key: 4 type: String */ 4:
					retval.rewardItem = reader.ReadString();
					break;
				
				case /* key: 5 type: Int32 */ 5:
					retval.rewardAmount = reader.ReadInt32();
					break;
				
				case /* key: 6 type: String */ 6:
					retval.powerPinItem = reader.ReadString();
					break;
				
				default:
					reader.SkipField();
					break;
			}
		}
		return retval;
	}
}
