using ProtoBuf;
using UnityEngine;

// This boost is used by the A/B testing framework to alter fill rate of manual event points.
[ProtoContract()]
[ProtoDerivedFromData(793, typeof(ProtoBoostModifier))]
public class BoostModEventPoints : ProtoBoostModifier
{
    public BoostModEventPoints()
    {
        type = BoostModifierType.EventPoints;
    }

    public override int ApplyModifier(int valueToBoost, params object[] parameters)
    {   
        // Needs the item in parameters[0]; only event point items are boosted.
        if (parameters.Length < 1 || !(parameters[0] is ProtoInventoryItem))
        {
            return valueToBoost;
        }

        ProtoInventoryItem item = parameters[0] as ProtoInventoryItem;
        if (!item.isEventPoint)
        {
            return valueToBoost;
        }

        // The amount is a percentage bonus, e.g. 10 points with amount 50 gives 15.
        valueToBoost = Mathf.RoundToInt((float)valueToBoost * (float)(100 + this.amount) / 100.0f);
        return valueToBoost;
    }
}
