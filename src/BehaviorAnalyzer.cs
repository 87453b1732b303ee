using System;

/// <summary>
/// Tells whether the player's behaviour marks them as cheating: a device clock set away from the
/// server's (time cheat), or the key and score cheat marks that the player's flags carry. The time
/// of the last cheat seen is kept in the flags too, so that penalties can run out.
/// </summary>
public static class BehaviorAnalyzer
{
	private const long TIME_CHEAT_TOLERANCE_SECONDS = SVTime.HOUR_SECONDS;
	private const string KEY_CHEAT_FLAG = "BehaviorKeyCheat";
	private const string SCORE_CHEAT_FLAG = "BehaviorScoreCheat";
	private const string LAST_CHEAT_FLAG = "BehaviorLastCheatTime";

	/// <summary>
	/// Raised when a check finds the player's cheating status changed.
	/// </summary>
	public static event Action CheatStatusUpdated;

	private static bool _lastStatus;

	public static bool IsCheater()
	{
		bool cheater = IsTimeCheater() || IsKeyCheater() || IsScoreCheater();
		if (cheater != _lastStatus)
		{
			_lastStatus = cheater;
			if (CheatStatusUpdated != null)
			{
				CheatStatusUpdated();
			}
		}
		return cheater;
	}

	public static bool IsTimeCheater()
	{
		long serverTime = NetStatus.ServerTime;
		if (serverTime <= 0)
		{
			return false;
		}
		long deviceTime = SVTime.UnixTimestampFromDateTime(DateTime.UtcNow);
		if (Math.Abs(deviceTime - serverTime) > TIME_CHEAT_TOLERANCE_SECONDS)
		{
			InventoryHelper.SetFlag(LAST_CHEAT_FLAG, (int)serverTime);
			return true;
		}
		return false;
	}

	public static bool IsKeyCheater()
	{
		return InventoryHelper.GetFlag(KEY_CHEAT_FLAG) > 0;
	}

	public static bool IsScoreCheater()
	{
		return InventoryHelper.GetFlag(SCORE_CHEAT_FLAG) > 0;
	}

	public static long GetTimeOfLastCheat()
	{
		return InventoryHelper.GetFlag(LAST_CHEAT_FLAG);
	}
}
