/*
 * Shortens a wait time for item ids listed in the comma-separated itemId field, either by a
 * percentage cut or by capping it at a fixed value. InitializeFromConfig fills both fields from a
 * config dictionary, and waitTimeType defaults to "multiply".
 */
using System;

using ProtoBuf;
using UnityEngine;

// This boost is used by the A/B testing framework to alter state machine wait times.
[ProtoContract()]
[ProtoDerivedFromData(790, typeof(ProtoBoostModifier))]
public class BoostModCraftingFrenzy : ProtoBoostModifier
{
    [ProtoMember(8, IsRequired=false)]
    public string itemId;

    [ProtoMember(9, IsRequired=false)]
    public string waitTimeType;

    public BoostModCraftingFrenzy()
    {
        type = BoostModifierType.CraftingFrenzy;
    }

    public override int ApplyModifier(int valueToBoost, params object[] parameters)
    {            
        string itemId = parameters[0] as string;
        string[] validIds = this.itemId.Split(',');
        if (Array.IndexOf(validIds, itemId) >= 0)
        {
            switch (this.waitTimeType)
            {
                case "multiply":
                    // "multiply" cuts the wait by amount percent and rounds to the nearest int.
                    // For example, 600 seconds with amount 25 gives RoundToInt(600 * 75 / 100) =
                    // 450.
                    valueToBoost = Mathf.RoundToInt((float)valueToBoost * (float)(100 - this.amount) / 100.0f);
                    break;
                case "static":
                    // "static" only ever lowers the value, so a wait already at or below amount is
                    // kept. Any waitTimeType other than these two leaves the value unchanged.
                    if (valueToBoost > this.amount)
                    {
                        valueToBoost = this.amount;
                    }
                    break;
            }
        }
        return valueToBoost;
    }

    public override void InitializeFromConfig(System.Collections.Generic.Dictionary<string, object> config)
    {
        base.InitializeFromConfig(config);
        this.itemId = System.Collections.Generic.WellezoUtil.GetOrDefault(config, "itemId", (string)null);
        this.waitTimeType = System.Collections.Generic.WellezoUtil.GetOrDefault(config, "waitTimeType", "multiply");
    }
}
