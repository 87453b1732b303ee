/*
 * Keeps a ranked score list for one leaderboard, built around a target player, and refreshes it
 * from the LeaderboardsV2 service. Initialize sets the name (template + DELIMITER + identifier)
 * and hooks PeriodicUpdate to a 3-second tick. When the next-update time passes, the tick marks a
 * refresh, then calls RefreshScores on later ticks until both request callbacks report success,
 * then schedules the next refresh _updateInterval seconds later. Callbacks merge server rows with
 * expected competitors, swap in stable target-player instances that carry locally added points,
 * sort and rank, and raise the static OnScoresUpdated event. Dispose removes the tick handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wellezo.Core.Util;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;
using UnityEngine;

public class SimpleLeaderboardAccessor : IDisposable
{
	/// <summary>
	/// Separates the template from the identifier in LeaderboardName, e.g. "weekly" and "42" give
	/// "weekly---42".
	/// </summary>
	public const string DELIMITER = "---";
	
	/// <summary>
	/// Static, so every accessor raises it; handlers tell accessors apart by the leaderboard name
	/// passed first.
	/// </summary>
	public static event Action<string,  List<LeaderboardPlayerData>> OnScoresUpdated;
	
	private void RaiseScoresUpdated()
	{
		if (OnScoresUpdated != null)
		{
			OnScoresUpdated(LeaderboardName, Scores);
		}
	}
	
	public string LeaderboardName{ get; protected set; }
	
	public string TargetId { get; private set; }

	public bool HasRealPlayers { get; set; }

	public bool HasExpired { get; private set; }

	public bool IsInitialized { get; private set; }
	
	public bool IsSuccessfullyInitialized { get; private set; }
	
	private int _periodSeconds;
	private long _endTimestamp;
	private int _cardinality;
	/// <summary>
	/// When set, requests send null as the before argument and this value as the offset; when null,
	/// they send 0 and 0.
	/// </summary>
	private int? _before;
	private bool _useTargetIdInServiceCall;
	protected bool getScoresIncludesCardinality = false;
	protected bool getScoresIncludesExtra = false;
	protected bool getScoresIncludesDetails = false;
	/// <summary>
	/// Points added locally since the last scoreboard response; added to the target's server score
	/// and reset to 0 when a response arrives.
	/// </summary>
	private int _cachedAdditionalPoints = 0;
	private int _updateInterval;
	/// <summary>
	/// Set while a request is in flight, so 3-second ticks do not send duplicates; cleared first
	/// thing in each callback.
	/// </summary>
	private bool _getScoresBusy = false;
	private bool _getPlayerScoresBusy = false;
	/// <summary>
	/// Server time in seconds at which the next refresh cycle may start; a value in the past makes
	/// the next tick begin one.
	/// </summary>
	protected long _nextUpdateTimestamp = 0;
	
	private List<LeaderboardPlayerData> _scores;
	public List<LeaderboardPlayerData> Scores
	{
		get
		{
			if (_scores == null)
			{
				// Lazily created, so Scores never returns null.
				_scores = new List<LeaderboardPlayerData>(0);
			}
			return _scores;
		}
	}
	
	public List<string> playerIds = null;
	private List<LeaderboardPlayerData> _playerScores;
	public List<LeaderboardPlayerData> PlayerScores
	{
		get
		{
			if (_playerScores == null)
			{
				_playerScores = new List<LeaderboardPlayerData>(0);
			}
			return _playerScores;
		}
	}

	public bool lastScoresSucceeded = false;
	public bool lastPlayerScoresSucceeded = false;
	
	public bool isRefreshing;
	public long cachedCardinality = 0;
	protected bool shouldSplunkWhenNoScores;

	public bool IsValid
	{
		get 
		{
			return TargetId.IsNotNullOrEmpty() && LeaderboardName.IsNotNullOrEmpty();
		}
	}
	
	public int PeriodOffset
	{
		get {
			if (_periodSeconds > 0 && _endTimestamp > 0)
			{
				// Whole periods elapsed since the end time, rounded up and never negative. E.g.
				// period 3600, end 1000, now 8000: 7000/3600 = 1.94, giving 2. Before the end time
				// the result is 0.
				var periodOffset = (int)Mathf.Max(Mathf.CeilToInt((NetStatus.ServerTime - _endTimestamp) / (float)_periodSeconds), 0);
				return periodOffset;
			}
			return 0;
		}
	}

	private LeaderboardPlayerData _cachedTargetPlayerData = null;
	public LeaderboardPlayerData TargetPlayerData
	{
		get
		{
			if (_cachedTargetPlayerData == null)
			{
				// The same instance is reused across refreshes, so references held in _scores stay
				// valid; ParseLeaderboard swaps server rows for it.
				_cachedTargetPlayerData = CreateNewPlayer(TargetId);
			}
			return _cachedTargetPlayerData;
		}
	}
	
	private LeaderboardPlayerData _cachedPlayerIdsTargetPlayerData = null;
	public LeaderboardPlayerData PlayerIdsTargetPlayerData
	{
		get
		{
			if (_cachedPlayerIdsTargetPlayerData == null)
			{
				// Kept apart from TargetPlayerData so setting Rank to -1 for the player-ID list
				// leaves the main list's rank untouched.
				_cachedPlayerIdsTargetPlayerData = CreateNewPlayer(TargetId);
			}
			return _cachedPlayerIdsTargetPlayerData;
		}
	}
	
	private LeaderboardPlayerData _serverTargetPlayerData = null;

	public long TargetPlayerScore
	{
		get
		{
			return TargetPlayerData != null ? TargetPlayerData.Score : 0;
		}
	}

	public void Initialize(string playerId, string leaderboardTemplate, string leaderboardIdentifier, int updateInterval = 300, int periodSeconds = 0, long endTimestamp = 0, int cardinality = 250, int? before = null, bool useTargetIdInServiceCall = false, bool hasRealPlayers = true)
	{
		IsInitialized = false;
		HasExpired = false;
		TargetId = playerId;
		LeaderboardName = leaderboardTemplate + DELIMITER + leaderboardIdentifier;
		_periodSeconds = periodSeconds;
		_endTimestamp = endTimestamp;
		_cardinality = cardinality;
		_before = before;
		_useTargetIdInServiceCall = useTargetIdInServiceCall;
		_updateInterval = updateInterval;
		HasRealPlayers = hasRealPlayers;

		if (_expectedCompetitors != null)
		{
			_expectedCompetitors.Clear();
		}
		// Clearing scores makes the AddExpectedCompetitor call below build a fresh list holding
		// only the target.
		_scores = null;

		AddExpectedCompetitor(playerId);
		
		// Removing before adding keeps a repeated Initialize from subscribing twice.
		SVEngineNotifications.PeriodicUpdate3sec -= PeriodicUpdate;
		SVEngineNotifications.PeriodicUpdate3sec += PeriodicUpdate;
	}

	public void SetPlayerIds(List<string> inPlayerIds)
	{
		playerIds = inPlayerIds;
		ExpireCachedData();
	}

	public virtual void ExpireCachedData()
	{
		// Falls back to local Unix time when server time is unknown (-1).
		_nextUpdateTimestamp = NetStatus.ServerTime == -1 ? SVTime.CurrentUnix() : NetStatus.ServerTime;
		lastScoresSucceeded = false;
		lastPlayerScoresSucceeded = false;
	}
	
	private HashSet<string> _expectedCompetitors = new HashSet<string>();
	
	public void RemoveExpectedCompetitor(string id)
	{
		if (_expectedCompetitors == null)
		{
			return;
		}
		// Only ids that were expected are dropped from the list; the first matching row is removed
		// and ranks are recomputed.
		if (_expectedCompetitors.Remove(id))
		{
			if (_scores != null)
			{
				for (int i = 0; i < _scores.Count; i++)
				{
					if (_scores[i].PlayerId == id)
					{
						_scores.RemoveAt(i);
						break;
					}
				}
				ValidateRanks(_scores);
			}
		}
	}
	
	public void AddExpectedCompetitor(string id)
	{
		if (_expectedCompetitors == null)
		{
			_expectedCompetitors = new HashSet<string>();
		}
		// Also runs when the list is missing, even if the id was already expected, so a null list
		// gets rebuilt with this player.
		if (_expectedCompetitors.Add(id) || _scores == null)
		{
			// we don't know of this competitor, add them to scores
			if (_scores == null)
			{
				_scores = new List<LeaderboardPlayerData>();
			}
			else
			{
				// double checking that they aren't really already present
				for (int i = 0; i < _scores.Count; i++)
				{
					if (_scores[i].PlayerId == id)
					{
						return;
					}
				}
			}
			LeaderboardPlayerData player = null;
			if (id == TargetId)
			{
				// The target uses the shared instance so later refreshes update the same row.
				player = TargetPlayerData;
			}
			else
			{
				player = new LeaderboardPlayerData();
			}
			player.PlayerId = id;
			player.Leaderboard = LeaderboardName;
			_scores.Add(player);
		}
	}

	public void AddGuildMembersToExpectedCompetitors()
	{
		if (AllianceManager.CurrentAlliance == null || AllianceManager.CurrentAlliance.Members == null)
		{
			return;
		}

		for (int i = 0; i < AllianceManager.CurrentAlliance.Members.Count; i++)
		{
			AddExpectedCompetitor(AllianceManager.CurrentAlliance.Members[i].Id);
		}
	}
	
	public void RemoveCompetitorsUnderLevel(int level)
	{
		if (_scores == null)
		{
			return;
		}
		// Loops over a copy because RemoveExpectedCompetitor removes from _scores.
		var competitors = new List<LeaderboardPlayerData>(_scores);
		for (int i = 0; i < competitors.Count; i++)
		{
			if (competitors[i].FriendData == null)
			{
				//00177: If this competitor is not a friend or player it is a FriendHelper
				//So we should remove it when we see that the helper is invalid.
				if (HasRealPlayers && competitors[i].FriendHelperInstance != null && competitors[i].FriendHelperInstance.IsInvalid)
				{
					RemoveExpectedCompetitor(competitors[i].PlayerId);
				}
			}
			else if (competitors[i].FriendData.Level < level)
			{
				// Strictly lower: a competitor exactly at the level stays.
				RemoveExpectedCompetitor(competitors[i].PlayerId);
			}
		}
	}

	public void Dispose()
	{
		SVEngineNotifications.PeriodicUpdate3sec -= PeriodicUpdate;
	}

	protected void PeriodicUpdate()
	{
		long currentSeconds = NetStatus.ServerTime;
		if(currentSeconds == -1)
		{
			// Server time -1 means it is unknown; the tick is skipped.
			return;
		}
		
		if (currentSeconds >= _nextUpdateTimestamp)
		{
			if (!isRefreshing)
			{
				// The first due tick only resets the flags; requests start on the next tick, about
				// 3 seconds later.
				MarkStartingRefresh();
			}
			else if (LastRefreshSucceeded())
			{
				isRefreshing = false;
				//Update our last updated d to current time
				_nextUpdateTimestamp = (NetStatus.ServerTime == -1 ? SVTime.CurrentUnix() : NetStatus.ServerTime) + _updateInterval;
			}
			else
			{
				// Re-requested each tick while not both succeeded, since the timestamp still lies
				// in the past.
				RefreshScores();
			}
		}
	}
	
	public virtual void MarkStartingRefresh()
	{
		lastScoresSucceeded = false;
		lastPlayerScoresSucceeded = false;
		isRefreshing = true;
		//leaving nextupdateTimestamp set to the OLD one!
		//This allows refresh scores to be called repeatedly until they succeed in the case of delays in network calls...
	}

	public virtual bool LastRefreshSucceeded()
	{
		return lastScoresSucceeded && lastPlayerScoresSucceeded;
	}

	public void ForceRefresh(bool resetInitialized = false)
	{
		if (resetInitialized)
		{
			IsInitialized = false;
			HasExpired = false;
		}

		// RefreshScores only requests parts that have not yet succeeded, so with both flags
		// already set no request is sent.
		RefreshScores();
	}

	public void AddExpectedPoints(int inc)
	{
		_cachedAdditionalPoints += inc;
		RefreshTargetPlayer();
		// E.g. server score 120 and 30 added points give the target 150 before re-sorting.
		ValidateRanks(_scores);
		RaiseScoresUpdated();
	}

	public List<LeaderboardPlayerData> GetTop(int count)
	{
		if(Scores.Count < count)
		{
			return Scores;
		}
		
		// Returns the live list itself when it is shorter than count, and a copy otherwise.
		return Scores.GetRange(0, count);
	}
	
	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		
		if (Scores != null && Scores.Count > 0)
		{
			BlobSaveList playerBlobs = new BlobSaveList();

			for (int i = 0; i < Scores.Count; i++)
			{
				// Each row is saved through its own SaveJson; an empty list saves an empty
				// dictionary with no "list" key.
				playerBlobs.Add(new BlobSaveDictionary(Scores[i].SaveJson().GetEnumerator(), true));
			}
			data.Add("list", playerBlobs);
		}
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> json)
	{
		var listBlobs = WellezoUtil.GetList(json, "list");
		
		if (listBlobs != null && listBlobs.Count > 0)
		{
			var saveDatas = new List<LeaderboardPlayerData>();
			for(int i = 0; i < listBlobs.Count; i++)
			{
				var key = WellezoUtil.GetOrDefault(listBlobs[i], "id", string.Empty);
				var singleSaveData = CreateNewPlayer(key);
				// Rows whose LoadJson fails are dropped; the rest go through ParseLeaderboard, so
				// expected competitors are re-added and ranks recomputed.
				if (singleSaveData.LoadJson(listBlobs[i]))
				{
					saveDatas.Add(singleSaveData);
				}
			}
			ParseLeaderboard(saveDatas);
		}
	}

	protected virtual void RefreshScores()
	{
		if(!IsValid)
		{
			return;
		}
		
		// An expired board is never requested again.
		if (HasExpired)
		{
			return;
		}
		
		int? before = 0;
		if (_before != null)
		{
			before = null;
		}
		if (_useTargetIdInServiceCall)
		{
			if (!lastScoresSucceeded && !_getScoresBusy)
			{
				_getScoresBusy = true;
				// Player-centred request; its callback type is the one that also yields
				// cardinality.
				LeaderboardsV2.GetScoresForPlayer(TargetId, LeaderboardName, before, _before??0, _cardinality, null, getScoresIncludesCardinality, getScoresIncludesExtra, PeriodOffset, getScoresIncludesDetails, GetScoreboardCallback<GetScoresForPlayerData>);
			}
		}
		else
		{
			if (!lastScoresSucceeded && !_getScoresBusy)
			{
				_getScoresBusy = true;
				LeaderboardsV2.GetLeaderboardData(LeaderboardName, before, _before??0, _cardinality, "all", getScoresIncludesCardinality, getScoresIncludesExtra, PeriodOffset, getScoresIncludesDetails, GetScoreboardCallback<LeaderboardData>);
			}
		}

		if (playerIds != null && !lastPlayerScoresSucceeded)
		{
			//Make sure the target player is in the list to load
			if (!playerIds.Contains(TargetId))
			{
				// Adds the target to the caller's list itself, not to a copy.
				playerIds.Add(TargetId);
			}
			
			if (!_getPlayerScoresBusy)
			{
				_getPlayerScoresBusy = true;
				LeaderboardsV2.GetScoresFromList(playerIds.ToArray(), this.LeaderboardName, null, GetPlayerScoresCallback<LeaderboardData>);
			}
		}
		else
		{
			// With no player-ID list, or once it has loaded, this part counts as done so
			// LastRefreshSucceeded depends only on the scoreboard.
			lastPlayerScoresSucceeded = true;
		}
	}

	private void MarkExpired()
	{
		// The current period (offset 0) is never marked expired.
		if (PeriodOffset == 0)
		{
			return;
		}

		HasExpired = true;
		IsInitialized = true;
		// Expired boards stop polling; callers see the change through the raised event.
		SVEngineNotifications.PeriodicUpdate3sec -= PeriodicUpdate;
		RaiseScoresUpdated();
	}

	/// <summary>
	/// Hook for subclasses to react to an empty result and choose the retry delay; the base returns
	/// the normal interval.
	/// </summary>
	protected virtual int MarkErrorAndGetUpdateInterval()
	{
		return _updateInterval;
	}

	private void GetScoreboardCallback<T>(LeaderboardsV2.CallbackArgs<T> cba) where T : GetPlayerDataResult, new()
	{
		_getScoresBusy = false;

		// Other failures return with lastScoresSucceeded still false, so the next tick retries.
		if (cba.Result != LeaderboardsV2.Result.Success || cba.ResponseContainer == null || cba.ResponseContainer.Data == null || cba.ResponseContainer.Data.PlayerData == null)
		{
			if (cba.Result == LeaderboardsV2.Result.MethodFail && cba.ResponseContainer != null)
			{
				if (cba.ResponseContainer.ErrorData.Code == LeaderboardErrorCode.PeriodNotFound ||
					cba.ResponseContainer.ErrorData.Code == LeaderboardErrorCode.ScoresNotAvailableForPeriod ||
					cba.ResponseContainer.ErrorData.Code == LeaderboardErrorCode.ScoreNotFound)
				{
					//If its the primary leaderboard offset=0, set leaderboard as not expired so other panels don't mark it as expired.
					IsInitialized = true;
					if (PeriodOffset == 0)
					{
						var routineUpdateInterval = MarkErrorAndGetUpdateInterval();
						// Pushes the next update a full interval away, so the tick stops retrying
						// until then although the success flag stays false.
						_nextUpdateTimestamp = (NetStatus.ServerTime == -1 ? SVTime.CurrentUnix() : NetStatus.ServerTime) + routineUpdateInterval;
						if (shouldSplunkWhenNoScores)
						{
							SVDebugLog.SplunkLogError("SimpleLeaderboardAccessor GetScoreboardCallback Leaderboard=" + LeaderboardName + " has no scores yet (so no data returned -- will show by themselves).  next_update=" + routineUpdateInterval, "", "");
						}

						RaiseScoresUpdated();
					}
					else
					{
						if (shouldSplunkWhenNoScores)
						{
							SVDebugLog.SplunkLogError("SimpleLeaderboardAccessor GetScoreboardCallback Leaderboard=" + LeaderboardName + " has no scores for end_time=" + _endTimestamp + " with offset=" + PeriodOffset + ". Leaving scores at 0 and marking expired.", "", "");
						}
						
						// A past period with no scores will not gain any, so it is closed as
						// expired.
						MarkExpired();
					}
				}
			}
			return;
		}
		
		_cachedAdditionalPoints = 0;
		
		// Non-null only when T is GetScoresForPlayerData, i.e. the player-centred request.
		var dataWithCardinality = cba as LeaderboardsV2.CallbackArgs<GetScoresForPlayerData>;
		if (dataWithCardinality != null)
		{
			cachedCardinality = dataWithCardinality.ResponseContainer.Data.Cardinality;
		}

		// Local points were reset just above, so the target row gets the server score plus 0.
		ParseLeaderboard(cba.ResponseContainer.Data.PlayerData);
		IsInitialized = true;
		IsSuccessfullyInitialized = true;
		
		if (_endTimestamp > 0 && NetStatus.ServerTime > _endTimestamp)
		{
			// Past the end time the standings are final, so polling stops.
			SVEngineNotifications.PeriodicUpdate3sec -= PeriodicUpdate;
		}
		
		RaiseScoresUpdated();
		lastScoresSucceeded = true;
	}
	
	private void GetPlayerScoresCallback<T>(LeaderboardsV2.CallbackArgs<T> cba) where T : GetPlayerDataResult, new()
	{
		_getPlayerScoresBusy = false;
		
		if (cba.Result != LeaderboardsV2.Result.Success)
		{
			// Failure pushes the next attempt out by the interval and leaves
			// lastPlayerScoresSucceeded false.
			var routineUpdateInterval = MarkErrorAndGetUpdateInterval();
			_nextUpdateTimestamp = (NetStatus.ServerTime == -1 ? SVTime.CurrentUnix() : NetStatus.ServerTime) + routineUpdateInterval;
			
			if (shouldSplunkWhenNoScores)
			{
				SVDebugLog.SplunkLogError("SimpleLeaderboardAccessor GetPlayerScoresCallback Leaderboard=" + LeaderboardName + " has no scores yet (so no data returned -- will show by themselves).  next_update=" + routineUpdateInterval, "", "");
			}

			RaiseScoresUpdated();
			return;
		}

		ParsePlayerIdsLeaderboard(cba.ResponseContainer.Data.PlayerData);
		RaiseScoresUpdated();
		lastPlayerScoresSucceeded = true;
	}

	protected virtual void ParseLeaderboard(List<LeaderboardPlayerData> data)
	{
		// Starts with every expected competitor and removes each one the server returned; those
		// left are appended with new rows.
		HashSet<string> missingExpectedPlayers = new HashSet<string>(_expectedCompetitors);
		for (int i = 0; i < data.Count; i++)
		{
			missingExpectedPlayers.Remove(data[i].PlayerId);
			if (data[i].PlayerId == TargetId)
			{
				// this is me, we should keep a version of the original player
				// for our records, but populate the player instance we're already using
				_serverTargetPlayerData = data[i];
				// Replaces the server row with the stable instance, then loads the server values
				// plus local points into it.
				data[i] = TargetPlayerData;
				RefreshTargetPlayer();
			}
			if (!HasRealPlayers)
			{
				data[i].MarkNotRealPlayer();
			}
		}
		foreach (var playerId in missingExpectedPlayers)
		{
			LeaderboardPlayerData player = null;
			if (playerId == TargetId)
			{
				player = TargetPlayerData;
			}
			else
			{
				player = CreateNewPlayer(playerId);
			}
			data.Add(player);
		}
		// Adopts the passed list itself, so the caller's list becomes _scores.
		_scores = data;
		ValidateRanks(data);
	}

	protected virtual void ParsePlayerIdsLeaderboard(List<LeaderboardPlayerData> data)
	{
		// Same merge as ParseLeaderboard but against playerIds, using the separate target
		// instance.
		HashSet<string> missingPlayers = new HashSet<string>(playerIds);
		for (int i = 0; i < data.Count; i++)
		{
			missingPlayers.Remove(data[i].PlayerId);
			if (data[i].PlayerId == TargetId)
			{
				// this is me, we should keep a version of the original player
				// for our records, but populate the player instance we're already using
				_serverTargetPlayerData = data[i];
				data[i] = PlayerIdsTargetPlayerData;
				RefreshTargetPlayer();
			}
			if (!HasRealPlayers)
			{
				data[i].MarkNotRealPlayer();
			}
		}
		foreach (var playerId in missingPlayers)
		{
			LeaderboardPlayerData player = null;
			if (playerId == TargetId)
			{
				player = PlayerIdsTargetPlayerData;
			}
			else
			{
				player = CreateNewPlayer(playerId);
			}
			data.Add(player);
		}
		_playerScores = data;
		_playerScores.Sort(ComparePlayers);
		foreach (var playerScore in _playerScores)
		{
			// Order carries the position in this list; Rank is set to -1 for every entry.
			playerScore.Rank = -1;
		}
	}

	private LeaderboardPlayerData CreateNewPlayer(string id)
	{
		var player = new LeaderboardPlayerData();
		player.PlayerId = id;
		player.Leaderboard = LeaderboardName;
		if (!HasRealPlayers)
		{
			player.MarkNotRealPlayer();
		}
		return player;
	}

	private void RefreshTargetPlayer()
	{
		if (_serverTargetPlayerData != null)
		{
			// load up the server record into the current player
			TargetPlayerData.Load(_serverTargetPlayerData);
			// add the expected as well
			TargetPlayerData.Score += _cachedAdditionalPoints;
			PlayerIdsTargetPlayerData.Load(_serverTargetPlayerData);
			// add the expected as well
			PlayerIdsTargetPlayerData.Score += _cachedAdditionalPoints;
			PlayerIdsTargetPlayerData.Rank = -1;
		}
		else
		{
			// With no server record yet, the target's score is just the locally added points.
			TargetPlayerData.Score = _cachedAdditionalPoints;
		}
	}

	private void ValidateRanks(List<LeaderboardPlayerData> data)
	{
		data.Sort(ComparePlayers);
		for (int i = 0; i < data.Count; i++)
		{
			// Ranks start at 0 for the top entry.
			data[i].Rank = i;
		}
	}

	private int ComparePlayers(LeaderboardPlayerData a, LeaderboardPlayerData b)
	{
		// Nulls sort after all real entries.
		if (a == null && b == null)
		{
			return 0;
		}
		if (a == null)
		{
			return 1;
		}
		if (b == null)
		{
			return -1;
		}
		long aScore = a.Score;
		long bScore = b.Score;
		// Descending score: a at 50 and b at 80 give 30, so b comes first.
		var difference = bScore - aScore;
		if (difference == 0)
		{
			// On a tie the target player sorts ahead; other ties fall back to descending PlayerId.
			if (a.PlayerId == TargetId)
			{
				return -1;
			}
			if (b.PlayerId == TargetId)
			{
				return 1;
			}
			return b.PlayerId.CompareTo(a.PlayerId);
		}
		return (int)difference;
	}

}
