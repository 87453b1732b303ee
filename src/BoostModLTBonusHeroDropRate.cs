using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ProtoBuf;

/**
 * Boost Modifier that increases the drop rate of all the drops
 * with a source of a specific hero.
 */
[ProtoContract, ProtoDerivedFromData(777, typeof(ProtoBoostModifier))]
public class BoostModLTBonusHeroDropRate : ProtoBoostModifier
{
	//---------------------------------------------------------------------------------------
	/**
	 * Operation enum to describe how the hero modifier gets added
	 */
	public enum Operation
	{
		ADD = 0,
		MULTIPLY,
		SET
	}
	
	[ProtoMember(8, IsRequired = false)]
	public string tableId;
	[ProtoMember(9, IsRequired = false)]
	public string itemId;
	[ProtoMember(10, IsRequired = false)]
	public string heroId;
	[ProtoMember(11, IsRequired = false)]
	public string replacementItemId;
	[ProtoMember(12, IsRequired = false)]
	public Operation operation;

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public BoostModLTBonusHeroDropRate()
	{
		this.type = BoostModifierType.LootTable_BonusHeroDropRate;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public bool DoesApplyInt(params object[] parameters)
	{
		//parameters are expected to be: <the ID of the LootTable used>, <the Item ID whose drop rate is being modified>

		//needed to join up with perk that offers both a string and an int modifier.
		if (parameters.Length < 2
			|| !(parameters[0] is string)
			|| !(parameters[1] is string))
		{
			return false;
		}

		string lootTableId = (string)parameters[0];
		string targetItemId = (string)parameters[1];

		List<ProtoLootTable> tables = null;

		//if no constraint is set on the loot table ID,
		//just add the bonus to all loot tables.
		if (!string.IsNullOrEmpty(tableId))
		{
			tables = SVProtoDatabase.GetDataByType<ProtoLootTable>().Values.ToList();
			if (tables != null)
			{
				tables = tables.Where(x => x.Groups != null && x.Groups.Contains(tableId)).ToList();
			}
			else
			{
				return false;
			}
		}
		else
		{
			tables = SVProtoDatabase.GetDataByType<ProtoLootTable>().Values.ToList();
		}

		string[] itemIds = null;

		//If no constraint is set on the item ID,
		//just add the bonus to all drops in the loot table.
		if (!string.IsNullOrEmpty(itemId))
		{
			itemIds = itemId.Split(',');
		}


		foreach (ProtoLootTable table in tables)
		{
			if (table.id == lootTableId)
			{
				//if item ID is undefined, it doesn't matter which item is being added to,
				//since it can be any of them now.
				if (itemIds == null)
				{
					// With no item filter, every item in a matching table counts.
					return true;
				}

				foreach (string id in itemIds)
				{
					if (targetItemId == id)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public bool DoesApplyString(params object[] parameters)
	{
		//needed to join up with perk that offers both a string and an int modifier.
		if (parameters.Length < 3
			|| !(parameters[0] is string)    //the ID of the LootTable being rolled
			|| !(parameters[1] is string)     //the ID of the Item being added to the table
			|| !(parameters[2] is IEnumerable<string>))     //possible sources being rolled for
		{
			return false;
		}

		string lootTableId = (string)parameters[0];
		string targetItemId = (string)parameters[1];
		IEnumerable<string> possibleSourceIds = parameters[2] as IEnumerable<string>;

		if (possibleSourceIds == null)
		{
			return false;
		}

		if (string.IsNullOrEmpty(replacementItemId))
		{
			return false;
		}

		// Unlike the int path, this compares the table id directly and not through groups.
		if( lootTableId == this.tableId)
		{
			//if item ID is undefined, it doesn't matter which item is being added to,
			//since it can be any of them now.
			if (targetItemId == this.itemId || string.IsNullOrEmpty(itemId))
			{
				foreach (string possibleSourceId in possibleSourceIds)
				{
					// A source id the manager cannot resolve to a hero is skipped, so the empty-id
					// check below only runs when the lookup succeeds for that id.
					HeroBehavior hero = HeroManager.Instance.GetHero(possibleSourceId);

					if (hero == null)
					{
						continue;	
					}

					//null or empty string matches any hero
					if (string.IsNullOrEmpty(heroId))
					{
						return true;
					}

					//otherwise if we matche on the ID, that's a perfect match!
					if(hero.ProtoData.id == heroId)
					{
						return true;
					}

					//if we match the HeroType, that's good too, good for any hero of that type!
					if (hero.ProtoData.heroType.ToString() == heroId)
					{
						return true;
					}
				}	
			}
				
		}

		return false;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public bool DoesApplyFloat(params object[] parameters)
	{
		//needed to join up with perk that offers both a string and an int modifier.
		if (parameters.Length < 3
			|| !(parameters[0] is string)    //the ID of the LootTable being rolled
			|| !(parameters[1] is string)     //the ID of the Item being added to the table
			|| !(parameters[2] is IEnumerable<string>))     //possible sources being rolled for
		{
			return false;
		}

		string lootTableId = (string)parameters[0];
		string targetItemId = (string)parameters[1];
		IEnumerable<string> possibleSourceIds = parameters[2] as IEnumerable<string>;

		if (possibleSourceIds == null)
		{
			return false;
		}

		if (lootTableId == this.tableId)
		{
			//if item ID is undefined, it doesn't matter which item is being added to,
			//since it can be any of them now.
			if (targetItemId == this.itemId || string.IsNullOrEmpty(itemId))
			{
				foreach (string possibleSourceId in possibleSourceIds)
				{
					HeroBehavior hero = HeroManager.Instance.GetHero(possibleSourceId);

					if (hero == null)
					{
						continue;
					}

					//null or empty string matches any hero
					if (string.IsNullOrEmpty(heroId) || heroId == HeroType.All.ToString())
					{
						return true;
					}

					//otherwise if we matche on the ID, that's a perfect match!
					if (hero.ProtoData.id == heroId)
					{
						return true;
					}

					//if we match the HeroType, that's good too, good for any hero of that type!
					if (hero.ProtoData.heroType.ToString() == heroId)
					{
						return true;
					}
				}
			}

		}

		return false;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override bool DoesApply(object valueToBoost, params object[] parameters)
	{
		//See if the valueToBost is an INT
		if (valueToBoost is int)
		{
			// Which check runs depends only on the runtime type of the boosted value.
			return DoesApplyInt(parameters);
		}
		//see if it's a string
		if (valueToBoost is string)
		{
			return DoesApplyString(parameters);
		}

		if (valueToBoost is float)
		{
			return DoesApplyFloat(parameters);
		}

		return false;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override int ApplyModifier(int valueToBoost, params object[] parameters)
	{
		if (DoesApply(valueToBoost, parameters))
		{
			// Int values are multiplied by amount, so an amount of 0 zeroes the drop.
			return valueToBoost * amount;
		}
		return valueToBoost;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override string ApplyModifier(string valueToBoost, params object[] parameters)
	{
		if(DoesApplyString(parameters))
		{
			return replacementItemId;
		}
		return valueToBoost;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override float ApplyModifier(float valueToBoost, params object[] parameters)
	{
		if (DoesApplyFloat(parameters))
		{
			// amount counts in percent points. With amount 20: ADD gives v+0.2, SET gives 0.2,
			// MULTIPLY gives v*1.2.
			switch (operation)
			{
				case Operation.ADD:
					valueToBoost += ((float)amount / 100f);
					break;
				case Operation.SET:
					valueToBoost = (float)amount / 100f;
					break;
				case Operation.MULTIPLY:
					valueToBoost *= (1f + ((float)amount / 100f));
					break;
				default:
					//do nothing
					break;
			}
		}
		return valueToBoost;
	}
}
