/*
 * Adds a hidden random drop of one item to one or more existing loot tables for as long as the
 * modifier is active. ActivateModifier splits the comma-separated lootTableId and builds a
 * separate drop entry for each non-empty table id. It registers each entry with LootTableManager
 * and records it by table, so DeactivateModifier can remove those same entries later. The drop
 * rate is read as a number or, failing that, as the id of a setting expression. ActivateModifier
 * must run before DeactivateModifier, because deactivation walks the map that activation builds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

/**
 * A loot table modifier that adds a new drop rate to a loot
 * table that already exists.
 */ 
[ProtoContract, ProtoDerivedFromData(779, typeof(ProtoBoostModifier))]
public class BoostModLTAddRandomDrop : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]
	public string lootTableId;
	[ProtoMember(9, IsRequired = false)]
	public string itemId;
	[ProtoMember(10, IsRequired = false)]
	public string dropRateExpression;
	[ProtoMember(11, IsRequired = false)]
	public string firstTimeFlag;

	/// <summary>
	/// When true, a numeric dropRateExpression is read as a whole percent, so "25" becomes a rate
	/// of 0.25.
	/// </summary>
	public bool dropRateExpressionIsPct = false;
	/// <summary>
	/// Id of a setting or tuning whose expression becomes the entry's filter; a setting with that
	/// id is preferred over a tuning.
	/// </summary>
	public string filterExpression;
	/// <summary>
	/// When set, each entry's amount is taken from the loot manager's potential amount for this
	/// item in that table, replacing the inherited amount.
	/// </summary>
	public string lootItemForAmount;

	/// <summary>
	/// Maps each table id to the entry registered in it; activation rebuilds it and deactivation
	/// sets it back to null.
	/// </summary>
	Dictionary<string, ProtoRandomLootInfo> _tablesToAddedDrops;

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public BoostModLTAddRandomDrop()
	{
		type = BoostModifierType.LootTable_AddRandomDrop;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override void AcquireModifier()
	{
		// Resets the first-time flag to 0 on acquire, but only when a flag name is configured.
		if (!string.IsNullOrEmpty(firstTimeFlag))
		{
			InventoryHelper.SetFlag(firstTimeFlag, 0);
		}
		
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override void ActivateModifier(Boost parentBoost = null)
	{
		_tablesToAddedDrops = new Dictionary<string, ProtoRandomLootInfo>();
		// "a,,b" splits into "a", "" and "b"; the empty piece is skipped by the check below.
		string[] tables = lootTableId.Split(',');
		for (int i = 0; i < tables.Length; i++)
		{
			if (!string.IsNullOrEmpty(tables[i]))
			{
				ProtoRandomLootInfo newLoot = new ProtoRandomLootInfo();
				newLoot.item = itemId;
				newLoot.amount = amount;

				if (!string.IsNullOrEmpty(lootItemForAmount))
				{
					newLoot.amount = LootTableManager.Instance.GetPotentialAmount(new LootArgs(tables[i]), lootItemForAmount);
				}

				newLoot.showInUI = false;

				// Stays 0 when the expression isn't numeric; the entry then relies on the attached
				// setting expression, if one is found.
				float dropRate = 0f;

				if (dropRateExpressionIsPct)
				{
					int pctDropRate = 0;
					// If the string doesn't parse as an int, it is treated as a setting id and
					// that setting's expression is attached instead.
					if (!WellezoConvert.TryParseFlexible(dropRateExpression, out pctDropRate))
					{
						ProtoExpression settingExpression = (ProtoExpression)SVProtoDatabase.GetSetting(dropRateExpression);
						if (settingExpression != null)
						{
							newLoot.dropRateExpression = settingExpression;
						}
					}
					else
					{
						// For example, 25 becomes 0.25.
						dropRate = (float)pctDropRate / 100f;
					}
				}
				else
				{
					// Without the percent flag, the parsed value is used as the rate directly, so
					// "0.25" means 0.25.
					if (!WellezoConvert.TryParseFlexible(dropRateExpression, out dropRate))
					{
						ProtoExpression settingExpression = (ProtoExpression)SVProtoDatabase.GetSetting(dropRateExpression);
						if (settingExpression != null)
						{
							newLoot.dropRateExpression = settingExpression;
						}
					}
				}

				if (!string.IsNullOrEmpty(firstTimeFlag))
				{
					newLoot.firstTimeFlag = firstTimeFlag;
				}

				// Assigned after both branches, so an entry that uses an expression carries a
				// numeric rate of 0.
				newLoot.dropRate = dropRate;

				//Add a filter expression if you have one.
				if (!string.IsNullOrEmpty(filterExpression))
				{
					ProtoSetting filterSetting = SVProtoDatabase.GetSetting(filterExpression);
					if (filterSetting != null)
					{
						newLoot.filterExpression = filterSetting.expressionValue;
					}
					else
					{
						// A tuning is looked up only when no setting has this id.
						ProtoTuning filterTuning = SVProtoDatabase.GetDataByTypeAndId<ProtoTuning>(filterExpression);
						if (filterTuning != null)
						{
							newLoot.filterExpression = filterTuning.expressionValue;
						}
					}
				}

				
				// The entry is registered first and then remembered, so deactivation removes
				// exactly what was added here.
				LootTableManager.Instance.AddRandomDrop(tables[i], newLoot);
				_tablesToAddedDrops[tables[i]] = newLoot;
			}
		}
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override void DeactivateModifier(Boost parentBoost = null)
	{
		// With no manager instance, nothing is removed and the remembered map is kept.
		if (LootTableManager.Instance == null)
		{
			return;
		}

		foreach (KeyValuePair<string, ProtoRandomLootInfo> kvp in _tablesToAddedDrops)
		{
			LootTableManager.Instance.RemoveRandomDrop(kvp.Key, kvp.Value);
			kvp.Value.ownerBoostId = null;
		}
		
		//Stomp our remembered data.
		_tablesToAddedDrops = null;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override void InitializeFromConfig(Dictionary<string, object> config)
	{
		// Base fields are filled first, then this modifier's own keys; missing keys fall back to
		// defaults.
		base.InitializeFromConfig(config);
		lootTableId = config.GetOrDefault<string>("lootTableId");
		itemId = config.GetOrDefault<string>("itemId");
		dropRateExpression = config.GetOrDefault<string>("dropRateExpression");
		firstTimeFlag = config.GetOrDefault<string>("firstTimeFlag");
		dropRateExpressionIsPct = config.GetOrDefault<bool>("dropRateExpressionIsPct", false);
		filterExpression = config.GetOrDefault<string>("filterExpression");
		lootItemForAmount = config.GetOrDefault<string>("lootItemForAmount");
	}
}
