/*
 * Shortens a grow time for listed item ids, either by a percentage or by a fixed replacement
 * value, and never returns more than the input. When four parameters are passed and the second is
 * true, the boost amount is first scaled by the share of weeks unlocked.
 */
using System;
using ProtoBuf;
using UnityEngine;

// This boost is used by the A/B testing framework to alter grow time.
[ProtoContract()]
[ProtoDerivedFromData(784, typeof(ProtoBoostModifier))]
public class BoostModGrowTime : ProtoBoostModifier
{
    [ProtoMember(8, IsRequired=false)]
    public string itemId;

    [ProtoMember(9, IsRequired=false)]
    public string waitTimeType;

    public BoostModGrowTime()
    {
        type = BoostModifierType.GrowTime;
    }

    public override int ApplyModifier(int valueToBoost, params object[] parameters)
    {            
        int amount = this.amount;
        // The first parameter must be the item id. The week-ratio parameters are read only when
        // exactly four are passed.
        string itemId = parameters[0] as string;
        if (parameters.Length == 4)
        {
            bool ratioBonus = (bool)parameters[1];
                    
            int numWeeksUnlocked = (int)parameters[2];
            int numWeeksTotal = (int)parameters[3];
            if (ratioBonus)
            {
               // Integer truncation applies here. For example, amount 40 with 3 of 12 weeks
               // unlocked gives (int)(120 / 12f) = 10.
               amount = (int)((float)(this.amount * numWeeksUnlocked) / (float)(numWeeksTotal));
            }
        }

        // The itemId field is split on each call and compared exactly against the passed id.
        string[] validItemIds = this.itemId.Split(',');
        if (Array.IndexOf(validItemIds, itemId) >= 0)
        {
            switch (this.waitTimeType)
            {
                case "multiply":
                    int newValue = Mathf.RoundToInt((float)valueToBoost * (float)(100 - amount) / 100.0f);
                    // Both branches return a new value only if it is strictly lower. For example,
                    // 300 with amount 10 under "multiply" returns 270, while a "static" amount of
                    // 500 against 300 keeps 300.
                    if (newValue < valueToBoost)
                    {
                        return newValue;
                    }
                    break;
                case "static":
                    newValue = amount;
                    if (newValue < valueToBoost)
                    {
                        return newValue;
                    }
                    break;
            }
        }
        return valueToBoost;
    }

    /// <summary>
    /// waitTimeType defaults to "multiply" when the config omits it.
    /// </summary>
    public override void InitializeFromConfig(System.Collections.Generic.Dictionary<string, object> config)
    {
        base.InitializeFromConfig(config);
        this.itemId = System.Collections.Generic.WellezoUtil.GetOrDefault(config, "itemId", (string)null);
        this.waitTimeType = System.Collections.Generic.WellezoUtil.GetOrDefault(config, "waitTimeType", "multiply");
    }

}
