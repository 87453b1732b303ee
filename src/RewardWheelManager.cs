/*
 * Runs two watch-to-earn reward wheels, one for the game board and one for the quest, plus a daily
 * bonus meter, and decides which dialog to show around a rewarded video ad.
 * OpenGameBoardWheelDialog or OpenQuestWheelDialog picks _currentGameWheel and hands off to
 * OpenCurrentGameDialog. WatchVideoForCurrentGame closes that dialog, starts the ad and sets
 * _watchedAd. OnAdViewed then reopens the dialog, queued with a thanks toast or directly with a
 * finish-watching toast. Bonus points, the next-bonus timestamp and _watchedAd are shared by these
 * paths. They are saved and restored with both wheels' own data through the blob methods.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Acts as a singleton and as an IAdsViewer, answering reward queries with the current wheel's item
/// and amount.
/// </summary>
public class RewardWheelManager : MonoBehaviour, IAdsViewer
{
    /// <summary>
    /// Log group passed to SplunkLog when the wheel dialog reports an error.
    /// </summary>
    public const string kLogGroup = "Ads RewardWheel";

    /// <summary>
    /// Rolled bonus loot, cached until ResetBonusPoints sets it to null, so the next read of the
    /// bonus properties rolls the table again.
    /// </summary>
    private Dictionary<string, int> _bonusLootRewards;
	private const string BonusSpinsReadyNotificationId = "notif_w2e_bonus_spins_ready";
    /// <summary>
    /// RestoreFromBlobData looks for the manager's data nested under this key, while
    /// GetBlobDataToSave returns the inner dictionary itself.
    /// </summary>
    public const string PERSISTENCE_DICT_KEY = "gm";
    /// <summary>
    /// Keys of each wheel's nested save data inside the manager dictionary; saving and restoring
    /// must use the same keys.
    /// </summary>
    private const string PERSISTENCE_DICT_GBOARD_KEY = "gb";
    private const string PERSISTENCE_DICT_QUEST_KEY = "q";
    
    //Experiment
    private const string FEATURE_EXPERIMENT = "tt_w2e_game";
    /// <summary>
    /// Experiment names read through EosManager by the static flag properties below.
    /// </summary>
    private const string ZONE_FLOW_EXPERIMENT = "tt_w2e_zone_flow";
    private const string BONUS_EXPERIMENT = "tt_w2e_bonus_meter";
    private const string REVAMP_EXPERIMENT = "tt_w2e_wheel_fix";

	private const string REWARD_WHEEL_DIALOG_NAME = "WatchToEarnDialog";

    /// <summary>
    /// Set to the end of the current day by ResetBonusPoints, so once a new day starts it falls at
    /// or before DayStartSeconds and triggers a full reset.
    /// </summary>
    private long _bonusAvailableTimeStamp;
    private string _questId = "QST_WATCH_TO_EARN_GAME";
    /// <summary>
    /// True from the moment an ad is started until the wheel dialog is next opened; it is persisted
    /// so the flow can be resumed after a restart.
    /// </summary>
    private bool _watchedAd;
    private int _bonusPoints;
    private RewardWheelModel _gameBoardRewardWheel;
    private RewardWheelModel _questRewardWheel;
    /// <summary>
    /// Null until a wheel dialog is opened and again after a dialog error; SpinCurrentGameWheel and
    /// WatchVideoForCurrentGame use it without a null check, so a wheel must be selected first.
    /// </summary>
    private RewardWheelModel _currentGameWheel;
    private GameObject _gameDialog;
	private ProtoQuest _watchToEarnQuest;

    private const string BONUS_LOOT_TABLE = "ads_wheel_bonus";
    private const string GAME_BOARD_ITEM_NAME = "Movie_Projector_01";

	//SINGLETON
    public static RewardWheelManager Instance;

    /// <summary>
    /// Only an instance of exactly this type becomes Instance and runs Init; subclasses skip both.
    /// Because Init runs here, both wheel fields are set as soon as construction finishes.
    /// </summary>
    public RewardWheelManager()
    {
        if (this.GetType() == typeof(RewardWheelManager))
        {
            Instance = this;
            Instance.Init();
        }
    }

    /// <summary>
    /// Rolls the bonus loot if needed and returns the key of the first enumerated entry, falling
    /// back to the HardCostCurrency setting when the roll is empty.
    /// </summary>
    public string BONUS_REWARD_ITEM
    {
        get
        {
            var item = (string)SVProtoDatabase.GetSetting("HardCostCurrency");

            CheckBonusLootRewards();
            if (_bonusLootRewards.Count > 0)
            {
                foreach (var kvp in _bonusLootRewards)
                {
                    item = kvp.Key;
                    break;
                }
            }
            return item;
        }
    }

    /// <summary>
    /// Uses the same first entry as BONUS_REWARD_ITEM, so item and amount match while the cache is
    /// unchanged; 3 is returned when the roll is empty.
    /// </summary>
    public int BONUS_REWARD_AMOUNT
    {
        get
        {
            var amount = 3;

            CheckBonusLootRewards();
            if (_bonusLootRewards.Count > 0)
            {
                foreach (var kvp in _bonusLootRewards)
                {
                    amount = kvp.Value;
                    break;
                }
            }
            return amount;
        }
    }

	public long NextBonusTimeStamp { get { return _bonusAvailableTimeStamp; } }
    public int BonusPoints { get { return _bonusPoints; } }
    /// <summary>
    /// The bonus meter fills when the points reach the sum of both wheels' view limits, for example
    /// 5 board views plus 5 quest views gives a maximum of 10.
    /// </summary>
    public int BonusPointsMax { get { return _gameBoardRewardWheel.MaxViews + _questRewardWheel.MaxViews; } }
    public int TotalViews { get { return _gameBoardRewardWheel.NumViews + _questRewardWheel.NumViews; } }
    public bool BonusMeterActive { get { return _gameBoardRewardWheel.HasViews() || _questRewardWheel.HasViews(); } }
    /// <summary>
    /// FEATURE_ON and REVAMP_ON are true for any positive variant, the bonus flag only for variant
    /// 1, and the arrow flag for every variant except 1, including 0.
    /// </summary>
    public static bool FEATURE_ON { get { return EosManager.Instance.GetExperimentVariantAsInt(FEATURE_EXPERIMENT) > 0; } }
    public static bool REVAMP_ON { get { return EosManager.Instance.GetExperimentVariantAsInt(REVAMP_EXPERIMENT) > 0; } }
    public static bool IS_BONUS_EXPERIMENT_ON { get { return EosManager.Instance.GetExperimentVariantAsInt(BONUS_EXPERIMENT) == 1; } }
    private static bool SHOW_ZONE_TRANSITION_ARROW { get { return EosManager.Instance.GetExperimentVariantAsInt(ZONE_FLOW_EXPERIMENT) != 1; } }
    public RewardWheelModel GameBoardRewardWheel { get { return _gameBoardRewardWheel; } }
    public RewardWheelModel QuestRewardWheel { get { return _questRewardWheel; } }
    public RewardWheelModel CurrentGameWheel { get { return _currentGameWheel; } }

    /// <summary>
    /// Both wheels start in the SPIN state. The static error event keeps a reference to this
    /// instance until OnDestroy removes the handler.
    /// </summary>
    private void Init()
    {
		CreateNewGameWheel(RewardWheelModel.WheelType.GAMEBOARD);
		CreateNewGameWheel(RewardWheelModel.WheelType.QUEST);

        RewardWheelDialogViewModel.DialogViewModelError += OnDialogViewModelError;
    }

    private void CreateNewGameWheel(RewardWheelModel.WheelType type)
    {
        if (type == RewardWheelModel.WheelType.GAMEBOARD)
        {
            _gameBoardRewardWheel = new RewardWheelModel(RewardWheelModel.WheelType.GAMEBOARD);
            _gameBoardRewardWheel.ChangeState(RewardWheelModel.GameState.SPIN);
        }

        if (type == RewardWheelModel.WheelType.QUEST)
        {
            _questRewardWheel = new RewardWheelModel(RewardWheelModel.WheelType.QUEST);
            _questRewardWheel.ChangeState(RewardWheelModel.GameState.SPIN);
        }
    }
    
    public void OnDestroy()
    {
        RewardWheelDialogViewModel.DialogViewModelError -= OnDialogViewModelError;
    }

    /// <summary>
    /// Closes the open wheel dialog and shows a localized "closed" notice. The error is logged with
    /// the current wheel's type before that wheel is cleared, so the log must stay ahead of the
    /// reset.
    /// </summary>
    private void OnDialogViewModelError()
    {
        if (_gameDialog != null)
        {
            SVUIManager.Instance.CloseDialog(_gameDialog);
        }

        var dialog = SVGenericMultifunctionDialog.OpenLocalized("AdsRewardWheelClosed_Title", "AdsRewardWheelClosed_Text", "Okay");
        dialog.DismissOnFocusOutside = true;

        SVDebugLog.SplunkLog("A Dialog Error has occured for " + _currentGameWheel.Type, kLogGroup);

        _gameDialog = null;
        _currentGameWheel = null;
    }

    /// <summary>
    /// Spins first, then puts the wheel back into SPIN, in that order.
    /// </summary>
    public void SpinCurrentGameWheel()
    {
        _currentGameWheel.SpinWheel();
        _currentGameWheel.ChangeState(RewardWheelModel.GameState.SPIN);
    }

    /// <summary>
    /// Points are counted only while they have not passed BonusPointsMax. OpenCurrentGameDialog
    /// resets everything once they reach the maximum and neither wheel is waiting to collect.
    /// </summary>
    public void IncrementBonusPoints()
    {
        if (_bonusPoints <= BonusPointsMax)
        {
            _bonusPoints++;
        }
    }

    /// <summary>
    /// Starts a new bonus day: clears the points, drops cached loot so it is rolled again, and
    /// moves availability to today's end. The pending reminder is removed before a new one is
    /// scheduled for that time, so at most one reminder with this id is pending.
    /// </summary>
    public void ResetBonusPoints()
    {
        _bonusPoints = 0;
        _bonusLootRewards = null;
        _bonusAvailableTimeStamp = SVTime.DayEndSeconds();

		LocalNotificationManager.Instance.RemoveLocalNotification(BonusSpinsReadyNotificationId);
		
		var message_txt = ZLoc.T("App", "bonusSpinsReady");
		var notification = new LocalNotif(
			BonusSpinsReadyNotificationId,
			(int) Wellezo.Zdk.LocalNotifications.Zstd.LocalNotificationType.W2E_BONUS_SPINS_READY,
			message_txt,
			_bonusAvailableTimeStamp,
			"bonus_spin_reminder",
			"w2e_game",
			null,
			null,
			null
		);
		LocalNotificationManager.Instance.SetLocalNotification(notification);
    }

    /// <summary>
    /// After a finished ad, the dialog is reopened only if this manager started the ad. An
    /// unfinished ad shows a delayed finish-watching toast, and the dialog opens at once without
    /// the queued path. The scheduled process kills itself after showing the toast so it runs only
    /// once.
    /// </summary>
    public void OnAdViewed(bool viewed = false)
    {
        if (viewed)
        {
            if (_watchedAd)
            {
                OpenCurrentGameDialog(true);
            }
        }
        else
        {
            
            Scheduler scheduler = SchedulerManager.Instance.Scheduler();
            scheduler.CancellableOneTimeCallbackRelative(250, (process) =>
            {
				ToasterHelper.ShowInfoToaster(ZLoc.instance.T("Dialogs", "WatchToEarn_FinishWatching"), 1f);    
                process.Kill();
                process = null;
            });
            
            OpenCurrentGameDialog(false);
        }
    }

    /// <summary>
    /// Rolls the bonus table only when nothing is cached.
    /// </summary>
    void CheckBonusLootRewards()
    {
        //This is a stop just in case the player hasn't visited the wheel today
        if (_bonusLootRewards == null)
        {
            _bonusLootRewards = LootTableManager.Instance.RollDoobers(new LootArgs(BONUS_LOOT_TABLE));
        }
    }

    /// <summary>
    /// Does nothing without a selected wheel. Otherwise it applies the daily or full-meter reset,
    /// restarts a wheel that is waiting for more spins, opens the dialog, clears _watchedAd and
    /// requests a save so the cleared flag persists.
    /// </summary>
    private void OpenCurrentGameDialog(bool isQueuedAfterAd = false)
    {
        if (_currentGameWheel != null)
        {
            // Example: a timestamp set by ResetBonusPoints yesterday equals yesterday's day end,
            // which is not after today's start, so ResetAll runs on the first open of the day. A
            // full meter also resets, unless a wheel is in COLLECT and still holds a prize.
            if (_bonusAvailableTimeStamp <= SVTime.DayStartSeconds()
                || (_bonusPoints >= BonusPointsMax && _gameBoardRewardWheel.CurrentState != RewardWheelModel.GameState.COLLECT
                && _questRewardWheel.CurrentState != RewardWheelModel.GameState.COLLECT)
            )
            {
                ResetAll();
            }

            //This is for if you visited the page after the level up wheel and have more views to spin
            if (_currentGameWheel.CurrentState == RewardWheelModel.GameState.GETMORESPINS && _currentGameWheel.HasViews())
            {
                _currentGameWheel.StartNewGame();
            }

            CheckBonusLootRewards();
            // Queued after an ad, the dialog may open later. _gameDialog is therefore set only
            // inside the open callback, which also shows the thanks toast.
            if (isQueuedAfterAd)
            {
                var prefab = SVUIManager.Instance.GetCustomDialogPrefab( REWARD_WHEEL_DIALOG_NAME );
                SVUIManager.Instance.QueueOrOpenDialog(prefab, true, (dialog, data) =>
                {
                    _gameDialog = dialog;
                    Scheduler scheduler = SchedulerManager.Instance.Scheduler();
                    scheduler.CancellableOneTimeCallbackRelative(250, (process) =>
                    {
                        ToasterHelper.ShowInfoToaster(ZLoc.instance.T("Dialogs", "WatchToEarn_ThanksForWatching"), 1f);
                        process.Kill();
                        process = null;
                    });
                } );
            }
            else
            {
                // Opening without a finished ad means an earlier spin was interrupted, so SPINNING
                // and DETERMINING_PRIZE wheels are reset before the dialog shows.
                switch (_currentGameWheel.CurrentState)
                {
                    case RewardWheelModel.GameState.SPINNING:
                    case RewardWheelModel.GameState.DETERMINING_PRIZE:
                        _currentGameWheel.ResetGame();
                        break;
                    case RewardWheelModel.GameState.SPIN: //if you closed the game between selecting video and viewing the video
                        if (_watchedAd)
                        {
                            _currentGameWheel.ResetGame();
                        }
                        break;
                }

                // Every other dialog is closed so the wheel dialog opens alone and its handle is
                // kept for later closing.
                SVUIManager.Instance.CloseAllDialogs();

                _gameDialog = SVUIManager.Instance.OpenDialogByName( REWARD_WHEEL_DIALOG_NAME );    
            }
            _watchedAd = false;

            SVGameManager.RequestSaveUserBlob();
        }
    }

    /// <summary>
    /// Requires the game_board feature. Ads count as available only when the platform can show a
    /// board video and at least one wheel still has views. Without ads, one of three dialogs is
    /// shown, depending on the revamp flag and on whether views remain, and each is tracked as a
    /// view-surfacing stat.
    /// </summary>
    public void OpenGameBoardWheelDialog()
    {
        if (AdsPlatformManager.Instance.IsFeatureEnabled("game_board", false))
        {
            bool hasAds = AdsPlatformManager.Instance.CanShowVideoAd(AdsPlatformManager.GAMEBOARD_SLOT_ID, AdsPlatformManager.CURRENT_PLATFORM) && HasViews();
            if (!hasAds)
            {
                if (!REVAMP_ON)
                {
                    var replacements = new Dictionary<string, object>();
                    // The countdown to tomorrow is formatted into the timeAvailable replacement,
                    // and the same key is handed to the dialog as its seconds-until-tomorrow
                    // replacement.
                    replacements["timeAvailable"] = SVTime.SecondsAsFormattedString(System.Convert.ToInt32(SVTime.SecondsUntilTomorrow(null)), 3, "dhms%");
										
                    var dialog = SVGenericMultifunctionDialog.OpenLocalized("WatchToEarn_NoVideos_Title", "WatchToEarn_NoVideos_Game", "OK");
                    dialog.SetLocReplacements(replacements);
                    dialog.SecondsUntilTomorrowReplacement = "timeAvailable";
                    dialog.DismissOnFocusOutside = true;
                    StatManager.Instance.TrackCount(
                        "game_actions",
                        "w2e",
                        AdsPlatformManager.Instance.GetTypeForSlotID(null),
                        "view_surfacing",
                        null,
                        "no_ads_dialog",
                        AdsPlatformManager.Instance.GetViewsAvailable()
                    );
                }
                else if (!HasViews())
                {
                    var replacements = new Dictionary<string, object>();
                    replacements["timeAvailable"] = SVTime.SecondsAsFormattedString(System.Convert.ToInt32(SVTime.SecondsUntilTomorrow(null)), 3, "dhms%");
										
                    var dialog = SVGenericMultifunctionDialog.OpenLocalized("W2E_Revamp_Dialog_S3_Title", "W2E_Revamp_Dialog_S3_Body", "W2E_Revamp_Dialog_S3_Button");
                    dialog.SetLocReplacements(replacements);
                    dialog.SecondsUntilTomorrowReplacement = "timeAvailable";
                    dialog.DismissOnFocusOutside = true;
                    StatManager.Instance.TrackCount(
                        "game_actions",
                        "w2e",
                        AdsPlatformManager.Instance.GetTypeForSlotID( "game_board" ),
                        "view_surfacing",
                        null,
                        "ad_cooldown",
                        1
                    );
                }
                else
                {
                    // Views remain but no video can be shown right now.
                    var dialog = SVGenericMultifunctionDialog.OpenLocalized("W2E_Revamp_Dialog_S1_Title", "W2E_Revamp_Dialog_S1_Body", "W2E_Revamp_Dialog_S1_Button");
                    StatManager.Instance.TrackCount(
                        "game_actions",
                        "w2e",
                        AdsPlatformManager.Instance.GetTypeForSlotID( "game_board" ),
                        "view_surfacing",
                        null,
                        "no_ads_dialog",
                        AdsPlatformManager.Instance.GetViewsAvailable());
                }
            }
            else
            {
                if (_gameBoardRewardWheel != null)
                {
                    //This is for someone coming into the dialog that was showing ads but ran out of ad views or 
                    //went away and everything else was done and they came back to see more ads.
                    if (_gameBoardRewardWheel.RetryGenerate)
                    {
                        _gameBoardRewardWheel.GenerateRewards();
                    }

                    // A wheel without views is marked as run out instead of restarted; only a
                    // wheel with views in GETMORESPINS begins a new game.
                    if (!_gameBoardRewardWheel.HasViews())
                    {
                        _gameBoardRewardWheel.SetRanOutOfViews();
                    }
                    else if(_gameBoardRewardWheel.CurrentState == RewardWheelModel.GameState.GETMORESPINS)
                    {
                        _gameBoardRewardWheel.StartNewGame();
                    }

                    _currentGameWheel = _gameBoardRewardWheel;
                    OpenCurrentGameDialog();
                }
            }
        } else
        {
            // Only the level gate produces feedback, showing the unlock level from settings; other
            // disable reasons open nothing.
            if (AdsPlatformManager.GetDisableReason() == "Level"){
                var dialog = SVGenericMultifunctionDialog.OpenLocalized("WatchToEarn_VideoConfirm_Title", "WatchToEarn_UnlocksAtLevel", "OK");
                dialog.DismissOnFocusOutside = true;
                var replacements = new Dictionary<string, object>();
                replacements["level"] = (int)(SVProtoDatabase.GetSetting("WatchToEarnLevelGate"));
                dialog.SetLocReplacements(replacements);
            }
        }
    }

    /// <summary>
    /// Prepares the quest wheel with the same regenerate, run-out or restart steps as the board
    /// wheel, but with no feature or ad availability check before opening.
    /// </summary>
    public void OpenQuestWheelDialog()
    {
        if (_questRewardWheel != null)
        {
            //This is for someone coming into the dialog that was showing ads but ran out of ad views or 
            //went away and everything else was done and they came back to see more ads.
            if (_questRewardWheel.RetryGenerate)
            {
                _questRewardWheel.GenerateRewards();
            }

            if (!_questRewardWheel.HasViews())
            {
                _questRewardWheel.SetRanOutOfViews();
            }
            else if (_questRewardWheel.CurrentState == RewardWheelModel.GameState.GETMORESPINS)
            {
                _questRewardWheel.StartNewGame();            
            }

            _currentGameWheel = _questRewardWheel;
            OpenCurrentGameDialog();
            
        }

    }

    /// <summary>
    /// Closes the dialog and puts the wheel back into SPIN before the ad. The flag set afterwards
    /// and the save let OpenCurrentGameDialog tell that an ad was started, including across a
    /// restart.
    /// </summary>
    public void WatchVideoForCurrentGame()
    {
        SVUIManager.Instance.CloseDialog(_gameDialog);
        _currentGameWheel.ChangeState(RewardWheelModel.GameState.SPIN);

        // The slot id follows the wheel type: the board wheel maps to "game_board", every other
        // wheel to "quest".
        string slotId = _currentGameWheel.Type == RewardWheelModel.WheelType.GAMEBOARD ? "game_board" : "quest";
        if ( AdsPlatformManager.CURRENT_PLATFORM == "unity" ) 
        {
            // On the unity platform the reward offer is tracked as displayed and then as accepted,
            // in that order, before the ad is shown.
            UnityAdsBootstrap.UnityAdsPackage.WatchToEarnTrackerService.TrackProposeReward( AdsPlatformManager.GetSlotIDForType( slotId ), Wellezo.Ads.UnityAdsWrapper.WatchToEarnTrackerServiceBase.ProposeRewardStage.Displayed );
            UnityAdsBootstrap.UnityAdsPackage.WatchToEarnTrackerService.TrackProposeReward( AdsPlatformManager.GetSlotIDForType( slotId ), Wellezo.Ads.UnityAdsWrapper.WatchToEarnTrackerServiceBase.ProposeRewardStage.Accepted );
        }

        AdsPlatformManager.Instance.ShowVideoAd(slotId, false, AdsPlatformManager.CURRENT_PLATFORM);

        _watchedAd = true;
        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// Regenerates both wheels if they asked for it, then switches the current wheel to the other
    /// one. It restarts a tutorial quest that points the player to the other wheel, choosing the
    /// arrow or open variant by experiment.
    /// </summary>
    public void OnMoreButtonClicked()
    {        
        SVUIManager.Instance.CloseDialog(_gameDialog);

        if (_questRewardWheel.RetryGenerate)
        {
            _questRewardWheel.GenerateRewards();
        }
        if (_gameBoardRewardWheel.RetryGenerate)
        {
            _gameBoardRewardWheel.GenerateRewards();
        }

        //This is to pass the flow back and forth - easier to fake it up
        ProtoQuest quest = null;
        if (_currentGameWheel == _questRewardWheel)
        {
            _currentGameWheel = _gameBoardRewardWheel;
            // The board quest is chosen only when the projector object exists in the scene;
            // without it no quest is started.
            GameObject gameBoardObj = GameActionUtils.FindObjectByName(GAME_BOARD_ITEM_NAME);

            if (gameBoardObj != null)
            {
                if (SHOW_ZONE_TRANSITION_ARROW)
                {
                    quest = SVQuestManager.Instance.GetQuest("FTUE_WatchToEarn_PointGB");
                }
                else
                {
                    quest = SVQuestManager.Instance.GetQuest("FTUE_WatchToEarn_OpenGB");
                }
            }
        }
        else
        {                   
            _currentGameWheel = _questRewardWheel;
            
            if (SHOW_ZONE_TRANSITION_ARROW)
            {
                quest = SVQuestManager.Instance.GetQuest("FTUE_WatchToEarn_PointQuest");
            }
            else
            {
                quest = SVQuestManager.Instance.GetQuest("FTUE_WatchToEarn_OpenQuest");
            }
        }

        if (quest != null)
        {
            // The quest is reset before it is started so it runs again from its beginning even if
            // it ran before.
            SVQuestManager.Instance.ResetQuest(quest, false);
            SVQuestManager.Instance.StartQuest(quest, false);
        }

    }

    /// <summary>
    /// Combined views across both wheels; HasViews is true when either wheel alone has views.
    /// </summary>
    public int GetViewsAvailable()
    {
        return _questRewardWheel.GetViewsAvailable() + _gameBoardRewardWheel.GetViewsAvailable();        
    }

    public bool HasViews()
    {
        return _questRewardWheel.HasViews() || _gameBoardRewardWheel.HasViews();
    }

	/// <summary>
	/// The quest is looked up once and cached; a null result is looked up again on the next call.
	/// </summary>
	public ProtoQuest GetQuest () 
	{
		if (_watchToEarnQuest == null)
		{
			_watchToEarnQuest = SVQuestManager.Instance.GetQuest(_questId);
		}
		return _watchToEarnQuest;
	}

    public void IncrementViews()
    {
        //No implementation - this is just required to conform to the interface.
    }

    //SAVE & RESTORE
    public BlobSaveDictionary GetBlobDataToSave()
    {
        // Wheel entries are added only for wheels that exist. The short keys w, bp and nbts must
        // match the ones read in RestoreFromBlobData.
        BlobSaveDictionary membersAndValues = new BlobSaveDictionary();

        if (_gameBoardRewardWheel != null)
        {
            membersAndValues.Add(PERSISTENCE_DICT_GBOARD_KEY, _gameBoardRewardWheel.GetBlobDataToSave());
        }
        if (_questRewardWheel != null)
        {
            membersAndValues.Add(PERSISTENCE_DICT_QUEST_KEY, _questRewardWheel.GetBlobDataToSave());
        }

        membersAndValues.Add("w", _watchedAd);
        membersAndValues.Add("bp", _bonusPoints);
        membersAndValues.Add("nbts", _bonusAvailableTimeStamp);

        return membersAndValues;
    }
    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        // Without the manager dictionary nothing is restored and the current state stays. Missing
        // keys keep the present values, because each current value is passed as the default.
        Dictionary<string, object> managerDict = System.Collections.Generic.WellezoUtil.GetDictionary(membersAndValues, PERSISTENCE_DICT_KEY);
        if (managerDict != null)
        {
            Dictionary<string, object> gameboardDict = System.Collections.Generic.WellezoUtil.GetDictionary(managerDict, PERSISTENCE_DICT_GBOARD_KEY);
            _gameBoardRewardWheel.RestoreFromBlobData(gameboardDict);

            Dictionary<string, object> questDict = System.Collections.Generic.WellezoUtil.GetDictionary(managerDict, PERSISTENCE_DICT_QUEST_KEY);
            _questRewardWheel.RestoreFromBlobData(questDict);

            _bonusAvailableTimeStamp = System.Collections.Generic.WellezoUtil.GetOrDefault(managerDict, "nbts", _bonusAvailableTimeStamp);

            // A timestamp from before today's start means the saved points belong to an earlier
            // day. In that case the bonus is reset and a new reminder scheduled instead of loading
            // bp.
            if (_bonusAvailableTimeStamp < SVTime.DayStartSeconds())
            {
                ResetBonusPoints();
            }
            else
            {
                _bonusPoints = System.Collections.Generic.WellezoUtil.GetOrDefault(managerDict, "bp", _bonusPoints);
            }
            _watchedAd = System.Collections.Generic.WellezoUtil.GetOrDefault(managerDict, "w", _watchedAd);
        }
    }

    /// <summary>
    /// The platform argument is not used. Without a current wheel, the item defaults to "coin" and
    /// the amount below to 30.
    /// </summary>
    public string GetW2EReward(string platform)
    {
        return _currentGameWheel != null ? _currentGameWheel.GetRewardItem() : "coin";
    }

    public int GetW2ERewardAmount(string platform)
    {
        return _currentGameWheel != null ? _currentGameWheel.GetRewardAmount() : 30;
    }

    /// <summary>
    /// Full reset of the bonus meter and both wheels' views, after which the ads platform manager
    /// is told to update its view counts.
    /// </summary>
    private void ResetAll()
    {
        ResetBonusPoints();
        _questRewardWheel.ForceResetViews();
        _gameBoardRewardWheel.ForceResetViews();
        AdsPlatformManager.Instance.RaiseUpdateViews();
    }
}
