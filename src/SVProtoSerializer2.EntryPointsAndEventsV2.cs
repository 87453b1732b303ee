/*
 * Reads the game's content database from a protobuf stream using hand-written readers instead of
 * reflection. Deserialize accepts only ProtoDatabase and hands the reader to ReadProtoDatabase,
 * which fills the id-to-record map. From there, each record reader walks field headers until its
 * message ends, assigns the fields it knows and skips the rest. A record is either read in place,
 * by a reader calling itself or its base reader on the same object, or replaced with a new derived
 * object when a subtype field appears. Every reader takes an optional existing object to merge
 * into, so nested calls can share one instance.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

/// <summary>
/// The model's entry points and the readers that the other pieces call and do not hold. Only
/// ProtoDatabase is a root type: Deserialize(stream, null, typeof(ProtoDatabase)) reads the whole
/// stream as one ProtoDatabase. The model only reads; writing is not supported.
/// </summary>
public partial class SVProtoSerializer2 : TypeModel
{
    /// <summary>
    /// The only key this model hands out; GetKeyImpl and Deserialize must agree on it, or the root
    /// type could not be read.
    /// </summary>
    private const int ProtoDatabaseKey = 0;

    /// <summary>
    /// Maps ProtoDatabase to key 0 and every other type to -1. The TypeModel base treats -1 as "not
    /// in this model", so a request for any other type fails there and never reaches Deserialize.
    /// </summary>
    protected override int GetKeyImpl(Type key)
    {
        return key == typeof(ProtoDatabase) ? ProtoDatabaseKey : -1;
    }

    /// <summary>
    /// Any attempt to write through this model throws. Reading is the only path the model supports.
    /// </summary>
    protected override void Serialize(int key, object value, ProtoWriter dest)
    {
        throw new NotSupportedException("SVProtoSerializer2 only reads data");
    }

    /// <summary>
    /// The base class calls this with the key from GetKeyImpl, the object to merge into (null for a
    /// fresh read) and a reader positioned at the start of the message.
    /// </summary>
    protected override object Deserialize(int key, object value, ProtoReader source)
    {
        // The check repeats GetKeyImpl's rule. A key other than 0 can reach this point only if a
        // caller bypasses the key lookup, and it is rejected instead of being read as the wrong
        // type.
        if (key != ProtoDatabaseKey)
        {
            throw new ArgumentOutOfRangeException("key");
        }
        // Passing value through lets a caller merge the stream into a ProtoDatabase it already
        // holds. The cast throws InvalidCastException if value is any other non-null type.
        return ReadProtoDatabase(source, (ProtoDatabase)value);
    }

    /// <summary>
    /// Field 1 is the id-to-record map. ProtoData.id is not on the wire, so each record takes its
    /// id from its key.
    /// </summary>
    private static ProtoDatabase ReadProtoDatabase(ProtoReader reader, ProtoDatabase retval = null)
    {
        // With no object to merge into, a new ProtoDatabase is created. Otherwise fields are
        // written onto the caller's instance, and fields missing from the stream keep their old
        // values.
        if (retval == null) retval = new ProtoDatabase();
        int fieldNumber;
        // ReadFieldHeader returns 0 at the end of the stream or of the current sub-message, which
        // ends the loop. Each non-zero result is a field number whose value has not yet been
        // consumed.
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                // A second field 1 in the same stream replaces the whole map rather than adding to
                // it. The id fill-in below then runs again on the new map.
                case 1:
                    retval.datas = ReadDictionary_System_String_ProtoData_(reader);
                    // The id fill-in runs over every entry each time field 1 is read. Null records
                    // are passed over. A record whose id is already set keeps it, so only blank
                    // ids take the key: an entry keyed "mill_01" with no id ends up with id
                    // "mill_01".
                    foreach (KeyValuePair<string, ProtoData> entry in retval.datas)
                    {
                        if (entry.Value != null && entry.Value.id == null)
                        {
                            entry.Value.id = entry.Key;
                        }
                    }
                    break;
                // Unknown field numbers are skipped whatever their wire type, so fields added to
                // the data later do not break this reader.
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a 32-bit float. Every float field in this file goes through this one helper.
    /// </summary>
    private static float ReadFloat(ProtoReader reader)
    {
        return reader.ReadSingle();
    }

    /// <summary>
    /// Reads the shared market-item fields (numbers 102 to 131) and dispatches to derived types by
    /// the field numbers 202 to 242. The returned object may be a derived instance and not the one
    /// passed in, so callers must use the return value, as every caller in this file does.
    /// </summary>
    private static ProtoMarketItem ReadProtoMarketItem(ProtoReader reader, ProtoMarketItem retval = null)
    {
        if (retval == null) retval = new ProtoMarketItem();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                // Field 1001 holds another ProtoMarketItem message whose fields are merged into
                // the same object. The nested call continues filling retval and hands it back, so
                // nesting depth does not change the result: "1001 { 104: 5 }" sets levelUnlock to
                // 5 exactly as a flat "104: 5" would.
                case 1001:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMarketItem(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // A subtype field swaps retval for a new ProtoDecoration built only from the
                // sub-message. Base fields read earlier onto the old object are not carried over.
                // Tracing "104: 3, 202 { 2: "a" }" gives a ProtoDecoration with icon "a" and
                // levelUnlock at its default. Base fields that come after the sub-message are
                // written onto the new object.
                case 202:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoDecoration(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 204:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMill(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // Fields 204, 205, 206, 208, 209, 210, 231 and 242 follow the same replacement
                // rule as 202, each building a fresh instance of its own derived type from the
                // sub-message. If several subtype fields appear, the last one read decides the
                // type that is returned.
                case 205:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoHero(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 206:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMerchant(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 208:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoObstacles(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 209:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoRuin(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 210:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoWorkshop(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 231:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoHeroHouse(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 242:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoBoost(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // The base fields from here on are written onto whatever retval currently is.
                // After a subtype field they therefore land on the derived instance.
                case 102:
                    retval.marketIcon = reader.ReadString();
                    break;
                // Field 103 is a repeated message of key/amount pairs. The loop reads the first
                // entry whose header has already been consumed, then keeps going while the very
                // next header has the same number.
                case 103:
                    {
                        // The list starts empty and grows per entry. One run of 103 entries
                        // becomes one array of exactly that length.
                        List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>(0);
                        // The field number is captured before the loop because TryReadFieldHeader
                        // must be given the number to match. After each entry the reader's current
                        // field would otherwise be whatever came next.
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        // Each run of 103 builds a new array that replaces the previous one.
                        // Tracing "103, 103, 104, 103" gives a two-entry array after the first
                        // run, then the lone third entry replaces it, so purchaseCosts ends with
                        // one element.
                        retval.purchaseCosts = list.ToArray();
                        break;
                    }
                case 104:
                    retval.levelUnlock = reader.ReadInt32();
                    break;
                case 105:
                    retval.showInMarket = reader.ReadBoolean();
                    break;
                // Expressions are nested messages, so each one is bracketed by StartSubItem and
                // EndSubItem. StartSubItem limits the inner reader to the message's length, so its
                // loop stops at the message end; the token returns reading to the outer message.
                case 106:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.visibleExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 107:
                    {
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
                case 119:
                    {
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
                case 123:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.visibleEndtimeExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 124:
                    retval.expiringTimeKey = reader.ReadString();
                    break;
                case 125:
                    {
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
                case 130:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 131:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.overrideMarketPrefabExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // Anything else, including subtype numbers this reader does not dispatch, is
                // skipped with its value.
                default:
                    reader.SkipField();
                    break;
            }
        }
        // The result is the original object, the caller's merge target or the last subtype
        // instance created, depending on which fields appeared.
        return retval;
    }

    /// <summary>
    /// Reads a decoration. It accepts its own fields (2 to 4), the shared market fields either
    /// inline or wrapped in 1001, and nested 202 messages that merge into the same object.
    /// </summary>
    private static ProtoDecoration ReadProtoDecoration(ProtoReader reader, ProtoDecoration retval = null)
    {
        if (retval == null) retval = new ProtoDecoration();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                // A nested 202 message merges into this same decoration, so its fields add to
                // those already read and no new object is created.
                case 202:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoDecoration(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // Base fields wrapped in 1001 are read by the base reader into this decoration.
                // The cast back succeeds when the nested message holds only base fields and 202
                // entries. If it names a different subtype, the base reader returns that type and
                // the cast throws InvalidCastException.
                case 1001:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = (ProtoDecoration)ReadProtoMarketItem(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // Numbers 2 to 4 belong to this type only. The same numbers mean other fields in
                // other readers, because each message type numbers its fields on its own.
                case 2:
                    retval.icon = reader.ReadString();
                    break;
                case 3:
                    retval.prefab = reader.ReadString();
                    break;
                case 4:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.groupLimitExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // The shared market fields are repeated inline here with the same numbers and
                // handling as in ReadProtoMarketItem. A flat field and one inside a 1001 wrapper
                // set the same member, and whichever is read last wins.
                case 102:
                    retval.marketIcon = reader.ReadString();
                    break;
                case 103:
                    {
                        List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.purchaseCosts = list.ToArray();
                        break;
                    }
                case 104:
                    retval.levelUnlock = reader.ReadInt32();
                    break;
                case 105:
                    retval.showInMarket = reader.ReadBoolean();
                    break;
                case 106:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.visibleExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 107:
                    {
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
                case 119:
                    {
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
                case 123:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.visibleEndtimeExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 124:
                    retval.expiringTimeKey = reader.ReadString();
                    break;
                case 125:
                    {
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
                case 130:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 131:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.overrideMarketPrefabExpression = ReadProtoExpression(reader, null);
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
    /// Reads a mill record: recipes, visuals, sounds, construction values and the shared market
    /// fields. It handles 204 self-nesting and 1001 base wrapping the same way the decoration
    /// reader handles 202 and 1001.
    /// </summary>
    private static ProtoMill ReadProtoMill(ProtoReader reader, ProtoMill retval = null)
    {
        if (retval == null) retval = new ProtoMill();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 204:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMill(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // The cast back to ProtoMill depends on the 1001 message not naming another
                // subtype. If it does, the base reader returns that type and the cast throws
                // InvalidCastException.
                case 1001:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = (ProtoMill)ReadProtoMarketItem(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // Each recipe is its own sub-message read into a fresh ProtoMillRecipe. An
                // adjacent run of field 2 forms one array, and a later, separated run replaces it.
                case 2:
                    {
                        List<ProtoMillRecipe> list = new List<ProtoMillRecipe>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoMillRecipe(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.recipeList = list.ToArray();
                        break;
                    }
                // The cases are not in number order, and nothing in the wire format requires them
                // to be: the switch matches each header as it arrives, whatever its position in
                // the stream.
                case 17:
                    retval.prefab = reader.ReadString();
                    break;
                case 19:
                    retval.icon = reader.ReadString();
                    break;
                case 52:
                    retval.collectSound = reader.ReadString();
                    break;
                case 45:
                    retval.onTapToolInteractSound = reader.ReadString();
                    break;
                case 46:
                    retval.onTapToolCompleteSound = reader.ReadString();
                    break;
                case 57:
                    retval.allowKeyBuyout = reader.ReadBoolean();
                    break;
                case 66:
                    retval.ruinId = reader.ReadString();
                    break;
                case 67:
                    retval.groupDisplayName = reader.ReadString();
                    break;
                case 21:
                    retval.constructionTimeSeconds = reader.ReadInt32();
                    break;
                case 22:
                    retval.constructionAccelerationCashCost = reader.ReadInt32();
                    break;
                case 30:
                    retval.constructionLoot = reader.ReadString();
                    break;
                // Field 60 and field 68 are both expressions, stored as nested messages and not
                // plain values. The duration is therefore read with StartSubItem like the
                // limited-time expression.
                case 60:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.limitedTimeExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 68:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.limitedTimeDuration = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 58:
                    retval.visual = reader.ReadString();
                    break;
                case 59:
                    retval.visualUI = reader.ReadString();
                    break;
                case 61:
                    retval.altVisual = reader.ReadString();
                    break;
                case 62:
                    retval.altVisualUI = reader.ReadString();
                    break;
                case 63:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.altVisualExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 64:
                    retval.startHarvestable = reader.ReadBoolean();
                    break;
                case 65:
                    retval.finishCostOverride = reader.ReadInt32();
                    break;
                case 69:
                    retval.visualHeadUI = reader.ReadString();
                    break;
                // From field 102 the mill reader repeats the shared market fields. A mill with
                // base fields stored flat reads the same as one with them inside 1001.
                case 102:
                    retval.marketIcon = reader.ReadString();
                    break;
                case 103:
                    {
                        List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.purchaseCosts = list.ToArray();
                        break;
                    }
                case 104:
                    retval.levelUnlock = reader.ReadInt32();
                    break;
                case 105:
                    retval.showInMarket = reader.ReadBoolean();
                    break;
                case 106:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.visibleExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 107:
                    {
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
                case 119:
                    {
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
                case 123:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.visibleEndtimeExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 124:
                    retval.expiringTimeKey = reader.ReadString();
                    break;
                case 125:
                    {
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
                case 130:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 131:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.overrideMarketPrefabExpression = ReadProtoExpression(reader, null);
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
    /// Reads a hero: identity, hero-house placement, visuals, lending and purchase-confirmation
    /// settings, plus the shared market fields. Nested 205 messages merge into the same hero, and
    /// 1001 carries base fields.
    /// </summary>
    private static ProtoHero ReadProtoHero(ProtoReader reader, ProtoHero retval = null)
    {
        if (retval == null) retval = new ProtoHero();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 205:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoHero(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 1001:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        // The cast assumes the 1001 message does not switch the type. A nested
                        // subtype other than 205 returns a non-hero object and the cast throws
                        // InvalidCastException.
                        retval = (ProtoHero)ReadProtoMarketItem(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 31:
                    retval.gender = reader.ReadString();
                    break;
                case 32:
                    // The hero type is read by a helper that consumes the value directly from the
                    // current field, with no StartSubItem around it. That suits a plain scalar
                    // value on the wire and not a nested message.
                    retval.heroType = ReadHeroType(reader);
                    break;
                case 33:
                    retval.sortPriority = reader.ReadInt32();
                    break;
                case 34:
                    retval.unlockWithRuin = reader.ReadString();
                    break;
                case 35:
                    retval.heroHouse = reader.ReadString();
                    break;
                case 36:
                    retval.reservedHeroHousePosition = reader.ReadInt32();
                    break;
                case 43:
                    retval.overrideHeroId = reader.ReadString();
                    break;
                // Special items are plain strings, so no StartSubItem is used. The run-collecting
                // loop still applies, and a later, separated run of field 22 replaces the array.
                case 22:
                    {
                        List<string> list = new List<string>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            list.Add(reader.ReadString());
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.specialItems = list.ToArray();
                        break;
                    }
                case 45:
                    retval.expirationMotdId = reader.ReadString();
                    break;
                case 46:
                    retval.customPurchaseLocKey = reader.ReadString();
                    break;
                case 2:
                    retval.icon = reader.ReadString();
                    break;
                case 3:
                    retval.prefab = reader.ReadString();
                    break;
                case 37:
                    retval.visual = reader.ReadString();
                    break;
                case 38:
                    retval.visualUI = reader.ReadString();
                    break;
                case 47:
                    retval.isTemp = reader.ReadBoolean();
                    break;
                case 39:
                    retval.altVisual = reader.ReadString();
                    break;
                case 40:
                    retval.altVisualUI = reader.ReadString();
                    break;
                case 41:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.altVisualExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 42:
                    retval.visualHeadUI = reader.ReadString();
                    break;
                case 21:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.limitedTimeExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 23:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.limitedTimeDuration = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 24:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.lendingEligibilityExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 25:
                    retval.canLend = reader.ReadBoolean();
                    break;
                case 26:
                    retval.nameColor = reader.ReadString();
                    break;
                case 27:
                    retval.purchaseConfirmPrefab = reader.ReadString();
                    break;
                // The anchor scale is a 32-bit float read through ReadFloat. Unlike the integer
                // fields, it is not read as a varint.
                case 28:
                    retval.purchaseConfirmAnchorScale = ReadFloat(reader);
                    break;
                case 102:
                    retval.marketIcon = reader.ReadString();
                    break;
                case 103:
                    {
                        List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.purchaseCosts = list.ToArray();
                        break;
                    }
                case 104:
                    retval.levelUnlock = reader.ReadInt32();
                    break;
                case 105:
                    retval.showInMarket = reader.ReadBoolean();
                    break;
                case 106:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.visibleExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 107:
                    {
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
                case 119:
                    {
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
                case 123:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.visibleEndtimeExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 124:
                    retval.expiringTimeKey = reader.ReadString();
                    break;
                case 125:
                    {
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
                case 130:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 131:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.overrideMarketPrefabExpression = ReadProtoExpression(reader, null);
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
    /// Reads a hero house: the hero types it accepts, visuals, intro message, construction values
    /// and the shared market fields. Nested 231 messages merge into the same object, and 1001
    /// carries base fields.
    /// </summary>
    private static ProtoHeroHouse ReadProtoHeroHouse(ProtoReader reader, ProtoHeroHouse retval = null)
    {
        if (retval == null) retval = new ProtoHeroHouse();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 231:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoHeroHouse(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 1001:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = (ProtoHeroHouse)ReadProtoMarketItem(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // The accepted hero types come from a list helper whose result is assigned as is.
                // Each occurrence of field 25 replaces the previous value and does not add to it.
                case 25:
                    retval.heroTypes = ReadList_ProtoHeroHouse_TypeOfHero_(reader);
                    break;
                case 2:
                    retval.icon = reader.ReadString();
                    break;
                case 3:
                    retval.prefab = reader.ReadString();
                    break;
                case 29:
                    retval.customIntroMotd = reader.ReadString();
                    break;
                case 30:
                    retval.isTempHero = reader.ReadBoolean();
                    break;
                // The visual-unlock expression is a nested message, bracketed like the other
                // expressions.
                case 26:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.visualUnlockExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 21:
                    retval.constructionTimeSeconds = reader.ReadInt32();
                    break;
                case 22:
                    retval.constructionAccelerationCashCost = reader.ReadInt32();
                    break;
                case 24:
                    retval.constructionLoot = reader.ReadString();
                    break;
                case 102:
                    retval.marketIcon = reader.ReadString();
                    break;
                case 103:
                    {
                        List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.purchaseCosts = list.ToArray();
                        break;
                    }
                case 104:
                    retval.levelUnlock = reader.ReadInt32();
                    break;
                case 105:
                    retval.showInMarket = reader.ReadBoolean();
                    break;
                case 106:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.visibleExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 107:
                    {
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
                case 119:
                    {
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
                case 123:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.visibleEndtimeExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 124:
                    retval.expiringTimeKey = reader.ReadString();
                    break;
                case 125:
                    {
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
                case 130:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.purchaseCostAmountMultiplierExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 131:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.overrideMarketPrefabExpression = ReadProtoExpression(reader, null);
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
    /// Reads one accepted hero type for a hero house. It is a single-field message: the hero type
    /// sits in field 1, and any other field is skipped.
    /// </summary>
    private static ProtoHeroHouse.TypeOfHero ReadProtoHeroHouse_TypeOfHero(ProtoReader reader, ProtoHeroHouse.TypeOfHero retval = null)
    {
        if (retval == null) retval = new ProtoHeroHouse.TypeOfHero();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.heroType = ReadHeroType(reader);
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a loot-table change set of fixed, random and hero drops plus a table name. Nested 236
    /// messages merge into the same object, so parts split across nested messages combine, except
    /// that each drop field's last run replaces earlier arrays of that field.
    /// </summary>
    private static ProtoLootTableChanges ReadProtoLootTableChanges(ProtoReader reader, ProtoLootTableChanges retval = null)
    {
        if (retval == null) retval = new ProtoLootTableChanges();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 236:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoLootTableChanges(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // Fixed, random and hero drops use separate field numbers (2, 3, 4) and separate
                // arrays, each entry being its own sub-message read into a new object.
                case 2:
                    {
                        List<ProtoFixedLootInfo> list = new List<ProtoFixedLootInfo>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoFixedLootInfo(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.fixedDrops = list.ToArray();
                        break;
                    }
                case 3:
                    {
                        List<ProtoRandomLootInfo> list = new List<ProtoRandomLootInfo>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoRandomLootInfo(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.randomDrops = list.ToArray();
                        break;
                    }
                case 4:
                    {
                        List<ProtoHeroLootInfo> list = new List<ProtoHeroLootInfo>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoHeroLootInfo(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.heroDrops = list.ToArray();
                        break;
                    }
                // The table name is a plain string in field 5. A nested 236 message that also
                // carries field 5 overwrites it, because the nested read writes to the same
                // object.
                case 5:
                    retval.tableName = reader.ReadString();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a package of social posts with its requirements expression, a string in field 7 and an
    /// integer experiment variant. Nested 235 messages merge into the same package.
    /// </summary>
    private static ProtoTwitterPackage ReadProtoTwitterPackage(ProtoReader reader, ProtoTwitterPackage retval = null)
    {
        if (retval == null) retval = new ProtoTwitterPackage();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 235:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoTwitterPackage(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // Each post is a sub-message read by ReadProtoTwitterTweet into a new object,
                // collected per adjacent run of field 2.
                case 2:
                    {
                        List<ProtoTwitterTweet> list = new List<ProtoTwitterTweet>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoTwitterTweet(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.tweets = list.ToArray();
                        break;
                    }
                // The requirements are an expression message, read with StartSubItem. They do not
                // sit as a plain value in the field.
                case 6:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.requirements = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 7:
                    retval.cogs = reader.ReadString();
                    break;
                case 8:
                    retval.experimentVariant = reader.ReadInt32();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads one post: message text, link and icon, all strings in fields 1 to 3. It has no nested
    /// messages and no subtype fields.
    /// </summary>
    private static ProtoTwitterTweet ReadProtoTwitterTweet(ProtoReader reader, ProtoTwitterTweet retval = null)
    {
        if (retval == null) retval = new ProtoTwitterTweet();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.message = reader.ReadString();
                    break;
                case 2:
                    retval.url = reader.ReadString();
                    break;
                case 3:
                    retval.icon = reader.ReadString();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads an event record and dispatches by field number to the coop (238), crafting (239),
    /// leaderboard (240), connect-four (246) and weekly-challenge (258) event types. A 237
    /// sub-message merges more base event fields into the same object.
    /// </summary>
    private static ProtoEventV2 ReadProtoEventV2(ProtoReader reader, ProtoEventV2 retval = null)
    {
        if (retval == null) retval = new ProtoEventV2();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 237:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoEventV2(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // A subtype field replaces retval with a new instance read from the sub-message
                // alone. Base event fields read before it, such as a state or levelUnlock, are not
                // carried over, while those read after it land on the new instance.
                case 238:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCoopEventV2(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 239:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCraftingEventV2(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 240:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoLeaderboardEventV2(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 246:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoConnect4EventV2(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 258:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoWeeklyChallengeEventV2(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // The state is read by a helper straight from the current field, with no
                // sub-message bracket, so it is a plain value on the wire.
                case 2:
                    retval.state = ReadProtoEventV2State(reader);
                    break;
                // Start and end times are expressions and not numbers. The reader only builds the
                // expression objects and does not evaluate them.
                case 3:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.startTimestamp = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 4:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.endTimestamp = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 5:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.requirements = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 6:
                    retval.levelUnlock = reader.ReadInt32();
                    break;
                // Gem tabs, bonus quests (10) and temporary buildings (12) are each repeated
                // sub-messages. They are collected per adjacent run and assigned as arrays that
                // replace any earlier array for the same field.
                case 7:
                    {
                        List<ProtoEventV2GemTab> list = new List<ProtoEventV2GemTab>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoEventV2GemTab(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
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
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoEventV2BonusQuest(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.bonusQuests = list.ToArray();
                        break;
                    }
                case 11:
                    retval.experiment = reader.ReadString();
                    break;
                case 12:
                    {
                        List<ProtoEventV2TempBuilding> list = new List<ProtoEventV2TempBuilding>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoEventV2TempBuilding(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.tempBuildings = list.ToArray();
                        break;
                    }
                // Fields 100 to 104 are plain strings naming the event's dialogs and progress
                // panel.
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
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a coop event: its challenges, themes, mega-reward settings and extra dialogs, plus
    /// every base event field inline. Nested 238 messages merge into the same object, and 237
    /// carries base event fields.
    /// </summary>
    private static ProtoCoopEventV2 ReadProtoCoopEventV2(ProtoReader reader, ProtoCoopEventV2 retval = null)
    {
        if (retval == null) retval = new ProtoCoopEventV2();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 238:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCoopEventV2(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 237:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        // Base event fields wrapped in 237 go through the base event reader into
                        // this object. If that nested message holds a subtype field other than
                        // 238, the base reader returns a different type and the cast throws
                        // InvalidCastException.
                        retval = (ProtoCoopEventV2)ReadProtoEventV2(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // In this type, 1000 and 1001 are challenges and themes. Here 1001 is unrelated to
                // the 1001 base wrapper used by market items, because field numbers are scoped to
                // each message type.
                case 1000:
                    {
                        List<ProtoCoopChallenge> list = new List<ProtoCoopChallenge>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoCoopChallenge(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.challenges = list.ToArray();
                        break;
                    }
                case 1001:
                    {
                        List<ProtoCoopChallengeTheme> list = new List<ProtoCoopChallengeTheme>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoCoopChallengeTheme(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.themes = list.ToArray();
                        break;
                    }
                // The mega-reward win condition is an expression message, while the loot table id
                // and the event point item id next to it are plain strings.
                case 1002:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.megaRewardWinCondition = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 1003:
                    retval.megaRewardLootTableId = reader.ReadString();
                    break;
                case 1004:
                    retval.eventPointItemId = reader.ReadString();
                    break;
                case 1005:
                    retval.currentChallengeZRuntime = reader.ReadString();
                    break;
                case 100:
                    retval.GemDialog = reader.ReadString();
                    break;
                case 101:
                    retval.RewardDialog = reader.ReadString();
                    break;
                case 102:
                    retval.CleanupDialog = reader.ReadString();
                    break;
                // Fields 1100 to 1103 are dialog names that only the coop event reads. The shared
                // dialogs 100 to 104 keep their base numbers and appear in this reader as well.
                case 1100:
                    retval.ChallengeRewardDialog = reader.ReadString();
                    break;
                case 1101:
                    retval.ChallengeLostDialog = reader.ReadString();
                    break;
                case 1102:
                    retval.BoostDialog = reader.ReadString();
                    break;
                case 1103:
                    retval.PrizeBoxDialog = reader.ReadString();
                    break;
                // From here the coop reader repeats the base event fields with the same numbers
                // and handling as ReadProtoEventV2. A base field carries the same meaning whether
                // it is flat or inside a 237 wrapper.
                case 2:
                    retval.state = ReadProtoEventV2State(reader);
                    break;
                case 3:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.startTimestamp = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 4:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.endTimestamp = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 5:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.requirements = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 6:
                    retval.levelUnlock = reader.ReadInt32();
                    break;
                case 7:
                    {
                        List<ProtoEventV2GemTab> list = new List<ProtoEventV2GemTab>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoEventV2GemTab(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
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
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoEventV2BonusQuest(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.bonusQuests = list.ToArray();
                        break;
                    }
                case 11:
                    retval.experiment = reader.ReadString();
                    break;
                case 12:
                    {
                        List<ProtoEventV2TempBuilding> list = new List<ProtoEventV2TempBuilding>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoEventV2TempBuilding(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.tempBuildings = list.ToArray();
                        break;
                    }
                case 103:
                    retval.BonusRewardDialog = reader.ReadString();
                    break;
                case 104:
                    retval.BonusQuestProgressPanel = reader.ReadString();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a crafting event: its phases and last-chance settings, plus every base event field
    /// inline. Nested 239 messages merge into the same object, and 237 carries base event fields.
    /// </summary>
    private static ProtoCraftingEventV2 ReadProtoCraftingEventV2(ProtoReader reader, ProtoCraftingEventV2 retval = null)
    {
        if (retval == null) retval = new ProtoCraftingEventV2();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 239:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCraftingEventV2(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 237:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        // The cast back to the crafting type holds only while the 237 message
                        // contains no other subtype field. If it does, the base reader returns a
                        // different type and the cast throws InvalidCastException.
                        retval = (ProtoCraftingEventV2)ReadProtoEventV2(reader, retval);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // Each phase is a sub-message read by ReadProtoCraftingEventV2Phase, and a later,
                // separated run of field 1000 replaces the whole phase array.
                case 1000:
                    {
                        List<ProtoCraftingEventV2Phase> list = new List<ProtoCraftingEventV2Phase>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoCraftingEventV2Phase(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.phases = list.ToArray();
                        break;
                    }
                // Fields 1001 to 1003 are last-chance settings: a time in seconds, a price, and
                // the currency as a string.
                case 1001:
                    retval.lastChanceTimeSeconds = reader.ReadInt32();
                    break;
                case 1002:
                    retval.lastChanceBuyPrice = reader.ReadInt32();
                    break;
                case 1003:
                    retval.lastChanceBuyCurrency = reader.ReadString();
                    break;
                case 2:
                    retval.state = ReadProtoEventV2State(reader);
                    break;
                case 3:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.startTimestamp = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 4:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.endTimestamp = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 5:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.requirements = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 6:
                    retval.levelUnlock = reader.ReadInt32();
                    break;
                case 7:
                    {
                        List<ProtoEventV2GemTab> list = new List<ProtoEventV2GemTab>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoEventV2GemTab(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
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
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoEventV2BonusQuest(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.bonusQuests = list.ToArray();
                        break;
                    }
                case 11:
                    retval.experiment = reader.ReadString();
                    break;
                case 12:
                    {
                        List<ProtoEventV2TempBuilding> list = new List<ProtoEventV2TempBuilding>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            list.Add(ReadProtoEventV2TempBuilding(reader, null));
                            ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(field));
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
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a bonus quest entry: quest id, loot table id, an auto-grant flag and an integer quest
    /// type. All four fields are plain values, so no sub-messages are involved.
    /// </summary>
    private static ProtoEventV2BonusQuest ReadProtoEventV2BonusQuest(ProtoReader reader, ProtoEventV2BonusQuest retval = null)
    {
        if (retval == null) retval = new ProtoEventV2BonusQuest();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.questId = reader.ReadString();
                    break;
                case 2:
                    retval.lootTableId = reader.ReadString();
                    break;
                case 3:
                    retval.autoGrantReward = reader.ReadBoolean();
                    break;
                case 4:
                    retval.questType = reader.ReadInt32();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a gem tab: name, icon and prefab strings plus an unlock expression held as a nested
    /// message.
    /// </summary>
    private static ProtoEventV2GemTab ReadProtoEventV2GemTab(ProtoReader reader, ProtoEventV2GemTab retval = null)
    {
        if (retval == null) retval = new ProtoEventV2GemTab();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.name = reader.ReadString();
                    break;
                case 2:
                    retval.icon = reader.ReadString();
                    break;
                case 3:
                    retval.prefab = reader.ReadString();
                    break;
                case 4:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.unlockExpression = ReadProtoExpression(reader, null);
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
    /// Reads a temporary building entry, which carries only a name in field 1. Every other field is
    /// skipped.
    /// </summary>
    private static ProtoEventV2TempBuilding ReadProtoEventV2TempBuilding(ProtoReader reader, ProtoEventV2TempBuilding retval = null)
    {
        if (retval == null) retval = new ProtoEventV2TempBuilding();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.name = reader.ReadString();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads an action: a type string, a non-blocking flag, an optional expression and up to seven
    /// string parameters. The reader attaches no meaning to the parameters; it only copies each to
    /// its slot by field number.
    /// </summary>
    private static SVProtoAction ReadSVProtoAction(ProtoReader reader, SVProtoAction retval = null)
    {
        if (retval == null) retval = new SVProtoAction();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    retval.actionType = reader.ReadString();
                    break;
                case 2:
                    retval.nonBlocking = reader.ReadBoolean();
                    break;
                case 3:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.expression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                // Parameters 1 to 7 map to fields 4 to 10 in order, so paramN is field N+3. An
                // absent field leaves that parameter at its default.
                case 4:
                    retval.param1 = reader.ReadString();
                    break;
                case 5:
                    retval.param2 = reader.ReadString();
                    break;
                case 6:
                    retval.param3 = reader.ReadString();
                    break;
                case 7:
                    retval.param4 = reader.ReadString();
                    break;
                case 8:
                    retval.param5 = reader.ReadString();
                    break;
                case 9:
                    retval.param6 = reader.ReadString();
                    break;
                case 10:
                    retval.param7 = reader.ReadString();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a coop challenge. Its fields are numbered from 2, and a field 1 on the wire falls to
    /// the default case and is skipped.
    /// </summary>
    private static ProtoCoopChallenge ReadProtoCoopChallenge(ProtoReader reader, ProtoCoopChallenge retval = null)
    {
        if (retval == null) retval = new ProtoCoopChallenge();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 2:
                    retval.challengeId = reader.ReadString();
                    break;
                // Duration, start time (8) and jackpot multiplier (10) are expression messages,
                // while the goal and limit fields between them are plain 32-bit integers.
                case 3:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.duration = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 4:
                    retval.rewardsLootTableId = reader.ReadString();
                    break;
                case 5:
                    retval.baseGoal = reader.ReadInt32();
                    break;
                case 6:
                    retval.maxContribution = reader.ReadInt32();
                    break;
                case 7:
                    retval.maxNumOfOrders = reader.ReadInt32();
                    break;
                case 8:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.startTime = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 9:
                    retval.guildCurrencyName = reader.ReadString();
                    break;
                case 10:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.jackpotMultiplier = ReadProtoExpression(reader, null);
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
    /// Reads a coop challenge theme: theme id, merchant name and icon as strings in fields 2 to 4.
    /// </summary>
    private static ProtoCoopChallengeTheme ReadProtoCoopChallengeTheme(ProtoReader reader, ProtoCoopChallengeTheme retval = null)
    {
        if (retval == null) retval = new ProtoCoopChallengeTheme();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 2:
                    retval.themeId = reader.ReadString();
                    break;
                case 3:
                    retval.merchantName = reader.ReadString();
                    break;
                case 4:
                    retval.themeIcon = reader.ReadString();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads one crafting phase: ids, sub-phase quest ids, a discount, adaptive tuning, an unlock
    /// expression and an unlock price. Field 5 is not handled and is skipped if present.
    /// </summary>
    private static ProtoCraftingEventV2Phase ReadProtoCraftingEventV2Phase(ProtoReader reader, ProtoCraftingEventV2Phase retval = null)
    {
        if (retval == null) retval = new ProtoCraftingEventV2Phase();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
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
                // Sub-phase quest ids are plain repeated strings, read without sub-message
                // brackets. An adjacent run forms one array, which a later run replaces.
                case 6:
                    {
                        List<string> list = new List<string>(0);
                        int field = reader.FieldNumber;
                        do
                        {
                            list.Add(reader.ReadString());
                        }
                        while (reader.TryReadFieldHeader(field));
                        retval.subPhaseQuestIds = list.ToArray();
                        break;
                    }
                // The buy-through discount is a 32-bit float, the only non-integer numeric field
                // in a phase.
                case 7:
                    retval.buyThroughDiscount = ReadFloat(reader);
                    break;
                case 8:
                    retval.adaptiveTuningId = reader.ReadString();
                    break;
                // The adaptive tuning is a nested message read into a new object. It sits beside
                // the adaptiveTuningId string in field 8, and the reader does not check that the
                // two agree.
                case 9:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.adaptiveTuning = ReadProtoCraftingEventV2AdaptiveTuning(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 10:
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        retval.unlockExpression = ReadProtoExpression(reader, null);
                        ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 11:
                    retval.unlockPrice = reader.ReadInt32();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

    /// <summary>
    /// Reads a phase's adaptive tuning, which holds only a phase id in field 8. Every other field
    /// is skipped, so the object keeps default values for any other members it has.
    /// </summary>
    private static ProtoCraftingEventV2AdaptiveTuning ReadProtoCraftingEventV2AdaptiveTuning(ProtoReader reader, ProtoCraftingEventV2AdaptiveTuning retval = null)
    {
        if (retval == null) retval = new ProtoCraftingEventV2AdaptiveTuning();
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 8:
                    retval.phaseId = reader.ReadString();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return retval;
    }

}
