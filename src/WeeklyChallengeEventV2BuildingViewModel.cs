using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Wellezo.Core.Util;

using Legacy.Wellezo.Zdk.ZLocalization;

public class WeeklyChallengeEventV2BuildingViewModel : EventV2BuildingViewModel
{
	private WeeklyChallengeEventV2Manager.EventContext _wcContext; //cast for actual event manager to get the needed data
	private WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext _tournamentContext;
	/// <summary>
	/// -1 means no tier attained yet; tier 0 lights the first star.
	/// </summary>
	private int _tierAttained = -1;
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		_wcContext = _eventContext as WeeklyChallengeEventV2Manager.EventContext;
		
		if (_wcContext != null)
		{
			_tierAttained = _wcContext.getTierAttained();
			_tournamentContext = _wcContext.Tournament;
		}
	}

	public void Start()
	{
		SVEngineNotifications.QuestEvent += OnQuestEvent;

		//if state changes - get state change notification
		WeeklyChallengeEventV2Manager.OnResetState += onResetState;

		//if inventory changes - get inventory change notification to update stars
		SVEngineNotifications.ResourceChanged += OnResourceChanged;

		// need to know when to update "getEventStateName" property
		EventV2Manager.OnEventTransition += onStateChange;
		
		WCTournament_ReelViewModel.OnSpinComplete += WCTournament_ReelViewModel_OnSpinComplete;
		LeaderboardManager.OnLeaderboardLeagueChanged += HandleLeaderboardLeagueChanged;

		SVLevelManager.LevelUp += OnLevelUp;
	}
	/// <summary>
	/// Every subscription made in Start is removed here, so handlers never fire on a destroyed view
	/// model.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		SVEngineNotifications.QuestEvent -= OnQuestEvent;
		WeeklyChallengeEventV2Manager.OnResetState -= onResetState;
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		EventV2Manager.OnEventTransition -= onStateChange;
		WCTournament_ReelViewModel.OnSpinComplete -= WCTournament_ReelViewModel_OnSpinComplete;
		LeaderboardManager.OnLeaderboardLeagueChanged -= HandleLeaderboardLeagueChanged;
		SVLevelManager.LevelUp -= OnLevelUp;
	}

	public void onResetState(IEventTypeV2Context context)
	{
		//notify stars and points (could be dumb notifies but they are low amount)
		NotifyPropertyChanged("eventPointsChanged");
		NotifyPropertyChanged("activate1Star");
		NotifyPropertyChanged("activate2Star");
		NotifyPropertyChanged("activate3Star");
		NotifyPropertyChanged("SpawnFreeSpinPick");
		// Resyncs the cached tier after a reset, so the next point change compares against the
		// reset value.
		_tierAttained = _wcContext.getTierAttained();
	}
	
	//if event currency balance changes - update the stars accordingly
	void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (string.IsNullOrEmpty(itemName) || _wcContext == null || 
		    _wcContext.ProtoWeeklyChallengeEvent == null)
		{
			return;
		}

		// Only the event points currency can change the tier and stars. The free-spin check below
		// still runs for any item.
		if (itemName.Equals(_wcContext.ProtoWeeklyChallengeEvent.eventPointsItemId)) //check if points currency
		{
			int tier = _wcContext.getTierAttained();

			if (_tierAttained != tier)
			{
				// Rewards, stats and the toast fire only when the tier goes up. A drop, for
				// example after a reset, just updates the cache.
				if (tier >= 0 && tier > _tierAttained)
				{
					// create and add new tier earned data
					WeeklyChallengeEventV2Manager wcManager = _wcContext.manager as WeeklyChallengeEventV2Manager;
					if (wcManager != null)
					{
						wcManager.AddNewlyAttainedTier(tier);
					}
					NotifyPropertyChanged("IsRewardFTUEActive");

					if (StatManager.Instance != null)
					{
						StatManager.Instance.TrackCount("game_stats",
						                                "tier_completion",
						                                "tier_completed_" + tier, 1);
					}

					// The toast waits 3 seconds before it shows.
					StartCoroutine(ShowToaster(3));
				}
				// Caching the new tier keeps the same tier from being rewarded twice.
				_tierAttained = tier;
			}

			//notify stars and points (could be dumb notifies but they are low amount)
			NotifyPropertyChanged("eventPointsChanged");
			NotifyPropertyChanged("activate1Star");
			NotifyPropertyChanged("activate2Star");
			NotifyPropertyChanged("activate3Star");	
		}

		// Check for Free Spins
		if (_tournamentContext != null)
		{
			RewardReel[] reels = _tournamentContext.Reels;
			bool bFreeSpinAdded = false;

			if(reels != null)
			{
				for(int i=0; i<reels.Length; i++)
				{
					// Any reel that treats this item as a free spin is enough to ask the view to
					// respawn the free-spin pick.
					if(reels[i].IsItemFreeSpin(itemName))
					{
						bFreeSpinAdded = true;
					}
				}
				if(bFreeSpinAdded == true)
				{
					NotifyPropertyChanged("SpawnFreeSpinPick");
				}
			}
		}
	}

	private void HandleLeaderboardLeagueChanged()
	{
		// When the leaderboard league changes, notify the profile pips.
		NotifyPropertyChanged("getLeagueCategory");
	}


	public void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
		NotifyPropertyChanged("IsLeagueFTUEActive");
		NotifyPropertyChanged("IsRewardFTUEActive");
	}
	
	void OnQuestEvent(string questId, SVQuestEventType eventType)
	{
		// If the league intro quest completes outside of visit mode, refresh the FTUE properties
		if (!SVGameManager.VisitMode &&
			eventType == SVQuestEventType.COMPLETE &&
			questId == "FTUE_LeagueIntro_WeeklyChallenge_1")
		{
			NotifyPropertyChanged("IsLeagueFTUEActive");
			NotifyPropertyChanged("IsRewardFTUEActive");
		}
	}

	void WCTournament_ReelViewModel_OnSpinComplete()
	{
		NotifyPropertyChanged("SpawnFreeSpinPick");
	}
	
	private IEnumerator ShowToaster(float delay)
	{
		yield return new WaitForSeconds(delay);
		string rewardText = ZLoc.T2 ("Dialogs", "WeeklyChallenge_New_Reward_Toaster");
		ToasterHelper.ShowTwoIconToaster (rewardText, this.getChallengeIcon, this.getPointsIcon, string.Empty, string.Empty);
		SVEngineNotifications.RaiseSound("sndWeeklyChallengeNewRewardToaster", null);
	}




	/**
     * Tells ReelGame to spawn the Free Spin button
     * Goes throug all the reels, will return true if there is a free spin.
     **/
	private bool HasFreeSpin()
	{
		WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext tournament = _wcContext.Tournament;
		if (tournament != null)
		{
			if (tournament.IsActive == false)
			{
				return false;
			}
			
			RewardReel[] reels = tournament.Reels;
			if (reels != null && reels.Length > 0)
			{
				for(int i = 0; i < reels.Length; i++)
				{
					// A reel with a spin price of zero counts as a free spin too.
					if (reels[i].HasFreeSpin() || reels[i].GetSpinPurchasePrice() == 0)
					{
						return true;
					}
				}
			}
		}

		return false;
	}


	/**
     * Spawns the FreeSpinSpawn for the Free Spin button
     **/
	public bool SpawnFreeSpinPick
	{
		get
		{
			return HasFreeSpin();
		}
	}

	public bool eventPointsChanged
	{
		get
		{
			// Sorry - couldn't figure out another way to tell the HUD that the value for the item currency amount changed
			return true; 
		}
	}

	public bool IsRewardFTUEActive
	{
		get
		{
			if(_wcContext == null)
			{
				return false;
			}
			
			// The reward tutorial can show only while the event is in its tutorial state.
			if (getEventStateName != "WeeklyChallengeEventV2TutorialActiveState")
			{
				return false;
			}

			int tierAttained = _wcContext.getTierAttained();

			bool isFTUECompleted = SVQuestManager.isQuestCompleted(_wcContext.ProtoWeeklyChallengeEvent.endFTUEQuestId);
			bool isFTUEActive = SVQuestManager.isQuestActive(_wcContext.ProtoWeeklyChallengeEvent.endFTUEQuestId);

			// Shown once at least one tier is reached and the end FTUE quest has neither started
			// nor finished.
			if (tierAttained >= 0 && isFTUECompleted == false && isFTUEActive == false)
			{
				return true;
			}

			return false;
		}
	}

	public bool IsLeagueFTUEActive
	{
		get
		{
			// Must be open, and a league quest must be available
			return areLeaguesEnabled && LeaderboardManager.IsLeagueFTUEActive;
		}
	}

	public void StartLeagueFTUE()
	{
		if (areLeaguesEnabled)
		{
			ProtoQuest leagueFtueQuest = SVQuestManager.Instance.GetQuest("FTUE_LeagueIntro_WeeklyChallenge_1");
			// Does the quest exist?
			if (leagueFtueQuest != null &&
			    // Has it already completed
			    leagueFtueQuest.runtimeState != ProtoQuestState.Complete)
			{
				// No, but is it available to complete
				if (leagueFtueQuest.runtimeState == ProtoQuestState.Incomplete)
				{
					// Yes, so accept it
					SVQuestManager.Instance.StartQuest(leagueFtueQuest, false);
					NotifyPropertyChanged("IsLeagueFTUEActive");
				}
				// It is available but not complete - open it
				else if (leagueFtueQuest.runtimeState == ProtoQuestState.Active)
				{
					OpenGemDialog();
				}
			}
		}
	}
	
	public void OpenGemDialog()
	{
		string gemDialogType = getGEMDialogName;
		// Load the dialog by name
		GameObject dialog = SVUIManager.Instance.OpenDialogByName(gemDialogType);

		// If the dialog parented is found
		if (dialog != null)
		{
			// Stash it pending its close
			ViewModelBase dialogViewModel = dialog.GetComponent<ViewModelBase>();
			// The opened dialog's view model is given this event context as its only model.
			dialogViewModel.Initialize(null, new object[] { getEventContext });
		}
	}

	public void QueueGemDialog()
	{
		string gemDialogType = getGEMDialogName;
		// Pull the event dialog prefab from the SVUIManager
	    SVDialog dialogPrefab = SVUIManager.Instance.GetCustomDialogPrefab(gemDialogType);
		
		// Queue the event dialog prefab with the SVUIManager
		SVUIManager.Instance.QueueDialog(dialogPrefab, (dialog, obj) => {
			// The prefab is queued and shown later, so the dialog is initialized in the callback
			// instead of straight away.
			if (dialog != null)
			{
				// If the dialog parented is found
				// Stash it pending its close
				ViewModelBase dialogViewModel = dialog.GetComponent<ViewModelBase>();
				dialogViewModel.Initialize(null , new object[] { getEventContext });
			}
		});
	}

	public bool areLeaguesEnabled
	{
		get
		{
			// The Leagues preference must be enabled. (Set by the game lobby UI)
			// The leaderboard in the current context must be valid
			if (_wcContext != null &&
			    _wcContext.Tournament != null &&
			    _wcContext.Tournament.Leaderboard != null &&
			    LeaderboardManager.areLeaguesEnabled)
			{
				return true;
			}

			return false;
		}
	}

	public LeagueCategory getLeagueCategory
	{
		get
		{
			if (areLeaguesEnabled)
			{
				// Get the league category
				var realLeague = _wcContext.Tournament.Leaderboard.CurrentLeague as ProtoRealLeague;
				// Only a ProtoRealLeague carries a category; any other league type reports None.
				if (realLeague != null)
				{
					return realLeague.leagueCategory;
				}
			}
			return LeagueCategory.None;
		}
	}

	/// <summary>
	/// The event may transition out of its current running state into a disabled, ended or paused state,
	/// so notify the properties that depend on the state to refresh themselves.
	/// </summary>
	private void onStateChange(IEventTypeV2Context context, EventV2StateBase newState)
	{
		// Transitions from other event types are ignored.
		if (context is WeeklyChallengeEventV2Manager.EventContext)
		{
			NotifyPropertyChanged("IsRewardFTUEActive");
			NotifyPropertyChanged("getEventStateName");
			NotifyPropertyChanged("SpawnFreeSpinPick");
		}
	}

	// blob name of current MOTD text - the id of the event
	public string getIntroMOTD
	{
		// Assumes the context and its proto are set; unlike the star properties, there is no null
		// check here.
		get { return _wcContext.ProtoWeeklyChallengeEvent.id; }
	}

	// Toggles the state of the first event star
	public bool activate1Star
	{
		get
		{
			if (_wcContext == null)
			{
				return false;
			}

			return _wcContext.getTierAttained() >= 0;
		}
	}
	
	// Toggles the state of the second event star
	public bool activate2Star
	{
		get
		{
			if (_wcContext == null)
			{
				return false;
			}
			
			return _wcContext.getTierAttained() >= 1;
		}
	}
	
	// Toggles the state of the third event star
	public bool activate3Star
	{
		get
		{
			if (_wcContext == null)
			{
				return false;
			}
			
			return _wcContext.getTierAttained() >= 2;
		}
	}

	public string getPointsIcon
	{
		get
		{
			if (_wcContext == null || _wcContext.ProtoWeeklyChallengeEvent == null)
			{
				return string.Empty;
			}

			string eventPointsItemId = _wcContext.ProtoWeeklyChallengeEvent.eventPointsItemId;
			if (!string.IsNullOrEmpty(eventPointsItemId))
			{
				ProtoInventoryItem eventPointsItemProto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(eventPointsItemId);
				if (eventPointsItemProto != null)
				{
					return eventPointsItemProto.icon;
				}
			}

			return string.Empty;
		}
	}

	public string getChallengeIcon
	{
		get
		{
			if (_wcContext == null || _wcContext.ProtoWeeklyChallengeEvent == null || string.IsNullOrEmpty(_wcContext.ProtoWeeklyChallengeEvent.challengeIcon))
			{
				return string.Empty;
			}

			return _wcContext.ProtoWeeklyChallengeEvent.challengeIcon;
		}
	}

	public void StartFTUEQuest()
	{
		WeeklyChallengeEventV2Manager.EventContext ctx = _eventContext as WeeklyChallengeEventV2Manager.EventContext;
		if (ctx == null)
		{
			return;
		}

		ProtoQuest ftueQuest = SVQuestManager.Instance.GetQuest(ctx.ProtoWeeklyChallengeEvent.endFTUEQuestId);
		if (ftueQuest == null)
		{
			return;
		}

		SVQuestManager.Instance.StartQuest(ftueQuest, false);
		NotifyPropertyChanged("IsRewardFTUEActive");
	}
	
	public bool AllowOpenGEMDialog
	{
		get
		{
			WeeklyChallengeEventV2Manager.EventContext ctx = _eventContext as WeeklyChallengeEventV2Manager.EventContext;
			if (ctx == null)
			{
				return false;
			}

			if (ctx.Tournament != null && ctx.Tournament.CanSurfaceFeature && ctx.Tournament.ShouldPromptOnlineCollect())
			{
				// Getting this property can show the online collect prompt, in which case it
				// blocks the GEM dialog.
				ctx.Tournament.PromptOnlineCollect();
				return false;
			}
			
			return true;
		}
	}

	public void CollectRewards()
	{
		// Rewards can be collected only in the reward state; in any other state the call does
		// nothing.
		if (getEventStateName != "WeeklyChallengeEventV2RewardState")
		{
			return;
		}

		WeeklyChallengeEventV2Manager.EventContext ctx = _eventContext as WeeklyChallengeEventV2Manager.EventContext;
		if (ctx != null)
		{
			ctx.CollectRewards();
		}
	}
}
