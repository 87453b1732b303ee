/*
 * Raises or lowers the coin value of selling any item in the comma-separated itemId list by amount
 * percent, and always moves the value by at least one coin when amount is nonzero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

[ProtoContract, ProtoDerivedFromData(785, typeof(ProtoBoostModifier))]
public class BoostModSellItemCoinBonus : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]
	public string itemId;

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public BoostModSellItemCoinBonus()
	{
		this.type = BoostModifierType.BonusSellCoins;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override int ApplyModifier(int valueToBoost, params object[] parameters)
	{
		string item = parameters[0] as string;

		// Only the first item matching the sold item is used, because the loop returns on that
		// match.
		string[] itemIds = itemId.Split(',');

		for (int i=0; i<itemIds.Length; i++)
		{
			if (item == itemIds[i])
			{
				// Example: 3 with amount 10 gives 3.3, rounded to 3; Max(4, 3) then returns 4.
				int newVal = Mathf.RoundToInt((float)valueToBoost * (float)(100 + amount) / 100f);
				if(amount > 0)
				{
					return Mathf.Max(valueToBoost + 1, newVal);
				}
				else if (amount < 0)
				{
					// Example: 3 with amount -10 gives 2.7, rounded to 3; Min(2, 3) then returns
					// 2.
					return Mathf.Min(valueToBoost - 1, newVal);
				}
				return valueToBoost;
			}
		}
		return valueToBoost;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override void InitializeFromConfig(Dictionary<string, object> config)
	{
		base.InitializeFromConfig(config);
		itemId = config.GetOrDefault<string>("itemId");
	}
}
