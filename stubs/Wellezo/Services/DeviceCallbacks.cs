// Stands in for the maker's SDK device hooks: the native callbacks for notifications the device
// received (none arrive here), the install tracker's Android id (no Android device here, so none),
// and the SDK's local-notification type codes.
using System;
using System.Collections.Generic;

public static class WellezoUnityCallbacks
{
	public static event Action<Dictionary<string, object>> OnLocalNotificationReceived;
	public static event Action<Dictionary<string, object>> OnPushNotificationReceived;
}

public static class WellezoInstalltracker
{
	public static string AndroidId
	{
		get { return null; }
	}

	// Asks the Android device for its id, answering later; with no Android device to ask, no answer
	// comes.
	public static void FetchAndroidId(Action<string, string> callback)
	{
	}

	public static string DecodeAndroidId(string data, string errorMessage)
	{
		return errorMessage != null ? null : data;
	}
}

namespace Wellezo.Zdk.LocalNotifications
{
	public static class Zstd
	{
		public static class LocalNotificationType
		{
			public const int NOTIFY_TYPE_TIMER_FEATURE_READY = 3;
			public const int W2E_BONUS_SPINS_READY = 5;
		}
	}
}
