/*
 * Reports the player's level to a remote service when it may have changed: on each level-up, and
 * once after the game loads and Facebook is authenticated. SetLevel skips a level equal to the
 * last accepted one. It records a level only after the call succeeds, so a failed or skipped
 * report is sent again on the next trigger.
 */
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk;
using UnityEngine;

public class XPromoHooks : MonoBehaviour 
{
	private void Awake()
	{
		SVLevelManager.LevelUp += OnLevelUp;
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
	}
	
	private void OnDestroy()
	{
		SVLevelManager.LevelUp -= OnLevelUp;
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
	}

	private void OnGameDidLoad()
	{
		StartCoroutine(WaitForFacebookConnect());
	}

	private void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
		SetLevel(WellezoConvert.ToStringInvariant(protoLevel.level));
	}

	IEnumerator WaitForFacebookConnect()
	{
		// Polls every ten seconds with no time limit, so the coroutine ends only once
		// authentication is seen or the component is destroyed.
		while (!SocialManager.IsFacebookAuthenticated)
		{
			// wait
			yield return new WaitForSeconds(10.0f);
		}
		SVLevelManager manager = SVLevelManager.Instance;
		if (manager != null)
		{
			SetLevel(WellezoConvert.ToStringInvariant(manager.Level));
		}
	}

	/// <summary>
	/// Last level the service accepted; null until a call succeeds, so the first report is never
	/// skipped as a repeat.
	/// </summary>
	private string currentLevel = null;
	private void SetLevel(string level)
	{
		if (level == null) return;
		if (currentLevel != null && currentLevel == level) return; // no change
		if (!SocialManager.IsFacebookAuthenticated) return; // not connected --> at most try again later
		if (WellezoUsersessionManager.Singleton == null ||
			WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Facebook) == null) return; // no fb session

		Dictionary<string, object> payload = new Dictionary<string, object>();
		payload.Add("snid", (int)WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Facebook).SnId);
		payload.Add("zid", WellezoConvert.ToStringInvariant(WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Facebook).Zid));
		payload.Add("appId", WellezoConstants.AppId);
		payload.Add("level", level);

		DapiClientV2.Singleton.CallImmediate("UserData.setLevel", payload, response => 
		                           {
			if (response.Error)
			{
			}
			else
			{
				currentLevel = level;
			}
		});

	}
}
