/*
 * Writes one value into one member of a data object, picked by a field string, and reports which
 * member it wrote. Each OverrideValue overload handles one type: SplitField yields the leading
 * number of the field string plus the remainder in subField, the switch picks a member by that
 * number, converts val to the member's type and assigns it. Object members pass the remainder to
 * the overload for their own static type, so one call walks down the object graph. List members
 * first take a second SplitField number as the element index. The returned label names the member
 * written, and null means this level assigned nothing.
 */
using System.Globalization;




public static partial class SVProtoSerializer2Overrides
{
    /// <summary>
    /// Numbers 2 to 7 are handled. Any other leading number reaches default, changes nothing and
    /// returns null. The six cases use three shapes: plain string, plain int and a nested object
    /// (case 6). Those shapes recur in the overloads below.
    /// </summary>
    public static string OverrideValue(this ProtoEventBoardEventPoolItem pd, string @field, object val)
    {
        // A null result means this level assigned nothing. A non-null result from a nested case
        // does not prove the nested level wrote anything.
        string ret = null;
        
        string subField;
        // Scalar cases never read subField, so any remainder after a scalar's number is dropped
        // without error.
        switch (SplitField(@field,out subField))
        {
            case 2:
            {
                // Convert.ToString with the invariant number format renders numbers the same on
                // every machine. A double 1.5 becomes "1.5" even under a culture that writes
                // "1,5", and a string passes through unchanged.
                pd.poolItemId = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "poolItemId";
                break;
            }

            case 3:
            {
                pd.template = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "template";
                break;
            }

            case 4:
            {
                // Convert.ToInt32 parses strings with invariant rules, so "42" becomes 42. It
                // rounds floating values to the nearest even integer, so 2.5 becomes 2 and 3.5
                // becomes 4. It throws OverflowException when the value is out of range and
                // FormatException when a string cannot be parsed.
                pd.minLevel = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "minLevel";
                break;
            }

            case 5:
            {
                // minLevel and maxLevel are set independently, and nothing here keeps them in
                // order relative to each other.
                pd.maxLevel = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "maxLevel";
                break;
            }

            case 6:
            {
                // The remainder is handed on unchanged, and the overload is chosen by the static
                // type of pd.weight. If that call returns null, the concatenation still gives
                // "weight:", so the label alone cannot show whether the inner member was written.
                ret = "weight:" + OverrideValue(pd.weight,subField,val);
                break;
            }

            case 7:
            {
                pd.duration = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "duration";
                break;
            }

            default:
                break;
        }

        return ret;
    }


