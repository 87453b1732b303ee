/*
 * Extension methods that build localization keys from prototype ids and look them up through ZLoc
 * in the Item, Quest and Marketing packages. Most methods append a fixed suffix to the id and
 * translate the result. Name lookups pass the key's token into the App package's
 * ItemNameToFriendlyItemName template as its itemName argument. Some methods fall back when a key
 * is missing: to the raw key, to null, to the plain description or to the full item name.
 * Inventory items and mills switch to an "_alt" key when their alternate visual expression
 * evaluates true.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;

public static class ProtoExtensions
{
    /// <summary>
    /// These suffixes are shared by the expired-title and expired-description lookups and by their
    /// key getters, so each pair builds the same key.
    /// </summary>
    private const string kExpiredSuffix = "_expired_title";
    private const string kExpiredDescriptionSuffix = "_expired_description";
    
    public static string GetItemName(this ProtoData protoData)
    {
        string itemName = protoData.id + "_name";
        // With a debugger attached, a missing key returns the raw key; for example, id "corn"
        // gives "corn_name". Otherwise the lookup goes through ZLocManager.GetItemName.
        if (System.Diagnostics.Debugger.IsAttached &&
            !ZLoc.Exists("Item", itemName))
        {
            return itemName;
        }
        else
        {
            return ZLocManager.GetItemName(itemName);
        }
    } 

    public static string GetItemShortName(this ProtoData protoData)
    {
        // The short name is an optional key. When it exists, its token fills the friendly-name
        // template; otherwise the full item name is used.
        if (ZLoc.Exists("Item", protoData.id + "_shortName"))
        {
            var item_name_key = ZLoc.TK("Item", protoData.id + "_shortName");
            return ZLoc.T2("App", "ItemNameToFriendlyItemName", "itemName", item_name_key);
        }
        else
        {
            return protoData.GetItemName();
        }
    }
    
    public static string GetItemDescription(this ProtoData protoData, Dictionary<string, object> replacements = null)
    {
        return ZLoc.T("Item", protoData.id + "_description", replacements);
    }
    
    /// <summary>
    /// Returns the same key that GetItemDescription and GetHintText translate, without translating
    /// it.
    /// </summary>
    public static string GetItemDescriptionKey(this ProtoData protoData)
    {
        return protoData.id + "_description";
    }

    public static string GetItemTooltip(this ProtoData protoData, string context = null, Dictionary<string, object> replacements = null)
    {
        // A context selects a more specific key, such as id + "_description_shop". A null result
        // or one starting with "[" is treated as not found, and the plain description is used
        // instead.
        if (context != null)
        {
            string contextKey = protoData.id + "_description_" + context;
            string loc = ZLoc.T("Item", contextKey, replacements);
            if (loc != null && !loc.StartsWith("["))
            {
                return loc;
            }
        }
        return protoData.GetItemDescription(replacements);
    }

    public static string GetHintText(this ProtoData protoData, Dictionary<string, object> replacements = null)
    {
        // Uses the same key as GetItemDescription, so the hint text is the item description.
        string itemHintKey = protoData.id + "_description";            
        var translation = ZLoc.T("Item", itemHintKey, replacements);
        return translation;
    }

    /// <summary>
    /// If the custom key is not found,
    /// returns the default item description instead.
    /// </summary>
    public static string GetHintTextForCustomKey(this ProtoData protoData, string key, Dictionary<string, object> replacements = null)
    {
        // The custom key is looked up exactly as given, with no id prefix added.
        if (ZLoc.Exists("Item", key))
        {
            return ZLoc.T("Item", key, replacements);
        }
        else
        {
            return protoData.GetHintText(replacements);
        }
    }
    
    public static string GetItemExpiredTitle(this ProtoData protoData, Dictionary<string, object> replacements = null)
    {
        return ZLoc.T("Item", protoData.id + kExpiredSuffix, replacements);
    }

    public static string GetItemExpiredDescription(this ProtoData protoData, Dictionary<string, object> replacements = null)
    {
        return ZLoc.T("Item", protoData.id + kExpiredDescriptionSuffix, replacements);
    }

    public static string GetItemExpiredTitleKey(this ProtoData protoData)
    {
        return protoData.id + kExpiredSuffix;
    }

    public static string GetItemExpiredDescriptionKey(this ProtoData protoData)
    {
        return protoData.id + kExpiredDescriptionSuffix;
    }

    public static string GetQuestName(this ProtoData protoData, Dictionary<string, object> replacements = null) 
    {
        return ZLoc.T("Quest", protoData.id + "_name", replacements);
    }

    public static string GetQuestIntroName(this ProtoData protoData, Dictionary<string, object> replacements = null) 
    {
        return ZLoc.T("Quest", protoData.id + "_introname", replacements);
    }

    public static string GetQuestDescription(this ProtoData protoData, Dictionary<string, object> replacements = null) 
    {
        return ZLoc.T("Quest", protoData.id + "_description", replacements);
    }

    public static string GetQuestIntroDescription(this ProtoData protoData, Dictionary<string, object> replacements = null) 
    {
        return ZLoc.T("Quest", protoData.id + "_introdescription", replacements);
    }

    public static string GetQuestOutroDescription(this ProtoData protoData, Dictionary<string, object> replacements = null) 
    {
        return ZLoc.T("Quest", protoData.id + "_completionText", replacements);
    }

    public static string GetQuestTaskDescription(this ProtoQuestTask protoData, int taskIndex, Dictionary<string, object> replacements = null) 
    {
        // The key is the quest field, "_task" and the invariant-formatted index; for example,
        // quest "q1" with index 2 gives "q1_task2".
        return ZLoc.T("Quest", protoData.quest + "_task" + WellezoConvert.ToStringInvariant(taskIndex), replacements);
    }

    public static string GetQuestTaskHint(this ProtoQuestTask protoData, int taskIndex, Dictionary<string, object> replacements = null) 
    {
        // The same task key with "_hint" appended, for example "q1_task2_hint".
        return ZLoc.T("Quest", protoData.quest + "_task" + WellezoConvert.ToStringInvariant(taskIndex) + "_hint", replacements);
    }

    public static string GetQuestLineName(this ProtoQuest protoItem, Dictionary<string, object> replacements = null) 
    {
        // Keyed by the quest line rather than the quest id, so all quests on one line share this
        // name.
        return ZLoc.T("Quest", protoItem.questLine + "_questLineName", replacements);
    }

    public static string GetMarketingTitle(this ProtoMarketingPopup protoItem, Dictionary<string, object> replacements = null) 
    {
        // Marketing popups use the Marketing package, with _title, _body and _actiontext suffixes
        // on the popup id.
        return ZLoc.T("Marketing", protoItem.id + "_title", replacements);
    }

    public static string GetMarketingBody(this ProtoMarketingPopup protoItem, Dictionary<string, object> replacements = null) 
    {
        return ZLoc.T("Marketing", protoItem.id + "_body", replacements);
    }

    public static string GetMarketingActionText(this ProtoMarketingPopup protoItem, Dictionary<string, object> replacements = null) 
    {
        return ZLoc.T("Marketing", protoItem.id + "_actiontext", replacements);
    }
    
    public static string GetItemName(this ProtoInventoryItem protoItem)
    {
        var itemName = protoItem.id;
        // The "_alt" suffix needs a non-null expression, a non-empty altIcon and the expression
        // evaluating true (false is its default). For example, "cow" then becomes "cow_alt_name".
        if (protoItem.altVisualExpression != null && !string.IsNullOrEmpty(protoItem.altIcon) && ProtoExpressionExtensions.EvaluateOrDefault(protoItem.altVisualExpression, false))
        {
            itemName += "_alt";
        }

        var item_name_key = itemName + "_name";
        if (!ZLoc.Exists("Item", item_name_key))
        {
            // A missing key returns the raw key string instead of a translation.
            return item_name_key;
        }

        var item_name_key_token = ZLoc.TK("Item", item_name_key);
        return ZLoc.T2("App", "ItemNameToFriendlyItemName", "itemName", item_name_key_token);
    }

    public static ILocalizerToken GetItemNameToken(this ProtoInventoryItem protoItem)
    {
        var itemName = protoItem.id;
        if (protoItem.altVisualExpression != null && !string.IsNullOrEmpty(protoItem.altIcon) && ProtoExpressionExtensions.EvaluateOrDefault(protoItem.altVisualExpression, false))
        {
            itemName += "_alt";
        }

        var item_name_key = itemName + "_name";
        if (!ZLoc.Exists("Item", item_name_key))
        {
            // Unlike GetItemName, a missing key gives null, so callers receive no token.
            return null;
        }

        var item_name_key_token = ZLoc.TK("Item", item_name_key);
        return item_name_key_token;
    }

    public static string GetItemName(this ProtoMill protoMill)
    {
        var itemName = protoMill.id;
        // Mills need no altIcon for the "_alt" suffix, only a true expression. They also skip the
        // existence check before translating.
        if (protoMill.altVisualExpression != null && ProtoExpressionExtensions.EvaluateOrDefault(protoMill.altVisualExpression, false))
        {
            itemName += "_alt";
        }

        var item_name_key = itemName + "_name";
        var item_name_key_token = ZLoc.TK("Item", item_name_key);
        return ZLoc.T2("App", "ItemNameToFriendlyItemName", "itemName", item_name_key_token);
    }

    public static string GetItemName(this ProtoLootTable protoLootTable)
    {
        var itemName = protoLootTable.id;

        // Loot tables go straight to the friendly-name template, with no alternate key and no
        // existence check.
        var item_name_key = itemName + "_name";
        var item_name_key_token = ZLoc.TK("Item", item_name_key);
        return ZLoc.T2("App", "ItemNameToFriendlyItemName", "itemName", item_name_key_token);
    }

    public static string GetItemName(this ProtoLeaderboardRewardTier protoRewardTier)
    {
        // Reward tiers build their key from tierId rather than an id field.
        var itemName = protoRewardTier.tierId;
        var item_name_key = itemName + "_name";
        var item_name_key_token = ZLoc.TK("Item", item_name_key);
        return ZLoc.T2("App", "ItemNameToFriendlyItemName", "itemName", item_name_key_token);
    }

    public static string GetLootTableIcon(this ProtoLootTable protoLootTable)
    {
        string itemIcon = string.Empty;
        // An explicit icon takes priority. Otherwise the icon comes from the first doober key,
        // looked up as an IProtoItem. The result stays an empty string if either step finds
        // nothing.
        if (!string.IsNullOrEmpty(protoLootTable.icon))
        {
            itemIcon = protoLootTable.icon;
        }
        else
        {
            var doobers = LootTableManager.Instance.PeekDoobers(protoLootTable.id);
            if (doobers != null && doobers.Count > 0)
            {
                // Enumerable.First takes whichever key the returned collection enumerates first.
                IProtoItem protoItem = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(System.Linq.Enumerable.First(doobers).Key);
                if (protoItem != null)
                {
                    itemIcon = protoItem.icon;
                }
            }
        }

        return itemIcon;
    }
}
