/*
 * Scales item drop amounts from loot tables. A table qualifies when its Groups contain tableId, or
 * when any comma-separated piece of tableId equals the table's id. An item qualifies when itemIds
 * is empty or lists it. ApplyModifier either multiplies by amount or raises by a percent with
 * randomized rounding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ProtoBuf;

[ProtoContract, ProtoDerivedFromData(778, typeof(ProtoBoostModifier))]
public class BoostModLTDropMultiplier : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]
	public string tableId;
	[ProtoMember(9, IsRequired = false)]
	public string itemIds;
	[ProtoMember(10, IsRequired = false)]
	public bool amountIsPct;

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public BoostModLTDropMultiplier()
	{
		type = BoostModifierType.LootTableGroup_DropMultiplier;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override bool DoesApply(object valueToBoost, params object[] parameters)
	{
		if (parameters.Length < 2
			|| !(parameters[0] is string)
			|| !(parameters[1] is string))
		{
			return false;
		}

		string lootTableId = parameters[0] as string;
		string itemId = parameters[1] as string;

		string[] tables = tableId.Split(',');

		// The Groups check uses the whole tableId string, while the split pieces are compared only
		// against the table id.
		var table = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(lootTableId);
		if(table.Groups == null || !table.Groups.Contains(tableId))
		{
			bool found = false;
			foreach (string id in tables)
			{
				if (id == lootTableId)
				{
					found = true;
				}
			}
			if (!found)
			{
				return false;
			}
		}

		string[] itemList = null;

		// With no itemIds, every item from a qualifying table applies.
		if(!string.IsNullOrEmpty(itemIds))
		{
			itemList = itemIds.Split(',');
		}

		// itemList is only filled when itemIds is set; with no itemIds every item of a matching
		// table applies.
		if(itemList == null)
		{
			return true;
		}
		foreach(string id in itemList)
		{
			if(itemId == id)
			{
				return true;
			}
		}

		return false;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override int ApplyModifier(int valueToBoost, params object[] parameters)
	{
		if (DoesApply(valueToBoost, parameters))
		{
			if (amountIsPct)
			{
				// Example: value 5 with amount 30 gives 5 × 1.3 = 6.5, floored to 6, leaving a
				// remainder of 0.5, so 7 is returned half the time. On average the result matches
				// the exact product.
				float newBoostVal = ((float)valueToBoost * (1f + ((float)amount / 100f)));
				valueToBoost = Mathf.FloorToInt(newBoostVal);
				float remainderPct = newBoostVal - (float)valueToBoost;
				if(UnityEngine.Random.Range(0f, 1f) < remainderPct)
				{
					valueToBoost += 1;
				}
			}
			else
			{
				// Plain integer multiply; an amount of 2 doubles the drop.
				valueToBoost *= amount;
			}
		}
		return valueToBoost;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override void InitializeFromConfig(Dictionary<string, object> config)
	{
		base.InitializeFromConfig(config);
		tableId = config.GetOrDefault<string>("tableId");
		itemIds = config.GetOrDefault<string>("itemIds");
		// The percent mode defaults to off when the key is missing.
		amountIsPct = config.GetOrDefault<bool>("amountIsPct", false);
	}
}
