/*
 * Adds to or scales one item's count in a payout given as a Dictionary<string,int> or a
 * KeyValuePair<string,int>[]. The first parameter must be a source id string. The boost is skipped
 * when sourceIds is non-empty and lacks that id, or when the named filter setting or tuning
 * evaluates false. The dictionary is changed in place, but the array path may return a new, longer
 * array, so callers must use the returned object.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;

// This boost is used by the A/B testing framework to alter payout chances in bags.
[ProtoContract()]
[ProtoDerivedFromData(791, typeof(ProtoBoostModifier))]
public class BoostModDoobers : ProtoBoostModifier
{
    /// <summary>
    /// A null or empty list lets every source id qualify.
    /// </summary>
    [ProtoMember(8, IsRequired = false)]
    public string[] sourceIds;
    
    [ProtoMember(9, IsRequired = false)]
    public string itemId;
    
    [ProtoMember(10, IsRequired = false)]
    public OPERATION operation;

    /// <summary>
    /// When set, the amount comes from this item's count in the payout instead of from the
    /// inherited amount.
    /// </summary>
    [ProtoMember(11, IsRequired = false)]
    public string amountFromItemId;
    
    [ProtoMember(12, IsRequired = false)]
    public string filterExpression;
    
    /// <summary>
    /// Scales the amount added under ADD and the existing count under MULTIPLY, with results
    /// truncated to int.
    /// </summary>
    [ProtoMember(13, IsRequired = false)]
    public float multiplier = 1.0f;


    public enum OPERATION
    {
        ADD,
        MULTIPLY,
    }

    public BoostModDoobers()
    {
        type = BoostModifierType.Doobers;
    }

    public override System.Object ApplyModifier(object valueToBoost, params object[] parameters)
    {
        // Without a string first parameter there is no source id to match, so the payout is
        // returned untouched.
        if (parameters.Length < 1 || !(parameters[0] is string))
        {
            return valueToBoost;
        }

        if (sourceIds != null && sourceIds.Length > 0)
        {
            string sourceId = parameters[0] as string;
            if (Array.IndexOf(sourceIds, sourceId) < 0)
            {
                return valueToBoost;
            }
        }

        // The filter name is looked up first as a setting, then as a tuning. If neither exists the
        // boost proceeds. Expressions are evaluated with a default of true, so only an explicit
        // false result blocks the boost.
        if (!string.IsNullOrEmpty(filterExpression))
        {
            ProtoSetting filterSetting = SVProtoDatabase.GetSetting(filterExpression);
            if (filterSetting != null)
            {
                if (!filterSetting.expressionValue.EvaluateOrDefault(true))
                {
                    return valueToBoost;
                }
            }
            else
            {
                // Also allow using a tuning because they're more efficient.
                ProtoTuning filterTuning = SVProtoDatabase.GetDataByTypeAndId<ProtoTuning>(filterExpression);
                if (filterTuning != null && !filterTuning.expressionValue.EvaluateOrDefault(true))
                {
                    return valueToBoost;
                }
            }
        }

        // Dictionary<string, int> support
        Dictionary<string, int> valueToBoostDictStrInt = valueToBoost as Dictionary<string, int>;
        if (valueToBoostDictStrInt != null)
        {
            int amount = this.amount;
            if (!string.IsNullOrEmpty(amountFromItemId))
            {
                // TryGetValue sets amount to 0 when the key is missing, so a payout without that
                // item adds nothing.
                valueToBoostDictStrInt.TryGetValue(amountFromItemId, out amount);
            }

            switch (this.operation)
            {
                case OPERATION.ADD:
                    int amountBefore = 0;
                    valueToBoostDictStrInt.TryGetValue(itemId, out amountBefore);
                    // For example, an existing count of 3 with amount 4 and multiplier 1.5 becomes
                    // 3 + (int)6.0 = 9. A missing itemId entry starts at 0 and is created.
                    amountBefore += (int)((amount * multiplier));
                    valueToBoostDictStrInt[itemId] = amountBefore;
                    break;
                case OPERATION.MULTIPLY:
                    int amountToBoost = 0;
                    valueToBoostDictStrInt.TryGetValue(itemId, out amountToBoost);
                    // MULTIPLY never creates keys, and it leaves absent or non-positive counts
                    // alone.
                    if (amountToBoost > 0)
                    {
                        amountToBoost = (int)(amountToBoost * multiplier);
                        valueToBoostDictStrInt[itemId] = amountToBoost;
                    }
                    break;
            }

            return valueToBoostDictStrInt;
        }

        // KeyValuePair<string, int>[] support
        KeyValuePair<string, int>[] valueToBoostArray = valueToBoost as KeyValuePair<string, int>[];
        // Any other payout type is logged and returned as it was.
        if (valueToBoostArray == null)
        {
            SVDebugLog.SplunkLogError("BoostModDoobers.ApplyModifier valueToBoost=" + valueToBoost + " params=" + parameters + " not Dictionary<string,int> OR KeyValuePair<string, int>[] ", string.Empty, string.Empty); 
            return valueToBoost;
        }

        int amountToAdd = this.amount;
        if (!string.IsNullOrEmpty(amountFromItemId))
        {
            // All entries with that key are summed from 0, so duplicate keys add together.
            amountToAdd = 0;
            for ( int r = 0; r < valueToBoostArray.Length; r++ )
            {
                if (valueToBoostArray[r].Key == amountFromItemId)
                {
                    amountToAdd += valueToBoostArray[r].Value;
                }
            }
        }
        
        switch (this.operation)
        {
            case OPERATION.ADD:
                bool entryExists = false;
                for ( int i = 0; i < valueToBoostArray.Length; i++ )
                {
                    if (valueToBoostArray[i].Key == itemId)
                    {
                        // Only the first entry matching itemId receives the addition; the break
                        // ends the search.
                        valueToBoostArray[i] = new KeyValuePair<string, int>(itemId, valueToBoostArray[i].Value + (int)((amountToAdd * multiplier)));
                        entryExists = true;
                        break;
                    }
                }
                // A new entry is appended only for a positive amount. Array.Resize allocates a new
                // array and copies into it, so the caller's original array keeps its old length
                // and valueToBoost is repointed to the new one.
                if (!entryExists && amountToAdd > 0)
                {
                    //This only works because the array is within a dictionary and not being referenced elsewhere
                    Array.Resize(ref valueToBoostArray, valueToBoostArray.Length + 1);
                    valueToBoostArray[valueToBoostArray.Length - 1] = new KeyValuePair<string, int>(itemId, (int)(amountToAdd * multiplier));
                    valueToBoost = valueToBoostArray;
                }
                break;

            case OPERATION.MULTIPLY:
                // Unlike ADD, every entry with itemId is scaled, with truncation. For example, 5
                // with multiplier 0.5 becomes 2.
                for ( int j = 0; j < valueToBoostArray.Length; j++ )
                {
                    if (valueToBoostArray[j].Key == itemId)
                    {
                        valueToBoostArray[j] = new KeyValuePair<string, int>(itemId, (int)(valueToBoostArray[j].Value * multiplier));
                    }
                }
                break;
        }

        return valueToBoost;
    }

    /// <summary>
    /// sourceIds is split on commas. operation goes through Enum.Parse, which is case-sensitive and
    /// throws for names other than ADD and MULTIPLY. amount is filled by the base call.
    /// </summary>
    public override void InitializeFromConfig(System.Collections.Generic.Dictionary<string, object> config)
    {
        base.InitializeFromConfig(config);
        string sourceIdsStr = System.Collections.Generic.WellezoUtil.GetOrDefault(config, "sourceIds", (string)null);
        sourceIds = (sourceIdsStr != null) ? sourceIdsStr.Split(',') : null;
        itemId = System.Collections.Generic.WellezoUtil.GetOrDefault(config, "itemId", (string)null);
        string operationStr = System.Collections.Generic.WellezoUtil.GetOrDefault<string>(config, "operation", "ADD");
        operation = (OPERATION)System.Enum.Parse(typeof(OPERATION), operationStr);
        amountFromItemId = System.Collections.Generic.WellezoUtil.GetOrDefault(config, "amountFromItemId", (string)null);
        filterExpression = System.Collections.Generic.WellezoUtil.GetOrDefault(config, "filterExpression", (string)null);
        multiplier = System.Collections.Generic.WellezoUtil.GetOrDefault<float>(config, "multiplier", 1.0f);
    }

}
