/*
 * Connects AdColony rewarded video to the IAdsPlatform interface. PreCacheAndShowVideoAd opens a
 * loading dialog and polls every half second until the slot's ad is available or a load threshold
 * passes, then either shows the ad or reports failure. Init routes AdColony's finish and V4VC
 * result callbacks into this class. The experiment variant tt_ignore_adcolony_cb decides which of
 * the two opens the reward dialog: below 1 it is the finish callback, otherwise it is the V4VC
 * result.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class WatchToEarnAdColony : IAdsPlatform
{
    public static WatchToEarnAdColony Instance;
    private AdsPlatformManager.ShowRewardDialogDelegate W2EShowRewardDialog;
    private AdsPlatformManager.OnVideoFinishedDelegate W2EOnVideoFinished;

    private string _currentSlotId;

    private UnityEngine.GameObject _loadingDialog; // track open loading dialog
    private float _secsWaitingOnLoad; // Polling wait for video availability

    /// <summary>
    /// Instance is set only for this exact type, so constructing a subclass leaves it unchanged.
    /// </summary>
    public WatchToEarnAdColony() : base()
    {
        if (GetType() == typeof(WatchToEarnAdColony))
            Instance = this;
    }

    public void Init(AdsPlatformManager.ShowRewardDialogDelegate srd, AdsPlatformManager.OnVideoFinishedDelegate ovf)
    {
        W2EShowRewardDialog = srd;
        W2EOnVideoFinished = ovf;

        AdColony.OnVideoFinished = OnVideoFinished;

        AdColony.OnV4VCResult = OnV4VCResult;
    }

    public string CurrentSlotId() {
        return _currentSlotId;
    }

    /// <summary>
    /// The manager's finish delegate is told first, whether or not the ad was shown.
    /// </summary>
    private void OnVideoFinished(bool adShown)
    {
        W2EOnVideoFinished(adShown);

        if (adShown)
        {
            // The v4vc callback is delayed longer than we want so we give it to the player immediately instead
            string rewardName = AdsPlatformManager.Instance.GetW2EReward("adcolony");
            int rewardAmount = AdsPlatformManager.Instance.GetW2ERewardAmount("adcolony");

            int adColonyCheck = EosManager.Instance.GetExperimentVariantAsInt("tt_ignore_adcolony_cb");
            
            // This is the same variant test as in OnV4VCResult with the opposite outcome, so the
            // dialog comes from only one of the two callbacks.
            if (adColonyCheck < 1)
            {
                W2EShowRewardDialog( new WatchToEarnRewards(rewardName, rewardAmount), "adcolony" );
            }
        }
    }

    private void OnV4VCResult(bool success, string name, int amount)
    {
        string rewardName = AdsPlatformManager.Instance.GetW2EReward( "adcolony" );
        int rewardAmount = AdsPlatformManager.Instance.GetW2ERewardAmount( "adcolony" );
        WatchToEarnRewards r = new WatchToEarnRewards( rewardName, rewardAmount );
        //GA Stats
        if (!RewardWheelManager.FEATURE_ON)
        {
            StatManager.Instance.TrackCount("game_actions", "w2e", rewardName, rewardAmount.ToStringInvariant(), success.ToStringInvariant(), "v4vc_result", 1);
        }

        int adColonyCheck = EosManager.Instance.GetExperimentVariantAsInt("tt_ignore_adcolony_cb");
        // Variants below 1 were already rewarded in OnVideoFinished, so nothing more happens here.
        if (adColonyCheck < 1) {
        
            return;
        }

        if (success) {
            W2EShowRewardDialog( r, "adcolony" );
        } else {
            // This defaults to true, so failed results still show the reward dialog unless the
            // runtime setting turns it off.
            bool ignoreRewards = SVZRuntime.GetOrDefault( "IgnoreAdColonyRewardFailure", true );
            if (ignoreRewards) {
                W2EShowRewardDialog( r, "adcolony" );//show the failed v4vc options anyway
            } else {
                SVGenericMultifunctionDialog.OpenLocalized("WatchToEarn_V4VCFailed_Title", "WatchToEarn_V4VCFailed_Text", new string[] { "OK" });
            }
        }
    }

    public void Destroy() {
    }

    public void PreCacheAndShowVideoAd( string type ) {
        _currentSlotId = AdsPlatformManager.GetSlotIDForType(type);

        _loadingDialog = SVUIManager.Instance.OpenDialogByName("FullScreen_Preloading");
        _secsWaitingOnLoad = 0.0f;
        AdsPlatformManager.Instance.StartCoroutine(checkAvailability(0.5f)); // Poll for availability
    }

    /// <summary>
    /// Each pass adds checkEverySecs to the wait counter and yields for half a second.
    /// </summary>
    private IEnumerator checkAvailability(float checkEverySecs) {
        while(!AdColony.IsV4VCAvailable(_currentSlotId) && _secsWaitingOnLoad < AdsPlatformManager.AD_LOAD_THRESHOLD) {
            _secsWaitingOnLoad += checkEverySecs;
            yield return new UnityEngine.WaitForSeconds(0.5f);
        }

        // The dialog is closed on both outcomes before the result is handled.
        CloseLoadingDialog();

        // Complete
        if (_secsWaitingOnLoad < AdsPlatformManager.AD_LOAD_THRESHOLD) 
        { 
            ShowVideoAd();
            StatManager.Instance.TrackCount("game_stats", "w2e", "ad_inventory", "ad_available", 1);
        } else {
            SVGenericMultifunctionDialog.OpenLocalized("WatchToEarn_V4VCFailed_Title", "WatchToEarn_V4VCFailed_Text", new string[] { "OK" }); 
            StatManager.Instance.TrackCount("game_stats", "w2e", "ad_inventory", "ad_not_available", 1);
            AdsPlatformManager.Instance.OnAdFailedToDisplay();
        }
    }

    private void CloseLoadingDialog() {
        if (_loadingDialog != null) {
            SVUIManager.Instance.CloseDialog(_loadingDialog);
            _loadingDialog = null;
        }
    }

    private void ShowVideoAd() {
        AdColony.ShowV4VC(false, _currentSlotId);
    }

    public void ShowVideoAdPreSetup() {}

    /// <summary>
    /// Returns false without logging when AdsPlatformManager has no instance; when the slot is
    /// unavailable, it logs the device details.
    /// </summary>
    public bool CanShowVideoAd(string slotId) {
        bool ready = false;
        if (AdsPlatformManager.Instance != null) {
            if (AdColony.IsV4VCAvailable(slotId)) {
                ready = true;
            } else {
                SVDebugLog.SplunkLog(
                    String.Format(
                        "WatchToEarnAdColony: AdColony.IsV4VCAvailable ({0})=false, AdColony.GetDeviceID()={1}, StatusForZone={2}, SystemInfo.deviceModel={3}, SystemInfo.operatingSystem={4}", 
                        slotId,
                        AdColony.GetDeviceID(), AdColony.StatusForZone(slotId),
                        UnityEngine.SystemInfo.deviceModel, UnityEngine.SystemInfo.operatingSystem
                        ),
                    string.Empty
                    );

                ready = false;
            }
        }

        return ready;
    }

    public void NotifyCreditGranted() {
    }
}
