/*
 * Drives rewarded videos and a branded HUD interstitial through an ads runner for the
 * watch-to-earn manager. The runner is set up on the first authenticate event, with a targeting
 * context built from the current session and an environment chosen from the ZadeEnvironment
 * setting. PreCacheAndShowVideoAd creates a fresh rewarded ad, opens a loading dialog and starts a
 * half-second polling coroutine on the manager, which shows the ad once it is available or gives
 * up at the manager's load threshold. Dismissal and load or display failures dispose the ad and
 * close the dialog; a credit event validates the credit before the reward dialog, and
 * NotifyCreditGranted later acknowledges it. WatchToEarnZadeBH keeps one precached interstitial,
 * rebuilding it after dismissal and retrying failures up to five times in a row.
 */
using System;
using System.Collections;
using UnityEngine;
using Wellezo.ZAP.Unity;
using Legacy.Wellezo.Zdk;

/// <summary>
/// Implementation of AdsPlatform for ZADE platform
/// </summary>
public class WatchToEarnZade : IAdsPlatform
{
    public static WatchToEarnZade Instance;

    /// <summary>
    /// Static, so a later instance reuses a runner that has already started. setupZade builds a new
    /// one only when it is missing or not started.
    /// </summary>
    static AdsRunner _runner; // zapper
    TargetingContext _context; // zapper
    RewardedAd _rewardedAd; // zapper
    /// <summary>
    /// Recreated on every setupZade call, using the runner current at that moment.
    /// </summary>
    WatchToEarnZadeBH _brandedHud; // zapper
    /// <summary>
    /// Held from its credit event until NotifyCreditGranted acknowledges and disposes it.
    /// </summary>
    Credit _credit; // zapper

    /// <summary>
    /// UTC time at which the current rewarded ad was displayed.
    /// </summary>
    DateTime _displayedStartTime;

    GameObject _loadingDialog;
    /// <summary>
    /// Seconds spent polling in checkAvailability. It is reset to 0 for each request and compared
    /// with AD_LOAD_THRESHOLD to tell success from timeout.
    /// </summary>
    float _secsWaitingOnLoad;
    string _currentSlotId;
    AdsPlatformManager.OnVideoFinishedDelegate W2EOnVideoFinished = null;
    AdsPlatformManager.ShowRewardDialogDelegate W2EShowRewardDialog = null;

    public const String ENVIRONMENT_SETTING_KEY = "ZadeEnvironment";

    const String STAGING_ENV_SETTING = "staging";

    /// <summary>
    /// The polling coroutine started on the manager, kept so that ShowVideoAd and cleanupRewardedAd
    /// can stop it.
    /// </summary>
    private IEnumerator _coroutine;

    /// <summary>
    /// Class constructor. Should not be called directly.  Use <see cref="AdsPlatformManager.Initialize()"/> instead.
    /// </summary>
    public WatchToEarnZade()
    {
        // The static events are subscribed only while no instance exists, so later instances don't
        // add duplicate handlers; the handlers stay bound to this first instance.
        if (Instance == null)
        {
            Credit.CreditAvailable += onCreditAvailable;
            SVEngineNotifications.Authenticate += onAuthenticate;
        }

        if (GetType() == typeof(WatchToEarnZade))
            Instance = this;
    }

    /// <summary>
    /// Initialize callbacks for the ad platform.
    /// </summary>
    /// <param name="srd">Callback to set up ad dialog.</param>
    /// <param name="ovf">Callback for when video finished playing.</param>
    public void Init(AdsPlatformManager.ShowRewardDialogDelegate srd, AdsPlatformManager.OnVideoFinishedDelegate ovf)
    {
        W2EShowRewardDialog = srd;
        W2EOnVideoFinished = ovf;
    }

    /// <summary>
    /// Called before AdsPlatformManager.Destroy().
    /// </summary>
    public void Destroy()
    {
    }

    /// <summary>
    /// Gets the current slotid.
    /// </summary>
    /// <returns>the slotid string.</returns>
    public string CurrentSlotId()
    {
        return _currentSlotId;
    }

