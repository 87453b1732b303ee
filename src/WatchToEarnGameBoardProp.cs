/*
 * Backs the game-board watch-to-earn button. Its bindable flags decide whether the button shows
 * and looks active, and OnClick sends a tap to the reward wheel, a video ad or an explanatory
 * dialog. Start subscribes to experiment, ad-view and nine-second periodic events, and each of
 * them calls RefreshProperties to republish all four flags; OnDestroy removes those subscriptions.
 * _expLoaded is set only once experiments load, and it gates GameModeOn, Active and Enabled,
 * except when Enabled handles the offline revamp case. Every tap path that opens something also
 * records a view_surfacing count.
 */
using System.Collections.Generic;

public class WatchToEarnGameBoardProp : ViewModelBase {
    /// <summary>
    /// Set in OnExperimentsLoaded and never cleared here. Until then GameModeOn is false, and
    /// Enabled and Active are false, except that Enabled returns true offline under the revamp.
    /// </summary>
    private bool _expLoaded;

    public WatchToEarnGameBoardProp() { }

    public override void Initialize(ViewModelBase parent, params object[] models) {
        base.Initialize(parent, models);
    }

    public void OnClick() {
        // Under the revamp, being offline takes precedence over every other path: the player gets
        // an offline dialog instead of the wheel or a video. This matches Enabled, which returns
        // true offline so the button still shows.
        if (RewardWheelManager.REVAMP_ON) {
            if (!NetStatus.IsOnline()) {
                SVGenericMultifunctionDialog dlg = SVGenericMultifunctionDialog.OpenLocalized("W2E_Revamp_Dialog_S2_Title", "W2E_Revamp_Dialog_S2_Body", new string[] { "W2E_Revamp_Dialog_S2_Button" });
                dlg.DismissOnFocusOutside = true;

                // Tagged offline_dialog so that offline taps are counted apart from the
                // watch_dialog taps below.
                StatManager.Instance.TrackCount(
                    "game_actions",
                    "w2e",
                    AdsPlatformManager.Instance.GetTypeForSlotID("game_board"),
                    "view_surfacing",
                    null,
                    "offline_dialog",
                    1);
            }
            else if (GameModeOn) {
                // GameModeOn needs experiments loaded and the wheel feature on; in that case the
                // tap opens the reward wheel rather than going to the video path.
                OnPlayGame();

                StatManager.Instance.TrackCount(
                    "game_actions",
                    "w2e",
                    AdsPlatformManager.Instance.GetTypeForSlotID("game_board"),
                    "view_surfacing",
                    null,
                    "watch_dialog",
                    1);
            }
            else {
                OnViewNormalW2E();

                StatManager.Instance.TrackCount(
                    "game_actions",
                    "w2e",
                    AdsPlatformManager.Instance.GetTypeForSlotID("game_board"),
                    "view_surfacing",
                    null,
                    "watch_dialog",
                    1);
            }
        }
        else {
            // Without the revamp there is no offline check. The same two routes are taken, and one
            // watch_dialog count is recorded for either of them.
            if (GameModeOn) {
                OnPlayGame();
            }
            else {
                OnViewNormalW2E();
            }

            StatManager.Instance.TrackCount(
                    "game_actions",
                    "w2e",
                    AdsPlatformManager.Instance.GetTypeForSlotID("game_board"),
                    "view_surfacing",
                    null,
                    "watch_dialog",
                    1);
        }
    }

    private void OnPlayGame() {
        RewardWheelManager.Instance.OpenGameBoardWheelDialog();
    }

    /// <summary>
    /// Picks one outcome in priority order: IsIDFAEnabled false shows the IDFA-off dialog; a
    /// playable ad with views left starts the game_board video; a "Level" disable reason shows the
    /// unlock-level dialog; anything else shows the no-videos dialog. OnClick ignores the returned
    /// value.
    /// </summary>
    private bool OnViewNormalW2E() {
        AdsPlatformManager platformManager = AdsPlatformManager.Instance;
        bool idfaEnabled = AdsPlatformManager.IsIDFAEnabled();
        // Needs both the game_board feature flag and the platform's readiness check for the
        // game-board slot. The video starts only if HasViews also reports views left.
        bool adAvailable = platformManager.IsFeatureEnabled("game_board", false) && platformManager.CanShowVideoAd(AdsPlatformManager.GAMEBOARD_SLOT_ID, AdsPlatformManager.CURRENT_PLATFORM);

        if (!idfaEnabled) {
            SVGenericMultifunctionDialog iddfaDialog = SVGenericMultifunctionDialog.OpenLocalized("WatchToEarn_IDFAOff_Title", "WatchToEarn_IDFAOff_Text", new string[] { "Okay" });
            iddfaDialog.DismissOnFocusOutside = true;
        }
        else if (adAvailable && AdsPlatformManager.Instance.HasViews()) {
            platformManager.ShowVideoAd("game_board", true, AdsPlatformManager.CURRENT_PLATFORM);
        }
        else if (AdsPlatformManager.GetDisableReason() == "Level") {
            SVGenericMultifunctionDialog dlg = SVGenericMultifunctionDialog.OpenLocalized(
                "WatchToEarn_VideoConfirm_Title",
                "WatchToEarn_UnlocksAtLevel",
                new string[] { "OK" });
            dlg.DismissOnFocusOutside = true;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // The setting is unboxed with an int cast, so it must hold an int. It is passed to the
            // dialog as the "level" replacement.
            parameters["level"] = (int)SVProtoDatabase.GetSetting("WatchToEarnLevelGate");
            dlg.SetLocReplacements(parameters);
        }
        else {
            SVGenericMultifunctionDialog dlg = SVGenericMultifunctionDialog.OpenLocalized(
                "WatchToEarn_NoVideos_Title",
                "WatchToEarn_NoVideos_Text",
                new string[] { "OK" });
            dlg.DismissOnFocusOutside = true;

            // Unlike the other counts, the value recorded here is the number of views available,
            // and the type is looked up with a null slot ID.
            StatManager.Instance.TrackCount(
                "game_actions",
                "w2e",
                AdsPlatformManager.Instance.GetTypeForSlotID(null),
                "view_surfacing",
                null,
                "no_ads_dialog",
                AdsPlatformManager.Instance.GetViewsAvailable());
        }
        return true;
    }

