using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Joins the game's doings to the quests' tasks. When SVQuestManager raises QuestHooks (at its
/// Start), the history of each task type is registered and the game's events are heard: each one
/// adds progress to the listening tasks of its type whose subtype and param it matches.
///   ResourceChanged: an item of an inventory changed (subtype the inventory, the currency
///     inventory when empty; param the item); the change counts, so a goal below zero counts
///     spending. Its history is the amount held.
///   BuildingConstructionComplete: a building of the param's record or group was built; its
///     history is how many stand on the farm.
///   LandExpansion: the param's expansion (any when empty) was bought; its history is whether it
///     is (how many are) the player's.
///   JoinAlliance: the player joined a club; its history is whether the player is in one.
/// A completed quest's rewards (SVQuestManager.RewardGrant) go into the player's inventory.
/// </summary>
public class SVQuestHooks : MonoBehaviour
{
	private void Awake()
	{
		SVEngineNotifications.QuestHooks += OnQuestHooks;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.QuestHooks -= OnQuestHooks;
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		SVGameNotifications.BuildingConstructionComplete -= OnBuildingConstructionComplete;
		SVGameNotifications.LandExpansion -= OnLandExpansion;
		AllianceManager.AllianceJoin -= OnAllianceJoin;
		SVQuestManager.RewardGrant -= GrantRewards;
	}

	private void OnQuestHooks()
	{
		SVQuestManager quests = SVQuestManager.Instance;
		quests.RegisterHistoryCallback(QuestTaskType.ResourceChanged, ResourceHistory);
		quests.RegisterHistoryCallback(QuestTaskType.BuildingConstructionComplete, BuildingHistory);
		quests.RegisterHistoryCallback(QuestTaskType.LandExpansion, LandExpansionHistory);
		quests.RegisterHistoryCallback(QuestTaskType.JoinAlliance, (subtype, resource) => AllianceManager.CurrentAlliance != null ? 1 : 0);
		SVEngineNotifications.ResourceChanged += OnResourceChanged;
		SVGameNotifications.BuildingConstructionComplete += OnBuildingConstructionComplete;
		SVGameNotifications.LandExpansion += OnLandExpansion;
		AllianceManager.AllianceJoin += OnAllianceJoin;
		SVQuestManager.RewardGrant -= GrantRewards;
		SVQuestManager.RewardGrant += GrantRewards;
	}

	private static int ResourceHistory(string inventoryName, string itemId)
	{
		SVInventory inventory = SVPlayer.Instance.GetInventory(string.IsNullOrEmpty(inventoryName) ? "currency" : inventoryName);
		return inventory == null ? 0 : inventory.GetCount(itemId);
	}

	private static int BuildingHistory(string subtype, string buildingId)
	{
		return Mathf.Max(SVEntitiesManager.GetWorldEntitiesByProtoId(buildingId).Count, SVEntitiesManager.GetWorldEntitiesByGroupName(buildingId).Count);
	}

	private static int LandExpansionHistory(string subtype, string expansionId)
	{
		LandExpansionManager expansions = LandExpansionManager.Instance;
		if (expansions == null)
		{
			return 0;
		}
		if (string.IsNullOrEmpty(expansionId))
		{
			return expansions.PurchasedExpansionCount();
		}
		return expansions.IsPurchased(expansionId) ? 1 : 0;
	}

	/// <summary>
	/// Adds amount to every listening task of the type whose subtype (defaultSubtype when it names
	/// none; any when that is null too) and param (any when empty) match.
	/// </summary>
	private static void Progress(QuestTaskType type, string subtype, string param, int amount, string defaultSubtype = null)
	{
		SVQuestManager quests = SVQuestManager.Instance;
		if (quests == null || amount == 0)
		{
			return;
		}
		foreach (ProtoQuestTask task in new List<ProtoQuestTask>(quests.GetTasksByNotificationType(type)))
		{
			string wanted = string.IsNullOrEmpty(task.subtype) ? defaultSubtype : task.subtype;
			if ((wanted == null || wanted == subtype) && (string.IsNullOrEmpty(task.param) || task.param == param))
			{
				quests.AddProgress(task, amount);
			}
		}
	}

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud)
	{
		Progress(QuestTaskType.ResourceChanged, inventoryName, itemName, delta, "currency");
	}

	private void OnBuildingConstructionComplete(string itemId)
	{
		IProtoMarketItem item = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemId);
		Progress(QuestTaskType.BuildingConstructionComplete, null, itemId, 1);
		if (item != null && !string.IsNullOrEmpty(item.groupName) && item.groupName != itemId)
		{
			Progress(QuestTaskType.BuildingConstructionComplete, null, item.groupName, 1);
		}
	}

	private void OnLandExpansion(string expansionId, string eventId)
	{
		Progress(QuestTaskType.LandExpansion, null, expansionId, 1);
	}

	private void OnAllianceJoin(string allianceId, bool isOwner)
	{
		Progress(QuestTaskType.JoinAlliance, null, allianceId, 1);
	}

	/// <summary>
	/// Gives the player a completed quest's rewards: items and currencies into the currency
	/// inventory (past the storage limit when the reward says so), market items (buildings ...)
	/// into the granted items to be placed, and the rolls of reward loot tables.
	/// </summary>
	private static void GrantRewards(ProtoQuest quest, ProtoQuestReward[] rewards)
	{
		List<KeyValuePair<string, int>> granted = new List<KeyValuePair<string, int>>();
		foreach (ProtoQuestReward reward in rewards)
		{
			if (!string.IsNullOrEmpty(reward.lootTable) && LootTableManager.Instance != null)
			{
				foreach (BaseReward rolled in LootTableManager.Instance.RollRewards(reward.lootTable))
				{
					ItemReward item = rolled as ItemReward;
					if (item != null)
					{
						item.GrantSilently(reward.ignoreStorageLimit);
						granted.Add(new KeyValuePair<string, int>(item.ItemId, item.Quantity));
					}
				}
			}
			if (string.IsNullOrEmpty(reward.item) || reward.amount == 0)
			{
				continue;
			}
			if (SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(reward.item) == null && SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(reward.item) != null)
			{
				InventoryHelper.GrantedMarketItems.Add(reward.item, reward.amount, "QuestReward:" + quest.id);
			}
			else
			{
				InventoryHelper.Currency.Add(reward.item, reward.amount, "QuestReward:" + quest.id, reward.ignoreStorageLimit);
			}
			granted.Add(new KeyValuePair<string, int>(reward.item, reward.amount));
		}
		quest.lastGrantedRewards = granted;
	}
}