    #region Rewarded
    /// <summary>
    /// Removes itself after the first load, so the precache hook fires once per ad.
    /// </summary>
    void onPreCachedAdLoaded(System.Object sender, EventArgs e)
    {
        var rev = (RewardedAd)sender;
        rev.AdLoaded -= onPreCachedAdLoaded;
    }

    /// <summary>
    /// Polls every checkEverySecs until the ad is available or the accumulated wait reaches
    /// AD_LOAD_THRESHOLD. Example with 0.5 and a threshold of 3: an ad ready at the fifth check
    /// leaves the counter at 2, so it is shown; an ad that is never ready lets the counter reach 3,
    /// and the timeout branch runs.
    /// </summary>
    IEnumerator checkAvailability(float checkEverySecs)
    {
        while(_secsWaitingOnLoad < AdsPlatformManager.AD_LOAD_THRESHOLD)
        {
            if (_rewardedAd != null && _rewardedAd.Available)
            {
                break;
            }
            _secsWaitingOnLoad += checkEverySecs;

            yield return new WaitForSeconds(checkEverySecs);
        }

        CloseLoadingDialog();

        // The counter stays below the threshold only when the loop broke early on an available ad.
        if (_secsWaitingOnLoad < AdsPlatformManager.AD_LOAD_THRESHOLD)
        {
            ShowVideoAd();

            StatManager.Instance.TrackCount(
                "game_stats",
                "w2e",
                "ad_inventory",
                "ad_available",
                1);
        }
        else
        {
            // On timeout the pending ad is detached and disposed before the failure dialog, so a
            // late load can't reach its handlers.
            cleanupRewardedAd(ref _rewardedAd);

            // play the old V4VC that says video isn't available
            SVGenericMultifunctionDialog.OpenLocalized(
                "WatchToEarn_V4VCFailed_Title",
                "WatchToEarn_V4VCFailed_Text",
                new string[] { "OK" });

            StatManager.Instance.TrackCount(
                "game_stats",
                "w2e",
                "ad_inventory",
                "ad_not_available",
                1);

            AdsPlatformManager.Instance.OnAdFailedToDisplay();
        }
    }

    void CloseLoadingDialog()
    {
        if (_loadingDialog != null)
        {
            SVUIManager.Instance.CloseDialog(_loadingDialog, false);
            _loadingDialog = null;
        }
    }

    /// <summary>
    /// Whether or not it is possible to display a video ad.
    /// </summary>
    /// <param name="slotId">The slotId (game_board, dailybonus, *, etc.) for which to check</param>
    /// <returns>
    /// True if the user qualifies for video recording.
    /// </returns>
    public bool CanShowVideoAd(string slotId)
    {
        // Checks only that the manager and the runner exist, not ad inventory; inventory is
        // covered by the polling in checkAvailability.
        return AdsPlatformManager.Instance != null && _runner != null;
    }

    /// <summary>
    /// Runs once: it unsubscribes itself after setup, so later authentications don't rebuild the
    /// runner here.
    /// </summary>
    void onAuthenticate(WellezoUsersession session, bool autoFlag)
    {
        setupZade();
        SVEngineNotifications.Authenticate -= onAuthenticate;
    }

    void setupZade()
    {
        if (_runner == null || !_runner.Started)
        {
            string environment = (string)SVProtoDatabase.GetSetting(ENVIRONMENT_SETTING_KEY);

            {
                _runner = new AdsRunner();
                // This will behave differently on different platforms
                setupContext();

                AdClientConfigOptions adClientConfigOptions = new AdClientConfigOptions();
                // The setting must be a non-null string. "staging" in any letter case turns on
                // development mode and the staging environment; any other value selects
                // production.
                if (environment.ToLower() == STAGING_ENV_SETTING)
                {
                    adClientConfigOptions.DevelopmentModeEnabled = true;
                }

                _runner.Start(_context, WellezoConstants.AppId, (int)WellezoConstants.ClientId, adClientConfigOptions);
                if (environment.ToLower() == STAGING_ENV_SETTING)
                {
                    _runner.SetEnvironment(AdsRunner.ZAPEnvironment.staging);
                }
                else
                {
                    _runner.SetEnvironment(AdsRunner.ZAPEnvironment.production);
                }
            }
        }

        // Built even when the runner was already running, replacing any earlier branded HUD
        // helper.
        _brandedHud = new WatchToEarnZadeBH(_runner);
    }

