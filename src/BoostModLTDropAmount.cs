using System.Collections.Generic;
using ProtoBuf;

/**
 * Adjust the amount of a specific drop resulting from a loot table. ex) +amount to Coin drops in
 * a specific loot Loot Table ID
 */
[ProtoContract, ProtoDerivedFromData(783, typeof(ProtoBoostModifier))]
public class BoostModLTDropAmount : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]
	public string tableId;
	[ProtoMember(9, IsRequired = false)]
	public string itemId;


	//--------------------------------------------------------------------------------------------
	//--------------------------------------------------------------------------------------------
	public BoostModLTDropAmount()
	{
		type = BoostModifierType.LootTable_DropAmount;
	}

	//--------------------------------------------------------------------------------------------
	//--------------------------------------------------------------------------------------------
	public override bool DoesApply(object valueToBoost, params object[] parameters)
	{
		//parameters are expected to be: <the ID of the LootTable used>, <the Item ID whose drop rate is being modified>
		if (parameters.Length < 2
			|| !(parameters[0] is string)
			|| !(parameters[1] is string))
		{
			return false;
		}

		string lootTableId = (string)parameters[0];
		string targetItemId = (string)parameters[1];

		// The table must be this modifier's tableId, or "ALL", and the item its own itemId.
		if ((lootTableId == this.tableId || lootTableId == "ALL") && targetItemId == this.itemId)
		{
			return true;
		}

		return false;
	}

	//--------------------------------------------------------------------------------------------
	//--------------------------------------------------------------------------------------------
	public override int ApplyModifier(int valueToBoost, params object[] parameters)
	{
		if (DoesApply(valueToBoost, parameters))
		{
			// Flat increase, e.g. a drop of 5 with amount 3 becomes 8.
			valueToBoost += amount;
		}
		return valueToBoost;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override void InitializeFromConfig(Dictionary<string, object> config)
	{
		base.InitializeFromConfig(config);
		tableId = config.GetOrDefault<string>("tableId");
		itemId = config.GetOrDefault<string>("itemId");
	}
}
