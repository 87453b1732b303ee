/*
 * Copies remote runtime configuration values into static tuning fields of the networking, social
 * and HTTP libraries, and re-runs the forced-upgrade check. The values are applied once during
 * startup through a registered initializer and again whenever the runtime config changes. Most
 * settings fall back to the field's current value, so a missing key leaves that field as it was.
 * Going online asks the runtime config to check now. Experiment results set the Facebook email
 * permission variant and also re-run the force-upgrade check. Every handler subscribed in Awake is
 * removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk;

public class ZDKConfigManager : MonoBehaviour
{
	void Awake()
	{
		// initialize configuration when SVStartupManager does
		SVStartupManager.AddInitializer(StartupInitializer);

		// register for events
		SVZRuntime.ZRuntimeChanged += OnZRuntimeChanged;
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
		NetStatus.ConnectionEvent += OnConnectionChanged;
        // This subscription is made only if the experiment manager exists at Awake. New experiment
        // overrides also arrive through the static event below, and both paths call the same
        // handler.
        if (ExperimentManager.Instance != null)
        {
            ExperimentManager.Instance.ExperimentsInitialized += OnExperimentsInitialized;
        }

        SVExperimentManagerBase.OnNewExperimentOverrides += OnExperimentsInitialized;
	}

	void OnDestroy()
	{
		SVZRuntime.ZRuntimeChanged -= OnZRuntimeChanged;
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		NetStatus.ConnectionEvent -= OnConnectionChanged;
        if (ExperimentManager.Instance != null)
        {
            ExperimentManager.Instance.ExperimentsInitialized -= OnExperimentsInitialized;
        }
		SVExperimentManagerBase.OnNewExperimentOverrides -= OnExperimentsInitialized;
	}

	/// <summary>
	/// Runs as a startup initializer coroutine; it applies the values synchronously and then ends
	/// without yielding a value.
	/// </summary>
	IEnumerator StartupInitializer()
	{
		// update configuration
		UpdateZRuntimeVars();

		// done
		yield break;
	}
	
	void OnZRuntimeChanged()
	{
		UpdateZRuntimeVars();
		StartCoroutine(CheckForceUpgrade());
	}

	void UpdateZRuntimeVars()
	{
		// std
		Legacy.Wellezo.Zdk.DAPICallV2_Track.MaxRetry = SVZRuntime.GetOrDefault("StatsCallMaxRetries", Legacy.Wellezo.Zdk.DAPICallV2_Track.MaxRetry);
		Legacy.Wellezo.Zdk.DAPICallV2_Track.RetryIntervalInc = SVZRuntime.GetOrDefault("StatsCallRetryIntervalInc", Legacy.Wellezo.Zdk.DAPICallV2_Track.RetryIntervalInc);
		// Unlike its neighbours, this setting defaults to false rather than to the field's current
		// value, so a missing key sets it to false on every update.
		Legacy.Wellezo.Zdk.DAPICallV2_Track.UseOldFacebookCodePath = SVZRuntime.GetOrDefault("StatsCallOldFacebookCodePath", false);

		Legacy.Wellezo.Zdk.DapiClientV2.MaxCallsOneBatch = SVZRuntime.GetOrDefault("MaxCallsOneBatch", Legacy.Wellezo.Zdk.DapiClientV2.MaxCallsOneBatch);
		Legacy.Wellezo.Zdk.DapiClientV2.LogMultiCountLimit = SVZRuntime.GetOrDefault("LogMultiCountLimit", Legacy.Wellezo.Zdk.DapiClientV2.LogMultiCountLimit);
		Legacy.Wellezo.Zdk.DapiClientV2.DapiCallsToBatch = SVZRuntime.GetOrDefault("DapiBatchLimitStats", Legacy.Wellezo.Zdk.DapiClientV2.DapiCallsToBatch);
		Legacy.Wellezo.Zdk.DapiClientV2.DapiCallsToBatchNoDrop = SVZRuntime.GetOrDefault("DapiBatchLimitNoDropStats", Legacy.Wellezo.Zdk.DapiClientV2.DapiCallsToBatchNoDrop);
		
		Legacy.Wellezo.Zdk.WellezoMiSocial.kFriendsToRequest = SVZRuntime.GetOrDefault("FacebookBatchLimitFriends", Legacy.Wellezo.Zdk.WellezoMiSocial.kFriendsToRequest);
		Legacy.Wellezo.Zdk.WellezoMiSocial.PlayerIdGetLimit = SVZRuntime.GetOrDefault("DapiBatchLimitPlayerId.get", Legacy.Wellezo.Zdk.WellezoMiSocial.PlayerIdGetLimit);
		Legacy.Wellezo.Zdk.WellezoMiSocial.ZidsMapLimit = SVZRuntime.GetOrDefault("DapiBatchLimitZids.map",Legacy.Wellezo.Zdk.WellezoMiSocial.ZidsMapLimit);
		Legacy.Wellezo.Zdk.WellezoMiSocial.ZidsMapKey = SVZRuntime.GetOrDefault("ZidsMapCacheKey", Legacy.Wellezo.Zdk.WellezoMiSocial.ZidsMapKey);

		// HTTP
		HTTP.Request.MaxSimultaneousRequests = SVZRuntime.GetOrDefault("HTTPRequestMaxThreads", HTTP.Request.MaxSimultaneousRequests);
		HTTP.Request.SendTimeout = SVZRuntime.GetOrDefault("HTTPRequestSendTimeOut", HTTP.Request.SendTimeout);
		HTTP.Request.ReceiveTimeout = SVZRuntime.GetOrDefault("HTTPRequestReceiveTimeOut", HTTP.Request.ReceiveTimeout);
		HTTP.Request.MaximumRetry = SVZRuntime.GetOrDefault("HTTPRequestMaxRetry", HTTP.Request.MaximumRetry);
		HTTP.Request.AbortRetryIfWriteSucceeds = SVZRuntime.GetOrDefault("HTTPRequestAbortRetryIfWriteSucceeds", HTTP.Request.AbortRetryIfWriteSucceeds);

		// UnityWebRequest 
		Legacy.Wellezo.Zdk.UnityWebRequest.TimeOutSeconds = SVZRuntime.GetOrDefault("UnityWebRequestTimeOutSeconds", Legacy.Wellezo.Zdk.UnityWebRequest.TimeOutSeconds); 

	
	}

	/// <summary>
	/// Yields each step of the enumerator returned by ShowForceUpgrade, so the check runs as a
	/// Unity coroutine spread across frames.
	/// </summary>
	IEnumerator CheckForceUpgrade()
	{
		foreach (object step in SVSystemMessageManager.ShowForceUpgrade())
		{
			yield return step;
		}
	}

	void OnGameDidLoad()
	{
	}

	/// <summary>
	/// Only a change to online triggers an immediate runtime config check; going offline does
	/// nothing here.
	/// </summary>
	void OnConnectionChanged(bool online)
	{
		if (online && SVZRuntime.Instance != null)
		{
			SVZRuntime.Instance.CheckNow();
		}
	}

	void OnExperimentsInitialized()
	{
		// The variant is copied into a static on WellezoMiSocialFacebook. This handler also runs
		// on new experiment overrides, so the field is updated again when overrides arrive.
		int val = EosManager.Instance.GetExperimentVariantAsInt("tt_fbperms_email");
		WellezoMiSocialFacebook.FB_Email_Permission_Variant = val;

		StartCoroutine(CheckForceUpgrade());
	}
}