    /// <summary>
    /// Does nothing until the runner has started. An existing ad is cleaned up first so its
    /// handlers and resources are released. _currentSlotId changes only when a new ad is actually
    /// created.
    /// </summary>
    void createRewardedAd(ref RewardedAd ad, string slotId)
    {
        if (_runner == null || !_runner.Started)
            return;

        if (ad != null)
        {
            cleanupRewardedAd(ref ad);
            ad = null;
        }

        ad = new RewardedAd(slotId);
        if (ad == null) return;

        ad.AdLoaded += onRewardedAdLoaded;
        ad.AdDisplayed += onRewardedAdDisplayed;
        ad.AdClicked += onRewardedAdClicked;
        ad.AdDismissedWithResult += onRewardedAdDismissed;
        ad.AdFailedToDisplay += onRewardedAdFailedToDisplay;
        ad.AdFailedToLoad += onRewardedAdFailedToLoad;

        _currentSlotId = slotId;
    }

    void setupContext()
    {
        _context = new TargetingContext();

        // Without a current session the context gets neither user auth info nor a player ID.
        var session = DapiClientV2.Singleton == null || DapiClientV2.Singleton.CurrentSessionObject == null ? null : DapiClientV2.Singleton.CurrentSessionObject;
        if (session != null)
        {
            _context.UserAuthInfo(WellezoConvert.ToStringInvariant( session.SnId),WellezoConvert.ToStringInvariant( session.Zid), session.SessionToken);
            _context.PlayerId = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
        }
        else
        {
        }
    }

    /// <summary>
    /// Stops the polling coroutine, then detaches every handler this class may have attached,
    /// including the precache one, before disposing. Callers pass _rewardedAd by ref, so the field
    /// itself is cleared.
    /// </summary>
    void cleanupRewardedAd(ref RewardedAd rewardedAd)
    {
        AdsPlatformManager.Instance.StopCoroutine(_coroutine);
        if (rewardedAd != null)
        {
            rewardedAd.AdLoaded -= onPreCachedAdLoaded;
            rewardedAd.AdLoaded -= onRewardedAdLoaded;
            rewardedAd.AdDisplayed -= onRewardedAdDisplayed;
            rewardedAd.AdClicked -= onRewardedAdClicked;
            rewardedAd.AdDismissedWithResult -= onRewardedAdDismissed;
            rewardedAd.AdFailedToDisplay -= onRewardedAdFailedToDisplay;
            rewardedAd.AdFailedToLoad -= onRewardedAdFailedToLoad;
            rewardedAd.Dispose();
            rewardedAd = null;
        }
        else
        {
        }
    }

    //Rewarded Ad
    void onRewardedAdLoaded(System.Object sender, EventArgs e)
    {
        StatManager.Instance.TrackCount(
                                            "game_actions",
                                             "w2e",
                                             AdsPlatformManager.Instance.GetTypeForSlotID(_currentSlotId),
                                             "view_surfacing",
                                             null,
                                             "view_ads_on",
                                             AdsPlatformManager.Instance.GetViewsAvailable());

        // The sender becomes the current ad, so the ad that actually loaded is the one that
        // checkAvailability and ShowVideoAd use.
        _rewardedAd = (RewardedAd)sender;
    }

    void onRewardedAdDisplayed(System.Object sender, EventArgs e)
    {
        _displayedStartTime = SVDateTime.Now.ToUniversalTime();
    }