    /// <summary>
    /// Numbers 4, 5 and 7 have no case and fall to default, returning null. Besides plain strings,
    /// this type mixes an enum cast, lists of strings and lists of objects.
    /// </summary>
    public static string OverrideValue(this ProtoEventBoardEvent pd, string @field, object val)
    {
        string ret = null;
        
        string subField;
        switch (SplitField(@field,out subField))
        {
            case 2:
            {
                pd.eventID = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "eventID";
                break;
            }

            case 3:
            {
                // This cast unboxes and does not convert. val must already be a boxed
                // EventBoardType (or its underlying integer type), and a string such as "Daily" or
                // a differently typed number throws InvalidCastException.
                pd.type = (EventBoardType)val;
                ret = "type";
                break;
            }

            case 6:
            {
                pd.sessionBoostId = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "sessionBoostId";
                break;
            }

            case 8:
            {
                // A second SplitField call reads the element index from the remainder, and what is
                // left after it becomes the path inside that element. Example: if the first call
                // yields 8 and the second yields 2, the third milestone is updated with the rest
                // of the string.
                int index = SplitField(subField,out subField);
                // The indexer throws when the index is outside the list, and the list is never
                // grown. The nested label is discarded here, unlike the "name:" cases.
                OverrideValue(pd.milestones[index],subField,val);
                // The label is the member name plus its case number, not the element index.
                // Overrides of milestones[0] and milestones[5] therefore return the same string.
                ret = "milestones.8";
                break;
            }

            case 9:
            {
                int index = SplitField(subField,out subField);
                // (string)val is a reference cast, not the Convert.ToString used for plain
                // strings. A number throws InvalidCastException, and null is stored as null. Any
                // remainder after the index is ignored.
                pd.milestoneLootTables[index] = (string)val;
                ret = "milestoneLootTables.9";
                break;
            }

            case 10:
            {
                int index = SplitField(subField,out subField);
                // Same list-of-strings pattern as case 9: the index comes from the remainder and
                // the value must already be a string.
                pd.milestoneIncompleteIcons[index] = (string)val;
                ret = "milestoneIncompleteIcons.10";
                break;
            }

            case 11:
            {
                int index = SplitField(subField,out subField);
                pd.milestoneIncompleteRewardId[index] = (string)val;
                ret = "milestoneIncompleteRewardId.11";
                break;
            }

            case 12:
            {
                // The localisation-key and icon cases from 12 to 17 all go through
                // Convert.ToString, so a number supplied for one of them is stored as its
                // invariant text.
                pd.descriptionTitleKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "descriptionTitleKey";
                break;
            }

            case 13:
            {
                pd.descriptionKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "descriptionKey";
                break;
            }

            case 14:
            {
                pd.icon = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "icon";
                break;
            }

            case 15:
            {
                pd.bonusIcon = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "bonusIcon";
                break;
            }

            case 16:
            {
                pd.bonusQuantityKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "bonusQuantityKey";
                break;
            }

            case 17:
            {
                pd.bonusDescriptionKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "bonusDescriptionKey";
                break;
            }

            case 18:
            {
                int index = SplitField(subField,out subField);
                // Same list-of-objects pattern as milestones: the remainder after the index is
                // forwarded to the element's overload, and the label ends in 18.
                OverrideValue(pd.quests[index],subField,val);
                ret = "quests.18";
                break;
            }

            default:
                break;
        }

        return ret;
    }


    /// <summary>
    /// This is a flat overload with two strings and two ints. No case uses subField, so nothing
    /// below this level can be reached through it.
    /// </summary>
    public static string OverrideValue(this ProtoEventBoardEventQuestSource pd, string @field, object val)
    {
        string ret = null;
        
        string subField;
        switch (SplitField(@field,out subField))
        {
            case 2:
            {
                pd.eventName = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "eventName";
                break;
            }

            case 3:
            {
                pd.questId = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "questId";
                break;
            }

            case 4:
            {
                pd.minLevel = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "minLevel";
                break;
            }

            case 5:
            {
                pd.maxLevel = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "maxLevel";
                break;
            }

            default:
                break;
        }

        return ret;
    }


