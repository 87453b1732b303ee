/*
 * Adds the configured amount to the daily spin count every time; parameters are ignored.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract, ProtoDerivedFromData(781, typeof(ProtoBoostModifier))]
public class BoostModSocialDailySpins : ProtoBoostModifier
{
	public BoostModSocialDailySpins()
	{
		this.type = BoostModifierType.SocialDailySpinsBonus;
	}

	public override int ApplyModifier(int valueToBoost, params object[] parameters)
	{
		return valueToBoost + amount;
	}
}