    /// <summary>
    /// The manager hears the outcome first. The ad is then disposed and any loading dialog closed,
    /// whether or not credit was received.
    /// </summary>
    void onRewardedAdDismissed(System.Object sender, bool didReceiveCredit)
    {
        W2EOnVideoFinished(didReceiveCredit);

        if (didReceiveCredit)
        {
            SVDateTime.UpdateNow();
            TimeSpan timeTaken;
            DateTime end = SVDateTime.Now.ToUniversalTime();
            timeTaken = end.Subtract(_displayedStartTime);
        }

        cleanupRewardedAd(ref _rewardedAd);
        CloseLoadingDialog();
    }

    void createAndCacheRewardedAd(string slotId)
    {
        createRewardedAd(ref _rewardedAd, slotId);
        // If createRewardedAd returned early because the runner hasn't started, no new ad is
        // precached.
        if(_rewardedAd != null)
        {
            _rewardedAd.Precache();
            _rewardedAd.AdLoaded += onPreCachedAdLoaded;
        }
    }

    void onRewardedAdFailedToDisplay(System.Object sender, EventArgs e)
    {
        StatManager.Instance.TrackCount(
                                        "game_actions",
                                         "w2e",
                                         AdsPlatformManager.Instance.GetTypeForSlotID(_currentSlotId),
                                         "watch_video",
                                         _currentSlotId,
                                         "failed_to_display",
                                         1);

        cleanupRewardedAd(ref _rewardedAd);
        CloseLoadingDialog();

        // Both failure handlers report a platform failure to the manager after cleanup.
        AdsPlatformManager.Instance.OnPlatformFailure();
    }

    void onRewardedAdFailedToLoad(System.Object sender, EventArgs e)
    {
        StatManager.Instance.TrackCount(
                                        "game_actions",
                                         "w2e",
                                         AdsPlatformManager.Instance.GetTypeForSlotID(_currentSlotId),
                                         "watch_video",
                                         _currentSlotId,
                                         "failed_to_load",
                                         1);

        // DidNotOfferAd is reported on the ad before cleanup disposes it and clears the field.
        _rewardedAd.DidNotOfferAd();
        cleanupRewardedAd(ref _rewardedAd);
        CloseLoadingDialog();

        AdsPlatformManager.Instance.OnPlatformFailure();
    }

    /// <summary>
    /// The reward name and amount are read from the manager at credit time and captured by the
    /// validate callback. A reward is granted only when validation returns a reward and a slot ID
    /// has been set by createRewardedAd. Every branch cleans up the rewarded ad.
    /// </summary>
    void onCreditAvailable(Credit credit)
    {
        string rewardItemName = AdsPlatformManager.Instance.GetW2EReward("zade");
        int rewardAmount = AdsPlatformManager.Instance.GetW2ERewardAmount("zade");

        if (credit != null)
        {
            _credit = credit;

            // Call Validate from within credit callback.
            _credit.Validate(
                (reward) =>
                {
                    // Grant reward.
                    String rewardString = "[w2e] Validation result: ";

                    if (reward != null && _currentSlotId != null)
                    {
                        rewardString += String.Format("{0}, {1}", rewardItemName, rewardAmount);

                        if (!RewardWheelManager.FEATURE_ON)
                        {
                            StatManager.Instance.TrackCount(
                                "game_actions",
                                "w2e",
                                rewardItemName,
                                WellezoConvert.ToStringInvariant(rewardAmount),
                                "true",
                                "zade_result",
                                1);
                        }

                        // The validated reward object is disposed before the dialog opens; the
                        // item and amount shown come from the manager, not from this object.
                        reward.Dispose();

                        cleanupRewardedAd(ref _rewardedAd);
                        W2EShowRewardDialog(new WatchToEarnRewards(rewardItemName, rewardAmount), "zade");
                    }
                    else
                    {
                        rewardString += "Validation Error";
                        SVDebugLog.SplunkLog("Zade: " + rewardString, "WatchToEarn", string.Empty, false);
                        cleanupRewardedAd(ref _rewardedAd);
                    }
                });   // end of validate callback
        }
        else
        {
            SVDebugLog.SplunkLog("Zade: Credit was not available, no reward given.", "WatchToEarn", string.Empty, false);
            cleanupRewardedAd(ref _rewardedAd);
        }
    }

