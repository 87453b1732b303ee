using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The follow-us feature: the Twitter package that applies to the player (ProtoTwitterPackage),
/// its alert, the follow links, and the Twitter sign-in. Sign-in is a plain stand-in: it always
/// fails, so no access token is ever cached.
/// </summary>
public class TwitterManager : MonoBehaviour
{
	private const string kAlertId = "twitter";
	private const string kAlertCategory = "community";

	public static TwitterManager Instance { get; private set; }

	/// <summary>The birdhouse on the farm that leads to the follow tab; set by the birdhouse itself.</summary>
	public GameObject BirdhouseObject { get; set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>The first package whose requirements the player meets; null when none does.</summary>
	public ProtoTwitterPackage GetActivePackage()
	{
		return SVProtoDatabase.GetDataByType<ProtoTwitterPackage>().Values.FirstOrDefault(p => p.requirements.EvaluateOrDefault(true));
	}

	public bool IsTwitterActive()
	{
		return GetActivePackage() != null;
	}

	public bool IsTwitterUnlocked()
	{
		return SVLevelManager.Instance != null && SVLevelManager.Instance.Level >= SVProtoDatabase.GetSettingOrDefault("TwitterUnlockLevel", 0);
	}

	/// <summary>The flag that records the player has seen the active package's introduction.</summary>
	public string GetIntroFlag()
	{
		ProtoTwitterPackage package = GetActivePackage();
		return package == null ? null : package.id + "_intro";
	}

	/// <summary>Alerts the player to the follow tab while it is open to them and they have not connected.</summary>
	public void SetTwitterAlert()
	{
		if (IsTwitterActive() && IsTwitterUnlocked() && !HasCachedAccessToken())
		{
			SVAlertManager.AddAlert(kAlertId, kAlertCategory);
		}
		else
		{
			SVAlertManager.RemoveAlertById(kAlertId);
		}
	}

	public bool HasCachedAccessToken()
	{
		return false;
	}

	public void DeleteCachedAccessToken()
	{
	}

	public void ConnectToTwitter(Action<bool> callback, string source)
	{
		if (callback != null)
		{
			callback(false);
		}
	}

	public void FollowUs(string source)
	{
		OpenFollowLink("TwitterFollowUrl", "twitter", source);
	}

	public void FollowUsOnInstagram(string source)
	{
		OpenFollowLink("InstagramFollowUrl", "instagram", source);
	}

	private static void OpenFollowLink(string urlSetting, string network, string source)
	{
		ProtoSetting url = SVProtoDatabase.GetSetting(urlSetting);
		if (url == null || string.IsNullOrEmpty(url.stringValue))
		{
			return;
		}
		StatManager.Instance.TrackCount("hud_clicks", "follow_us", network, source, 1);
		Application.OpenURL(url.stringValue);
	}
}