    /// <summary>
    /// Number 22 is matched but falls to no assignment. Every other case from 2 to 21 writes one
    /// member and names it.
    /// </summary>
    public static string OverrideValue(this ProtoHirableForager pd, string @field, object val)
    {
        string ret = null;
        
        string subField;
        switch (SplitField(@field,out subField))
        {
            case 2:
            {
                pd.hireOptionsGameSettingsKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "hireOptionsGameSettingsKey";
                break;
            }

            case 3:
            {
                pd.trialDurationsGameSettingsKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "trialDurationsGameSettingsKey";
                break;
            }

            case 4:
            {
                pd.rehireDiscountGameSettingsKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "rehireDiscountGameSettingsKey";
                break;
            }

            case 5:
            {
                // cooldownDuration, cooldown and rehireDiscountDuration are plain ints. A
                // fractional input such as 90.5 is rounded to even and stored as 90.
                pd.cooldownDuration = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "cooldownDuration";
                break;
            }

            case 6:
            {
                // A percentage given as 12.5 is stored as 12, and one given as "12.5" throws
                // FormatException, because integer parsing accepts no decimal point.
                pd.lootPriceDiscountPct = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "lootPriceDiscountPct";
                break;
            }

            case 7:
            {
                pd.cooldown = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "cooldown";
                break;
            }

            case 8:
            {
                pd.rehireDiscountDuration = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "rehireDiscountDuration";
                break;
            }

            case 9:
            {
                pd.levelLock = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "levelLock";
                break;
            }

            case 10:
            {
                int index = SplitField(subField,out subField);
                // The only list member of this type. The index comes from the remainder, and val
                // must already be a string or null.
                pd.blacklistedParts[index] = (string)val;
                ret = "blacklistedParts.10";
                break;
            }

            case 11:
            {
                pd.levelLockedTitleKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "levelLockedTitleKey";
                break;
            }

            case 12:
            {
                pd.levelLockedDescriptionKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "levelLockedDescriptionKey";
                break;
            }

            case 13:
            {
                // The cast unboxes to the nested enum type GenericLockedPanel.IconType, so val
                // must be a boxed value of that enum (or its underlying integer type), never a
                // name string.
                pd.levelLockedIconType = (GenericLockedPanel.IconType)val;
                ret = "levelLockedIconType";
                break;
            }

            case 14:
            {
                pd.hireNoneDescriptionKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "hireNoneDescriptionKey";
                break;
            }

            case 15:
            {
                pd.trialHireDescriptionKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "trialHireDescriptionKey";
                break;
            }

            case 16:
            {
                pd.hireDescriptionKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "hireDescriptionKey";
                break;
            }

            case 17:
            {
                pd.rehireDiscountDescriptionKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "rehireDiscountDescriptionKey";
                break;
            }

            case 18:
            {
                pd.searchDescriptionKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "searchDescriptionKey";
                break;
            }

            case 19:
            {
                pd.searchCompleteDescriptionKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "searchCompleteDescriptionKey";
                break;
            }

            case 20:
            {
                pd.cooldownDescriptionKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "cooldownDescriptionKey";
                break;
            }

            case 21:
            {
                pd.cooldownDoneLocalNotifKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "cooldownDoneLocalNotifKey";
                break;
            }

            case 22:
            {
                break;
            }

            default:
                break;
        }

        return ret;
    }


