using ProtoBuf;

// This boost is used by the A/B testing framework to alter fill rate of helping hand.
[ProtoContract()]
[ProtoDerivedFromData(787, typeof(ProtoBoostModifier))]
public class BoostModHelpingHandInterval : ProtoBoostModifier
{ 
    /// <summary>
    /// Replaces the interval outright with the configured amount, ignoring the input.
    /// </summary>
    public BoostModHelpingHandInterval()
    {
        type = BoostModifierType.HelpingHand_IntervalTime;
    }

    public override int ApplyModifier(int valueToBoost, params object[] parameters)
    {         
        return amount;
    }
}