    /// <summary>
    /// Acknowledges the held credit, then disposes and clears it, so a repeat call does nothing
    /// until another credit arrives.
    /// </summary>
    public void NotifyCreditGranted()
    {
        if (_credit != null)
        {
            _credit.NotifyGranted();
            _credit.Dispose();
            _credit = null;
        }
    }

    void onRewardedAdClicked(System.Object sender, EventArgs e)
    {
        StatManager.Instance.TrackCount(
                                        "game_actions",
                                         "w2e",
                                         AdsPlatformManager.Instance.GetTypeForSlotID(_currentSlotId),
                                         "watch_video",
                                         _currentSlotId,
                                         "click_to_act",
                                         1);
    }

    /// <summary>
    /// Attempts to pre-cache video associated with slotId and then show it when it's ready.
    /// </summary>
    /// <param name="type">The reward type for which to check</param>
    public void PreCacheAndShowVideoAd(string type)
    {
        createAndCacheRewardedAd(AdsPlatformManager.GetSlotIDForType(type));
        // The ad is created before the loading dialog opens, and the wait counter is reset so the
        // new poll starts from zero.
        _loadingDialog = SVUIManager.Instance.OpenDialogByName("FullScreen_Preloading");
        _secsWaitingOnLoad = 0f;

        // Polls every half second. The coroutine runs on the manager because this plain class
        // cannot run coroutines itself.
        _coroutine = this.checkAvailability(0.5f);
        AdsPlatformManager.Instance.StartCoroutine(_coroutine);
    }

    void ShowVideoAd()
    {
        if (_rewardedAd != null)
        {
            _rewardedAd.Show();

            // Polling stops once Show has been called.
            AdsPlatformManager.Instance.StopCoroutine(_coroutine);

            // Removing before adding leaves exactly one handler for each failure event, even
            // though createRewardedAd already subscribed them.
            _rewardedAd.AdFailedToDisplay -= onRewardedAdFailedToDisplay;
            _rewardedAd.AdFailedToDisplay += onRewardedAdFailedToDisplay;
            _rewardedAd.AdFailedToLoad -= onRewardedAdFailedToLoad;
            _rewardedAd.AdFailedToLoad += onRewardedAdFailedToLoad;
        }
    }

    /// <summary>
    /// Attempts to setup more information for/before playing the video.
    /// </summary>
    public void ShowVideoAdPreSetup()
    {
        // Marks the current ad as offered; it has no effect before PreCacheAndShowVideoAd has
        // created an ad.
        if (_rewardedAd != null)
        {
            _rewardedAd.DidOfferAd();
        }
    }

    #endregion

    #region BrandedHud
    public void ShowBrandedHudAd()
    {
        if (_brandedHud != null)
        {
            _brandedHud.Show();
        }
    }

    public bool IsBrandedHudAvailable()
    {
        if (_brandedHud != null)
        {
            return _brandedHud.IsAvailable();
        }
        return false;
    }

    public string GetBrandedHudOfferImageUrl()
    {
        return _brandedHud.GetOfferImageUrl();
    }
    #endregion
}

/// <summary>
/// Keeps one branded HUD interstitial precached for the XPROMO_HUD_SLOT_ID slot and reports it as
/// available only until it is first displayed during this helper's lifetime.
/// </summary>
public class WatchToEarnZadeBH
{
    /// <summary>
    /// Set when the ad is displayed and never reset here, so IsAvailable stays false afterwards; a
    /// new helper built by setupZade starts fresh.
    /// </summary>
    bool _seenThiSession;

    InterstitialAd _ad = null;
    AdsRunner _runner;
    /// <summary>
    /// Counts consecutive load or display failures and is reset to 0 on each successful load.
    /// LOAD_RETRIES caps the rebuilds at five in a row.
    /// </summary>
    int _loadRetries = 0;
    const int LOAD_RETRIES = 5;

    public WatchToEarnZadeBH(AdsRunner runner)
    {
        _runner = runner;
        createBrandedHudAd(ref _ad, AdsPlatformManager.XPROMO_HUD_SLOT_ID);
    }

