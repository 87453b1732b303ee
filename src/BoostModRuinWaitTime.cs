using UnityEngine;
using ProtoBuf;

/**
 * Increases or decreases wait time (between one dig and the next) on a ruin.
 */
[ProtoContract, ProtoDerivedFromData(782, typeof(ProtoBoostModifier))]
public class BoostModRuinWaitTime : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]
	public string ruinId;
	[ProtoMember(9, IsRequired = false)]
	public string waitTimeType; //Switch between "multiply" and "static" states.

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public BoostModRuinWaitTime()
	{
		this.type = BoostModifierType.Ruin_WaitTime;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override int ApplyModifier(int valueToBoost, params object[] parameters)
	{
		if (parameters.Length < 1
		    || !(parameters[0] is string))
		{
			return valueToBoost;
		}
		
		if(parameters[0].ToString() == ruinId)
		{
			//Switch to determine
			switch(waitTimeType)
			{
				case "multiply":
				{
					//Default, multiplied behavior
					valueToBoost = Mathf.RoundToInt((float)valueToBoost * (float)(100 - amount) / 100f);
					break;
				}
				
				case "static":
				{
					//Just set the # of seconds we wait
					valueToBoost = amount;
					break;
				}
				
				default:
				{
					//handle no value at all
					break;
				}
			}
		}
		return valueToBoost;
	}
}
