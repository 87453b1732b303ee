/*
 * Shows the progress and rewards of an event's bonus quest chain. Initialize accepts exactly one
 * IEventTypeV2Context, copies the quest arrays from its BonusQuestManager, and subscribes to quest
 * events, which OnDestroy removes. Quest events for this event's quests re-notify the reward and
 * progress properties. CollectBonusRewards asks the manager to complete finished quests and
 * re-notifies the reward properties when the manager reports a change. Each per-quest array keeps
 * the order of the array it is built from.
 */
using System.Linq;
using UnityEngine;

[Unbindable]
public class EventV2_BonusQuestViewModel : ViewModelBase
{
	private const int							REQUIRED_ARGUMENT_COUNT						= 1;
	
	private ProtoQuest[]						_bonusProtoQuests							= null;
	private ProtoEventV2BonusQuest[]			_bonusQuests								= null;
	
	private IEventTypeV2Context					_eventContext								= null;
	
	public EventV2_BonusQuestViewModel()
		: base()
	{
		//do nothing
	}
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		// Any other model count or type leaves the context null and skips the subscription, so the
		// getters return their defaults.
		if(models.Length != 1 || !(models[0] is IEventTypeV2Context))
			return;

		_eventContext			= models[0] as IEventTypeV2Context;

		if (_eventContext != null && _eventContext.BonusQuestManager != null)
		{
			// These arrays are read once here; the getters use these references rather than asking
			// the manager again.
			_bonusProtoQuests					= _eventContext.BonusQuestManager.BonusProtoQuests;
			_bonusQuests						= _eventContext.BonusQuestManager.BonusQuests;
		}

		SVEngineNotifications.QuestEvent		+= OnQuestEvent;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.QuestEvent		-= OnQuestEvent;
	}

	private void OnQuestEvent(string questId, SVQuestEventType questEventType)
	{
		// Quest events for unrelated quests are ignored, so bindings refresh only for this event's
		// quests.
		if (EventTypeV2Manager.IsValidQuest(_eventContext, questId))
		{
			NotifyPropertyChanged("hasCollectableBonusRewards");
			NotifyPropertyChanged("hasCollectableBonusRewardsArray");
			NotifyPropertyChanged("getBonusRewardIcons");
			NotifyPropertyChanged("getBonusQuestProgress");
			NotifyPropertyChanged("getVisibleBonusRewards");
		}
	}
	
	/// <summary>
	/// Always returns the progress of the active bonus quest
	/// </summary>
	public float getBonusQuestProgress
	{
		get 
		{
			if (_eventContext != null)
			{
				// Progress uses only the first task: runtimeProgress / amount, clamped to [0, 1].
				// For example, 30 of 120 gives 0.25, and 150 of 120 gives 1.
				ProtoQuest	quest	= _eventContext.BonusQuestManager.CurrentBonusQuest;
				if (quest == null)
					return 0;
			
				ProtoQuestTask	task	= quest.tasks[0];
				return Mathf.Max(0.0f, Mathf.Min(1.0f, (float)task.runtimeProgress/(float)task.amount));
			}
			
			return 0;
		}
	}

	public float[] getRewardPositionOffset
	{
		get
		{
			if (_bonusProtoQuests != null && _bonusProtoQuests.Length > 0)
			{
				ProtoQuest lastBonusQuest = _bonusProtoQuests[_bonusProtoQuests.Length - 1];
				// Each quest's offset is the sum of its task amounts divided by the last quest's
				// sum. For example, totals 100, 250 and 500 give 0.2, 0.5 and 1.0.
				return _bonusProtoQuests.Select(bonusQuest => (float)bonusQuest.tasks.Sum(t => t.amount) / (float)lastBonusQuest.tasks.Sum(t => t.amount)).ToArray();
			}
			return null;
		}
	}
	
	public string[] getBonusRewardIcons
	{
		get
		{
			if (_bonusQuests != null && _bonusQuests.Length > 0)
			{
				// Quests without a loot table id get an empty icon, which keeps one entry per
				// bonus quest.
				return _bonusQuests.Select((bonusQuest) => 
				{
					string icon = string.Empty;
					if (bonusQuest != null && !string.IsNullOrEmpty(bonusQuest.lootTableId))
					{
						ProtoLootTable lt = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(bonusQuest.lootTableId);
						icon = lt.GetLootTableIcon();
					}
					return icon;
				}).ToArray();
			}
			return null;
		}
	}
	
	public bool[] getVisibleBonusRewards
	{
		get
		{
			if(_bonusProtoQuests != null && _bonusProtoQuests.Length > 0 )
			{
				// A reward is marked visible only while its quest is Active.
				return _bonusProtoQuests.Select(bonusQuest => bonusQuest.runtimeState == ProtoQuestState.Active).ToArray();
			}
			return null;
		}
	}
	
	public bool hasCollectableBonusRewards
	{
		get
		{
			if(_bonusProtoQuests != null && _bonusProtoQuests.Length > 0 )
			{
				foreach (ProtoQuest bonusQuest in _bonusProtoQuests)
				{
					// A reward is collectable when its quest is still Active and all its tasks are
					// complete; hasCollectableBonusRewardsArray applies the same test to each
					// quest.
					if (bonusQuest.runtimeState == ProtoQuestState.Active && bonusQuest.AreTasksComplete())
					{
						return true;
					}
				}
			}
			return false;
		}
	}
	
	public bool[] hasCollectableBonusRewardsArray
	{
		get
		{
			if( _bonusProtoQuests != null && _bonusProtoQuests.Length > 0 )
			{
				return _bonusProtoQuests.Select(bonusQuest => bonusQuest.runtimeState == ProtoQuestState.Active && bonusQuest.AreTasksComplete()).ToArray();
			}
			return null;
		}
	}
	
	public int getNumBonusQuests
	{
		get
		{
			if (_bonusProtoQuests != null)
				return _bonusProtoQuests.Length;
			
			return 0;
		}
	}
	
	public int getBonusQuestGoalPoints 
	{
		get
		{
			if (_eventContext != null)
			{
				ProtoQuest quest = _eventContext.BonusQuestManager.CurrentBonusQuest;
				if (quest != null)
				{
					// The goal and runtime points read the first task of the current bonus quest,
					// matching getBonusQuestProgress.
					return quest.tasks[0].amount;
				}
			}
			
			return 0;
		}	
	}
	
	public int getBonusQuestRuntimePoints 
	{
		get
		{
			if (_eventContext != null)
			{
				ProtoQuest quest = _eventContext.BonusQuestManager.CurrentBonusQuest;
				if (quest != null)
				{
					return quest.tasks[0].runtimeProgress;
				}
			}
			
			return 0;
		}	
	}
	
	
	public void CollectBonusRewards()
	{
		if (_eventContext != null)
		{
			EventV2BonusQuestManager mngr = _eventContext.BonusQuestManager;
			if (mngr != null)
			{
				// The notifications fire only when the manager returns true, meaning it reports
				// that something changed.
				if (mngr.CheckAndCompleteBonusQuests(true, true))
				{
					NotifyPropertyChanged("hasCollectableBonusRewards");
					NotifyPropertyChanged("hasCollectableBonusRewardsArray");
					NotifyPropertyChanged("getBonusRewardIcons");
					NotifyPropertyChanged("getVisibleBonusRewards");
				}
			}
		}
	}
}
