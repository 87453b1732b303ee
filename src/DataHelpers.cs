/*
 * Resolves boost targets and template values against the proto database. Wildcard ids (all crops,
 * trees, animals or workshops) are either matched against one target id by DoesTarget or expanded
 * into concrete ids by ExpandIds. GetReplacementForStringAndIDs expands its ids first, then uses a
 * suffix to map them to groups, sources or loot through the Get...ForProtoIds helpers, recursing
 * on their output and joining the final ids with commas. Trees and animals are both mills, told
 * apart only by MillStage.IsAutoStartMill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public static class DataHelpers
{
	public const string ALL_CROPS = "ALL_CROPS";
	public const string ALL_TREES = "ALL_TREES";
	public const string ALL_ANIMALS = "ALL_ANIMALS";
	public const string ALL_WORKSHOPS = "ALL_WORKSHOPS";

	/// <summary>
	/// Tells whether a boost config applies to one id. Wildcards test the id's proto type, with
	/// mills split into auto-start (trees) and the rest (animals). Any other target that is a
	/// market item matches by group name, so a target in group "g" matches every market item in
	/// "g", and never a non-market id. Otherwise the two ids must be equal.
	/// </summary>
	public static bool DoesTarget(ProtoBoostConfig config, string targetId)
	{
		switch (config.target)
		{
			case ALL_CROPS:
				ProtoCrop crop = SVProtoDatabase.GetDataByTypeAndId<ProtoCrop>(targetId);
				return crop != null;
			case ALL_TREES:
			{
				ProtoMill mill = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(targetId);
				if (mill != null && MillStage.IsAutoStartMill(mill))
					return true;
				break;
			}
			case ALL_ANIMALS:
			{
				ProtoMill mill = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(targetId);
				if (mill != null && !MillStage.IsAutoStartMill(mill))
					return true;
				break;
			}
			case ALL_WORKSHOPS:
				ProtoWorkshop ws = SVProtoDatabase.GetDataByTypeAndId<ProtoWorkshop>(targetId);
				return ws != null;
			default:
			{
				//We need to check for groups first.
				IProtoMarketItem configMarketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(config.target);
				if (configMarketItem != null)
				{
					IProtoMarketItem targetMarket = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(targetId);
					if (targetMarket != null)
						return configMarketItem.groupName == targetMarket.groupName;
					else
						return false; 
				}
				return config.target == targetId;
			}
		}

		// Reached only when a tree or animal wildcard finds no matching mill.
		return false;
	}

	/// <summary>
	/// Replaces each wildcard with concrete ids and keeps other ids as given, in input order. Crops
	/// yield every crop id, while trees, animals and workshops yield one id per group name, the
	/// first met in dictionary order. Duplicates across entries are kept, so ["ALL_CROPS", "c1"]
	/// lists c1 twice if it is a crop.
	/// </summary>
	public static string[] ExpandIds(string[] origIds)
	{
		List<string> protoIds = new List<string>();
		foreach (string id in origIds)
		{
			switch (id)
			{
				case ALL_CROPS:
				{
					Dictionary<string, ProtoCrop> crops = SVProtoDatabase.GetDataByType<ProtoCrop>();
					protoIds.AddRange(crops.Keys);
				}
				break;
				case ALL_TREES:
				{
					Dictionary<string, ProtoMill> mills = SVProtoDatabase.GetDataByType<ProtoMill>();
					Dictionary<string, bool> addedGroups = new Dictionary<string, bool>();
					foreach(ProtoMill mill in mills.Values)
					{
						if (!addedGroups.ContainsKey(mill.groupName) && MillStage.IsAutoStartMill(mill))
						{	
							protoIds.Add(mill.id);
							addedGroups.Add(mill.groupName, true);
						}
						
					}
				}
				break;
				case ALL_ANIMALS:
				{
					Dictionary<string, ProtoMill> mills = SVProtoDatabase.GetDataByType<ProtoMill>();
					Dictionary<string, bool> addedGroups = new Dictionary<string, bool>();
					foreach(ProtoMill mill in mills.Values)
					{
						if (!addedGroups.ContainsKey(mill.groupName) && !MillStage.IsAutoStartMill(mill))
						{	
							protoIds.Add(mill.id);
							addedGroups.Add(mill.groupName, true);
						}
						
					}
				}
				break;
				case ALL_WORKSHOPS:
				{
					Dictionary<string, ProtoWorkshop> workshops = SVProtoDatabase.GetDataByType<ProtoWorkshop>();
					Dictionary<string, bool> addedGroups = new Dictionary<string, bool>();
					foreach(ProtoWorkshop workshop in workshops.Values)
					{
						if (!addedGroups.ContainsKey(workshop.groupName))
						{	
							protoIds.Add(workshop.id);
							addedGroups.Add(workshop.groupName, true);
						}
						
					}
				}
				break;
				default:
					protoIds.Add(id);
					break;
			}
		}

		return protoIds.ToArray();
	}

	/// <summary>
	/// Turns a suffix and ids into a comma-joined id list, or null when there are no ids. A null or
	/// empty suffix just joins the expanded ids. The loot suffixes must match exactly, while
	/// _GROUPS and _SOURCE only need to lead. Each loot branch recurses with a null suffix, so an
	/// empty loot list comes back as null, which callers read as a failed lookup.
	/// </summary>
	public static string GetReplacementForStringAndIDs(string value, params string[] origIds)
	{
		if (origIds == null || origIds.Length == 0)
			return null;

		string[] protoIds = ExpandIds(origIds);

		if (string.IsNullOrEmpty(value))
			return string.Join(",", protoIds);

		//Group replacement.
		if (value.StartsWith("_GROUPS"))
		{
			List<string> groups = new List<string>();
			// Each id is followed by its group name if it is a market item, then duplicates are
			// dropped: ids a and b, both in group g, give "a,g,b".
			for(int i = 0; i < protoIds.Length; i++)
			{
				string id = protoIds[i];
				groups.Add(id);
				//Check for group too
				IProtoMarketItem item = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(id);
				if (item != null)
				{
					groups.Add(item.groupName);
				}
			}
			return string.Join(",",groups.Distinct().ToArray());
		}
		else if (value.StartsWith("_SOURCE"))
		{
			// Strips the seven characters of "_SOURCE" and recurses on the rest, so "_SOURCE_LOOT"
			// lists the loot of the sources. When no item has sources, the recursion gets a null
			// list and returns null.
			return GetReplacementForStringAndIDs(value.Remove(0,7), GetSourcesForProtoIds(protoIds));
		}
		else if (value == "_LOOT")
		{
			return GetReplacementForStringAndIDs(null, GetLootTableIdsForProtoIds(protoIds));
		}
		else if (value == "_LOOT_ITEM")
		{
			return GetReplacementForStringAndIDs(null, GetLootItemIdsForProtoIds(protoIds));
		}
		else if (value == "_LOOT_FULL_GROWN")
		{
			return GetReplacementForStringAndIDs(null, GetFullyGrownLootTableIdsForProtoIds(protoIds));
		}
		else if (protoIds.Length > 1)
		{
			return string.Join(",", protoIds);
		}
		else
		{
			return string.Join(",", protoIds);
		}
	}

	/// <summary>
	/// Gathers loot table ids from every recipe of a mill, a crop's table, an inventory item's
	/// crafting loot, and the crafting loot of each item a workshop location offers. Ids not found
	/// are skipped and duplicates are kept.
	/// </summary>
	public static string[] GetLootTableIdsForProtoIds(params string[] ids)
	{
		List<string> recipeNames = new List<string>();

		for (int i = 0; i < ids.Length; i++)
		{
			string id = ids[i];
			ProtoData data = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(id);
			if (data is ProtoMill)
			{
				ProtoMill mill = data as ProtoMill;
				for (int j = 0; j < mill.recipeList.Length; j++)
				{
					recipeNames.Add(mill.recipeList[j].lootTableId);
				}
			}
			else if (data is ProtoCrop)
			{
				recipeNames.Add((data as ProtoCrop).lootTableId);
			}
			else if (data is ProtoInventoryItem)
			{
				recipeNames.Add((data as ProtoInventoryItem).craftingLoot);
			}
			else if (data is ProtoWorkshop)
			{
				var items = ItemManager.Instance.GetItemsByLocationOrLocationGroup(data.id);
				foreach(var name in items)
				{
					ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(name);;	
					// Location entries that are not inventory items are logged and skipped.
					if (item == null)
					{
						SVDebugLog.SplunkLog("DataHelpers.GetLootTableIdsForProtoIds id="+id+" recipeName="+name+" NOT AN ITEM",String.Empty,String.Empty,false);
					}
					else
					{
						recipeNames.Add(item.craftingLoot);
					}
					
				}	
			}
		}

		return recipeNames.ToArray();
	}

	/// <summary>
	/// Only auto-start mills contribute, one fully grown harvest table each; crops, workshops and
	/// other mills add nothing.
	/// </summary>
	public static string[] GetFullyGrownLootTableIdsForProtoIds(params string[] ids)
	{
		List<string> recipeNames = new List<string>();

		for (int i = 0; i < ids.Length; i++)
		{
			string id = ids[i];
			ProtoData data = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(id);
			if (data is ProtoMill)
			{
				ProtoMill mill = (ProtoMill)data;
				if (MillStage.IsAutoStartMill(mill))
				{
					recipeNames.Add(mill.GetFullyGrownHarvestedLootTableId());
				}
			}
		}

		return recipeNames.ToArray();
	}

	/// <summary>
	/// Mill loot items are added once, checked against the whole list so far, while crop loot items
	/// and a workshop's item ids are appended without that check.
	/// </summary>
	public static string[] GetLootItemIdsForProtoIds(params string[] ids)
	{
		List<string> recipeNames = new List<string>();

		for (int i = 0; i < ids.Length; i++)
		{
			string id = ids[i];
			ProtoData data = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(id);
			if (data is ProtoMill)
			{
				ProtoMill mill = data as ProtoMill;
				foreach(ProtoMillRecipe recipe in mill.recipeList)
				{
					if (!recipeNames.Contains(recipe.lootItem))
					{
						recipeNames.Add(recipe.lootItem);
					}
				}
			}
			else if (data is ProtoCrop)
			{
				recipeNames.Add((data as ProtoCrop).lootItem);
			}
			else if (data is ProtoWorkshop)
			{
				recipeNames.AddRange(ItemManager.Instance.GetItemsByLocationOrLocationGroup(data.id));
			}

		}

		return recipeNames.ToArray();
	}

	/// <summary>
	/// Returns null rather than an empty array, so that the caller's null check turns "no
	/// sources" into a failed replacement.
	/// </summary>
	public static string[] GetSourcesForProtoIds(params string[] ids)
	{
		List<string> sourceIds = new List<string>();
		for (int i = 0; i < ids.Length; i++)
		{
			string id = ids[i];
			ProtoData data = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(id);
			// Only inventory items contribute; items with no locations are passed over.
			if (data is ProtoInventoryItem)
			{
				List<string> sources = (data as ProtoInventoryItem).locations();
				if (sources == null || sources.Count == 0)
					continue;
				sourceIds.AddRange(sources);
			}
		}

		if (sourceIds.Count > 0)
			return sourceIds.ToArray();

		return null;
	}
}
