/*
 * Drives the weekly challenge progress panel: tier, points slider, star effects, reward reel spin,
 * and tournament rank, league and rewards. Initialize acts only on a single EventContext model,
 * reloads the persisted effect counter, and plays a timed spin when the start-new-challenge flag
 * is set. Start and Destroy add and remove its handlers as a pair. Connection state comes from a
 * parent main dialog view model and is refreshed through that dialog's static events. The slider
 * tween runs from PrevEventPoints to current progress, and PrevEventPoints moves forward when a
 * tween completes.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class WeeklyChallengeEventV2_ProgressViewModel : ViewModelBase 
{
	/// <summary>
	/// Static, so every instance shares it, and mirrored in the "wpc_star_effect" flag; it counts
	/// how many tier star effects have been played.
	/// </summary>
	private static int lastSeenEffect = 0;

	private WeeklyChallengeEventV2Manager.EventContext _weeklyEventContext;
	private int _tierSize; //Used to determine what tier color image to show.
	/// <summary>
	/// Guards SetSpin so start and stop each run once per change.
	/// </summary>
	private bool _isSpinning;

	public string reelStartSound = "sndReelSpin";
	public string reelStopSound = "sndReelStop";

	public WeeklyChallengeEventV2_ProgressViewModel()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (models.Length == 1 && models[0] is WeeklyChallengeEventV2Manager.EventContext)
		{
			_weeklyEventContext = models[0] as WeeklyChallengeEventV2Manager.EventContext;
			_tierSize = _weeklyEventContext.getTierAttained() + 1;

			lastSeenEffect = InventoryHelper.GetFlag("wpc_star_effect");

			// The spin starts after 0.1 seconds and StopSpin ends it 3 seconds later.
			if (WeeklyChallengeEventV2_GEM_MainViewModel.startNewChallenge) {
				StartCoroutine(StartSpin(0.1f));
			}
		}
	}
		
	private IEnumerator StartSpin(float delay) {
		yield return new WaitForSeconds(delay);
		SetSpin(true, true);
		StartCoroutine(StopSpin(3f));
	}

	private IEnumerator StopSpin(float delay) {
		yield return new WaitForSeconds(delay);
		SetSpin(false, true);
	}

	/// <summary>
	/// Does nothing when the state is unchanged. Stopping plays the stop sound (when asked), ends
	/// the looping reel sound and raises the spin event with false; starting raises it with true
	/// and plays the start sound (when asked). playSound affects only the one-shot sounds.
	/// </summary>
	private void SetSpin(bool spinning, bool playSound) {
		if (_isSpinning != spinning)
		{
			if (_isSpinning)
			{
				if (playSound)
					SVEngineNotifications.RaiseSound(reelStopSound, null);

				SVSoundManager.Instance.StopLoopingSound(ProtoSoundGroup.fx, reelStartSound);
				(_weeklyEventContext.manager as WeeklyChallengeEventV2Manager).RaiseSpinRewardsEvent(_weeklyEventContext, false);
				_isSpinning = false;
			}
			else
			{
				_isSpinning = true;
				(_weeklyEventContext.manager as WeeklyChallengeEventV2Manager).RaiseSpinRewardsEvent(_weeklyEventContext, true);
				if (playSound) {
					SVEngineNotifications.RaiseSound(reelStartSound, null);
				}
			}
		}
	}

	public bool isSpinning { get { return _isSpinning; } }

	public void Start()
	{
		SVEngineNotifications.ResourceChanged += OnResourceChanged;
		WeeklyChallengeEventV2Manager.OnResetState += onResetState;
		EventV2Manager.OnEventTransition += onStateChange;
		UISliderBinder.OnSlideTweenComplete += OnProgressBarUpdated;
		WeeklyChallengeEventV2_GEM_MainViewModel.OnLeaderboardConnectionChanged += OnLeaderboardConnectionChanged;
		WeeklyChallengeEventV2_GEM_MainViewModel.OnStartNewChallengeChanged += OnStartNewChallengeChanged;
	}

	public void Destroy()
	{
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		WeeklyChallengeEventV2Manager.OnResetState -= onResetState;
		EventV2Manager.OnEventTransition -= onStateChange;
		UISliderBinder.OnSlideTweenComplete -= OnProgressBarUpdated;
		WeeklyChallengeEventV2_GEM_MainViewModel.OnLeaderboardConnectionChanged -= OnLeaderboardConnectionChanged;
		WeeklyChallengeEventV2_GEM_MainViewModel.OnStartNewChallengeChanged -= OnStartNewChallengeChanged;
	}

	/// <summary>
	/// Also resets and persists the effect counter, so the tier 1 star effect can play again.
	/// </summary>
	public void onResetState(IEventTypeV2Context context)
	{
		_tierSize = 0;
		lastSeenEffect = 0;
		InventoryHelper.SetFlag("wpc_star_effect", lastSeenEffect);
		NotifyPropertyChanged("getTierAttained");
		NotifyPropertyChanged("getPointsSlider");
		NotifyPropertyChanged("getCurrentEventPoints");
	}

	/// <summary>
	/// Points changes recompute the tier count (index plus one) and refresh the tier, effect,
	/// slider and points bindings.
	/// </summary>
	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (!String.IsNullOrEmpty(itemName) && _weeklyEventContext != null && itemName.Equals(_weeklyEventContext.ProtoWeeklyChallengeEvent.eventPointsItemId))
		{
			_tierSize = _weeklyEventContext.getTierAttained() + 1;
			NotifyPropertyChanged("getTierAttained");
			NotifyPropertyChanged("showTier1Effect");
			NotifyPropertyChanged("getPointsSlider");
			NotifyPropertyChanged("getCurrentEventPoints");
		}
	}

	private void onStateChange(IEventTypeV2Context context, EventV2StateBase newState)
	{		
		if (context is WeeklyChallengeEventV2Manager.EventContext)
		{
			NotifyPropertyChanged("getStateName");			
		}		
	}
 
	public string getStateName
	{
		get 
		{
			if (_weeklyEventContext == null)
				return string.Empty;

			return EventV2Manager.GetEventStateNameStatic(_weeklyEventContext.ProtoWeeklyChallengeEvent.id);
		}
	}

	public int getTierAttained
	{
		get 
		{
			return _tierSize;
		}
	}

	public IEventTypeV2Context getEventContext
	{
		get
		{
			return _weeklyEventContext;
		}
	}

	/// <summary>
	/// Fixed tier indices bronze 0, silver 1 and gold 2, matching the index numbering that
	/// showTier1Effect through showTier3Effect compare against.
	/// </summary>
	public int getBronzeTierIdx
	{
		get { return 0; }
	}

	public int getSilverTierIdx
	{
		get	{ return 1; }
	}

	public int getGoldTierIdx
	{
		get { return 2; }
	}

	[Observe(ObserveFrequency.Second)]
	public long getChallengeTimeLeft
	{
		get
		{
			// The clock never runs backwards here either: the latest time seen is stored on the
			// context, and an end time of 0 or less returns 0.
			long now = SVTime.CurrentUnix();
			if (now > _weeklyEventContext.ChallengeLastTimestamp)
				_weeklyEventContext.ChallengeLastTimestamp = now;
			else
				now = _weeklyEventContext.ChallengeLastTimestamp;

			if (_weeklyEventContext.ChallengeEndTimestamp <= 0)
				return 0;
			else
				return _weeklyEventContext.ChallengeEndTimestamp - now;
		}
	}

	public int getCurrentEventPoints
	{
		get
		{
			return InventoryHelper.Currency.GetCount(_weeklyEventContext.ProtoWeeklyChallengeEvent.eventPointsItemId);
		}
	}

	public float getPointsSlider
	{
		get 
		{
			// Computed on every read, so it is always current.
			return _weeklyEventContext.getTierNormalizedProgress();
		}
	}

	/// <summary>
	/// Start of the slider tween: the normalized progress for the points held before the last
	/// update. A value of 0 or less falls back to current progress, so the start and end points
	/// coincide.
	/// </summary>
	public float getPointsStart
	{
		get
		{
			float retVal = _weeklyEventContext.getTierNormalizedPointsForValue(_weeklyEventContext.PrevEventPoints);
			if (retVal <= 0) {
				retVal = _weeklyEventContext.getTierNormalizedProgress();
			}

			return retVal;
		}
	}

	public int[] getTierPoints
	{
		get
		{
			var thresholds = _weeklyEventContext.GetRewardThresholdFromSaveData;
			return thresholds == null ? null : thresholds;
		}
	}

	/// <summary>
	/// Re-raises the parent's connection change for this model's own bindings.
	/// </summary>
	private void OnLeaderboardConnectionChanged(bool connected)
	{
		NotifyPropertyChanged("isCheckingLeaderboardConnection");
		NotifyPropertyChanged("isLeaderboardConnected");
	}

	public bool isCheckingLeaderboardConnection
	{
		get 
		{
			// Without a parent main dialog view model, this reports not checking, and
			// isLeaderboardConnected reports connected.
			WeeklyChallengeEventV2_GEM_MainViewModel wcVM = _parent as WeeklyChallengeEventV2_GEM_MainViewModel;
			if (wcVM != null)
				return wcVM.isCheckingLeaderboardConnection;

			return false;
		}
	}

	public bool isLeaderboardConnected
	{
		get 
		{
			WeeklyChallengeEventV2_GEM_MainViewModel wcVM = _parent as WeeklyChallengeEventV2_GEM_MainViewModel;
			if (wcVM != null)
				return wcVM.isLeaderboardConnected;

			return true;
		}
	}

	/// <summary>
	/// When the main dialog clears the flag, any running spin stops without its stop sound.
	/// </summary>
	private void OnStartNewChallengeChanged(bool startNew)
	{
		NotifyPropertyChanged("startNewChallenge");
		SetSpin(false, false);
	}

	public bool startNewChallenge
	{
		get
		{
			return WeeklyChallengeEventV2_GEM_MainViewModel.startNewChallenge;
		}
	}

	public bool canSurfaceLeagues
	{
		get { return LeaderboardManager.areLeaguesEnabled; }
	}

	public bool canSurfaceTournament
	{
		get 
		{ 
			if (_weeklyEventContext != null && _weeklyEventContext.Tournament != null)
				return _weeklyEventContext.Tournament.CanSurfaceFeature;
			return false;
		}
	}

	public bool isTournamentActive
	{
		get
		{
			return ((_weeklyEventContext.Tournament != null) && (_weeklyEventContext.Tournament.IsActive));
		}
	}

	public bool shouldShowBanner
	{
		get
		{
			// True only when a tournament exists, is not active, and can surface its feature.
			return ((_weeklyEventContext.Tournament != null) 
				  && (!isTournamentActive && _weeklyEventContext.Tournament.CanSurfaceFeature));
		}
	}

	/// <summary>
	/// True when the tournament is active and any reel has a free spin or a spin price of 0.
	/// </summary>
	public bool hasFreeSpin
	{
		get
		{
			if(isTournamentActive)
			{
				foreach (var pReel in _weeklyEventContext.Tournament.Reels)
				{
					if (pReel.HasFreeSpin() || pReel.GetSpinPurchasePrice() == 0)
						return true;
				}
			}

			return false;
		}
	}

	public int getTournamentCurrentRank
	{
		get
		{
			// Rank is shown 1-based: CurrentRank 0 is displayed as 1, and 0 means no active
			// tournament.
			if (isTournamentActive)
				return _weeklyEventContext.Tournament.CurrentRank + 1;
			
			return 0;
		}
	}

	public int getTournamentCurrentScore
	{
		get
		{
			if (isTournamentActive)
				return _weeklyEventContext.Tournament.CurrentScore;

			return 0;
		}
	}

	public ProtoLeague getCurrentLeague		
	{
		get 
		{ 
			if (_weeklyEventContext.Tournament != null && _weeklyEventContext.Tournament.Leaderboard != null)
				return _weeklyEventContext.Tournament.Leaderboard.CurrentLeague;
			return null;
		}
	}

	public string getCurrentLeagueIcon
	{
		get
		{
			// Only ProtoRealLeague carries an icon and a level; other leagues give empty or false
			// results here and in the next two properties.
			ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
			if (league != null)
				return league.leagueIcon;

			return string.Empty;
		}
	}
		
	public bool doesCurrentLeagueHaveNumber
	{
		get
		{
			ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
			if (league != null)
				return league.leagueLevel > 0;

			return false;
		}
	}

	public string getCurrentLeagueNumber
	{
		get
		{
			ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
			if (league != null)
				return league.GetLeagueNumber();
			
			return string.Empty;
		}
	}

	public void SelectBonusTab()
	{
		// When _parent is a main dialog view model it switches that dialog to the leaderboard tab
		// and the loop ends; otherwise nothing is selected.
		for (Transform walker = transform.parent; (walker != null); walker = walker.parent)
		{
			WeeklyChallengeEventV2_GEM_MainViewModel wcVM = _parent as WeeklyChallengeEventV2_GEM_MainViewModel;
			if (wcVM != null)
			{
				wcVM.SelectBonusTab();
				break;
			}
		}
	}

	[Observe(ObserveFrequency.Second)]
	public int secondsUntilNextTournament
	{
		get
		{
			// Truncated to int; it goes negative once the next start time has passed, and is 0
			// with no tournament.
			return (_weeklyEventContext.Tournament != null) ?
					(int)(_weeklyEventContext.Tournament.NextTournamentStartTimestamp - SVTime.CurrentUnix()) : 0;
		}
	}

	/// <summary>
	/// Star effect N shows only when lastSeenEffect and the attained tier index both equal N-1. For
	/// example, at bronze (index 0) with lastSeenEffect 0, tier 1 shows; after UpdateLastEffectSeen
	/// the counter is 1, so tier 2 waits for the silver index 1.
	/// </summary>
	public bool showTier1Effect
	{
		get
		{
			return
				lastSeenEffect == 0 &&
				_weeklyEventContext.getTierAttained() == 0;
		}
	}
	public bool showTier2Effect
	{
		get
		{
			return
				lastSeenEffect == 1 &&
				_weeklyEventContext.getTierAttained() == 1;
		}
	}
	public bool showTier3Effect
	{
		get
		{
			return
				lastSeenEffect == 2 &&
				_weeklyEventContext.getTierAttained() == 2;
		}
	}
	/// <summary>
	/// Advances and persists the shared counter, so each tier effect plays once until a reset.
	/// </summary>
	public void UpdateLastEffectSeen()
	{
		lastSeenEffect++;
		InventoryHelper.SetFlag("wpc_star_effect", lastSeenEffect);
	}

	private const string GET_POINTS_SLIDER_PROPERTY = "getPointsSlider";
	/// <summary>
	/// When the points slider tween finishes, the current points become PrevEventPoints, so the
	/// next tween in getPointsStart starts from there.
	/// </summary>
	public void OnProgressBarUpdated(string bindProperty, float finalValue)
	{
		if (bindProperty == GET_POINTS_SLIDER_PROPERTY) {
			_weeklyEventContext.PrevEventPoints = _weeklyEventContext.getCurrentEventPoints();
		}
	}

	public WCTournament_LeaderboardMember_RewardViewModel.RewardInfo[] getRewards 
	{ 
		get
		{
			// Peeks the loot table for rank 0 (first place). The first pass checks whether any
			// inventory item reward has a prize box id, and the second lists every reward,
			// dropping "coin" entries when a prize box exists. With no tournament, leaderboard or
			// loot table, the array is empty.
			List<WCTournament_LeaderboardMember_RewardViewModel.RewardInfo> rewardInfoList = new List<WCTournament_LeaderboardMember_RewardViewModel.RewardInfo>();

			if (_weeklyEventContext != null && _weeklyEventContext.Tournament != null && _weeklyEventContext.Tournament.Leaderboard != null)
			{				
				string lootTableName = _weeklyEventContext.Tournament.Leaderboard.GetPossibleRewardForRank(0);
				if (lootTableName != null)
				{
					var rewards = LootTableManager.Instance.PeekRewards(lootTableName);

					// check if prize box included
					bool includesPrizeBox = false;
					BaseReward firstReward = null;
					foreach (var pReward in rewards)
					{
						if (!includesPrizeBox)
						{
							var pInventoryItem = pReward.ProtoItem as ProtoInventoryItem;
							if (pInventoryItem != null && !String.IsNullOrEmpty(pInventoryItem.prizeBoxId))
							{
								includesPrizeBox = true;
							}
						}
					}

					foreach (var pReward in rewards)
					{
						if (includesPrizeBox && pReward.ItemId == "coin")
							continue;

						rewardInfoList.Add(new WCTournament_LeaderboardMember_RewardViewModel.RewardInfo(1 /*dummy*/, pReward, pReward == firstReward));
					}
				}
			}

			return rewardInfoList.ToArray();
		} 
	}
}
