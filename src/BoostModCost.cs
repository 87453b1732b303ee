/*
 * Adjusts an integer cost when the budget id passed as the first parameter appears in the
 * comma-separated currencyId list. It applies the configured operation with the inherited amount.
 * Costs for any other budget pass through unchanged.
 */
using System;
using ProtoBuf;

// This boost is used by the A/B testing framework to alter currency prices, it works for any currency and any modifiable cost
[ProtoContract()]
[ProtoDerivedFromData(792, typeof(ProtoBoostModifier))]
public class BoostModCost : ProtoBoostModifier
{
    [ProtoMember(8, IsRequired = false)]
    public string currencyId;
    [ProtoMember(9, IsRequired = false)]
    public Operation operation;

    public BoostModCost()
    {
        type = BoostModifierType.Cost;
    }

    public override int ApplyModifier(int valueToBoost, params object[] parameters)
    {            
        string budgetId = parameters[0] as string;
        string[] currencyIds = currencyId.Split(',');
        // The match is exact and case-sensitive, and spaces around commas in currencyId become
        // part of the ids.
        if (Array.IndexOf(currencyIds, budgetId) >= 0)
        {
            switch (this.operation)
            {
                case Operation.ADD:
                    valueToBoost += this.amount;
                    break;
                case Operation.MULTIPLY:
                    // MULTIPLY treats amount as a percentage and truncates toward zero. For
                    // example, a cost of 250 with amount 80 becomes (int)(250 * 0.8) = 200.
                    valueToBoost = (int)(valueToBoost * ((float)this.amount / 100.0f));
                    break;
                case Operation.SET:
                    valueToBoost = this.amount;
                    break;
            }
        }
        return valueToBoost;
    }

    // ENUMERATIONS
    //--------------------------------------------------------------------------

    public enum Operation
    {
        ADD,
        MULTIPLY,
        SET
    }
}
