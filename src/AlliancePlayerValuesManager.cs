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
		AllianceManager.AllianceJoin += HandleAllianceJoin;
		ScheduleNextUpdate();
	}

	public static void CleanupStateMachine()
	{
		if (!_running)
		{
			return;
		}
		_running = false;
		AllianceManager.AllianceJoin -= HandleAllianceJoin;
	}

	private static void HandleAllianceJoin(string allianceId, bool isOwner)
	{
		UpdateValues();
	}

	private static void UpdateValues()
	{
		if (_running && AllianceManager.CurrentAlliance != null)
		{
			AllianceManager.UpdateMyGuildMetaData(null);
		}
	}

	private static void ScheduleNextUpdate()
	{
		ProtoMatchmaking settings = MatchmakingManager.GetMatchmakingSettings();
		if (settings == null || settings.alliancePlayerValuesUpdateFrequency <= 0)
		{
			return;
		}
		_nextUpdateTimestamp = NetStatus.ServerTime + settings.alliancePlayerValuesUpdateFrequency;
		SchedulerManager.ScheduleWithServerTimestamp(_nextUpdateTimestamp, OnUpdateDue);
	}

	private static void OnUpdateDue()
	{
		if (!_running || NetStatus.ServerTime < _nextUpdateTimestamp)
		{
			return;
		}
		UpdateValues();
		ScheduleNextUpdate();
	}
}
