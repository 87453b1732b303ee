/*
 * Keeps the client's state for shared rewards and install incentives and turns earned rewards into
 * currency through VilleRewardService. Awake subscribes to authentication and Facebook login
 * events, and a Facebook authentication registers the session and reads the gating experiment
 * value. If the player is then eligible, FetchData runs FetchRewardData and FetchInstallData and
 * rebuilds the install bonus dialogs from the result. Update fetches again once cached reward data
 * expires, and so does resuming the app. Service callbacks write the public fields directly, and a
 * failed fetch or failed Facebook login sets them to null, so readers must check for null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;

public class VilleRewardManager : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>
	/// Keys under which Start stores icon names in AppIcons.
	/// </summary>
	public const string FVCEKey = "FVCE";
	public const string FV2Key = "FV2";
	public const string FVHSKey = "FVHS";

	/// <summary>
	/// Filled in Start, each from a runtime value if one exists and otherwise from the proto
	/// database. FVHS_URL is used as the Android package to launch, and the store URLs are opened
	/// when launching throws.
	/// </summary>
	public static string FVHS_URL = string.Empty;
	public static string FVHS_STORE_URL = string.Empty;
	public static string FVHS_STORE_URL_TRACKER = string.Empty;
	public static SODictionary<string> AppIcons = new SODictionary<string>();
	/// <summary>
	/// Set by the constructor only when the object's exact type is VilleRewardManager, so a
	/// subclass never takes the slot; the last such instance constructed replaces any earlier one.
	/// </summary>
	private static VilleRewardManager _instance = null;

	/// <summary>
	/// Unix time after which cached reward data is stale. -1 means nothing is cached, and Update
	/// then never fetches again by itself.
	/// </summary>
	private long _expirationTime = -1;
	/// <summary>
	/// Whether the shared reward was already granted: copied from the fetch's granted flag, set by
	/// GrantSharedReward and reset to false when reward data is cleared.
	/// </summary>
	private bool _used = false;   

	public List<VilleReward> PotentialRewards = new List<VilleReward>();
	public VilleReward NextReward = null;

    public VilleReward RecipInstallReward = null;
    public VilleReward DonorInstallReward = null;
    /// <summary>
    /// These maps are replaced as a whole by FetchInstallData. ClearCachedInstallData sets them to
    /// null, except SentFrom, which it leaves as it is.
    /// </summary>
    public Dictionary<string, bool> InstallStatusForApp = new Dictionary<string, bool>();
    public Dictionary<string, VilleReward> RecipInstallRewardForApp = new Dictionary<string, VilleReward>();
    public Dictionary<string, string> SentFrom = new Dictionary<string, string>();
    /// <summary>
    /// Starts true so that FetchData calls Installs.Grant only after a fetch has reported installed
    /// as false. The grant callback sets it back to true whatever the result.
    /// </summary>
    public bool InstallGranted = true;

    /// <summary>
    /// EarnedSharedRewards is filled by FetchRewardData, while EarnedInstallRewards is filled by
    /// FetchInstallData. ClearCachedInstallData sets both to null, so the redeem checks test for
    /// null first.
    /// </summary>
    public List<VilleReward> EarnedSharedRewards = new List<VilleReward>();
    public List<VilleReward> EarnedInstallRewards = new List<VilleReward>();

    /// <summary>
    /// Raised by FetchRewardData with true after storing fresh data and with false after a failed
    /// call. It is not raised when the fetched data has already expired.
    /// </summary>
    public static event Action<bool> onRewardSynced;

    public const string sharedGatingExperimentName = "ville_shared_rewards_onoff";
    public const string SHARED_REWARD_GRANT_INSTALL_FLAG = "shared_reward_grant_install";
    private bool _fbSessionRegistered = false;
    /// <summary>
    /// Filled from the session registration response. Facebook players need a value above 1 to be
    /// eligible, so both the unset -1 and control 1 fail.
    /// </summary>
    private int _sharedGatingExperimentValue = -1; // -1 --> N/A; 1 --> Control; Else --> treatment

    /// <summary>
    /// The only value saved to the user blob; -1 until something sets it.
    /// </summary>
    public long LastXPromoTime = -1;

	/// <summary>
	/// Start replaces this default with the VilleRewardXPromoCooldown runtime value when one
	/// exists.
	/// </summary>
	private int _xpromoCooldown = 172800; //48 * 60 * 60;

	private VilleRewardManager()
	{
		if (this.GetType() == typeof(VilleRewardManager))
		{
			_instance = this;
		}
	}

	public static string GetAppName(string appKey)
	{
		// Builds the localization key from the app key, so FV2Key looks up "FV2_App_Name" in the
		// "App" category.
		return ZLoc.T("App", appKey + "_App_Name");
	}

	public static VilleRewardManager Instance
	{
		get
		{
			return _instance;
		}
	}

	private string _playerID
	{
		get
		{
			return SVGameManager.PlayerID.ToStringInvariant();
		}
	}

	public bool RewardsUsed
	{
		get
		{
			return _used;
		}
	}
    public bool hasInstalledApp(string appKey)
    {
        // False when the map is null after a clear, has no entry for the key, or holds false for
        // it.
        return InstallStatusForApp != null && InstallStatusForApp.ContainsKey(appKey) && InstallStatusForApp[appKey];
    }

    public int SharedGatingExperimentValue
    {
        get
        {
            return _sharedGatingExperimentValue;
        }

        set
        {
            _sharedGatingExperimentValue = value;
        }
    }

    public int XPromoCooldown
    {
        get
        {
            return _xpromoCooldown;
        }
    }

    // Super simple client-side gating.
    public bool isClientGated()
    {
		// Because this returns true, isEligible and shouldSurface both return false in every case.
		return true;
    }

    /// <summary>
    /// Offline players fail first. Players without Facebook only need the gating check, while
    /// Facebook players also need a registered session and an experiment value above 1.
    /// </summary>
    public bool isEligible()
    {
        if (!NetStatus.IsOnline())
        {
            return false;
        }

        // FB Guests are not eligible
        if(!SocialManager.IsFacebookAuthenticated)
        {
            return !isClientGated();
        }

        return _fbSessionRegistered && _sharedGatingExperimentValue > 1 && !isClientGated();
    }

    /// <summary>
    /// Applies the same online and gating checks as isEligible, without the Facebook conditions.
    /// OnAuthenticate and HandleFacebookLoginAttempted do nothing when it is false.
    /// </summary>
    public bool shouldSurface()
    {
        if (!NetStatus.IsOnline())
        {
            return false;
        }

        return !isClientGated();
    }

	/// <summary>
	/// Makes isVilleRewardEligible callable from proto expressions. Awake calls this method
	/// directly.
	/// </summary>
	[ProtoExpressionMethodTableSetup]
	static void ProtoExpressionInit()
	{
		ProtoExpression.RegisterFunction("isVilleRewardEligible", null, isVilleRewardEligible); 
	}

	public static object isVilleRewardEligible(ProtoExpressionEvalContext evalContext, object[] args)
	{
		// Ignores its arguments and reads the singleton, so a VilleRewardManager must already
		// exist when an expression is evaluated.
		return Instance.isEligible();
	}   

    /// <summary>
    /// Reward and install data are fetched again each session rather than saved, so only
    /// LastXPromoTime persists.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        return new BlobSaveDictionary()
        {
            { "lastXPromoTime", LastXPromoTime },
        };
    }

    public void RestoreFromBlobData(Dictionary<string, object> blob)
    {
        // Keeps the current value when the blob has no "lastXPromoTime" entry.
        LastXPromoTime = blob.GetOrDefault<long>("lastXPromoTime", LastXPromoTime);
    }

	void Start()
	{
		AppIcons[FVHSKey] = "logo-harvestswap";
		AppIcons[FV2Key] = "f2web-logo-001";
		AppIcons[FVCEKey] = "FV2M-Logo";

		// The proto database setting is read as the fallback even when a runtime value exists.
		FVHS_URL = SVZRuntime.GetOrDefault("FVHSAndroidURL", SVProtoDatabase.GetSetting("FVHSAndroidURL").stringValue);
		FVHS_STORE_URL = SVZRuntime.GetOrDefault("FVHSStoreAndroidURL", SVProtoDatabase.GetSetting("FVHSStoreAndroidURL").stringValue);
		FVHS_STORE_URL_TRACKER = SVZRuntime.GetOrDefault("FVHSStoreAndroidURLTracker", SVProtoDatabase.GetSetting("FVHSStoreAndroidURLTracker").stringValue);

		_xpromoCooldown = SVZRuntime.GetOrDefault("VilleRewardXPromoCooldown", _xpromoCooldown);
	}

	void Update()
	{
		// Runs only while data is cached and the player is eligible. _expirationTime is reset
		// before FetchData so that one expiry starts one fetch, not a fetch on every following
		// frame.
		if (_expirationTime != -1 && isEligible() && SVTime.CurrentUnix() > _expirationTime)
		{
			_expirationTime = -1;
			FetchData();
		}
	}

	public void Awake()
	{
		// OnDestroy removes these same two handlers. Without that, the static events would keep
		// calling a destroyed component.
		VilleRewardManager.ProtoExpressionInit();
		SVEngineNotifications.Authenticate += this.OnAuthenticate;
		WellezoMiSocialFacebook.FacebookLoginAttempted += this.HandleFacebookLoginAttempted;
	}

	string GetDiagnosticSessionStr(WellezoUsersession session = null)
	{
		if (session == null)
		{
			// Falls back to the client's current session. The token itself is never written out,
			// only whether it is present.
			session = DapiClientV2.Singleton.CurrentSessionObject;
		}
		return string.Format("snid: {0}, zid: {1}, token: {2}"
			, session.SnId.ToString()
			, session.Zid.ToString()
			, string.IsNullOrEmpty(session.SessionToken) ? "none" : "present");
	}

	void OnAuthenticate(WellezoUsersession session, bool isAuto)
	{
		if (!shouldSurface())
		{
			return;
		}

		// Only Facebook sessions are registered. Other networks leave _fbSessionRegistered and the
		// experiment value as they were.
		if (session.SnId == ZDKSNID.Facebook)
		{
			// Verify whether they're participating in the test.
			VilleRewardService.Session.Register(session, new List<string> { sharedGatingExperimentName }, cba =>
			{
				if (cba.Result == VilleRewardService.Result.Success)
				{
					_fbSessionRegistered = true;

					// The experiment value is replaced only when the response carries it;
					// otherwise the earlier value stays.
					if(cba.ResponseData.sharedExperimentValues != null && cba.ResponseData.sharedExperimentValues.ContainsKey(sharedGatingExperimentName))
					{
						_sharedGatingExperimentValue = cba.ResponseData.sharedExperimentValues[sharedGatingExperimentName];
					}

					// Checked after both fields are set, because isEligible reads them.
					if(isEligible())
					{
						FetchData();
					}				
				}
				else
				{
					SVDebugLog.SplunkLog("Ville Reward FB Session Register Failed", cba.GetDiagnosticStr(), GetDiagnosticSessionStr(session), false);
				}
			});
		}
	}

    public static void RaiseOnRewardSynced(bool success)
    {
        // An event with no subscribers is null, so it is tested before it is invoked.
        if (onRewardSynced != null)
        {
            onRewardSynced(success);
        }
    }

    public bool CanSendToHS()
    {
        // Asks the Android package manager for a launch intent for the package named by FVHS_URL.
        // A null intent, or any exception along the way, gives false.
        try
        {
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            string bundleId = VilleRewardManager.FVHS_URL;
            AndroidJavaObject launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleId);
            return launchIntent != null;
        }
        catch (Exception err)
        {
            return false;
        }
    }

    public void SendToHarvestSwap(bool useTrackingUrl = false)
    {
        // Tries to launch the package named by FVHS_URL. If any step throws, it opens the store
        // page instead, using the tracker URL when useTrackingUrl is true.
        try
        {
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            string bundleId = VilleRewardManager.FVHS_URL;
            AndroidJavaObject launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleId);
            currentActivity.Call("startActivity", launchIntent);
        }
        catch (Exception err)
        {
            Application.OpenURL(useTrackingUrl ? VilleRewardManager.FVHS_STORE_URL_TRACKER : VilleRewardManager.FVHS_STORE_URL);
        }
    }

    //Fetches both install and reward data
    public void FetchData()
    {
        // The reward fetch runs on its own. Only the install result drives the grant and the
        // dialog rebuild below.
        FetchRewardData();

        FetchInstallData(success =>
        {
            if (success)
            {
                // The grant is requested once per fetch that reports InstallGranted as false. A
                // failed grant is logged, and it is not retried until a later fetch reports false
                // again.
                if (!InstallGranted)
                {
                    VilleRewardService.Installs.Grant(cba =>
                    {
                        InstallGranted = true;
                        if (cba.Result == VilleRewardService.Result.Success)
                        {

                        }
                        else
                        {
                            SVDebugLog.SplunkLog("Ville Reward Install Grant Failed", cba.GetDiagnosticStr(), GetDiagnosticSessionStr(), false);
                        }
                    });
                }
                // Wipe out existing install reward dialogs and replace with whatever's in the queue
                // This is just to ensure that we never display stale data to the player

                foreach (var d in SVUIManager.Instance.GetOpenDialogs())
                {
                    if (d.GetComponent<SharedRewardIntallBonusDialog>() != null)
                    {
                        SVUIManager.Instance.CloseDialog(d.gameObject);
                    }
                }
                SVUIManager.Instance.RemoveQueuedDialogsByType<SharedRewardIntallBonusDialog>();

                // Each reward with a positive amount queues its own bonus dialog. A reward with an
                // amount of zero or less is redeemed at once, with no dialog.
                foreach (var r in EarnedInstallRewards)
                {
                    if (r.GetAmount() > 0)
                    {
                        SVUIManager.Instance.QueueCustomDialog<SharedRewardIntallBonusDialog>((dialog, data) =>
                        {
                            dialog.GetComponent<SharedRewardIntallBonusDialog>().Setup(r);
                        }, null);
                    }
                    else
                    {
                        RedeemInstallReward(r, null);
                    }
                }
            }
        });


    }

    /// <summary>
    /// On failure, the service session is registered again with no session, and both caches are
    /// cleared.
    /// </summary>
    private void HandleFacebookLoginAttempted(System.Boolean success)
    {
        if (!shouldSurface())
        {
            return;
        }

        if (success)
        {
        }
        else
        {
            // Since register with null session sets the session to the current session,
            // we don't need to fully reset everything. On failure it will clear out its
            // session API so that it completely removes the FB sessions state before
            // an actual session change happens.
            VilleRewardService.Session.Register(null, null, cba =>
            {
                _fbSessionRegistered = false;
                if (cba.Result != VilleRewardService.Result.Success)
                {
                    SVDebugLog.SplunkLog("Ville Reward Null Session Register Failed", cba.GetDiagnosticStr(),
                        GetDiagnosticSessionStr(), false);
                }
            });
            // Called outside the callback, so the cached fields are cleared whether or not the
            // registration succeeds.
            ClearCachedRewardData();
            ClearCachedInstallData();
        }
    }

	public void OnDestroy()
    {
		SVEngineNotifications.Authenticate -= this.OnAuthenticate;
		WellezoMiSocialFacebook.FacebookLoginAttempted -= this.HandleFacebookLoginAttempted;
    }

	void OnApplicationPause(bool pause)
	{
		// Fetches again only when resuming (pause is false) and the player is an eligible Facebook
		// user.
		if (!pause && SocialManager.IsFacebookAuthenticated && isEligible())
		{
			FetchData();
		}
	}

    /// <summary>
    /// Leaves EarnedSharedRewards as it is, even though FetchRewardData fills it; that list is
    /// cleared with install data.
    /// </summary>
    void ClearCachedRewardData()
    {
        _expirationTime = -1;
        _used = false;
        PotentialRewards = null;
        NextReward = null;
    }
    void ClearCachedInstallData()
    {
        EarnedSharedRewards = null;
        EarnedInstallRewards = null;
        DonorInstallReward = null;
        RecipInstallRewardForApp = null;
        RecipInstallReward = null;
        InstallStatusForApp = null;
    }

    public void FetchRewardData()
    {
        VilleRewardService.Rewards.Fetch(cba =>
        {
             // A successful call whose ResponseData is null is treated as a failure.
             if (cba.Result == VilleRewardService.Result.Success && cba.ResponseData != null)
             {
                var responseModel = cba.ResponseData;
                // Data that is already past its expiry is dropped. For example, with
                // expirationTime 1000 and a current time of 1001, the cache is cleared and
                // onRewardSynced is not raised.
                if(SVTime.CurrentUnix() > responseModel.expirationTime)
                {
                    ClearCachedRewardData();
                    return;
                }
                // Storing the expiry arms the fetch in Update.
                _expirationTime = responseModel.expirationTime;
                _used = responseModel.granted;
                PotentialRewards = responseModel.rewardsNext;
                NextReward = responseModel.onlineReward;
                EarnedSharedRewards = responseModel.rewardsEarned;
                RaiseOnRewardSynced(true);
            }
            else
            {
                SVDebugLog.SplunkLog("Ville Reward Data Sync Failed", cba.GetDiagnosticStr(), GetDiagnosticSessionStr(), false);
                ClearCachedRewardData();
                RaiseOnRewardSynced(false);
            }
		});
	}

    public void FetchInstallData(Action<bool> callback)
    {
        VilleRewardService.Installs.Fetch(cba =>
        {
            // Success is reported whenever the call succeeded. If ResponseData was null, the
            // fields keep their earlier values.
            bool success = false;
            if (cba.Result == VilleRewardService.Result.Success)
            {
                var responseModel = cba.ResponseData;

                if (responseModel != null)
                {
                    RecipInstallRewardForApp = responseModel.recipInstallRewardForApp;
                    RecipInstallReward = responseModel.recipInstallReward;
                    // Either incentive may be absent, as FromJson may return null, so each is
                    // marked only when present.
                    if (RecipInstallReward != null)
                    {
                        RecipInstallReward.isInstallIncentive = true;
                    }
                    DonorInstallReward = responseModel.donorInstallReward;
                    if (DonorInstallReward != null)
                    {
                        DonorInstallReward.isInstallIncentive = true;
                    }
                    InstallStatusForApp = responseModel.installStatusForApp;
                    EarnedInstallRewards = responseModel.installRewardsEarned;
                    foreach (var reward in EarnedInstallRewards)
                    {
                        reward.isInstallIncentive = true;
                    }
                    SentFrom = responseModel.sentFrom;
                    InstallGranted = responseModel.installGranted;
                }

                success = true;               
            }
            else
            {
                SVDebugLog.SplunkLog("Ville Reward Install Data Sync Failed", cba.GetDiagnosticStr(), GetDiagnosticSessionStr(), false);
                // A failed fetch clears all install data before the callback receives false.
                ClearCachedInstallData();
            }

            if(callback != null)
            {
                callback(success);
            }
        });
    }

    public void RegisterInstall(string appId)
    {
        // Only failures are acted on, by logging them; no local state changes either way.
        VilleRewardService.Installs.Register(appId, (cba) =>
        {
			if(cba.Result != VilleRewardService.Result.Success)
            {
				SVDebugLog.SplunkLog("Ville Reward Register Install Failed", cba.GetDiagnosticStr(), GetDiagnosticSessionStr(), false);
			}
		});
    }

    public void RedeemInstallReward(VilleReward reward, Action<bool> callback)
    {
        var toRedeem = new List<VilleReward>();
        toRedeem.Add(reward);
        // Sends a one-item list. Currency is added only if the call succeeds and the single result
        // is true.
        VilleRewardService.Installs.Redeem(toRedeem, (cba) =>
        {
            bool success = cba.Result == VilleRewardService.Result.Success;
            if (success)
            {
                var res = cba.ResponseData.results;
                if (res != null && res.Count == 1 && res[0])
                {
                    InventoryHelper.Currency.Add(reward.ItemId, reward.GetAmount(), "Ville_Reward_Install_Donor_Incentive", true);
                }
                else
                {
                    success = false;
                }

                // Removed whenever the call itself succeeds, even if the service refused the
                // reward, so the reward is not offered again.
                EarnedInstallRewards.Remove(reward);
            }

            if (!success)
            {
                SVDebugLog.SplunkLog("Ville Reward Redeem Install Reward Failed", cba.GetDiagnosticStr(), GetDiagnosticSessionStr() + " rewardId: " + reward.ItemId, false);
            }
            if(callback != null)
            {
                callback(success);
            }
        });
    }

    /** Make sure CanRedeemSharedRewards is true before calling this! */
    public void RedeemAllSharedRewards(Action<bool> callback)
    {
        // Results are matched to EarnedSharedRewards by index. For example, with three rewards and
        // results [true, false], only the first is credited; the other two fail, and the third, as
        // the last failure, is the one logged. The list is cleared whenever the call succeeded.
        VilleRewardService.Rewards.Redeem(EarnedSharedRewards, (cba) =>
        {
            bool success = cba.Result == VilleRewardService.Result.Success;
            VilleReward failedReward = null;
            if (success)
            {
                var res = cba.ResponseData.results;
                for (int i = 0; i < EarnedSharedRewards.Count; i++)
                {
                    var gr = EarnedSharedRewards[i];
                    if (res != null && res.Count > i && res[i])
                    {
                        InventoryHelper.Currency.Add(gr.ItemId, gr.GetAmount(), "Ville_Reward_Shared_Reward", true);
                    }
                    else
                    {
                        failedReward = gr;
                        success = false;
                    }
                }

                EarnedSharedRewards.Clear();
            }

            if (!success)
            {
                SVDebugLog.SplunkLog("Ville Reward Redeem Shared Reward Failed", cba.GetDiagnosticStr(), GetDiagnosticSessionStr() + " rewardId: " + (failedReward != null ? failedReward.ItemId : string.Empty), false);
            }
            if (callback != null)
            {
                callback(success);
            }
        });
    }

    public void RedeemAllInstallRewards(Action<bool> callback)
    {
        // Uses the same index matching and clearing as RedeemAllSharedRewards, on
        // EarnedInstallRewards.
        VilleRewardService.Installs.Redeem(EarnedInstallRewards, (cba) =>
        {
            bool success = cba.Result == VilleRewardService.Result.Success;
            VilleReward failedReward = null;
            if (success)
            {
                var res = cba.ResponseData.results;
                for (int i = 0; i < EarnedInstallRewards.Count; i++)
                {
                    var gr = EarnedInstallRewards[i];
                    if (res != null && res.Count > i && res[i])
                    {
                        InventoryHelper.Currency.Add(gr.ItemId, gr.GetAmount(), "Ville_Reward_Install_Donor_Incentive", true);
                    }
                    else
                    {
                        failedReward = gr;
                        success = false;
                    }
                }

                EarnedInstallRewards.Clear();
            }

            if (!success)
            {
                SVDebugLog.SplunkLog("Ville Reward Redeem Install Reward Failed", cba.GetDiagnosticStr(), GetDiagnosticSessionStr() + " rewardId: " + (failedReward != null ? failedReward.ItemId : string.Empty), false);
            }
            if (callback != null)
            {
                callback(success);
            }
        });
    }

    public bool CanRedeemInstallRewards()
    {
        // Unlike shared rewards, this needs no Facebook login or eligibility, only a connection
        // and a non-empty list.
        return NetStatus.IsOnline() &&
            Instance.EarnedInstallRewards != null &&
               Instance.EarnedInstallRewards.Count > 0;
    }  

    public bool CanRedeemSharedRewards()
    {
        // Requires Facebook login and eligibility as well as earned rewards;
        // RedeemAllSharedRewards relies on this having been checked.
        return SocialManager.IsFacebookAuthenticated &&
               isEligible() &&
               Instance.EarnedSharedRewards != null &&
               Instance.EarnedSharedRewards.Count > 0;
    }

    public void GrantSharedReward()
    {
		// Marked as used before the call, and the flag is not reset if the grant fails.
		_used = true;
		VilleRewardService.Rewards.Grant(cba =>
        {
			if(cba.Result != VilleRewardService.Result.Success)
            {
				SVDebugLog.SplunkLog("Ville Reward Grant Failed", cba.GetDiagnosticStr(), GetDiagnosticSessionStr() + " rewardId: " + (NextReward != null ? NextReward.ItemId : string.Empty), false);
			}
		});
	}
}
