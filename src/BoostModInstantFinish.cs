/*
 * Gives items a percentage chance to finish instantly by turning a value below 1 into 1. This
 * happens when any parameter string names an item in the comma-separated itemId field. DoesApply
 * does the matching and ApplyModifier rolls the chance.
 */
using System;
using ProtoBuf;
using UnityEngine;

// This boost is used by the A/B testing framework to give listed items a chance to finish instantly.
[ProtoContract()]
[ProtoDerivedFromData(789, typeof(ProtoBoostModifier))]
public class BoostModInstantFinish : ProtoBoostModifier
{    
    /// <summary>
    /// This field has no ProtoMember tag, so it is filled only through InitializeFromConfig and not
    /// from serialized data.
    /// </summary>
    public string itemId;

    public BoostModInstantFinish()
    {
        type = BoostModifierType.InstantFinish;
    }

    public override bool DoesApply(object valueToBoost, params object[] parameters)
    {
        foreach (object parameter in parameters)
        {
            string itemId = parameter as string;
            string[] validItemIds = this.itemId.Split(','); 
            // Non-string and empty parameters are ignored. A single match anywhere in the list is
            // enough.
            if (!String.IsNullOrEmpty(itemId) && Array.IndexOf(validItemIds, itemId) >= 0)
            {
                return true;
            }     
        }
        return false;
    }

    public override int ApplyModifier(int valueToBoost, params object[] parameters)
    {
        // Values of 1 or more are returned untouched, and no roll happens for them.
        if((valueToBoost<1) && DoesApply(valueToBoost, parameters))
        {
            int chance = UnityEngine.Random.Range(0,100);
            // The integer Random.Range(0,100) yields 0 to 99, and the test uses <=. Amount 30
            // therefore succeeds on 31 of 100 rolls, and amount 0 on 1 of 100.
            return (chance <= this.amount) ? 1 : 0;
        }
        return valueToBoost;
    }

	public override void InitializeFromConfig(System.Collections.Generic.Dictionary<string, object> config)
	{
		base.InitializeFromConfig(config);
		this.itemId = System.Collections.Generic.WellezoUtil.GetOrDefault(config, "itemId", (string)null);
	}

}
