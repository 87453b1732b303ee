// Stands in for the AdColony ad SDK and the maker's AdColony wrapper settings: no ad network is
// reachable, so no zone ever has a video, a show plays nothing and the callbacks are not called.
using System;

public static class AdColony
{
	public static Action<bool> OnVideoFinished;
	public static Action<bool, string, int> OnV4VCResult;

	public static bool IsV4VCAvailable(string zoneId)
	{
		return false;
	}

	public static void ShowV4VC(bool popup, string zoneId)
	{
	}

	public static string GetDeviceID()
	{
		return string.Empty;
	}

	public static string StatusForZone(string zoneId)
	{
		return "off";
	}
}

namespace Wellezo.Ads.AdColonyWrapper
{
	public static class AdColonyInit
	{
		public const string SLOT1ID = "slot1";
		public const string SLOT2ID = "slot2";
	}
}
