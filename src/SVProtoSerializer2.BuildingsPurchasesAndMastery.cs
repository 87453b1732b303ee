/*
 * Turns protobuf-net wire data into configuration objects, with one static reader per type on the
 * serializer model. Each reader takes or creates its target and reads field headers until the
 * reader returns zero. It sends each known field number to one member and skips the rest. Child
 * messages are bracketed by StartSubItem and EndSubItem so the child's loop stops at its own
 * boundary, and repeated fields gather an unbroken run of entries into a list stored as an array.
 * Most readers also accept one high-numbered field whose nested block is read back into the same
 * instance by calling the reader on itself.
 */
using System.Collections.Generic;
using ProtoContractAttribute = ProtoBuf.ProtoContractAttribute;
using ProtoMemberAttribute = ProtoBuf.ProtoMemberAttribute;
using ProtoIgnoreAttribute = ProtoBuf.ProtoIgnoreAttribute;
using DataFormat = ProtoBuf.DataFormat;
public partial class SVProtoSerializer2 : ProtoBuf.Meta.TypeModel {
/// <summary>
/// Fills a workshop-level object from the current message. The optional retval lets a caller,
/// including this method's own field 226 case, merge into an object it already holds instead of
/// getting a new one.
/// </summary>
private static ProtoWorkshopLevel ReadProtoWorkshopLevel(ProtoBuf.ProtoReader reader, ProtoWorkshopLevel retval = default(ProtoWorkshopLevel))
{
    // With no argument, retval is default(ProtoWorkshopLevel), which is null, so a plain call
    // starts from a freshly constructed object. A caller that passes an object sees it updated in
    // place and returned.
    if (retval == null)
    {
        retval = new ProtoWorkshopLevel();
    }
    int field;
    // ReadFieldHeader returns 0 once the stream or the enclosing sub-item is used up, and that is
    // the only way out of this loop. When this method runs inside a caller's StartSubItem, the
    // loop stops at the end of the nested block, not the end of the whole stream.
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            // Field 226 carries a nested message whose fields belong to this same object. The
            // token opens the nested block, the recursive call keeps writing into retval, and
            // EndSubItem must close the block with that same token before the outer loop reads its
            // next header.
            case 226:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoWorkshopLevel(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
                retval.limit = reader.ReadInt32();
                break;
            case 3:
            {
                // Upgrade costs are repeated string/int pairs, each wrapped in its own sub-item.
                // The do-while handles the entry whose header was just matched. TryReadFieldHeader
                // then consumes the next header only if it has the same number, so one unbroken
                // run becomes one array. For headers 3,3,4,3, the first run gives two pairs and
                // field 4 is read. The last 3 then starts a new list, so upgradeCosts ends with
                // one pair.
                List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
                // FieldNumber still holds the number from the header the switch just matched.
                // Saving it lets the loop compare later headers against it.
                int fieldNumber = reader.FieldNumber;
                do
                {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    list.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                }
                while (reader.TryReadFieldHeader(fieldNumber));
                retval.upgradeCosts = list.ToArray();
                break;
            }
            case 4:
                retval.timeDiscount = ReadFloat(reader);
                break;
            case 5:
                retval.ingredientDiscount = ReadFloat(reader);
                break;
            default:
                // Unknown field numbers are skipped, not rejected. Data carrying extra fields
                // still loads, and those values are dropped.
                reader.SkipField();
                break;
        }
    }
// A field missing from the data leaves the member as it was, whether from construction or from an
// earlier merge through the self-nested field.
return retval;
}
/// <summary>
/// Same structure as the workshop reader, for storage levels. Field 211 is the merge block, fields
/// 2 and 3 are plain ints, field 4 is the pair list, and field 5 is decoded by ReadFarmStorageType.
/// </summary>
private static ProtoStorageLevel ReadProtoStorageLevel(ProtoBuf.ProtoReader reader, ProtoStorageLevel retval = default(ProtoStorageLevel))
{
    if (retval == null)
    {
        retval = new ProtoStorageLevel();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            // Field 211 merges a nested block into this object. Because retval is passed down, a
            // level or totalItems read before this block can be overwritten by the nested copy,
            // and one read after it overwrites the nested value in turn.
            case 211:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoStorageLevel(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
                // A scalar field that appears more than once is not an error. Each occurrence
                // overwrites the last, so the final level in the stream wins.
                retval.level = reader.ReadInt32();
                break;
            case 3:
                retval.totalItems = reader.ReadInt32();
                break;
            case 4:
            {
                // As with the workshop costs, a later separate run of field 4 replaces
                // upgradeCosts rather than adding to it.
                List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
                int fieldNumber = reader.FieldNumber;
                do
                {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    list.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                }
                while (reader.TryReadFieldHeader(fieldNumber));
                retval.upgradeCosts = list.ToArray();
                break;
            }
            case 5:
                retval.type = ReadFarmStorageType(reader);
                break;
            default:
                reader.SkipField();
                break;
        }
    }
return retval;
}
/// <summary>
/// Reads an in-app purchase record, the widest reader here. It handles strings, flags and ints, one
/// repeated pair list of currency amounts, one nested expression, and a card type through
/// ReadIAPCardType. Numbers jump from 2 to 9, from 12 to 21 and from 37 to 42, and any field in
/// those gaps falls to the default skip.
/// </summary>
private static ProtoInAppPurchase ReadProtoInAppPurchase(ProtoBuf.ProtoReader reader, ProtoInAppPurchase retval = default(ProtoInAppPurchase))
{
    if (retval == null)
    {
        retval = new ProtoInAppPurchase();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            // Field 214 is this type's self-merge block, handled as in the other readers: open,
            // recurse into retval, close.
            case 214:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoInAppPurchase(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
                retval.itemCode = reader.ReadString();
                break;
            case 9:
                retval.icon = reader.ReadString();
                break;
            case 10:
                retval.showToUser = reader.ReadBoolean();
                break;
            case 11:
            {
                // Each currency entry is its own sub-item read by the shared string/int pair
                // reader. The run ends at the first header with a different number, and the
                // collected pairs replace any earlier currencyAmounts.
                List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
                int fieldNumber = reader.FieldNumber;
                do
                {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    list.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                }
                while (reader.TryReadFieldHeader(fieldNumber));
                retval.currencyAmounts = list.ToArray();
                break;
            }
            case 12:
                retval.percentOff = reader.ReadInt32();
                break;
            case 21:
                retval.value = reader.ReadInt32();
                break;
            case 22:
                retval.trackAsStarterPack = reader.ReadBoolean();
                break;
            case 23:
                retval.repeatBuyerReplacement = reader.ReadString();
                break;
            case 24:
                retval.recommend = reader.ReadBoolean();
                break;
            case 25:
            {
                // The nested expression is read inside its own sub-item, and the result is
                // assigned, not merged. A second field 25 therefore replaces customRequirement.
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval.customRequirement = ReadProtoExpression(reader);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 26:
                retval.cardType = ReadIAPCardType(reader);
                break;
            case 27:
                retval.isSaleItem = reader.ReadBoolean();
                break;
            case 28:
                retval.levelUnlock = reader.ReadInt32();
                break;
            case 29:
                retval.socialBuyReward = reader.ReadString();
                break;
            case 30:
                retval.twiceIsNiceVariant1 = reader.ReadString();
                break;
            case 31:
                retval.twiceIsNiceVariant2 = reader.ReadString();
                break;
            case 32:
                retval.twiceIsNiceVariant3 = reader.ReadString();
                break;
            case 33:
                retval.twiceIsNiceSelect = reader.ReadBoolean();
                break;
            case 34:
                retval.twiceIsNiceVariant3Reference = reader.ReadString();
                break;
            case 35:
                retval.maxPurchasePerMonth = reader.ReadInt32();
                break;
            case 36:
                retval.iapThankYouDialog = reader.ReadString();
                break;
            case 37:
                retval.newIcon = reader.ReadString();
                break;
            case 42:
                retval.dynamicGroup = reader.ReadString();
                break;
            case 43:
                retval.dynamicPricing = reader.ReadInt32();
                break;
            case 44:
                retval.dynamicDiscount = reader.ReadInt32();
                break;
            default:
                reader.SkipField();
                break;
        }
    }
return retval;
}
/// <summary>
/// Reads a message-of-the-day record. It covers an experiment name with a list of int variants, a
/// level requirement and several nested expressions, timing values in seconds, display strings and
/// a card type via ReadMotdCardType. Fields 9, 11 and 12 have no case and are skipped.
/// </summary>
private static ProtoMotd ReadProtoMotd(ProtoBuf.ProtoReader reader, ProtoMotd retval = default(ProtoMotd))
{
    if (retval == null)
    {
        retval = new ProtoMotd();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 216:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoMotd(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
                retval.experimentName = reader.ReadString();
                break;
            case 3:
            {
                // Variants are plain int32 values, not messages, so no sub-item token is opened.
                // Each pass reads one value under the header already consumed, and
                // TryReadFieldHeader moves on only when the next header is field 3 again. For
                // headers 3,3,3 carrying 5, 7 and 9, variants becomes [5, 7, 9].
                List<int> list = new List<int>();
                int fieldNumber = reader.FieldNumber;
                do
                {
                    list.Add(reader.ReadInt32());
                }
                while (reader.TryReadFieldHeader(fieldNumber));
                retval.variants = list.ToArray();
                break;
            }
            case 4:
                retval.levelRequirement = reader.ReadInt32();
                break;
            case 5:
            {
                // Fields 5, 21 and 22 each wrap ReadProtoExpression in their own sub-item.
                // EndSubItem restores the outer limit set aside by StartSubItem. Leaving it out
                // would keep the reader bounded by the expression and end this loop early.
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval.customRequirements = ReadProtoExpression(reader);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 6:
                retval.prefab = reader.ReadString();
                break;
            case 7:
                retval.cooldownSeconds = reader.ReadInt32();
                break;
            case 8:
                retval.limitedTimeSeconds = reader.ReadInt32();
                break;
            case 10:
                retval.cardType = ReadMotdCardType(reader);
                break;
            case 13:
                retval.marketItemId = reader.ReadString();
                break;
            case 14:
                retval.cardDataProtoId = reader.ReadString();
                break;
            case 15:
                retval.heroName = reader.ReadString();
                break;
            case 16:
                retval.heroAnimation = reader.ReadString();
                break;
            case 17:
                retval.autopopMaxViews = reader.ReadInt32();
                break;
            case 18:
                retval.autopopCooldownSeconds = reader.ReadInt32();
                break;
            case 19:
                retval.ignoreGlobalCooldown = reader.ReadBoolean();
                break;
            case 20:
                retval.genericMotdDataProtoId = reader.ReadString();
                break;
            case 21:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval.limitedTimeSecondsExpression = ReadProtoExpression(reader);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 22:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval.autopopRequirements = ReadProtoExpression(reader);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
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
/// Reads a building record: a prefab string, construction time and acceleration cost as ints, a
/// loot string, an unlock level and an open expression. Fields 5 and 7 have no case and are
/// skipped.
/// </summary>
private static ProtoBuilding ReadProtoBuilding(ProtoBuf.ProtoReader reader, ProtoBuilding retval = default(ProtoBuilding))
{
    if (retval == null)
    {
        retval = new ProtoBuilding();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            // Field 218 merges a nested block into the same building through recursion. It is
            // closed with its own token before reading continues.
            case 218:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoBuilding(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
                retval.prefab = reader.ReadString();
                break;
            case 3:
                retval.constructionTimeSeconds = reader.ReadInt32();
                break;
            case 4:
                retval.constructionAccelerationCashCost = reader.ReadInt32();
                break;
            case 6:
                retval.constructionLoot = reader.ReadString();
                break;
            case 8:
                retval.levelUnlock = reader.ReadInt32();
                break;
            case 9:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval.openExpression = ReadProtoExpression(reader);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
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
/// Reads a two-string record, a prefab and a loot table id, plus the 219 merge block. Everything
/// else is skipped.
/// </summary>
private static ProtoTreasureChest ReadProtoTreasureChest(ProtoBuf.ProtoReader reader, ProtoTreasureChest retval = default(ProtoTreasureChest))
{
    if (retval == null)
    {
        retval = new ProtoTreasureChest();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 219:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoTreasureChest(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
                retval.prefab = reader.ReadString();
                break;
            case 3:
                retval.lootTableId = reader.ReadString();
                break;
            default:
                reader.SkipField();
                break;
        }
    }
return retval;
}
/// <summary>
/// Reads a reward record that mixes scalar data, a category decoded by
/// ReadSocialDailyBonusRewardType, a repeated float list and two nested expressions. Fields 8
/// through 11 have no case and are skipped.
/// </summary>
private static ProtoSocialDailyBonusReward ReadProtoSocialDailyBonusReward(ProtoBuf.ProtoReader reader, ProtoSocialDailyBonusReward retval = default(ProtoSocialDailyBonusReward))
{
    if (retval == null)
    {
        retval = new ProtoSocialDailyBonusReward();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 221:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoSocialDailyBonusReward(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
                retval.itemId = reader.ReadString();
                break;
            case 3:
                retval.amount = reader.ReadInt32();
                break;
            case 4:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval.filterExpression = ReadProtoExpression(reader);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 5:
                retval.category = ReadSocialDailyBonusRewardType(reader);
                break;
            case 6:
                retval.spinLevel = reader.ReadInt32();
                break;
            case 7:
            {
                // Drop rates are read one float per header with no sub-item, in stream order.
                // Three consecutive field 7 headers give a three-element array in that order. A
                // later, separate run replaces the array.
                List<float> list = new List<float>();
                int fieldNumber = reader.FieldNumber;
                do
                {
                    list.Add(ReadFloat(reader));
                }
                while (reader.TryReadFieldHeader(fieldNumber));
                retval.dropRates = list.ToArray();
                break;
            }
            case 12:
                retval.maxLevel = reader.ReadInt32();
                break;
            case 13:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                // amountExpression is read like filterExpression. Each lives in its own sub-item,
                // so the two never share a token.
                retval.amountExpression = ReadProtoExpression(reader);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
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
/// Reads three strings, action, objtype and image, plus the 223 merge block. No field here is a
/// list or a nested object.
/// </summary>
private static ProtoFacebookObject ReadProtoFacebookObject(ProtoBuf.ProtoReader reader, ProtoFacebookObject retval = default(ProtoFacebookObject))
{
    if (retval == null)
    {
        retval = new ProtoFacebookObject();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 223:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoFacebookObject(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
                retval.action = reader.ReadString();
                break;
            case 3:
                retval.objtype = reader.ReadString();
                break;
            case 4:
                retval.image = reader.ReadString();
                break;
            default:
                reader.SkipField();
                break;
        }
    }
return retval;
}
/// <summary>
/// Reads the one-field record that ProtoTargetedIAP collects into IAPPackages. With a single known
/// number, an if takes the place of the switch. The type has no self-merge field and its field
/// numbering starts at 1.
/// </summary>
private static ProtoTargetedIAPInfo ReadProtoTargetedIAPInfo(ProtoBuf.ProtoReader reader, ProtoTargetedIAPInfo retval = default(ProtoTargetedIAPInfo))
{
    if (retval == null)
    {
        retval = new ProtoTargetedIAPInfo();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        if (field == 1)
        {
            retval.IAPPackageName = reader.ReadString();
            // continue keeps SkipField from running on a field whose string value has already been
            // read.
            continue;
        }
        reader.SkipField();
    }
return retval;
}
/// <summary>
/// Reads a targeted purchase group: a list of package-info records, a type, a requirement
/// expression, and category and tier values decoded by their own helpers.
/// </summary>
private static ProtoTargetedIAP ReadProtoTargetedIAP(ProtoBuf.ProtoReader reader, ProtoTargetedIAP retval = default(ProtoTargetedIAP))
{
    if (retval == null)
    {
        retval = new ProtoTargetedIAP();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 224:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoTargetedIAP(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
            {
                // Each package record arrives as its own sub-item and is read into a new
                // ProtoTargetedIAPInfo, because no existing object is passed. Element order
                // follows the stream.
                List<ProtoTargetedIAPInfo> list = new List<ProtoTargetedIAPInfo>();
                int fieldNumber = reader.FieldNumber;
                do
                {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    list.Add(ReadProtoTargetedIAPInfo(reader));
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                }
                while (reader.TryReadFieldHeader(fieldNumber));
                retval.IAPPackages = list.ToArray();
                break;
            }
            case 3:
                retval.IAPType = ReadTargetedIAPType(reader);
                break;
            case 4:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval.requirements = ReadProtoExpression(reader);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 5:
                retval.category = ReadPlayerPurchaseCategory(reader);
                break;
            case 6:
                retval.tier = ReadPlayerPurchaseTier(reader);
                break;
            default:
                reader.SkipField();
                break;
        }
    }
return retval;
}
/// <summary>
/// Reads a value that may be a string, an expression or both. Both fields are taken if both are
/// present, and nothing here requires exactly one.
/// </summary>
private static ProtoTuning ReadProtoTuning(ProtoBuf.ProtoReader reader, ProtoTuning retval = default(ProtoTuning))
{
    if (retval == null)
    {
        retval = new ProtoTuning();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 227:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoTuning(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
                retval.stringValue = reader.ReadString();
                break;
            case 3:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                // The expression is assigned whole, so a repeated field 3 replaces the earlier
                // expressionValue.
                retval.expressionValue = ReadProtoExpression(reader);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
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
/// Reads a level-up dialog setup. It has scalar settings, two repeated string fields, one nested
/// expression, a list of nested expressions and a loot table id, with the type decoded by
/// ReadCustomLevelUpDialogType.
/// </summary>
private static ProtoCustomLevelUpDialog ReadProtoCustomLevelUpDialog(ProtoBuf.ProtoReader reader, ProtoCustomLevelUpDialog retval = default(ProtoCustomLevelUpDialog))
{
    if (retval == null)
    {
        retval = new ProtoCustomLevelUpDialog();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 228:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoCustomLevelUpDialog(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
                retval.level = reader.ReadInt32();
                break;
            case 3:
                retval.type = ReadCustomLevelUpDialogType(reader);
                break;
            case 4:
                retval.cameraTarget = reader.ReadString();
                break;
            case 5:
                retval.buttonLocText = reader.ReadString();
                break;
            case 6:
            {
                // Feature icons and feature texts come from two separate repeated string fields
                // read the same way. Nothing here ties their lengths to each other or to
                // featureEnabledExpressions.
                List<string> list = new List<string>();
                int fieldNumber = reader.FieldNumber;
                do
                {
                    list.Add(reader.ReadString());
                }
                while (reader.TryReadFieldHeader(fieldNumber));
                retval.featureIcons = list.ToArray();
                break;
            }
            case 7:
            {
                List<string> list = new List<string>();
                int fieldNumber = reader.FieldNumber;
                do
                {
                    list.Add(reader.ReadString());
                }
                while (reader.TryReadFieldHeader(fieldNumber));
                retval.featureLocTexts = list.ToArray();
                break;
            }
            case 8:
                retval.autoTapAfterPan = reader.ReadBoolean();
                break;
            case 9:
                retval.cameraZoom = reader.ReadInt32();
                break;
            case 10:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval.cameraPanEnabledExpression = ReadProtoExpression(reader);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 11:
            {
                // Unlike the string lists, each element here is a message. Every entry gets its
                // own StartSubItem and EndSubItem pair inside the loop, and the expressions keep
                // stream order.
                List<ProtoExpression> list = new List<ProtoExpression>();
                int fieldNumber = reader.FieldNumber;
                do
                {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    list.Add(ReadProtoExpression(reader));
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                }
                while (reader.TryReadFieldHeader(fieldNumber));
                retval.featureEnabledExpressions = list.ToArray();
                break;
            }
            case 12:
                retval.awardItemsLootTable = reader.ReadString();
                break;
            default:
                reader.SkipField();
                break;
        }
    }
return retval;
}
/// <summary>
/// Reads one override entry. It has no self-merge field and its numbering starts at 1, and the
/// table reader below collects these entries into its list. Override values, the object id and the
/// field index are all kept as raw strings.
/// </summary>
private static ProtoDataOverride ReadProtoDataOverride(ProtoBuf.ProtoReader reader, ProtoDataOverride retval = default(ProtoDataOverride))
{
    if (retval == null)
    {
        retval = new ProtoDataOverride();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 1:
                retval.experimentName = reader.ReadString();
                break;
            case 2:
                retval.overrideValues = reader.ReadString();
                break;
            case 3:
                retval.protoObjectId = reader.ReadString();
                break;
            case 4:
                retval.overrideFieldIndex = reader.ReadString();
                break;
            case 5:
            {
                // String-to-string pairs use the second pair reader, one sub-item per pair, and
                // are collected like the string/int pairs elsewhere.
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                int fieldNumber = reader.FieldNumber;
                do
                {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    list.Add(ReadKeyValuePair_System_String_System_String_(reader));
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                }
                while (reader.TryReadFieldHeader(fieldNumber));
                retval.overrideKeyValuePairs = list.ToArray();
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
/// Reads the container of override entries. Field 229 merges a nested block into the same table.
/// </summary>
private static ProtoDataOverrideTable ReadProtoDataOverrideTable(ProtoBuf.ProtoReader reader, ProtoDataOverrideTable retval = default(ProtoDataOverrideTable))
{
    if (retval == null)
    {
        retval = new ProtoDataOverrideTable();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 229:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoDataOverrideTable(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
            {
                // A second, non-adjacent run of field 2 replaces Entries, so only the entries from
                // the last run remain.
                List<ProtoDataOverride> list = new List<ProtoDataOverride>();
                int fieldNumber = reader.FieldNumber;
                do
                {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    list.Add(ReadProtoDataOverride(reader));
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                }
                while (reader.TryReadFieldHeader(fieldNumber));
                retval.Entries = list.ToArray();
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
/// Reads one card entry as stored in a deck: an item string, a float chance, an int amount, a
/// filter expression and a chance-group string. It has no self-merge field.
/// </summary>
private static ProtoRandomCard ReadProtoRandomCard(ProtoBuf.ProtoReader reader, ProtoRandomCard retval = default(ProtoRandomCard))
{
    if (retval == null)
    {
        retval = new ProtoRandomCard();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 1:
                retval.item = reader.ReadString();
                break;
            case 2:
                retval.chance = ReadFloat(reader);
                break;
            case 3:
                retval.amount = reader.ReadInt32();
                break;
            case 4:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval.filterExpression = ReadProtoExpression(reader);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 5:
                retval.chanceGroup = reader.ReadString();
                break;
            default:
                reader.SkipField();
                break;
        }
    }
return retval;
}
/// <summary>
/// Reads a deck: its card list, a deck size, icon and prefab strings, a deterministic flag, a prune
/// expression and an int customRoll. Field 230 is the merge block.
/// </summary>
private static ProtoDeckOfCards ReadProtoDeckOfCards(ProtoBuf.ProtoReader reader, ProtoDeckOfCards retval = default(ProtoDeckOfCards))
{
    if (retval == null)
    {
        retval = new ProtoDeckOfCards();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 230:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoDeckOfCards(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
            {
                // Cards are read in stream order, each from its own sub-item into a new
                // ProtoRandomCard. Nothing here compares the card count with deckSize.
                List<ProtoRandomCard> list = new List<ProtoRandomCard>();
                int fieldNumber = reader.FieldNumber;
                do
                {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    list.Add(ReadProtoRandomCard(reader));
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                }
                while (reader.TryReadFieldHeader(fieldNumber));
                retval.cards = list.ToArray();
                break;
            }
            case 3:
                retval.deckSize = reader.ReadInt32();
                break;
            case 4:
                retval.icon = reader.ReadString();
                break;
            case 5:
                retval.prefab = reader.ReadString();
                break;
            case 6:
                retval.isDeterministic = reader.ReadBoolean();
                break;
            case 7:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval.shufflePruneExpression = ReadProtoExpression(reader);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 8:
                retval.customRoll = reader.ReadInt32();
                break;
            default:
                reader.SkipField();
                break;
        }
    }
return retval;
}
/// <summary>
/// Reads a bonus record with XP, fill count, buy-through cost and level as ints, plus a list of
/// reward entries. Field 232 is the merge block.
/// </summary>
private static ProtoOrderboardBonus ReadProtoOrderboardBonus(ProtoBuf.ProtoReader reader, ProtoOrderboardBonus retval = default(ProtoOrderboardBonus))
{
    if (retval == null)
    {
        retval = new ProtoOrderboardBonus();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 232:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoOrderboardBonus(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
                retval.totalXP = reader.ReadInt32();
                break;
            case 3:
                retval.numberofFills = reader.ReadInt32();
                break;
            case 4:
                retval.buythroughCost = reader.ReadInt32();
                break;
            case 5:
            {
                // Each reward is a nested message read by ReadProtoOrderboardBonusReward into a
                // fresh object. A separate later run of field 5 replaces rewards.
                List<ProtoOrderboardBonusReward> list = new List<ProtoOrderboardBonusReward>();
                int fieldNumber = reader.FieldNumber;
                do
                {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    list.Add(ReadProtoOrderboardBonusReward(reader));
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                }
                while (reader.TryReadFieldHeader(fieldNumber));
                retval.rewards = list.ToArray();
                break;
            }
            case 6:
                retval.level = reader.ReadInt32();
                break;
            default:
                reader.SkipField();
                break;
        }
    }
return retval;
}
/// <summary>
/// Reads a reward entry for the bonus list above: an id string, an int amount and a float chance.
/// Numbering starts at 1 and there is no merge field.
/// </summary>
private static ProtoOrderboardBonusReward ReadProtoOrderboardBonusReward(ProtoBuf.ProtoReader reader, ProtoOrderboardBonusReward retval = default(ProtoOrderboardBonusReward))
{
    if (retval == null)
    {
        retval = new ProtoOrderboardBonusReward();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 1:
                retval.rewardId = reader.ReadString();
                break;
            case 2:
                retval.rewardAmount = reader.ReadInt32();
                break;
            case 3:
                retval.chance = ReadFloat(reader);
                break;
            default:
                reader.SkipField();
                break;
        }
    }
return retval;
}
/// <summary>
/// Reads a dialog record: an XP requirement, three loot table id strings and a custom title. Field
/// 233 is the merge block.
/// </summary>
private static ProtoCustomMidLevelDialog ReadProtoCustomMidLevelDialog(ProtoBuf.ProtoReader reader, ProtoCustomMidLevelDialog retval = default(ProtoCustomMidLevelDialog))
{
    if (retval == null)
    {
        retval = new ProtoCustomMidLevelDialog();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 233:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoCustomMidLevelDialog(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
                retval.xpRequirement = reader.ReadInt32();
                break;
            case 3:
                retval.lootTableId = reader.ReadString();
                break;
            case 4:
                retval.customTitle = reader.ReadString();
                break;
            case 5:
                retval.lootTableId2 = reader.ReadString();
                break;
            case 6:
                retval.lootTableId3 = reader.ReadString();
                break;
            default:
                reader.SkipField();
                break;
        }
    }
return retval;
}
/// <summary>
/// Reads a mastery record: item id, difficulty, a list of tiers, prefab, group name, a filter
/// expression and an icon prefab. Field 234 is the merge block.
/// </summary>
private static ProtoMastery ReadProtoMastery(ProtoBuf.ProtoReader reader, ProtoMastery retval = default(ProtoMastery))
{
    if (retval == null)
    {
        retval = new ProtoMastery();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 234:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval = ReadProtoMastery(reader, retval);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 2:
                retval.itemId = reader.ReadString();
                break;
            case 3:
                retval.difficulty = reader.ReadInt32();
                break;
            case 4:
            {
                // Tiers nest further. Each tier sub-item is read by ReadProtoMasteryTier, which
                // reads its own list of task sub-items, so one mastery record is three message
                // levels deep. Each level is closed by its own token in reverse order of opening.
                List<ProtoMasteryTier> list = new List<ProtoMasteryTier>();
                int fieldNumber = reader.FieldNumber;
                do
                {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    list.Add(ReadProtoMasteryTier(reader));
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                }
                while (reader.TryReadFieldHeader(fieldNumber));
                retval.tiers = list.ToArray();
                break;
            }
            case 5:
                retval.prefab = reader.ReadString();
                break;
            case 6:
                retval.groupName = reader.ReadString();
                break;
            case 7:
            {
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                retval.filterExpression = ReadProtoExpression(reader);
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                break;
            }
            case 8:
                retval.newspaperIconPrefab = reader.ReadString();
                break;
            default:
                reader.SkipField();
                break;
        }
    }
return retval;
}
/// <summary>
/// Reads one tier of a mastery record: a boost type decoded by ReadBoostModifierType, two loot
/// table ids, a reward icon and a task list. Numbering starts at 1 with no merge field.
/// </summary>
private static ProtoMasteryTier ReadProtoMasteryTier(ProtoBuf.ProtoReader reader, ProtoMasteryTier retval = default(ProtoMasteryTier))
{
    if (retval == null)
    {
        retval = new ProtoMasteryTier();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 1:
                retval.boostType = ReadBoostModifierType(reader);
                break;
            case 2:
                retval.lootTableId = reader.ReadString();
                break;
            case 3:
            {
                // Tasks are collected per tier, in stream order. A second separate run of field 3
                // within the same tier replaces tasks.
                List<ProtoMasteryTask> list = new List<ProtoMasteryTask>();
                int fieldNumber = reader.FieldNumber;
                do
                {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    list.Add(ReadProtoMasteryTask(reader));
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                }
                while (reader.TryReadFieldHeader(fieldNumber));
                retval.tasks = list.ToArray();
                break;
            }
            case 4:
                retval.rewardIcon = reader.ReadString();
                break;
            case 5:
                retval.lootTableId2 = reader.ReadString();
                break;
            default:
                reader.SkipField();
                break;
        }
    }
return retval;
}
/// <summary>
/// Reads the innermost record of the mastery chain. All six fields are scalars read in place, so
/// this reader opens no sub-items of its own and returns as soon as the tier's task sub-item ends.
/// </summary>
private static ProtoMasteryTask ReadProtoMasteryTask(ProtoBuf.ProtoReader reader, ProtoMasteryTask retval = default(ProtoMasteryTask))
{
    if (retval == null)
    {
        retval = new ProtoMasteryTask();
    }
    int field;
    while ((field = reader.ReadFieldHeader()) > 0)
    {
        switch (field)
        {
            case 1:
                retval.itemId = reader.ReadString();
                break;
            case 2:
                retval.amount = reader.ReadInt32();
                break;
            case 3:
                retval.lootTableId = reader.ReadString();
                break;
            case 4:
                retval.dropRate = ReadFloat(reader);
                break;
            case 5:
                retval.drainItemId = reader.ReadString();
                break;
            case 6:
                retval.lootTableId2 = reader.ReadString();
                break;
            default:
                reader.SkipField();
                break;
        }
    }
return retval;
}
}
