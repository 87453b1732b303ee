using System;
using System.Collections.Generic;

/// <summary>
/// A leaderboard that runs again every period: a period starts every periodSeconds from the
/// leaderboard's start date and is active for durationSeconds. When an active period is over its
/// data is turned over (archived by the subclass) and the next active period is set up afresh. The
/// player's league and the start of the period the board holds are kept in the blob.
/// </summary>
public abstract class PeriodicLeaderboard : AbstractLeaderboard
{
	/// <summary>The standings of one finished period, as the player saw them.</summary>
	public class LeaderboardSnapshot
	{
		public long StartTimestamp;
		public string LeagueId;
		public int LeagueChange;
		public BaseLeaderboardMember[] Members;
		public BaseLeaderboardMember Player;
		public string RewardLootTableId;
	}

	private const string BLOBDATA_LEAGUE_ID = "league";
	private const string BLOBDATA_ACTIVE_START = "activeStart";

	private readonly ProtoPeriodicLeaderboard _periodicData;
	private long _activeStartTimestamp;

	public ProtoLeague CurrentLeague { get; protected set; }

	public PeriodicLeaderboard(ProtoPeriodicLeaderboard protoData) : base(protoData)
	{
		_periodicData = protoData;
	}

	private long PeriodSeconds
	{
		get { return Math.Max(1, _periodicData.periodSeconds); }
	}

	public int GetPeriodNumber(long timestamp)
	{
		return (int)Math.Floor((double)(timestamp - _periodicData.startDateTimestamp) / PeriodSeconds);
	}

	public long GetPeriodicStartTimeForTimestamp(long timestamp)
	{
		return _periodicData.startDateTimestamp + (long)GetPeriodNumber(timestamp) * PeriodSeconds;
	}

	public long GetPeriodicNextStartTimeForTimestamp(long timestamp)
	{
		return GetPeriodicStartTimeForTimestamp(timestamp) + PeriodSeconds;
	}

	public override long StartTimestamp
	{
		get { return Math.Max(_periodicData.startDateTimestamp, GetPeriodicStartTimeForTimestamp(SVTime.CurrentUnix())); }
	}

	public long NextStartTimestamp
	{
		get { return GetPeriodicNextStartTimeForTimestamp(SVTime.CurrentUnix()); }
	}

	public long NextEndTimestamp
	{
		get { return NextStartTimestamp + _periodicData.durationSeconds; }
	}

	public override bool WasActiveAtTime(long timestamp)
	{
		if (timestamp < _periodicData.startDateTimestamp)
		{
			return false;
		}
		return timestamp < GetPeriodicStartTimeForTimestamp(timestamp) + _periodicData.durationSeconds;
	}

	protected override void SetupLeaderboard()
	{
		base.SetupLeaderboard();
		_activeStartTimestamp = StartTimestamp;
	}

	/// <summary>Archives the data of the period that started at lastActiveStartTimestamp.</summary>
	protected abstract void TurnoverLeaderboardData(long lastActiveStartTimestamp);

	public abstract LeaderboardSnapshot GetLeaderboardSnapshotFromTimestamp(long startTime);

	public abstract string GetRewardsForLeagueAndPlacement(ProtoLeague league, int rank);

	/// <summary>
	/// Whether Update sets each period up as it starts. A real board keeps its ended period, whose
	/// final standings, payout and league change come after its end, until its player comes back to
	/// it in a new round (Initialize).
	/// </summary>
	protected virtual bool SetsUpEachPeriod
	{
		get { return true; }
	}

	/// <summary>
	/// Turns the board over once the period it holds is over and sets the next one up when it is
	/// active (where SetsUpEachPeriod); returns when it next needs to look (the end of the active
	/// period or the next start).
	/// </summary>
	public override long Update()
	{
		long now = SVTime.CurrentUnix();
		if (_activeStartTimestamp > 0 && now >= _activeStartTimestamp + _periodicData.durationSeconds)
		{
			long lastActiveStart = _activeStartTimestamp;
			_activeStartTimestamp = 0;
			TurnoverLeaderboardData(lastActiveStart);
		}
		if (SetsUpEachPeriod && IsActive && IsUnlocked && _activeStartTimestamp != StartTimestamp)
		{
			SetupLeaderboard();
		}
		return IsActive ? EndTimestamp : NextStartTimestamp;
	}

	public override string GetRewardForCurrentRank()
	{
		return GetRewardsForLeagueAndPlacement(CurrentLeague, GetCurrentRank(true));
	}

	public override string GetPossibleRewardForRank(int rank)
	{
		return GetRewardsForLeagueAndPlacement(CurrentLeague, rank);
	}

	/// <summary>Drops cached server scores so the next refresh fetches them anew.</summary>
	public virtual void ClearCache()
	{
	}

	public override BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blobData = new BlobSaveDictionary();
		blobData.Add(BLOBDATA_ACTIVE_START, _activeStartTimestamp);
		if (CurrentLeague != null)
		{
			blobData.Add(BLOBDATA_LEAGUE_ID, CurrentLeague.id);
		}
		return blobData;
	}

	public override void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_activeStartTimestamp = membersAndValues.GetOrDefault(BLOBDATA_ACTIVE_START, 0L);
		string leagueId = membersAndValues.GetOrDefault<string>(BLOBDATA_LEAGUE_ID, null);
		CurrentLeague = (leagueId == null) ? null : SVProtoDatabase.GetDataByTypeAndId<ProtoLeague>(leagueId);
	}
}