    /// <summary>
    /// Number 12 has no case. This overload mixes all shapes seen in the file: object lists, string
    /// lists, nested expression objects, ints, strings and a bool.
    /// </summary>
    public static string OverrideValue(this ProtoDynamicQuestSeries pd, string @field, object val)
    {
        string ret = null;
        
        string subField;
        switch (SplitField(@field,out subField))
        {
            case 2:
            {
                int index = SplitField(subField,out subField);
                // Each questDefinitions element gets the remainder after the index. Its own label
                // is dropped and "questDefinitions.2" is returned instead.
                OverrideValue(pd.questDefinitions[index],subField,val);
                ret = "questDefinitions.2";
                break;
            }

            case 3:
            {
                pd.activeSeconds = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "activeSeconds";
                break;
            }

            case 4:
            {
                pd.questLogPriority = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "questLogPriority";
                break;
            }

            case 5:
            {
                pd.questHistoryFilterSettingId = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "questHistoryFilterSettingId";
                break;
            }

            case 6:
            {
                pd.questTaskHistoryFilterSettingId = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "questTaskHistoryFilterSettingId";
                break;
            }

            case 7:
            {
                pd.recentContentLevelRangeSettingId = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "recentContentLevelRangeSettingId";
                break;
            }

            case 8:
            {
                // The four expression members (cases 8, 9, 18 and 19) each forward the untouched
                // remainder to the overload for their static type and prefix its label with the
                // member name.
                ret = "requirementExpression:" + OverrideValue(pd.requirementExpression,subField,val);
                break;
            }

            case 9:
            {
                ret = "maxNumQuestsExpression:" + OverrideValue(pd.maxNumQuestsExpression,subField,val);
                break;
            }

            case 10:
            {
                int index = SplitField(subField,out subField);
                pd.guaranteeAtLeastOneTaskFromTheseCategories[index] = (string)val;
                ret = "guaranteeAtLeastOneTaskFromTheseCategories.10";
                break;
            }

            case 11:
            {
                int index = SplitField(subField,out subField);
                OverrideValue(pd.specificTaskSources[index],subField,val);
                ret = "specificTaskSources.11";
                break;
            }

            case 13:
            {
                pd.longestWinStreakFlagName = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "longestWinStreakFlagName";
                break;
            }

            case 14:
            {
                pd.winStreakFlagName = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "winStreakFlagName";
                break;
            }

            case 15:
            {
                pd.loseStreakFlagName = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "loseStreakFlagName";
                break;
            }

            case 16:
            {
                pd.dynamicTuningPrefix = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "dynamicTuningPrefix";
                break;
            }

            case 17:
            {
                pd.notifLocKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "notifLocKey";
                break;
            }

            case 18:
            {
                ret = "maxTimeSecondsExpression:" + OverrideValue(pd.maxTimeSecondsExpression,subField,val);
                break;
            }

            case 19:
            {
                ret = "targetNumSessionsExpression:" + OverrideValue(pd.targetNumSessionsExpression,subField,val);
                break;
            }

            case 20:
            {
                // Convert.ToBoolean accepts "true" or "False" in any letter case and throws
                // FormatException on "1" or "yes". For a number, any non-zero value gives true and
                // 0 gives false.
                pd.useAllTasks = System.Convert.ToBoolean(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "useAllTasks";
                break;
            }

            case 21:
            {
                // Stored through Convert.ToInt32, so the rounding and overflow rules of the other
                // int cases apply.
                pd.defaultTaskWeight = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "defaultTaskWeight";
                break;
            }

            case 22:
            {
                int index = SplitField(subField,out subField);
                // The index comes from the remainder, and the value must be a string or null.
                // There is no check that the category appears anywhere else.
                pd.excludeCategories[index] = (string)val;
                ret = "excludeCategories.22";
                break;
            }

            case 23:
            {
                pd.almostDoneNotifLocKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "almostDoneNotifLocKey";
                break;
            }

            case 24:
            {
                pd.almostDoneNotifSeconds = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "almostDoneNotifSeconds";
                break;
            }

            case 25:
            {
                // The label is "dqTaskQuantityConfig:" followed by whatever the nested overload
                // reports, which may be nothing.
                ret = "dqTaskQuantityConfig:" + OverrideValue(pd.dqTaskQuantityConfig,subField,val);
                break;
            }

            default:
                break;
        }

        return ret;
    }


    /// <summary>
    /// Numbering here starts at 1. Five members are floats, and case 1 forwards to an expression
    /// member.
    /// </summary>
    public static string OverrideValue(this ProtoDQQuantityConfig pd, string @field, object val)
    {
        string ret = null;
        
        string subField;
        switch (SplitField(@field,out subField))
        {
            case 1:
            {
                ret = "cropTaskCapExpression:" + OverrideValue(pd.cropTaskCapExpression,subField,val);
                break;
            }

            case 2:
            {
                // Convert.ToSingle with the invariant format reads "0.25" as 0.25. Because a comma
                // counts as a group separator there, "0,25" is read as 25. A double input is
                // narrowed to float precision.
                pd.baseRuinAddChance = System.Convert.ToSingle(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "baseRuinAddChance";
                break;
            }

            case 3:
            {
                pd.lowRuinAddChance = System.Convert.ToSingle(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "lowRuinAddChance";
                break;
            }

            case 4:
            {
                pd.highRuinAddChance = System.Convert.ToSingle(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "highRuinAddChance";
                break;
            }

            case 5:
            {
                // The seconds values are floats, so fractional seconds such as 1.5 are kept rather
                // than rounded as in the int cases.
                pd.lowRuinAddSeconds = System.Convert.ToSingle(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "lowRuinAddSeconds";
                break;
            }

            case 6:
            {
                pd.highRuinAddSeconds = System.Convert.ToSingle(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "highRuinAddSeconds";
                break;
            }

            default:
                break;
        }

        return ret;
    }


    /// <summary>
    /// The leading number 1 is a plain member here, unlike the types that start at 2. Four filter
    /// members and one expression forward the remainder, and the rest are strings or bools.
    /// </summary>
    public static string OverrideValue(this ProtoDynamicQuest pd, string @field, object val)
    {
        string ret = null;
        
        string subField;
        switch (SplitField(@field,out subField))
        {
            case 1:
            {
                pd.questId = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "questId";
                break;
            }

            case 2:
            {
                pd.giverName = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "giverName";
                break;
            }

            case 3:
            {
                ret = "filterExpression:" + OverrideValue(pd.filterExpression,subField,val);
                break;
            }

            case 4:
            {
                pd.rewardLootTableId = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "rewardLootTableId";
                break;
            }

            case 5:
            {
                // mustMatchAll and rewardIsLootTable follow the Convert.ToBoolean rules: textual
                // true or false, or any non-zero number for true.
                pd.mustMatchAll = System.Convert.ToBoolean(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "mustMatchAll";
                break;
            }

            case 6:
            {
                // typeFilter, paramFilter, categoryFilter and idFilter share one pattern. The
                // remainder goes to the overload for each member's static type, and the label is
                // prefixed with the member name.
                ret = "typeFilter:" + OverrideValue(pd.typeFilter,subField,val);
                break;
            }

            case 7:
            {
                ret = "paramFilter:" + OverrideValue(pd.paramFilter,subField,val);
                break;
            }

            case 8:
            {
                ret = "categoryFilter:" + OverrideValue(pd.categoryFilter,subField,val);
                break;
            }

            case 9:
            {
                ret = "idFilter:" + OverrideValue(pd.idFilter,subField,val);
                break;
            }

            case 10:
            {
                pd.rewardIconOverride = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "rewardIconOverride";
                break;
            }

            case 11:
            {
                pd.rewardTextOverride = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "rewardTextOverride";
                break;
            }

            case 12:
            {
                pd.progressDialog = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "progressDialog";
                break;
            }

            case 13:
            {
                pd.completeDialog = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "completeDialog";
                break;
            }

            case 14:
            {
                pd.giverProgressAnimation = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "giverProgressAnimation";
                break;
            }

            case 15:
            {
                pd.giverCompletionAnimation = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "giverCompletionAnimation";
                break;
            }

            case 16:
            {
                pd.rewardIsLootTable = System.Convert.ToBoolean(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "rewardIsLootTable";
                break;
            }

            default:
                break;
        }

        return ret;
    }


    /// <summary>
    /// There are three members: an enum, a list of strings and a list of ints. None of them
    /// forwards deeper than a list element.
    /// </summary>
    public static string OverrideValue(this ProtoDynamicQuestFilter pd, string @field, object val)
    {
        string ret = null;
        
        string subField;
        switch (SplitField(@field,out subField))
        {
            case 1:
            {
                // Like the other enum cases, this unboxes without conversion, so val must be a
                // boxed QuestFictionFilterType or its underlying integer.
                pd.filterType = (QuestFictionFilterType)val;
                ret = "filterType";
                break;
            }

            case 2:
            {
                int index = SplitField(subField,out subField);
                pd.filterParams[index] = (string)val;
                ret = "filterParams.2";
                break;
            }

            case 3:
            {
                int index = SplitField(subField,out subField);
                // (int)val unboxes, so val must be a boxed int exactly. A boxed long 3L, a double
                // 3.0 or the string "3" each throw InvalidCastException, unlike the
                // Convert.ToInt32 used for plain int members.
                pd.paramFrequencies[index] = (int)val;
                ret = "paramFrequencies.3";
                break;
            }

            default:
                break;
        }

        return ret;
    }


    /// <summary>
    /// A flat pair: the string taskId and the int weight, converted as the other plain members.
    /// </summary>
    public static string OverrideValue(this ProtoDynamicQuestTaskSource pd, string @field, object val)
    {
        string ret = null;
        
        string subField;
        switch (SplitField(@field,out subField))
        {
            case 1:
            {
                pd.taskId = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "taskId";
                break;
            }

            case 2:
            {
                pd.weight = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "weight";
                break;
            }

            default:
                break;
        }

        return ret;
    }


    /// <summary>
    /// This is the largest mix in the file: two string lists, five enum casts, one object list and
    /// eight expression or price members that forward the remainder. Number 1 has no case.
    /// </summary>
    public static string OverrideValue(this ProtoDynamicQuestTask pd, string @field, object val)
    {
        string ret = null;
        
        string subField;
        switch (SplitField(@field,out subField))
        {
            case 2:
            {
                int index = SplitField(subField,out subField);
                pd.categories[index] = (string)val;
                ret = "categories.2";
                break;
            }

            case 3:
            {
                pd.type = (QuestTaskType)val;
                ret = "type";
                break;
            }

            case 4:
            {
                pd.subType = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "subType";
                break;
            }

            case 5:
            {
                pd.genericIcon = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "genericIcon";
                break;
            }

            case 6:
            {
                // paramChoiceTarget, paramChoiceType, paramLocClass and param2LocClass each unbox
                // to their own enum, so a value boxed as one enum type does not fit another enum's
                // case.
                pd.paramChoiceTarget = (ParamChoiceTarget)val;
                ret = "paramChoiceTarget";
                break;
            }

            case 7:
            {
                pd.paramChoiceType = (ParamChoiceType)val;
                ret = "paramChoiceType";
                break;
            }

            case 8:
            {
                pd.param = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "param";
                break;
            }

            case 9:
            {
                pd.param2 = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "param2";
                break;
            }

            case 10:
            {
                int index = SplitField(subField,out subField);
                // The element overload receives what is left after the index, and its label is
                // replaced by "possibleParams.10".
                OverrideValue(pd.possibleParams[index],subField,val);
                ret = "possibleParams.10";
                break;
            }

            case 11:
            {
                pd.locKey = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "locKey";
                break;
            }

            case 12:
            {
                pd.paramLocClass = (ParamLocClass)val;
                ret = "paramLocClass";
                break;
            }

            case 13:
            {
                pd.param2LocClass = (ParamLocClass)val;
                ret = "param2LocClass";
                break;
            }

            case 14:
            {
                ret = "amountBaseExpression:" + OverrideValue(pd.amountBaseExpression,subField,val);
                break;
            }

            case 15:
            {
                // hardSkipPrice and softSkipPrice are not plain numbers here; each forwards the
                // remainder to its own overload, like the expression members.
                ret = "hardSkipPrice:" + OverrideValue(pd.hardSkipPrice,subField,val);
                break;
            }

            case 16:
            {
                ret = "softSkipPrice:" + OverrideValue(pd.softSkipPrice,subField,val);
                break;
            }

            case 17:
            {
                ret = "rewardValueMultiplier:" + OverrideValue(pd.rewardValueMultiplier,subField,val);
                break;
            }

            case 18:
            {
                ret = "timePerUnitExpression:" + OverrideValue(pd.timePerUnitExpression,subField,val);
                break;
            }

            case 19:
            {
                ret = "amountMultiplierExpression:" + OverrideValue(pd.amountMultiplierExpression,subField,val);
                break;
            }

            case 20:
            {
                ret = "amountCapExpression:" + OverrideValue(pd.amountCapExpression,subField,val);
                break;
            }

            case 21:
            {
                int index = SplitField(subField,out subField);
                // xorCategories and xorTaskIds are both string lists that take an index from the
                // remainder and a value that must already be a string.
                pd.xorCategories[index] = (string)val;
                ret = "xorCategories.21";
                break;
            }

            case 22:
            {
                int index = SplitField(subField,out subField);
                pd.xorTaskIds[index] = (string)val;
                ret = "xorTaskIds.22";
                break;
            }

            case 23:
            {
                // Number 23 reaches the same member name as the filterExpression of other types,
                // but it resolves through this type's own member and static type.
                ret = "filterExpression:" + OverrideValue(pd.filterExpression,subField,val);
                break;
            }

            default:
                break;
        }

        return ret;
    }


    /// <summary>
    /// One string and two nested expressions. A remainder only has an effect through cases 2 and 3.
    /// </summary>
    public static string OverrideValue(this ProtoDynamicQuestTaskParam pd, string @field, object val)
    {
        string ret = null;
        
        string subField;
        switch (SplitField(@field,out subField))
        {
            case 1:
            {
                pd.param = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "param";
                break;
            }

            case 2:
            {
                ret = "filterExpression:" + OverrideValue(pd.filterExpression,subField,val);
                break;
            }

            case 3:
            {
                ret = "weightExpression:" + OverrideValue(pd.weightExpression,subField,val);
                break;
            }

            default:
                break;
        }

        return ret;
    }


    /// <summary>
    /// variants and variables are stored as single strings through Convert.ToString. Only
    /// validators, a list of objects, reaches deeper, and number 1 has no case.
    /// </summary>
    public static string OverrideValue(this ProtoEosExperiment pd, string @field, object val)
    {
        string ret = null;
        
        string subField;
        switch (SplitField(@field,out subField))
        {
            case 2:
            {
                pd.defaultValue = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "defaultValue";
                break;
            }

            case 3:
            {
                pd.variants = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "variants";
                break;
            }

            case 4:
            {
                pd.variables = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "variables";
                break;
            }

            case 5:
            {
                int index = SplitField(subField,out subField);
                // The index picks one validator, whose own overload receives the remainder. The
                // returned label is always "validators.5".
                OverrideValue(pd.validators[index],subField,val);
                ret = "validators.5";
                break;
            }

            case 6:
            {
                // isGuild follows the Convert.ToBoolean rules: text "true" or "false", or a number
                // where non-zero means true.
                pd.isGuild = System.Convert.ToBoolean(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "isGuild";
                break;
            }

            default:
                break;
        }

        return ret;
    }


    /// <summary>
    /// A type nested inside ProtoEosExperiment gets its own overload, which SplitField dispatches
    /// just like the top-level types. Case 3 forwards to the validator member.
    /// </summary>
    public static string OverrideValue(this ProtoEosExperiment.ValueValidator pd, string @field, object val)
    {
        string ret = null;
        
        string subField;
        switch (SplitField(@field,out subField))
        {
            case 1:
            {
                pd.variants = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "variants";
                break;
            }

            case 2:
            {
                pd.variables = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "variables";
                break;
            }

            case 3:
            {
                // The label is "validator:" followed by the nested label, or just "validator:"
                // when the nested call reports null.
                ret = "validator:" + OverrideValue(pd.validator,subField,val);
                break;
            }

            default:
                break;
        }

        return ret;
    }


    /// <summary>
    /// A flat overload: strings for item and loot-table ids, ints for amounts and counts. No case
    /// forwards the remainder.
    /// </summary>
    public static string OverrideValue(this ProtoRewardReel pd, string @field, object val)
    {
        string ret = null;
        
        string subField;
        switch (SplitField(@field,out subField))
        {
            case 1:
            {
                pd.lootTableId = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "lootTableId";
                break;
            }

            case 2:
            {
                pd.spinCostItem = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "spinCostItem";
                break;
            }

            case 3:
            {
                // spinCostAmount, respinCostAmount and minTeaserCount go through Convert.ToInt32.
                // A negative input such as -1 is stored as given, because no range check is
                // applied here.
                pd.spinCostAmount = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "spinCostAmount";
                break;
            }

            case 4:
            {
                pd.respinCostItem = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "respinCostItem";
                break;
            }

            case 5:
            {
                pd.respinCostAmount = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "respinCostAmount";
                break;
            }

            case 6:
            {
                pd.freeSpinItem = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "freeSpinItem";
                break;
            }

            case 7:
            {
                pd.teaserLootTableId = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "teaserLootTableId";
                break;
            }

            case 8:
            {
                pd.minTeaserCount = System.Convert.ToInt32(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "minTeaserCount";
                break;
            }

            case 9:
            {
                pd.firstTeaserItemId = System.Convert.ToString(val,CultureInfo.InvariantCulture.NumberFormat);
                ret = "firstTeaserItemId";
                break;
            }

            default:
                break;
        }

        // The result is the member name when a case matched and null when the number fell to
        // default.
        return ret;
    }
}
