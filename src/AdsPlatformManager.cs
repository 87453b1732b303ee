/*
 * Coordinates rewarded "watch to earn" video ads across three ad platforms. It picks among them
 * with a comma-separated priority list from the settings database and moves to the next entry when
 * the current one cannot show an ad. Awake only subscribes to game events; the platforms are
 * created and registered when the game-loaded event fires, and IsFeatureEnabled reports false
 * until then. A video goes from ShowVideoAd, optionally through a confirm dialog, to
 * tryShowVideoAd, which mutes sound and records the ad type and start time; the platform callbacks
 * OnVideoFinished and ShowRewardDialog restore sound and pass the reward on, and ClaimReward
 * grants it. The current viewer is the reward wheel component or a generic viewer, chosen by a
 * feature flag, and its state is saved and restored through the user blob callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Wellezo.Ads.AdColonyWrapper;
using Wellezo.Ads.UnityAdsWrapper;

public sealed class AdsPlatformManager : MonoBehaviour, IUserBlobCallbacks2
{
	public delegate void OnVideoFinishedDelegate (bool adShown);
	public delegate void ShowRewardDialogDelegate (WatchToEarnRewards w2eReward, string platform);
	
	public static AdsPlatformManager Instance = null;

	public bool DebugForceNetworkDown;

	public static event System.Action OnUpdateViews;

	/// <summary>
	/// Set to true by OnDestroy and never cleared here. Once set, CURRENT_PLATFORM reports the
	/// unity platform whenever the head of the priority list names a registered platform.
	/// </summary>
	public static bool Reloaded;

	/// <summary>
	/// Instance is assigned during construction, before Awake runs. Every constructed manager
	/// overwrites it, so the most recently created one is the one static members read.
	/// </summary>
	public AdsPlatformManager()
	{
		if (GetType() == typeof(AdsPlatformManager))
		{
			Instance = this;
		}
	}

	public void RaiseUpdateViews()
	{
		if (OnUpdateViews != null)
		{
			OnUpdateViews();
		}
	}

	public IAdsViewer CurrentViewer
	{
		get
		{
			return _currentViewer;
		}
	}

	/// <summary>
	/// Selects the settings key by CURRENT_PLATFORM. Any value other than zade or adcolony,
	/// including "none" before platforms are registered, falls through to the unity key.
	/// </summary>
	public static string GAMEBOARD_SLOT_ID
	{
		get
		{
			string slotId;
			if (CURRENT_PLATFORM == ZADE_PLATFORM)
			{
				slotId =  (string)SVProtoDatabase.GetSetting(ZADE_BOARD_ID_SETTING);
			}
			else if (CURRENT_PLATFORM == ADCOLONY_PLATFORM)
			{
				slotId = (string)SVProtoDatabase.GetSetting(ADC_BOARD_ID_SETTING);
			}
			else
			{
				slotId = (string)SVProtoDatabase.GetSetting(UNITY_BOARD_ID_SETTING);
			}
			return slotId;
		}
	}

	public static float AD_LOAD_THRESHOLD
	{
		get
		{
			return (float)SVProtoDatabase.GetSetting(AD_LOAD_THRESHOLD_SETTING);
		}
	}

	public static string XPROMO_HUD_SLOT_ID
	{
		get
		{
			return (string)SVProtoDatabase.GetSetting(BOARD_BH_ID_SETTING);
		}
	}

	public static string QUEST_SLOT_ID
	{
		get
		{
			string slotId;
			if (CURRENT_PLATFORM == ZADE_PLATFORM)
			{
				slotId = (string)SVProtoDatabase.GetSetting(ZADE_QUEST_ID_SETTING);
			}
			else if (CURRENT_PLATFORM == ADCOLONY_PLATFORM)
			{
				slotId = (string)SVProtoDatabase.GetSetting(ADC_QUEST_ID_SETTING);
			}
			else
			{
				slotId = (string)SVProtoDatabase.GetSetting(UNITY_QUEST_ID_SETTING);
			}
			return slotId;
		}
	}

	/// <summary>
	/// Returns the head of the priority list only if that name is registered in _adPlatforms. For
	/// example, the list ["zade","adcolony"] gives "zade"; after one OnPlatformFailure it gives
	/// "adcolony". An emptied list or an unknown name gives "none", even when Reloaded is set.
	/// </summary>
	public static string CURRENT_PLATFORM
	{
		get
		{
			AdsPlatformManager instance = AdsPlatformManager.Instance;
			if (instance != null && instance._platformPriority != null && instance._platformPriority.Length > 0 && instance._adPlatforms.ContainsKey(instance._platformPriority[0]))
			{
				if (AdsPlatformManager.Reloaded)
				{
					return UNITY_ADS_PLATFORM;
				}

				return instance._platformPriority[0];
			}

			return NO_PLATFORM_SET;
		}
	}

	/// <summary>
	/// Saves under "gm" only while a reward wheel instance exists; "g" is always written from the
	/// generic viewer.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave() 
	{
		BlobSaveDictionary blobData = new BlobSaveDictionary();
		if (RewardWheelManager.Instance != null)
		{
			blobData.Add("gm", RewardWheelManager.Instance.GetBlobDataToSave());
		}
		blobData.Add("g", _genericViewer.GetBlobDataToSave());
		return blobData;
	}

	/// <summary>
	/// ResetCurrentViewer runs first so the viewer objects exist before restoring. On the generic
	/// path it replaces _genericViewer, so the restored data lands in a fresh viewer. Both viewers
	/// receive the whole dictionary, not their own sub-entry.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		ResetCurrentViewer();
		if (RewardWheelManager.Instance != null)
		{
			RewardWheelManager.Instance.RestoreFromBlobData(membersAndValues);
		}
		else
		{
			SVDebugLog.SplunkLog("RewardWheelManager.Instance is null in RestoreFromBlobData function", "Ads RewardWheel");
		}
		
		_genericViewer.RestoreFromBlobData(membersAndValues);
	}
	
	/// <summary>
	/// _genericViewer is created here so a save requested before any reset still has data to write.
	/// _adPlatforms stays empty until OnGameDidLoad, so CURRENT_PLATFORM reports "none" until then.
	/// </summary>
	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		_genericViewer = new GenericAdViewer();
		
		ProtoExpressionInit();

		_adPlatforms = new Dictionary<string, IAdsPlatform>();
		SVEngineNotifications.QuestsLoaded += SetCurrentQuest;
		EosManager.Instance.ExperimentsInitialized += OnExperimentsInitialized;
		SVExperimentManagerBase.OnNewExperimentOverrides += OnExperimentsInitialized;
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;	
	}

	/// <summary>
	/// Runs on both the experiment-initialized and override events. A stored AdColony slot key that
	/// differs from the AdColonyInit constant is overwritten with the current setting value. The
	/// viewer is then rebuilt, because the reward wheel flag may have changed.
	/// </summary>
	private void OnExperimentsInitialized()
	{
		if (PlayerPrefs.GetString("androidAdcSlot1Key") != AdColonyInit.SLOT1ID)
		{
			PlayerPrefs.SetString("androidAdcSlot1Key", (string)SVProtoDatabase.GetSetting(ADC_BOARD_ID_SETTING));
		}

		if (PlayerPrefs.GetString("androidAdcSlot2Key") != AdColonyInit.SLOT2ID)
		{
			PlayerPrefs.SetString("androidAdcSlot2Key", (string)SVProtoDatabase.GetSetting(ADC_QUEST_ID_SETTING));
		}

		ResetCurrentViewer();
	}	

	/// <summary>
	/// When the wheel feature is on, the component is added only if missing, and the viewer is read
	/// from RewardWheelManager.Instance. Otherwise a new generic viewer replaces the old one,
	/// dropping its counts. Quest and view listeners are refreshed afterwards in either case.
	/// </summary>
	public void ResetCurrentViewer()
	{
		if (RewardWheelManager.FEATURE_ON)
		{
			if (gameObject.GetComponent<RewardWheelManager>() == null)
			{
				gameObject.AddComponent<RewardWheelManager>();
			}

			_currentViewer = RewardWheelManager.Instance;
		}
		else
		{
			_genericViewer = new GenericAdViewer();
			_currentViewer = _genericViewer;
		}
	
		SetCurrentQuest();
		RaiseUpdateViews();
	}

	/// <summary>
	/// The priority list is read before the platforms are registered. Existing platform singletons
	/// are reused rather than recreated. Dictionary.Add throws on a key that is already present, so
	/// this handler is expected to run once per manager.
	/// </summary>
	private void OnGameDidLoad()
	{
		GetPlatformPriority();
		if (WatchToEarnZade.Instance == null)
		{
			_zadePlatform = new WatchToEarnZade();
		}
		else
		{
			_zadePlatform = WatchToEarnZade.Instance;
		}
		_zadePlatform.Init(ShowRewardDialog, OnVideoFinished);
		_adPlatforms.Add(ZADE_PLATFORM, _zadePlatform);

		if (WatchToEarnAdColony.Instance == null)
		{
			_adColonyPlatform = new WatchToEarnAdColony();
		}
		else
		{
			_adColonyPlatform = WatchToEarnAdColony.Instance;
		}
		_adColonyPlatform.Init(ShowRewardDialog, OnVideoFinished);
		_adPlatforms.Add(ADCOLONY_PLATFORM, _adColonyPlatform);
		
		if (WatchToEarnUnityAds.Instance == null)
		{
			_unityAdsPlatform = new WatchToEarnUnityAds();
		}
		else
		{
			_unityAdsPlatform = WatchToEarnUnityAds.Instance;
		}
		_unityAdsPlatform.Init(ShowRewardDialog, OnVideoFinished);
		_adPlatforms.Add(UNITY_ADS_PLATFORM, _unityAdsPlatform);

		_initialized = true;
	}

	/// <summary>
	/// Destroys the created platforms and removes each of the four handlers Awake added, so a
	/// destroyed manager gets no further events. Setting Reloaded affects CURRENT_PLATFORM for any
	/// later manager.
	/// </summary>
	public void OnDestroy()
	{
		if (_zadePlatform != null)
		{
			_zadePlatform.Destroy();
			_zadePlatform = null;
		}

		if (_adColonyPlatform != null)
		{
			_adColonyPlatform.Destroy();
			_adPlatforms = null;
		}

		if ( _unityAdsPlatform != null )
        {
        	_unityAdsPlatform.Destroy();
			_unityAdsPlatform = null;
        }
		
		RewardWheelManager.Instance = null;
		AdsPlatformManager.Reloaded = true;
		SVEngineNotifications.QuestsLoaded -= SetCurrentQuest;
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		EosManager.Instance.ExperimentsInitialized -= OnExperimentsInitialized;
		SVExperimentManagerBase.OnNewExperimentOverrides -= OnExperimentsInitialized;
	}

	/// <summary>
	/// Spaces are stripped before splitting, so "zade, adcolony ,unity" becomes
	/// ["zade","adcolony","unity"]. An empty setting yields one empty entry, which is never
	/// registered, so CURRENT_PLATFORM reports "none".
	/// </summary>
	private void GetPlatformPriority()
	{
		string prioritySettings = (string)SVProtoDatabase.GetSetting(PRIORITY_SETTINGS);
		_platformPriority = prioritySettings.Replace(" ", string.Empty).Split(',');
	}

	/// <summary>
	/// Drops the head of the priority list for the rest of the session; on an already empty list
	/// the list simply stays empty. A retry happens only while a video type is recorded, which is
	/// not the case when ShowVideoAd calls this before anything started. The saved mute state is
	/// restored before retrying because tryShowVideoAd saves the current mute flags again; without
	/// the restore it would save the forced-muted state as the user's choice.
	/// </summary>
	public void OnPlatformFailure()
	{
		_platformPriority = _platformPriority.Skip(1).ToArray();
		if (_typeForVideoInProgress.Length > 0)
		{
			// Setup second platform
			SVSoundManager.Instance.SetGroupMute(ProtoSoundGroup.fx, _muteSoundEffects);
			SVSoundManager.Instance.SetGroupMute(ProtoSoundGroup.music, _muteMusic);
			tryShowVideoAd(_typeForVideoInProgress, CURRENT_PLATFORM);
		}
	}
	
	public void OnAdFailedToDisplay()
	{
		// Stop coroutine so proper state is displayed
		StopCoroutine("CheckGrantAnyway");
	}
	
	/// <summary>
	/// Acts only on resume, for an ad that was started but has not reported being shown. A setting
	/// of -1 turns off the timer grant, and a reward wheel viewer is then told the ad was not
	/// viewed. Clearing the start time afterwards limits this to one check per started ad.
	/// </summary>
	private void OnApplicationPause (bool pauseStatus)
	{
		if (!pauseStatus && !_lastAdShown && _displayedStartTime != DateTime.MinValue)
		{
			// Start counting timer since ad was likely shown. Only enable this logic on your own risk.
			int timerGrantSeconds = (int)SVProtoDatabase.GetSetting(TIMER_GRANT_SECONDS);

			if (timerGrantSeconds != -1)
			{
				SVDateTime.UpdateNow();
				// The gap is measured now, at resume, from the UTC start time recorded in
				// tryShowVideoAd, not when the coroutine later runs.
				TimeSpan deltaSinceDisplay = SVDateTime.Now.ToUniversalTime().Subtract(_displayedStartTime);

				StartCoroutine(CheckGrantAnyway(timerGrantSeconds, deltaSinceDisplay));
			}
			else if ((object)CurrentViewer is RewardWheelManager)
			{
				RewardWheelManager.Instance.OnAdViewed(false);
			}

			_displayedStartTime = DateTime.MinValue;
		}
	}
	
	/// <summary>
	/// Waits one second before checking _lastAdShown again. This gives a finish callback delivered
	/// just after resume time to set the flag, so the ad is not granted twice.
	/// </summary>
	private IEnumerator CheckGrantAnyway (int timerGrantSeconds, TimeSpan delta)
	{
		yield return new WaitForSeconds(1f);

		if (!_lastAdShown)
		{
			// TimeSpan.TotalSeconds covers the whole interval: a gap of 2 minutes 5 seconds reads
			// as 125, so with a threshold of 30 that case is granted.
			if ( delta.TotalSeconds >= timerGrantSeconds )
			{
				// Ok, you waited enough, have your points.
				string rewardName = Instance.GetW2EReward(CURRENT_PLATFORM);
				int amount = Instance.GetW2ERewardAmount(CURRENT_PLATFORM);
				ShowRewardDialog(new WatchToEarnRewards(rewardName, amount), CURRENT_PLATFORM);
			}
			else if ((object)CurrentViewer is RewardWheelManager)
			{
				RewardWheelManager.Instance.OnAdViewed(false);
			}
		}
	}

	/// <summary>
	/// Restores the mute flags saved before the video. The adShown value is recorded for the resume
	/// and timer checks, which grant by elapsed time only when it is false.
	/// </summary>
	public void OnVideoFinished (bool adShown)
	{
		SVSoundManager.Instance.SetGroupMute(ProtoSoundGroup.fx, _muteSoundEffects);
		SVSoundManager.Instance.SetGroupMute(ProtoSoundGroup.music, _muteMusic);
		StatManager.Instance.TrackCount("game_actions", "w2e", _typeForVideoInProgress, "watch_video", adShown ? "finished" : "confirm_cancel");
		_lastAdShown = adShown;
	}

	private static ProtoExpressionFunction exm;
	[ProtoExpressionMethodTableSetup]
	private static void ProtoExpressionInit()
	{
		ProtoExpression.RegisterFunction("IsWatchToEarnQuestEnabled", null, IsWatchToEarnQuestEnabled);
	}
	/// <summary>
	/// Returns 0 in the editor or before entities exist. A protoId naming one viewer class returns
	/// false unless that class is the current viewer; other ids skip that gate. It then needs the
	/// quest feature enabled, the current platform able to fill the quest slot, and views
	/// remaining.
	/// </summary>
	public static object IsWatchToEarnQuestEnabled(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getNumEntitiesInStorageById", args, new string[]{  "protoId"});
		if (evalContext.IsEditor || SVEntitiesManager.Instance == null)
		{
			return 0;
		}

		string protoId = args[0] as string;

		if (protoId == typeof(GenericAdViewer).Name && !(AdsPlatformManager.Instance._currentViewer is GenericAdViewer))
		{
			return false;
		}
		else if (protoId == typeof(RewardWheelManager).Name && !(AdsPlatformManager.Instance._currentViewer is RewardWheelManager))
		{
			return false;
		}

		AdsPlatformManager adsPlatformManager = AdsPlatformManager.Instance;
		return adsPlatformManager.IsFeatureEnabled(AdsPlatformManager.TYPE_QUEST) && adsPlatformManager.CanShowVideoAd(AdsPlatformManager.QUEST_SLOT_ID, AdsPlatformManager.CURRENT_PLATFORM) && adsPlatformManager.HasViews();
	}

	public static bool IsIDFAEnabled()
	{
		return !SVPlugin.GetIDFA().Contains("00000000-0000-0000-0000");
	}

	/// <summary>
	/// The previous quest's visibility is refreshed before the field is replaced, so a quest that
	/// stopped being current can be hidden.
	/// </summary>
	void SetCurrentQuest()
	{
		if (_watchToEarnQuest != null)
		{
			SVQuestManager.Instance.UpdateVisibility(_watchToEarnQuest);
		}

		_watchToEarnQuest = _currentViewer.GetQuest();

		if (_watchToEarnQuest != null)
		{
			SVQuestManager.Instance.UpdateVisibility(_watchToEarnQuest);
		}
	}

	public int GetViewsAvailable()
	{
		return _currentViewer.GetViewsAvailable();
	}
	
	#region Public methods
	public const string TYPE_QUEST = "quest";
	public const string TYPE_GAME_BOARD = "game_board";
	public const string TYPE_BRANDED_HUD = "branded_hud";

	public const string ZADE_PLATFORM = "zade";
	public const string ADCOLONY_PLATFORM = "adcolony";
	public const string UNITY_ADS_PLATFORM = "unity";
	public const string NO_PLATFORM_SET = "none";

	public const string DEBUG_LOG_FILTER = "WatchToEarn";
	public const string LEVEL_DISABLED = "Level";
	public const string MEMORY_SIZE_DISABLED = "Memory Size";
	
	/// <summary>
	/// Set only at the end of OnGameDidLoad, after all platforms are registered.
	/// </summary>
	private bool _initialized;
	/// <summary>
	/// Keeps "Not Initialized" until IsFeatureEnabled first gets past its init check, because that
	/// early return does not write it.
	/// </summary>
	private string _disableReason = "Not Initialized";

	private ProtoQuest _watchToEarnQuest;

	private bool _muteSoundEffects;
	private bool _muteMusic;

	private IAdsPlatform _zadePlatform;
	private IAdsPlatform _adColonyPlatform = null;
	private IAdsPlatform _unityAdsPlatform = null;
	
	private Dictionary<string,IAdsPlatform> _adPlatforms;
	private string[] _platformPriority;
	
    public bool HasViews()
	{
		return _currentViewer != null && _currentViewer.HasViews();
	}

	/// <summary>
	/// Checks run in order: init, level gate, memory size, then, only when the wheel feature is
	/// off, experiments. For example, an onoff variant of 1 disables with reason "tt_w2e_onoff =
	/// 1". Payer variant 1 allows non-active or lapsed monthly payers, 2 allows everyone, and any
	/// other value allows only non-active payers.
	/// </summary>
	public bool IsFeatureEnabled(string type, bool skipInitCheck = false)
	{
		if (!_initialized && !skipInitCheck)
		{
			return false;
		}

		if (SVLevelManager.Instance.Level < (int)SVProtoDatabase.GetSetting(LEVEL_GATE_SETTING))
		{
			_disableReason = LEVEL_DISABLED;
			return false;
		}

		if (SystemInfo.systemMemorySize < (int)SVProtoDatabase.GetSetting(MIN_MEMORY_SETTING))
		{
			_disableReason = MEMORY_SIZE_DISABLED;
			return false;
		}

		if (!RewardWheelManager.FEATURE_ON)
		{
			int experimentVersion = EosManager.Instance.GetExperimentVariantAsInt("tt_w2e_onoff");
			if (experimentVersion <= 1)
			{
				_disableReason = "tt_w2e_onoff = " + experimentVersion;
				return false;
			}

			int targetingValue = EosManager.Instance.GetExperimentVariantAsInt("tt_w2e_payer");
			PlayerPurchaseCategory playerPurchaseCategory = PlayerPurchaseTracker.Instance.getPlayerPayCategory();

			_disableReason = string.Empty;
			if (targetingValue == 1)
			{
				// Targets Not Active Payer and Last Active Payer
				if (playerPurchaseCategory == PlayerPurchaseCategory.NON_ACTIVE_PAYER || playerPurchaseCategory == PlayerPurchaseCategory.LAPSED_MONTHLY_ACTIVE_PAYER)
				{
					return true;
				}
			}
			else if (targetingValue == 2)
			{
				// Targets all
				return true;
			}
			else
			{
				// currently also targets all for nonpayer in both cases
				if (playerPurchaseCategory == PlayerPurchaseCategory.NON_ACTIVE_PAYER)
				{
					return true;
				}
			}

			_disableReason = "tt_w2e_payer =" + targetingValue;
			return false;
		}
		
		_disableReason = string.Empty;
		return true;
	}

	public static string GetDisableReason()
	{
		return Instance._disableReason;
	}

	public string GetW2EReward(string platform)
	{
		return _currentViewer.GetW2EReward(platform);
	}

	public int GetW2ERewardAmount(string platform)
	{
		return _currentViewer.GetW2ERewardAmount(platform);
	}

	/// <summary>
	/// Offline shows a toast. Before the game has loaded the zade platform is null, so a no-videos
	/// dialog is shown instead of an ad.
	/// </summary>
	public void ShowBrandedHudAd()
	{
		if (!NetStatus.IsOnline())
		{
			ToasterHelper.ShowMDSToaster(5f, "MDSToaster_WatchToEarn");
			return;
		}

		if (_zadePlatform == null)
		{
			SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.OpenLocalized("WatchToEarn_NoVideos_Title", "WatchToEarn_NoVideos_Text", new string[]{"OK"} );
			dialog.DismissOnFocusOutside = true;
			
			return;
		}

		(_zadePlatform as WatchToEarnZade).ShowBrandedHudAd();
	}

	/// <summary>
	/// The &amp;&amp; chain short-circuits, so the level gate and the zade cast run only once zade
	/// is registered.
	/// </summary>
	public bool IsBrandedHudAdAvailable()
	{
		return _adPlatforms.ContainsKey(ZADE_PLATFORM) && SVLevelManager.Instance.Level >= (int)SVProtoDatabase.GetSetting(LEVEL_GATE_SETTING) && (_adPlatforms[ZADE_PLATFORM] as WatchToEarnZade).IsBrandedHudAvailable();
	}

	public string GetBrandedHudImageUrl()
	{
		if (_adPlatforms.ContainsKey(ZADE_PLATFORM))
		{
			return (_adPlatforms[ZADE_PLATFORM] as WatchToEarnZade).GetBrandedHudOfferImageUrl();
		}
		else
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// With confirmation, the dialog is initialized and the platform is pre-set up, but the video
	/// is not started here. When the platform cannot fill the slot, the priority list advances. The
	/// retry inside OnPlatformFailure happens only if a video type is already recorded.
	/// </summary>
	public void ShowVideoAd(string type, bool showConfirmation, string platform)
	{
		if (!NetStatus.IsOnline())
		{
			ToasterHelper.ShowMDSToaster(5f, "MDSToaster_WatchToEarn");
			return;
		}

		string slotId = GetSlotIDForType(type);
		if (CanShowVideoAd(slotId, platform))
		{
			IAdsPlatform w2ePlatform = _adPlatforms.ContainsKey(platform) ? _adPlatforms[platform] : null;

			if (showConfirmation)
			{
				// Show video confirm screen
				SVUIManager.Instance.QueueCustomDialog<WatchToEarnVideoConfirmDialog>((dialog, data) =>
				{
					if (dialog != null && w2ePlatform != null)
					{
						WatchToEarnVideoConfirmDialog wtecDialog = dialog.GetComponent<WatchToEarnVideoConfirmDialog>();
						
						if (wtecDialog != null)
						{
							wtecDialog.Initialize(type, new WatchToEarnRewards(GetW2EReward(platform), GetW2ERewardAmount(platform)), platform);
							w2ePlatform.ShowVideoAdPreSetup();
						}
					}
				}, null);
			}
			else
			{
				tryShowVideoAd(type, platform);
			}
		}
		else
		{
			// Current provider is not cooperating, try next platform
			Instance.OnPlatformFailure();
		}
	}

	/// <summary>
	/// An unregistered platform does nothing and leaves the recorded type unchanged. The user's
	/// mute flags are saved before both groups are forced mute, so later callbacks can restore
	/// them. The type, the cleared shown flag and the UTC start time feed OnPlatformFailure and
	/// OnApplicationPause.
	/// </summary>
	private void tryShowVideoAd(string type, string platform)
	{
		IAdsPlatform w2ePlatform = _adPlatforms.ContainsKey(platform) ? _adPlatforms[platform] : null;

		if (w2ePlatform != null)
		{
			// Mute sounds
			_muteSoundEffects = SVSoundManager.Instance.GetGroupMute(ProtoSoundGroup.fx);
			_muteMusic = SVSoundManager.Instance.GetGroupMute(ProtoSoundGroup.music);
			SVSoundManager.Instance.SetGroupMute(ProtoSoundGroup.fx, true);
			SVSoundManager.Instance.SetGroupMute(ProtoSoundGroup.music, true);

			// Show video
			w2ePlatform.PreCacheAndShowVideoAd(type);
			_typeForVideoInProgress = type;
			StatManager.Instance.TrackCount("game_actions", "w2e", _typeForVideoInProgress, "watch_video", "start");
			_lastAdShown = false;
			_displayedStartTime = SVDateTime.Now.ToUniversalTime();
		}
	}

	/// <summary>
	/// Unknown types and game_board both resolve to the game board slot. For example, "quest" gives
	/// QUEST_SLOT_ID and "branded_hud" gives XPROMO_HUD_SLOT_ID.
	/// </summary>
	public static string GetSlotIDForType(string type)
	{
		string slotId = AdsPlatformManager.GAMEBOARD_SLOT_ID; // Default to GAME_BOARD
		switch (type)
		{
			case AdsPlatformManager.TYPE_QUEST:
				slotId = AdsPlatformManager.QUEST_SLOT_ID;
				break;
			case AdsPlatformManager.TYPE_BRANDED_HUD:
				slotId = AdsPlatformManager.XPROMO_HUD_SLOT_ID;
				break;
		}
		
		return slotId;
	}
	
	/// <summary>
	/// Only the current game board id maps to game_board. Every other id, including null and the
	/// branded HUD id, maps to quest.
	/// </summary>
	public string GetTypeForSlotID(string slotId = null)
	{
		string type = AdsPlatformManager.TYPE_QUEST; // Default to QUEST
		if(slotId == AdsPlatformManager.GAMEBOARD_SLOT_ID)
		{
			type = AdsPlatformManager.TYPE_GAME_BOARD;
		}
		
		return type;
	}

	/// <summary>
	/// Called by the platforms through the delegate passed to Init, and by CheckGrantAnyway.
	/// HasViews is read before IncrementViews, so it reflects the count before this view. A wheel
	/// viewer gets OnAdViewed(true) and no dialog; otherwise the view is counted and a reward
	/// dialog is queued. A save is requested on both paths.
	/// </summary>
	private void ShowRewardDialog(WatchToEarnRewards w2eReward, string platform)
	{
		// Restore sounds
		SVSoundManager.Instance.SetGroupMute (ProtoSoundGroup.fx, _muteSoundEffects);
		SVSoundManager.Instance.SetGroupMute (ProtoSoundGroup.music, _muteMusic);

		// Update virtual hud buttons and quest state
		if (HasViews())
		{
			if (_watchToEarnQuest != null)
			{
				SVQuestManager.Instance.ResetQuest(_watchToEarnQuest);
			}
		}
		else
		{
			RaiseUpdateViews();
			if (_watchToEarnQuest != null)
			{
				SVQuestManager.Instance.UpdateVisibility(_watchToEarnQuest);
			}
		}

		if (CurrentViewer is RewardWheelManager)
		{
			RewardWheelManager.Instance.OnAdViewed(true);
		}
		else
		{
			_currentViewer.IncrementViews();

			// Show reward dialog
			SVUIManager.Instance.QueueCustomDialog<WatchToEarnRewardDialog>((dialog, data) =>
				{
					if (dialog != null)
					{
						WatchToEarnRewardDialog wtedDialog = dialog.GetComponent<WatchToEarnRewardDialog>();

						if (wtedDialog != null)
						{
							wtedDialog.Initialize(w2eReward, platform);
						}
					}
				}, null
			);
		}
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Returns false for any platform name not registered, such as "none".
	/// </summary>
	public bool CanShowVideoAd(string slotId, string platform)
	{
		IAdsPlatform w2ePlatform = _adPlatforms.ContainsKey(platform) ? _adPlatforms[platform] : null;
		return w2ePlatform != null ? w2ePlatform.CanShowVideoAd(slotId) : false;
	}

	/// <summary>
	/// A null reward only restores sound and, for the unity platform, records a failed grant.
	/// </summary>
	public void ClaimReward (string platform, WatchToEarnRewards rewardToClaim)
	{
		// Restore sounds
		SVSoundManager.Instance.SetGroupMute(ProtoSoundGroup.fx, _muteSoundEffects);
		SVSoundManager.Instance.SetGroupMute(ProtoSoundGroup.music, _muteMusic);

		if (rewardToClaim == null)
		{
			if (platform == UNITY_ADS_PLATFORM)
			{
				UnityAdsBootstrap.UnityAdsPackage.WatchToEarnTrackerService.TrackGrantReward(WatchToEarnUnityAds.Instance.GetLastAdResult(), WatchToEarnTrackerServiceBase.GrantRewardStage.FailedToGrant, "rewardToClaim was undefined");
			}
			return;
		}

		if (platform == UNITY_ADS_PLATFORM)
		{
			UnityAdsBootstrap.UnityAdsPackage.WatchToEarnTrackerService.TrackGrantReward(WatchToEarnUnityAds.Instance.GetLastAdResult(), WatchToEarnTrackerServiceBase.GrantRewardStage.Granted);
		}

		//Calculate our World Position before anything, in case the fake wallet adds a delay that could break this calculation
		Ray ray = Camera.main.ScreenPointToRay(SVUIManager.Instance.ScreenCenter);
		// t is the ray distance at which the ray reaches the plane y = 0. For example, origin.y 10
		// and direction.y -0.5 give t 20, and GetPoint(20) has y = 0.
		float t = -ray.origin.y / ray.direction.y;
		
		// Economy inflow is tracked only when the reward is the currency named by the
		// HardCostCurrency setting.
		if(rewardToClaim.RewardName == (string)SVProtoDatabase.GetSetting("HardCostCurrency"))
			StatManager.Instance.TrackEconomy(rewardToClaim.Amount, rewardToClaim.RewardName, "inflow", "w2e", _typeForVideoInProgress);
		
		// Notify platform that reward is granted
		IAdsPlatform w2ePlatform = _adPlatforms.ContainsKey(platform) ? _adPlatforms[platform] : null;
		if (w2ePlatform != null)
		{
			w2ePlatform.NotifyCreditGranted();
		}

		// Uses _typeForVideoInProgress before it is cleared below. Clearing it stops a later
		// OnPlatformFailure from retrying an ad that was already rewarded.
		StatManager.Instance.TrackCount("game_actions", "w2e", _typeForVideoInProgress, "collect_reward", GetSlotIDForType(_typeForVideoInProgress), rewardToClaim.RewardName, rewardToClaim.Amount);
		SVUIManager.Instance.SprayDoobersForResource(rewardToClaim.RewardName, rewardToClaim.Amount, 1, ray.GetPoint(t));

		rewardToClaim = null;
		_typeForVideoInProgress = string.Empty;
	}
	#endregion
	
	#region Constants
	public const string ADC_BOARD_ID_SETTING = "W2EADCBSlotIdAndroid";
	public const string ADC_QUEST_ID_SETTING = "W2EADCQSlotIdAndroid";
	
	private const string ZADE_BOARD_ID_SETTING = "W2EZADEBSlotIdAndroid";
	private const string ZADE_QUEST_ID_SETTING = "W2EZADEQSlotIdAndroid";

	private const string UNITY_BOARD_ID_SETTING = "W2EUnityBSlotIdAndroid";
	private const string UNITY_QUEST_ID_SETTING = "W2EUnityQSlotIdAndroid";
	
	private const string PRIORITY_SETTINGS = "W2EPPrioritySettings";
	private const string BOARD_BH_ID_SETTING = "WatchToEarnBHSlotId";
	private const string AD_LOAD_THRESHOLD_SETTING = "W2ELoadTreshold";
	/// <summary>
	/// A value of -1 turns off the resume timer grant in OnApplicationPause.
	/// </summary>
	private const string TIMER_GRANT_SECONDS = "TimerGrantSeconds";

	private const string MIN_MEMORY_SETTING = "WatchToEarnMinMemorySize";
	public const string LEVEL_GATE_SETTING = "WatchToEarnLevelGate";
	#endregion
	
	/// <summary>
	/// Empty means no video is pending. OnPlatformFailure checks this before retrying.
	/// </summary>
	private string _typeForVideoInProgress = string.Empty;

	private bool _lastAdShown;
	/// <summary>
	/// DateTime.MinValue marks that no ad start is waiting for the resume check.
	/// </summary>
	private DateTime _displayedStartTime = DateTime.MinValue;
	
	/// <summary>
	/// Set by ResetCurrentViewer. Members that call through it without a null check, such as
	/// SetCurrentQuest and GetViewsAvailable, need that reset to have run first.
	/// </summary>
	private IAdsViewer _currentViewer;
	private GenericAdViewer _genericViewer;
}
