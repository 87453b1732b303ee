/*
 * Extension methods on ProtoInventoryItem that answer unlock, price, source and creatability
 * questions from the level manager, the proto database, world entities and land expansions.
 * CanCreate passes if any of four checks passes. CanCreateRecursive applies it to the item and to
 * each ingredient looked up from purchaseCosts. IsIngredientFor walks the same cost graph.
 */
using System.Collections.Generic;
using UnityEngine;

public static class InventoryExtensions
{
	public const string GLOBAL_ITEM_MULTIPLIER_SETTING = "GlobalItemValueMultiplier";

	public static bool locked(this ProtoInventoryItem i, bool checkCraftingLevelOverride = false)
	{
		SVLevelManager instance = SVLevelManager.Instance;
		// With no level manager, every item counts as locked.
		if (instance == null)
		{
			return true;
		}
		int levelReq = (!checkCraftingLevelOverride) ? i.levelUnlock : i.CraftingLevelUnlock();
		// Locked only when the requirement is strictly above the level, so levelUnlock 5 is open
		// at level 5.
		return levelReq > instance.Level;
	}

	public static int value(this ProtoInventoryItem i)
	{
		float multiplier = (float)SVProtoDatabase.GetSetting("GlobalItemValueMultiplier");
		// A zero or negative multiplier is treated as 1; offerPrice 15 with multiplier 1.5 gives
		// 22.5, which RoundToInt turns into 22.
		multiplier = ((!(multiplier <= 0f)) ? multiplier : 1f);
		return Mathf.RoundToInt(i.offerPrice * multiplier);
	}

	public static bool expressionLocked(this ProtoInventoryItem i)
	{
		// Locked only when the expression yields false; true is the default passed.
		return !i.customUnlockExpression.EvaluateOrDefault(true);
	}

	public static float timeMinutes(this ProtoInventoryItem i)
	{
		// The float cast keeps fractions, so 90 seconds gives 1.5.
		return (float)i.creationTimeSeconds / 60f;
	}

	public static List<string> locations(this ProtoInventoryItem item)
	{
		// Non-empty names are kept in field order: the sources, then the expansions, then the
		// mill; duplicates are not removed.
		List<string> list = new List<string>(0);
		if (item.source1 != null && item.source1.Length > 0)
		{
			list.Add(item.source1);
		}
		if (item.source2 != null && item.source2.Length > 0)
		{
			list.Add(item.source2);
		}
		if (item.source3 != null && item.source3.Length > 0)
		{
			list.Add(item.source3);
		}
		if (item.expansion1 != null && item.expansion1.Length > 0)
		{
			list.Add(item.expansion1);
		}
		if (item.expansion2 != null && item.expansion2.Length > 0)
		{
			list.Add(item.expansion2);
		}
		if (item.millSource != null && item.millSource.Length > 0)
		{
			list.Add(item.millSource);
		}
		return list;
	}

	public static bool IsIngredientFor(this ProtoInventoryItem item, ProtoInventoryItem otherItem)
	{
		if (otherItem != null && otherItem.purchaseCosts != null)
		{
			foreach (KeyValuePair<string, int> purchaseCost in otherItem.purchaseCosts)
			{
				if (purchaseCost.Key == item.id)
				{
					return true;
				}
				ProtoInventoryItem ingredient = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(purchaseCost.Key);
				// A depth-first search, and skipping otherItem itself stops a crop's self-cost
				// from recursing at once.
				if (ingredient != null && ingredient.id != otherItem.id && item.IsIngredientFor(ingredient))
				{
					return true;
				}
			}
		}
		return false;
	}

	public static bool CanCraft(this ProtoInventoryItem item)
	{
		List<string> groupNames = item.locations();
		foreach (string groupName in groupNames)
		{
			HashSet<GameObject> entities = SVEntitiesManager.GetWorldEntitiesByGroupName(groupName);
			if (entities.Count > 0)
			{
				foreach (GameObject entity in entities)
				{
					MultiStageBuilding building = entity.GetComponent<MultiStageBuilding>();
					// An entity without a MultiStageBuilding counts at once; a building counts
					// only when complete and its expansion is unlocked.
					if (building == null || (building.Complete && !building.ExpansionLocked))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public static bool CanProduce(this ProtoInventoryItem item)
	{
		// Any entity in the mill group is enough; its state is not checked.
		HashSet<GameObject> millGameObject = SVEntitiesManager.GetWorldEntitiesByGroupName(item.millSource);
		if (millGameObject.Count == 0)
		{
			return false;
		}
		return true;
	}

	public static bool HasExpansion(this ProtoInventoryItem item)
	{
		List<string> list = item.locations();
		// Every location name is tried as an expansion id, not only the expansion fields.
		foreach (string expansionId in list)
		{
			if (LandExpansionManager.Instance.IsPurchased(expansionId))
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsCrop(this ProtoInventoryItem item)
	{
		if (item.purchaseCosts != null)
		{
			foreach (KeyValuePair<string, int> purchaseCost in item.purchaseCosts)
			{
				if (item.id == purchaseCost.Key)
				{
					return true;
				}
			}
		}
		return false;
	}

	public static bool CanCreate(this ProtoInventoryItem item)
	{
		if (item.CanCraft() || item.CanProduce() || item.HasExpansion() || item.IsCrop())
		{
			return true;
		}
		return false;
	}

	public static bool CanCreateRecursive(this ProtoInventoryItem item)
	{
		if (!item.CanCreate())
		{
			return false;
		}
		if (item.purchaseCosts != null)
		{
			foreach (KeyValuePair<string, int> purchaseCost in item.purchaseCosts)
			{
				// Self-costs are skipped so crops don't recurse into themselves; ingredients
				// absent from the database are ignored.
				if (item.id != purchaseCost.Key)
				{
					ProtoInventoryItem ingredient = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(purchaseCost.Key);
					if (ingredient != null && !ingredient.CanCreateRecursive())
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	public static int CraftingLevelUnlock(this ProtoInventoryItem item)
	{
		// An override of zero or less means none: levelUnlock 4 with override 0 gives 4, and
		// override 7 gives 7.
		return (item.craftingLevelUnlockOverride <= 0) ? item.levelUnlock : item.craftingLevelUnlockOverride;
	}
}
