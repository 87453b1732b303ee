/// <summary>
/// Keeps the player's values (stars, achievements, matchmaking buckets ...) on their co-op member
/// record fresh: sends them on joining and again every update period set by the matchmaking
/// settings while the player stays in a co-op.
/// </summary>
public static class AlliancePlayerValuesManager
{
	private static bool _running;
	private static long _nextUpdateTimestamp;

	public static void InitializeStateMachine()
	{
		if (_running)
		{
			return;
		}
		_running = true;
		_nextUpdateTimestamp = 0;
		AllianceManager.AllianceJoin += HandleAllianceJoin;
		SVGameNotifications.PeriodicUpdate9Sec += CheckForUpdate;
	}

	public static void CleanupStateMachine()
	{
		if (!_running)
		{
			return;
		}
		_running = false;
		AllianceManager.AllianceJoin -= HandleAllianceJoin;
		SVGameNotifications.PeriodicUpdate9Sec -= CheckForUpdate;
	}

	private static void HandleAllianceJoin(string allianceId, bool isOwner)
	{
		UpdateValues();
	}

	private static void CheckForUpdate()
	{
		if (SVTime.CurrentUnix() >= _nextUpdateTimestamp)
		{
			UpdateValues();
		}
	}

	private static void UpdateValues()
	{
		ProtoMatchmaking settings = MatchmakingManager.GetMatchmakingSettings();
		long period = settings != null ? settings.alliancePlayerValuesUpdateFrequency : 0;
		if (!_running || period <= 0 || AllianceManager.CurrentAlliance == null)
		{
			return;
		}
		_nextUpdateTimestamp = SVTime.CurrentUnix() + period;
		AllianceManager.UpdateMyGuildMetaData(null);
	}
}
