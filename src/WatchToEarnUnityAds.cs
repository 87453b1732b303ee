/*
 * Plays rewarded videos through the Unity Ads service for the watch-to-earn manager, which
 * supplies its reward-dialog and video-finished callbacks through Init. PreCacheAndShowVideoAd
 * records the slot, opens a full-screen loading dialog and asks the service to show an ad at once.
 * The completion callback stores the result, closes the dialog and calls OnVideoFinished, which
 * notifies the manager, tracks the grant stage and opens the reward dialog. If the service returns
 * no attempt, the loading dialog closes and the failure dialog and the manager's failure hook run
 * instead.
 */
using Wellezo.Ads.UnityAdsWrapper;
using Wellezo.Ads.UnityAdsWrapper.Implementations;

/// <summary>
/// Implementation of AdsPlatform for UnityAds platform
/// </summary>
public class WatchToEarnUnityAds : IAdsPlatform
{
	public static WatchToEarnUnityAds Instance;

	private AdsPlatformManager.ShowRewardDialogDelegate W2EShowRewardDialog = null;
	private AdsPlatformManager.OnVideoFinishedDelegate W2EOnVideoFinished = null;

	private string _currentSlotId;

	private UnityEngine.GameObject _loadingDialog;
	private float _secsWaitingOnLoad;

	private AdResult _lastAdResult = null;

	public WatchToEarnUnityAds()
	{
		// Only an instance of exactly this class, not of a subclass, becomes the static Instance.
		if (GetType() == typeof(WatchToEarnUnityAds))
			Instance = this;

		// Maybe initialize UnityAds if it hasn't already been
		if (!AdvertisementWrapper.isInitialized)
		{
			if (!UnityAdsBootstrap.UnityAdsPackage.UnityAdsService.Initialize())
			{
				SVDebugLog.zlogger.Error("[w2e] UnityAds is not initialized properly.");
			}
		}
	}

	public void Init(AdsPlatformManager.ShowRewardDialogDelegate srd, AdsPlatformManager.OnVideoFinishedDelegate ovf)
	{
		W2EShowRewardDialog = srd;
		W2EOnVideoFinished = ovf;
	}

	public string CurrentSlotId()
	{
		return _currentSlotId;
	}


	private void OnVideoFinished(bool adShown)
	{
		// Runs on both outcomes, before any reward is shown. Init must run first, since this
		// delegate starts out null.
		W2EOnVideoFinished(adShown);

		if (adShown)
		{
			string reward = AdsPlatformManager.Instance.GetW2EReward("unity");
			int rewardAmount = AdsPlatformManager.Instance.GetW2ERewardAmount("unity");

			// Only track `grant_rewards` displayed after we've served the video
			UnityAdsBootstrap.UnityAdsPackage.WatchToEarnTrackerService.TrackGrantReward(_lastAdResult, WatchToEarnTrackerServiceBase.GrantRewardStage.Displayed);

			// Provide the user with the proper reward
			W2EShowRewardDialog(new WatchToEarnRewards(reward, rewardAmount), "unity");

			// Reward counts are recorded here only when the wheel feature is off.
			if (!RewardWheelManager.FEATURE_ON)
			{
				StatManager.Instance.TrackCount(
					"game_actions",
					"w2e",
					reward,
					WellezoConvert.ToStringInvariant(rewardAmount),
					WellezoConvert.ToStringInvariant(adShown),
					"unity_ads_result",
					1);
			}
		}
		else
		{
			UnityAdsBootstrap.UnityAdsPackage.WatchToEarnTrackerService.TrackGrantReward(_lastAdResult, WatchToEarnTrackerServiceBase.GrantRewardStage.FailedToShow, "Video did not finish");
		}
	}

	public void Destroy()
	{

	}

	public void PreCacheAndShowVideoAd(string type)
	{
		_currentSlotId = AdsPlatformManager.GetSlotIDForType(type);

		// create the loading dialog
		_loadingDialog = SVUIManager.Instance.OpenDialogByName("FullScreen_Preloading");
		_secsWaitingOnLoad = 0f;

		// Since we aren't actually going to preCache the video, just show it.
		ShowVideoAd();

		StatManager.Instance.TrackCount(
				"game_stats",
				"w2e",
				"ad_inventory",
				"ad_available",
				1);
	}


	private void DisplayErrorMsg()
	{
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

	private void CloseLoadingDialog()
	{
		if (_loadingDialog != null)
		{
			SVUIManager.Instance.CloseDialog(_loadingDialog, false);
			_loadingDialog = null;
		}
	}

	private void ShowVideoAd()
	{
		// The completion lambda stores the result before calling OnVideoFinished, because the
		// grant tracking there reads _lastAdResult.
		AttemptId attemptId = UnityAdsBootstrap.UnityAdsPackage.UnityAdsService.ShowAd(_currentSlotId, (adResult) =>
		{
			// Store the last ad result so we can use it in the W2EOnVideoFinished callback
			_lastAdResult = adResult;

			CloseLoadingDialog();
			OnVideoFinished(adResult.ShouldGrant);
		});

		// A null attempt ID means the service could not start an ad for this slot.
		if (attemptId == null)
		{
			// play the old V4VC that says video isn't available
			SVDebugLog.zlogger.Error("There is no UnityAds ready. Make sure the ad is ready before trying to show it.");
			CloseLoadingDialog();
			DisplayErrorMsg();
		}
	}

	public void ShowVideoAdPreSetup()
	{

	}

	public bool CanShowVideoAd(string slotId)
	{
		bool result = false;
		if (AdsPlatformManager.Instance != null)
		{
			// Readiness comes from the tracker's CanProposeReward for the slot; when the manager
			// instance is missing the answer is false.
			if (UnityAdsBootstrap.UnityAdsPackage.WatchToEarnTrackerService.CanProposeReward(slotId))
			{
				result = true;
			}
			else
			{
				result = false;
			}
		}

		return result;
	}

	public AdResult GetLastAdResult()
	{
		return _lastAdResult;
	}

	public void NotifyCreditGranted()
	{
	}
}
