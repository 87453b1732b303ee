/*
 * Tracks one event's bonus quests. The constructor resolves each bonus entry to its ProtoQuest in
 * an index-aligned array and subscribes to quest notifications. When a notification names one of
 * these quests, CheckAndCompleteBonusQuests completes every active quest whose tasks are done,
 * optionally shows the reward dialog, and rolls its loot table. Dispose must be called to drop the
 * subscription, and the reset methods hand quests back to the quest manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventV2BonusQuestManager : IDisposable
{
	#region public properties
	
	public ProtoEventV2BonusQuest[] BonusQuests { get { return _bonusQuests; } }
	public ProtoQuest[] BonusProtoQuests { get { return _bonusProtoQuests; } }
	public bool HasBonusQuests { get; private set; }
	public ProtoQuest CurrentBonusQuest
	{
		get
		{
			ProtoQuest activeQuest = null;
			if (_bonusProtoQuests != null && _bonusProtoQuests.Length > 0)
			{
				// The first entry's type sets the mode for the whole list. Cycled returns the last
				// ProtoQuest; otherwise the first non-null Active one is returned, or null.
				if (_bonusQuests[0].questType == ProtoEventV2BonusQuestType.Cycled)
				{
					activeQuest = _bonusProtoQuests[_bonusProtoQuests.Length - 1];
				}
				else
				{
					for (int i = 0; i < _bonusProtoQuests.Length; i++)
					{
						if (_bonusProtoQuests[i] != null && _bonusProtoQuests[i].runtimeState == ProtoQuestState.Active)
						{
							activeQuest = _bonusProtoQuests[i];
							break;
						}
					}
				}
			} 
			return activeQuest;

		}
	}
	#endregion

	#region private members

	private const string DOOBER_MARKER_PREFIX = "Doober_BonusQuest_";

	private IEventTypeV2Context _context;
	
	#endregion
	
	#region protected members
	
	protected ProtoEventV2BonusQuest[] _bonusQuests;
	protected ProtoQuest[] _bonusProtoQuests;
	#endregion

	#region constructors

	public EventV2BonusQuestManager(IEventTypeV2Context context, ProtoEventV2BonusQuest[] bonusQuests)
	{
		_context = context;

		// With no quests or no quest manager, empty arrays are used and nothing subscribes;
		// Dispose's unsubscribe then removes nothing.
		if (bonusQuests == null || bonusQuests.Length == 0 || SVQuestManager.Instance == null)
		{
			_bonusQuests = new ProtoEventV2BonusQuest[0];
			_bonusProtoQuests = new ProtoQuest[0];
			HasBonusQuests = false;
			return;
		}

		_bonusQuests = bonusQuests;
		_bonusProtoQuests = new ProtoQuest[bonusQuests.Length];

		for (int i = 0; i < bonusQuests.Length; i++)
		{
			// The lookup result is stored as is, so entries can be null. CurrentBonusQuest and
			// ResetBonusQuest skip null entries.
			_bonusProtoQuests[i] = SVProtoDatabase.GetDataByTypeAndId<ProtoQuest>(bonusQuests[i].questId);
		}

		SVEngineNotifications.QuestEvent += HandleQuestEvent;
	}

	#endregion

	#region monobehavior methods

	public void Dispose()
	{
		SVEngineNotifications.QuestEvent -= HandleQuestEvent;
	}
	#endregion

	#region public methods

	private void HandleQuestEvent(string questId, SVQuestEventType eventType)
	{
		if (_context != null && EventTypeV2Manager.IsValidQuest(_context, questId))
		{
			// Passing false means notification-driven completions never spray rewards to the
			// doober markers, and Cycled quests are skipped.
			CheckAndCompleteBonusQuests(false);
		}
	}

	public bool CheckAndCompleteBonusQuests(bool spawnFromDooberMarkers, bool manuallyTriggered = false)
	{
		bool bonusQuestSatisfied = false;

		if (_bonusQuests != null && SVQuestManager.Instance != null)
		{
			for (int i = 0; i < _bonusQuests.Length; i++)
			{
				ProtoEventV2BonusQuest bonusQuest = _bonusQuests[i];
				// Marker names are one-based: index 0 maps to "Doober_BonusQuest_1".
				string dooberMarker = spawnFromDooberMarkers ? DOOBER_MARKER_PREFIX + (i + 1) : null;

				// The call comes before the || so every quest is still checked after one succeeds.
				// Short-circuiting would skip the later ones.
				bonusQuestSatisfied = CheckAndCompleteBonusQuest(bonusQuest, bonusQuest.autoGrantReward, dooberMarker, manuallyTriggered) || bonusQuestSatisfied;
			}
		}

		return bonusQuestSatisfied;
	}

	private bool CheckAndCompleteBonusQuest(ProtoEventV2BonusQuest bonusQuest, bool autoGrantRewards, string dooberMarker = null, bool manuallyTriggered = false)
	{
		bool useDoobers = !string.IsNullOrEmpty(dooberMarker);
		ProtoQuest quest = SVQuestManager.Instance.GetQuest(bonusQuest.questId);
		// Cycled quests complete only when manuallyTriggered is true.
		if (bonusQuest.questType == ProtoEventV2BonusQuestType.Cycled && !manuallyTriggered)
			return false;
		if (quest != null && quest.runtimeState == ProtoQuestState.Active && quest.AreTasksComplete())
		{
			if (autoGrantRewards || manuallyTriggered)
			{
				//show the bonus reward screen
				SVUIManager.Instance.CloseAllDialogs();
				SVDialog dialog = SVAssetManager.Load<SVDialog>(_context.ProtoEventV2.BonusRewardDialog);
				SVUIManager.Instance.QueueOrOpenDialog(dialog);
			}
			// The loot table is rolled in every completion, but rolled items are granted here only
			// when rewards are not auto-granted. Market items go to GrantedMarketItems, inventory
			// items are sprayed, and other types are ignored.
			SVQuestManager.Instance.CompleteQuest(quest, autoGrantRewards);

			LootArgs lootArgs = new LootArgs(bonusQuest.lootTableId);

			Dictionary<string, int> rolls = LootTableManager.Instance.RollDoobers(lootArgs);

			if (!autoGrantRewards)
			{
				foreach (var kvp in rolls)
				{
					ProtoData protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(kvp.Key);

					// check if a market item
					if (protoData is IProtoMarketItem)
					{
						InventoryHelper.GrantedMarketItems.Add(kvp.Key, kvp.Value, "Event_Phase_Reward", false, "bonus quest- " + bonusQuest.questId);
					}
					// doober item
					else if (protoData is ProtoInventoryItem)
					{
						if (useDoobers)
						{
							SVUIManager.Instance.SprayUIDoobersForResource(kvp.Key, kvp.Value, 1, dooberMarker, 0, false, 0, new Color());
						}
						else
						{
							// Viewport (0.5, 0.5) at depth 10 is the screen centre, 10 units in
							// front of the main camera.
							SVUIManager.Instance.SprayDoobersForResource(kvp.Key, kvp.Value, 1, Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10f)), 0, false, 0, false, false, null);
						}
					}
				}
			}
			return true;
		}
		return false;
	}

	public void ResetAllBonusQuests()
	{
		SVQuestManager questMgr = SVQuestManager.Instance;

		if(questMgr != null && _bonusProtoQuests != null && _bonusProtoQuests.Length > 0)
		{
			foreach(ProtoQuest bonusQuest in _bonusProtoQuests)
			{
				questMgr.ResetQuest(bonusQuest, false);
			}
		}
	}

	public void ResetBonusQuest(ProtoQuest quest)
	{
		SVQuestManager questMgr = SVQuestManager.Instance;
		if(questMgr == null)
			return;

		foreach(var bonusQuest in _bonusProtoQuests)
		{
			// The passed quest is reset once for each bonus entry whose id matches it. With no
			// match, nothing happens.
			if(bonusQuest != null && bonusQuest.id == quest.id)
			{
				questMgr.ResetQuest(quest, false);
			}
		}
	}
	#endregion
}
