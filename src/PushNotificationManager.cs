using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends push notifications to other players through the notification service, and registers
/// this device for them once the player agrees. The service here is an in-memory stand-in: a sent
/// notification is kept in Sent and reported through OnPushNotificationSent; no push service
/// registers this device, so IsPNInitialized stays false.
/// </summary>
public class PushNotificationManager : MonoBehaviour
{
	public enum PushNotifSoftPromptReason
	{
		TradeSell
	}

	public struct SentNotification
	{
		public string DestinationId;
		public int EventId;
		public string Locale;
		public string Package;
		public string LocalizationKey;
		public Dictionary<string, object> Replacements;
		public string EventName;
		public string TrackData;
		public long Timestamp;
	}

	public static PushNotificationManager Instance { get; private set; }

	/// <summary>destination id, event name, track data, unix time sent.</summary>
	public static event Action<string, string, string, long> OnPushNotificationSent;

	public static bool IsPNInitialized { get; private set; }

	private static string registeredEmail;

	/// <summary>True once the player has been asked to allow notifications.</summary>
	public bool registerPNAttempted;

	public readonly List<SentNotification> Sent = new List<SentNotification>();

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

	public static void RegisterEmail(string email)
	{
		registeredEmail = email;
	}

	/// <summary>Asks the player to allow notifications, saying why they are wanted now.</summary>
	public void ShowPushNotifSoftPrompt(PushNotifSoftPromptReason reason)
	{
		registerPNAttempted = true;
		SVDebugLog.SplunkLog("Push notification prompt: " + reason, "PushNotificationManager");
	}

	/// <summary>The name other players see for this one in notifications.</summary>
	public string GetAnonymousNameForPN()
	{
		return SocialManager.Instance == null ? string.Empty : SocialManager.Instance.AnonymousPlayerName;
	}

	public void PushNotification(string destinationId, int eventId, string locale, string package, string localizationKey,
		Dictionary<string, object> replacements, string eventName = "", string trackData = "")
	{
		long now = SVTime.CurrentUnix();
		Sent.Add(new SentNotification
		{
			DestinationId = destinationId,
			EventId = eventId,
			Locale = locale,
			Package = package,
			LocalizationKey = localizationKey,
			Replacements = replacements,
			EventName = eventName,
			TrackData = trackData,
			Timestamp = now
		});
		if (OnPushNotificationSent != null)
		{
			OnPushNotificationSent(destinationId, eventName, trackData, now);
		}
	}

	public void Invites_InviteeStoryMoment(string inviterId, string localizationKey)
	{
		PushNotification(inviterId, 1403915100, null, "App", localizationKey, Friend(), "invites_invitee_story_moment");
	}

	public void Invites_InviteeInstalled(string inviterId)
	{
		PushNotification(inviterId, 1403915101, null, "App", "Invites_Invitee_Installed", Friend(), "invites_invitee_installed");
	}

	public void LeaderboardManager_LeaderboardPassed(string playerId)
	{
		PushNotification(playerId, 1403915102, null, "App", "Leaderboard_Passed", Friend(), "leaderboard_passed");
	}

	public void LeaderboardManager_LeaderboardEventPassed(string playerId)
	{
		PushNotification(playerId, 1403915103, null, "App", "Leaderboard_Event_Passed", Friend(), "leaderboard_event_passed");
	}

	private Dictionary<string, object> Friend()
	{
		return new Dictionary<string, object> { { "friendName", GetAnonymousNameForPN() } };
	}
}