    /// <summary>
    /// Also creates the ad lazily when none exists, so that call returns false while the new ad
    /// precaches.
    /// </summary>
    public bool IsAvailable()
    {
        bool result = false;
        if (_runner != null && _runner.Started)
        {
            if (_ad == null)
            {
                createBrandedHudAd(ref _ad, AdsPlatformManager.XPROMO_HUD_SLOT_ID);
            }
            else if (_ad.Available)
            {
                result = true;
            }
        }
        return result && !_seenThiSession;
    }

    public string GetOfferImageUrl()
    {
        // Returns null unless a loaded ad is available.
        return (_ad != null && _ad.Available) ? _ad.OfferImageUrl : null;
    }

    public void Show()
    {
        if (_ad != null && _ad.Available)
        {
            _ad.Show();
        }
        else
        {
            // When nothing is ready, Show starts a new precache instead of displaying anything.
            createBrandedHudAd(ref _ad, AdsPlatformManager.XPROMO_HUD_SLOT_ID);
        }
    }

    #region BrandedHud
    /// <summary>
    /// Precache starts only after every handler is attached, so an immediate load or failure event
    /// is caught.
    /// </summary>
    void createBrandedHudAd(ref InterstitialAd ad, string slotId)
    {
        if (_runner == null || !_runner.Started) return;
        if (ad != null)
        {
            cleanupBrandedHudAd(ref ad);
        }
        ad = new InterstitialAd(slotId);
        if (ad == null) return;

        ad.AdLoaded += onBrandedHudAdLoaded;
        ad.AdDisplayed += onBrandedHudAdDisplayed;
        ad.AdClicked += onBrandedHudAdClicked;
        ad.AdDismissed += onBrandedHudAdDismissed;
        ad.AdFailedToDisplay += onBrandedHudAdFailedToDisplay;
        ad.AdFailedToLoad += onBrandedHudAdFailedToLoad;

        ad.Precache();
    }

    void cleanupBrandedHudAd(ref InterstitialAd ad)
    {
        if (ad != null)
        {
            ad.AdLoaded -= onBrandedHudAdLoaded;
            ad.AdDisplayed -= onBrandedHudAdDisplayed;
            ad.AdClicked -= onBrandedHudAdClicked;
            ad.AdDismissed -= onBrandedHudAdDismissed;
            ad.AdFailedToDisplay -= onBrandedHudAdFailedToDisplay;
            ad.AdFailedToLoad -= onBrandedHudAdFailedToLoad;
            ad.Dispose();
            ad = null;
        }
        else
        {
        }
    }


    void onBrandedHudAdLoaded(System.Object sender, EventArgs e)
    {
        // The loaded sender becomes the current ad, and a successful load clears the retry count.
        _ad = (InterstitialAd)sender;

        _loadRetries = 0;
    }
    void onBrandedHudAdDisplayed(System.Object sender, EventArgs e)
    {
        _seenThiSession = true;
    }
    void onBrandedHudAdClicked(System.Object sender, EventArgs e)
    {
    }
    void onBrandedHudAdDismissed(System.Object sender, EventArgs e)
    {
        // A fresh ad is precached after each dismissal, although _seenThiSession keeps IsAvailable
        // false.
        createBrandedHudAd(ref _ad, AdsPlatformManager.XPROMO_HUD_SLOT_ID);
    }
    void onBrandedHudAdFailedToDisplay(System.Object sender, EventArgs e)
    {
        // Example: five failures in a row rebuild the ad five times. A sixth failure leaves the
        // failed ad in place until Show rebuilds it.
        if (_loadRetries < LOAD_RETRIES)
        {
            _loadRetries++;
            createBrandedHudAd(ref _ad, AdsPlatformManager.XPROMO_HUD_SLOT_ID);
        }
    }
    void onBrandedHudAdFailedToLoad(System.Object sender, EventArgs e)
    {
        if (_loadRetries < LOAD_RETRIES)
        {
            _loadRetries++;
            createBrandedHudAd(ref _ad, AdsPlatformManager.XPROMO_HUD_SLOT_ID);
        }
    }
    #endregion
}
