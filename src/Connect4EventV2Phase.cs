/*
 * Wraps one phase's proto data and reads its state and progress from the quest named by
 * phaseQuestId, looked up again on every read of quest, so state, totalRequirement and
 * totalProgress follow that quest's live runtime values. Its rewards are totalled per item once,
 * at construction, from the phase's loot table.
 */
using System.Collections.Generic;

/// <summary>
/// One reward phase of a Connect 4 event: a quest whose tasks make its requirement, and the
/// rewards of its loot table for finishing it.
/// </summary>
public class Connect4EventV2Phase
{
	private readonly ProtoConnect4EventV2Phase _data;

	public Connect4EventV2Phase(ProtoConnect4EventV2Phase data)
	{
		_data = data;
		rewards = new Dictionary<string, int>();
		if (!string.IsNullOrEmpty(data.rewardsLootTableId))
		{
			// Rewards are only peeked here, not granted, and entries for the same item are summed:
			// entries of 5 and 3 for one item give rewards[id] = 8.
			foreach (BaseReward reward in LootTableManager.Instance.PeekRewards(data.rewardsLootTableId))
			{
				// TryGetValue leaves amount at 0 for an item not seen yet, so the first entry
				// stores just its own quantity.
				int amount;
				rewards.TryGetValue(reward.ItemId, out amount);
				rewards[reward.ItemId] = amount + reward.Quantity;
			}
		}
	}

	public string phaseQuestId
	{
		get { return _data.phaseQuestId; }
	}

	public ProtoQuest quest
	{
		get { return SVQuestManager.Instance.GetQuest(_data.phaseQuestId); }
	}

	public Dictionary<string, int> rewards { get; private set; }

	private ProtoInventoryItem FirstRewardItem
	{
		get
		{
			// Returns the item of the first key the dictionary enumerates, or null when there are
			// no rewards; rewardIcon, rewardName and rewardPrefab then give empty strings.
			foreach (string id in rewards.Keys)
			{
				return SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(id);
			}
			return null;
		}
	}

	public string rewardIcon
	{
		get { return FirstRewardItem != null ? FirstRewardItem.icon : string.Empty; }
	}

	public string rewardName
	{
		get { return FirstRewardItem != null ? FirstRewardItem.GetItemName() : string.Empty; }
	}

	public string rewardPrefab
	{
		get { return FirstRewardItem != null ? FirstRewardItem.iconPrefab : string.Empty; }
	}

	public int totalRequirement
	{
		get
		{
			int total = 0;
			ProtoQuest q = quest;
			if (q != null && q.tasks != null)
			{
				foreach (ProtoQuestTask task in q.tasks)
				{
					total += task.amount;
				}
			}
			return total;
		}
	}

	public int totalProgress
	{
		get
		{
			int total = 0;
			ProtoQuest q = quest;
			if (q != null && q.tasks != null)
			{
				foreach (ProtoQuestTask task in q.tasks)
				{
					// Each task counts at most its own amount, so extra progress on one task
					// cannot make up for another: amounts 10 and 5 with progress 12 and 2 give 10
					// + 2 = 12 of 15.
					total += System.Math.Min(task.runtimeProgress, task.amount);
				}
			}
			return total;
		}
	}

	public PhaseStates state
	{
		get
		{
			ProtoQuest q = quest;
			if (q != null && q.runtimeState == ProtoQuestState.Complete)
			{
				return PhaseStates.Complete;
			}
			// A quest that cannot be found reads as Unlocked, the same as one that has not
			// started.
			return q != null && q.runtimeState == ProtoQuestState.Active ? PhaseStates.InProgress : PhaseStates.Unlocked;
		}
	}

	public bool isPhaseInProgress
	{
		get { return state == PhaseStates.InProgress; }
	}
}
