/*
 * Shows the reward tiers, stage timing and bonus quest state of a leaderboard event. Initialize
 * runs the base context setup, requires a single LeaderboardEventV2Manager.EventContext, and
 * caches the current stage. SubscribeToEvents and UnsubscribeFromEvents attach to that stage's
 * world-leaderboard initialization, which re-notifies the tier, rank and points properties. The
 * stage date arrays are read from the event's stage list through SVProtoDatabase, while the
 * bonus-quest getters read the context's current bonus quest task.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Zdk;

public class LeaderboardEventV2_RewardTabViewModel : EventV2_ContextViewModel
{
	private LeaderboardEventV2Manager.EventContext																	_leaderboardEventContext			= null;
	private LeaderboardStage																						_currentStage						= null;
	
	public LeaderboardEventV2_RewardTabViewModel():base()
	{
		//do nothing
	}
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		// On a wrong model an error is logged and _currentStage stays null, so the stage getters
		// return defaults and the event subscriptions do nothing.
		if(models.Length != 1 || !(models[0] is LeaderboardEventV2Manager.EventContext))
		{
			LogError("Expecting " + 1 + " arguments: [IEventTypeV2Context]");
			return;
		}
				
		// The cast reads the inherited _eventContext rather than models[0], so it depends on
		// base.Initialize having stored that same context.
		_leaderboardEventContext = _eventContext as LeaderboardEventV2Manager.EventContext;
		if (_leaderboardEventContext == null) 
		{
			LogError("Initialize: Cannot get event context for event");
			return;
		}

		// Cached once; the subscribe and unsubscribe methods act only on this stage and do nothing
		// while it is null.
		_currentStage = _leaderboardEventContext.CurrentStageData;
	}
	
	public override void SubscribeToEvents()
	{
		if (_currentStage != null)
			_currentStage.OnWorldLeaderboardInitialized += OnWorldLeaderboardInitialized;
	}
	
	public override void UnsubscribeFromEvents()
	{
		if (_currentStage != null)
			_currentStage.OnWorldLeaderboardInitialized -= OnWorldLeaderboardInitialized;
	}
	
	void OnWorldLeaderboardInitialized()
	{
		NotifyPropertyChanged("currentTierIndex");
		NotifyPropertyChanged("isFirstRank");
		NotifyPropertyChanged("PointsToNextRewardTier");
	}
	
	public ProtoLeaderboardRewardTier[] rewardTiers
	{
		get 
		{
			if (_currentStage == null)
				return null;
			
			return _currentStage.rewards;
		}
	}

	public LeaderboardStage currentStageObject
	{
		get 
		{
			return _currentStage;
		}
	}

	public int LeaderboardStage
	{
		get 
		{
			if (_leaderboardEventContext == null)
				return 0;
			else
				return _leaderboardEventContext.StageIndex + 1;
		}
	}

	public long[] getStageStartDates
	{
		get
		{
			List<long> stagesDates = new List<long>();
			
			// Adds one entry per configured stage, in stage order: the start time of the
			// leaderboard proto named by that stage, evaluated with EvaluateOrDefault.
			ProtoLeaderboardEventV2 leaderboardEvent = _eventContext.ProtoEventV2 as ProtoLeaderboardEventV2;
			ProtoLeaderboardStage[] stages = leaderboardEvent.leaderboardStages;
			for (int i = 0; i < stages.Length; i++) 
			{
				ProtoLeaderboard stage = SVProtoDatabase.GetDataByTypeAndId<ProtoLeaderboard>(stages[i].leaderboardId);
				stagesDates.Add(stage.startTime.EvaluateOrDefault());
			}
			
			return stagesDates.ToArray();
		}
	}
	
	public long[] getStageEndDates
	{
		get
		{
			List<long> stagesDates = new List<long>();
			
			// Uses the same loop as getStageStartDates but reads endTime, so both arrays share
			// indices.
			ProtoLeaderboardEventV2 leaderboardEvent = _eventContext.ProtoEventV2 as ProtoLeaderboardEventV2;
			ProtoLeaderboardStage[] stages = leaderboardEvent.leaderboardStages;
			for (int i = 0; i < stages.Length; i++) 
			{
				ProtoLeaderboard stage = SVProtoDatabase.GetDataByTypeAndId<ProtoLeaderboard>(stages[i].leaderboardId);
				stagesDates.Add(stage.endTime.EvaluateOrDefault());
			}
			
			return stagesDates.ToArray();
		}
	}

	public long PointsToNextRewardTier
	{
		get
		{
			if (_currentStage == null)
				return 0;

			// A zero distance to the next tier falls back to the points needed for first place;
			// for example, pointsToNextTier 0 and pointsToFirst 340 return 340.
			int pointsToNextRewardTier = _currentStage.pointsToNextTier; 
			if (pointsToNextRewardTier == 0)
				return _currentStage.pointsToFirst;
			else
				return pointsToNextRewardTier;
		}
	}
	
	
	public string getNextRewardTier
	{
		get
		{
			if (_currentStage == null || _currentStage.nextRewardTier == null)
				return string.Empty;
			
			return _currentStage.nextRewardTier.GetItemName();
		}
	}

	
	public int currentTierIndex
	{
		get
		{
			// With no stage or tier this returns 1000. Otherwise it returns the tier's position in
			// protoData.rewardTiers, which Array.IndexOf makes -1 if the tier is not in that
			// array.
			if (_currentStage == null || _currentStage.currentRewardTier == null)
				return 1000;
			
			return Array.IndexOf(_currentStage.protoData.rewardTiers, _currentStage.currentRewardTier);
		}
	}	
	
	public int getBonusQuestTotal
	{
		get
		{
			if (_leaderboardEventContext == null)
				return 0;
			
			ProtoQuestTask questTask = _leaderboardEventContext.CurrentBonusQuestTask;
			if (questTask == null)
				return 0;
			
			return questTask.getAmount();
		}
	}
	
	public float BonusQuestProgress
	{
		get
		{
			if (_leaderboardEventContext == null)
				return 0f;
			
			ProtoQuestTask questTask = _leaderboardEventContext.CurrentBonusQuestTask;
			if (questTask == null)
				return 0f;
			
			// Progress is runtimeProgress / getAmount(), clamped to [0, 1]; for example, 45 of 60
			// gives 0.75.
			return Mathf.Max(0.0f, Mathf.Min(1.0f, (float)questTask.runtimeProgress/(float)questTask.getAmount()));
		}
	}
	
	public bool isBonusQuestCompleted
	{
		get
		{
			if (_leaderboardEventContext == null)
				return false;

			return _leaderboardEventContext.IsBonusQuestComplete;
		}
	}
	
	public string getOwnAvatarURL
	{
		get
		{
			return WellezoMiSocial.PictureURL;
		}
	}
	
	public bool isFirstRank
	{
		get
		{
			if (_currentStage == null)
				return false;
			
			// A rank of zero or below counts as first rank.
			return (_currentStage.rank <= 0);
		}
	}
	
	public bool isCoolDownStage
	{
		get 
		{
			EventTypeV2Manager		mngr	= _eventContext.manager;
			if(mngr == null)
				return false;
			
			// This is true only while the event manager's state is a
			// LeaderboardEventV2CoolDownState.
			if (mngr.GetState() is LeaderboardEventV2CoolDownState)
				return true;
			
			return false; 
		}
	}
	
	[Observe(ObserveFrequency.Second)]
	public long getSecondsLeftTillNextStageStarts
	{
		get
		{
			if (_leaderboardEventContext != null)
				return _leaderboardEventContext.GetNextStageStartTime();
			else
				return 0;
		}
	}

	public void OnBonusQuestCollectButtonClicked()
	{
		// Closes the nearest SVDialog found among this object's parents.
		SVUIManager.Instance.CloseDialog(NGUITools.FindInParents<SVDialog>(gameObject).gameObject);
	}
}