    /// <summary>
    /// Handlers are attached before the first RefreshProperties so that later changes are not
    /// missed. Initialize(null) covers the case where nothing initialized this view model
    /// beforehand.
    /// </summary>
    private void Start() {
        SVExperimentManagerBase.OnNewExperimentOverrides += OnExperimentsLoaded;
        EosManager.Instance.ExperimentsInitialized += OnExperimentsLoaded;
        AdsPlatformManager.OnUpdateViews += RefreshProperties;
        SVGameNotifications.PeriodicUpdate9Sec += RefreshProperties;

        if(!IsInitialized) {
            Initialize(null);
        }
        RefreshProperties();
    }

    /// <summary>
    /// The EosManager handler is removed only while that instance still exists. The static events
    /// are unsubscribed unconditionally so they stop calling into a destroyed object.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        if(EosManager.Instance != null) {
            EosManager.Instance.ExperimentsInitialized -= OnExperimentsLoaded;
        }
        AdsPlatformManager.OnUpdateViews -= RefreshProperties;
        SVGameNotifications.PeriodicUpdate9Sec -= RefreshProperties;
        SVExperimentManagerBase.OnNewExperimentOverrides -= OnExperimentsLoaded;
    }

    /// <summary>
    /// Reached from two events, but it detaches only from ExperimentsInitialized. Later experiment
    /// overrides therefore keep rerunning it and republishing the flags.
    /// </summary>
    private void OnExperimentsLoaded() {
        _expLoaded = true;

        RefreshProperties();

        EosManager.Instance.ExperimentsInitialized -= OnExperimentsLoaded;
    }

    public bool GameModeOn {
        // Example: with experiments loaded but the wheel FEATURE_ON false, this is false, so taps
        // go to OnViewNormalW2E.
        get { return _expLoaded && RewardWheelManager.FEATURE_ON; }
    }

    /// <summary>
    /// Decides whether the button is shown. Offline under the revamp it returns true so the offline
    /// dialog stays reachable. Otherwise the game_board flag is forced off for the "Memory Size"
    /// reason or any reason containing tt_w2e, and forced back on for "Level" so the gate dialog
    /// can open.
    /// </summary>
    public bool Enabled {
        get {
            if (RewardWheelManager.REVAMP_ON && !NetStatus.IsOnline()) {
                return true;
            }

            bool flagOn = AdsPlatformManager.Instance.IsFeatureEnabled("game_board", false);

            if(AdsPlatformManager.GetDisableReason() == "Memory Size" || AdsPlatformManager.GetDisableReason().Contains("tt_w2e")) {
                flagOn = false;
            }
            
            // Order matters: the two overrides above run first, and "Level" can match neither of
            // them, so this re-enable never undoes them.
            if (!flagOn && AdsPlatformManager.GetDisableReason() == "Level") {
                flagOn = true;
            }

            bool canShowVideoAd = AdsPlatformManager.Instance.CanShowVideoAd(AdsPlatformManager.GAMEBOARD_SLOT_ID, AdsPlatformManager.CURRENT_PLATFORM);
            // Under the revamp the button shows even when no ad can play, because OnClick explains
            // why. Example: revamp on, online, experiments loaded and reason "Level" gives true,
            // and canShowVideoAd is ignored.
            if (RewardWheelManager.REVAMP_ON) {
                return _expLoaded && flagOn; //Show the button if we can
            }

            return (_expLoaded && canShowVideoAd && flagOn);
        }
    }

    /// <summary>
    /// Without the revamp, Active mirrors GameModeOn. With it, Active needs experiments loaded,
    /// views left, the feature flag and ad readiness, and unlike Enabled there is no "Level"
    /// re-enable.
    /// </summary>
    public bool Active {
        get {
            if (!RewardWheelManager.REVAMP_ON) {
                return GameModeOn;
            }

            bool flagOn = AdsPlatformManager.Instance.HasViews() && AdsPlatformManager.Instance.IsFeatureEnabled("game_board", false);

            if (AdsPlatformManager.GetDisableReason() == "Memory Size" || AdsPlatformManager.GetDisableReason().Contains("tt_w2e")) {
                flagOn = false;
            }

            bool canShowVideoAd = AdsPlatformManager.Instance.CanShowVideoAd(AdsPlatformManager.GAMEBOARD_SLOT_ID, AdsPlatformManager.CURRENT_PLATFORM);

            return (_expLoaded && canShowVideoAd && flagOn);
        }
    }

    /// <summary>
    /// Ignores experiments and disable reasons; only remaining views and the game_board feature
    /// flag count.
    /// </summary>
    public bool VideosAvailable {
        get {
            AdsPlatformManager platformManager = AdsPlatformManager.Instance;
            return platformManager.HasViews() && platformManager.IsFeatureEnabled("game_board", false);
        }
    }

    /// <summary>
    /// Republishes all four flags together because each one reads shared ad and experiment state,
    /// and no event says which flag changed.
    /// </summary>
    private void RefreshProperties() {
        NotifyPropertyChanged("GameModeOn");
        NotifyPropertyChanged("Active");
        NotifyPropertyChanged("Enabled");
        NotifyPropertyChanged("VideosAvailable");
    }
}
