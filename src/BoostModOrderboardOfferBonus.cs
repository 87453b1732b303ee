/*
 * Scales an orderboard offer reward by a percent when the board id matches and the item id matches
 * or is unset.
 */
using UnityEngine;
using ProtoBuf;

/**
 * Boost Modifier that increases the orderboard offer reward by a % amount.
 */
[ProtoContract, ProtoDerivedFromData(780, typeof(ProtoBoostModifier))]
public class BoostModOrderboardOfferBonus : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]
	public string orderboardId;
	[ProtoMember(9, IsRequired = false)]
	public string itemId;



	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public BoostModOrderboardOfferBonus()
	{
		this.type = BoostModifierType.OrderboardOfferBonus;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override int ApplyModifier(int valueToBoost, params object[] parameters)
	{
		if(parameters.Length < 2
			|| !(parameters[0] is string)
			|| !(parameters[1] is string))
		{
			// Malformed parameters return 1 rather than the incoming value.
			return 1;
		}
		
		string orderId = (string)parameters[0];
		string itemType = (string)parameters[1];

		if (orderboardId == orderId)
		{
			if (itemId == itemType ||string.IsNullOrEmpty(itemId))
			{
				// Example: 200 with amount 15 gives 200 × 115 / 100 = 230; a negative amount
				// shrinks the reward instead.
				valueToBoost = Mathf.RoundToInt((float)valueToBoost * (float)(100 + amount) / 100f);
			}
		}

		return valueToBoost;
	}
}
