/*
 * Tracks the player's place in a round-based leaderboard group: each period is kept in a history
 * with its league, server tier and members, and the live member list mirrors the current period.
 * Scores go to and come from one of two server accessors, picked per call by an experiment
 * variant. Each accessor is built lazily for the current tier and disposed whenever the tier
 * changes or the board is locked. Score changes record players the user passed and later send push
 * notifications for them. When a period ends, final scores are fetched and the league is promoted
 * or demoted, and the history is persisted through blob save and restore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wellezo.Zdk;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;
using UnityEngine;

// Implementation of interface for performing Real Leaderboards, which have round-based groups that people can win or lose against
public class RealLeaderboard : PeriodicLeaderboard, IDisposable, IRecommendedFriendProvider
{
	/// <summary>
	/// Legacy accessor, used when useOldCache is true; built on first read of oldLeaderboardObject
	/// and released by DisposeDAO.
	/// </summary>
	private SVLeaderboardDAO _oldLeaderboardObject;
	/// <summary>
	/// Newer accessor; building it subscribes OnLeaderboardUpdated to the static
	/// SimpleLeaderboardAccessor.OnScoresUpdated event, and DisposeDAO unsubscribes when it
	/// releases the accessor.
	/// </summary>
	private LeaderboardAccessor _leaderboardObject;
	/// <summary>
	/// Per-period records; Current supplies the tier both accessors are built with, and its Final
	/// flag is set by GetFinalScores once the server has answered.
	/// </summary>
	private LeaderboardHistory _history = new LeaderboardHistory();
	/// <summary>
	/// Players passed during a score push, keyed by player id; ProcessPassedPlayers sends at most
	/// one notification per entry and drops entries older than two hours.
	/// </summary>
	private SODictionary<PassedPlayerInfo> _passedPlayers = new SODictionary<PassedPlayerInfo>();

	public RealLeaderboard(ProtoRealLeaderboard leaderboardData) : base(leaderboardData)
	{
		_protoData = (ProtoRealLeaderboard)(leaderboardData);
	}

	/// <summary>
	/// Registers as a friend recommender, makes sure a league is set, and if the saved period's
	/// league no longer matches CurrentLeague, records the new league and moves to its ideal tier.
	/// </summary>
	public override void Initialize(long lastSeenTimestamp)
	{
		base.Initialize(lastSeenTimestamp);

		// Registration is skipped without a graph manager; Dispose unregisters under the same
		// guard.
		if (GraphManager.Instance != null)
		{
			GraphManager.Instance.Recommended.RegisterRecommendedFriendProvider(this, GraphManager.RecommendationProviderRank.BASIC);
		}

		if (CurrentLeague == null)
		{
			AssignPlayerToLeague();
		}

		if (IsActive && IsInitialized && CurrentLeague != null) 
		{
			LeaderboardHistory.PeriodData currenthistory = _history.Current;
			if (currenthistory != null)
			{
				if (currenthistory.League != CurrentLeague.id)
				{
					currenthistory.League = CurrentLeague.id;
					// SetCurrentTier does nothing if the period is final or the tier is unchanged.
					SetCurrentTier(GetIdealTier());
				}
			}
		}
	}

	protected override bool SetsUpEachPeriod
	{
		get { return false; }
	}

	/// <summary>
	/// Moves a flagged player into the cheater tier; repeated calls do nothing once the player is
	/// already in that tier.
	/// </summary>
	public void CheckForCheaters()
	{
		if (IsActive && IsInitialized && IsCheater() )
		{
			SetCurrentTier(GetCheaterTier());
		}
	}

	/// <summary>
	/// Starts a new period: assigns a league, picks a tier, opens the history record, drops
	/// accessors built for the old tier, copies the new period's members and re-posts the player's
	/// score to the new board.
	/// </summary>
	protected override void SetupLeaderboard()
	{
		base.SetupLeaderboard();
		AssignPlayerToLeague();

		if (CurrentLeague == null)
		{
			return;
		}
		
		if (_protoData == null)
		{
			return;
		}

		LogDiagnostic("Starting new leaderboard at startTime=" + StartTimestamp);
		string tier = GetIdealTier();
		StatManager.Instance.TrackCount("game_stats", "wpc_leaderboard_tier", tier, 1);
		
		_history.StartPeriod(StartTimestamp, CurrentLeague.id, tier);
		// Must come after StartPeriod so the next accessor read is built with the tier just
		// recorded.
		DisposeDAO();
		
		_members.Clear();
		// The list is rebuilt but the member objects are shared with the history record, so score
		// changes on _members also show up there.
		foreach (BaseLeaderboardMember members in _history.Current.Members)
		{
			_members.Add(members);
		}
		
		// Re-posting the current score writes it to the new tier's server board and records any
		// passes.
		SetPlayerScore(GetPlayerScore(false));
		RefreshScores();
		SVGameManager.RequestSaveUserBlob();
		LeaderboardManager.RaiseLeaderboardStarted(this);

	}

	/// <summary>
	/// Has an empty body, so diagnostic messages are discarded, although callers still build their
	/// strings.
	/// </summary>
	public static void LogDiagnostic(string format, params object[] args)
	{
	}
	
	/// <summary>
	/// Closes the current period only while it is not final; EndPeriod gets the live member list
	/// before it is cleared.
	/// </summary>
	protected override void TurnoverLeaderboardData(long lastActiveStartTimestamp)
	{
		LeaderboardHistory.PeriodData last = _history.Current;
		if (last != null && !last.Final)
		{
			_history.EndPeriod(_members);
			_members.Clear();
			SVGameManager.RequestSaveUserBlob();
			LeaderboardManager.RaiseLeaderboardEnded(this);
		}
	}

	public override void ClearCache()
	{
		// Only the accessor for the current experiment variant is expired.
		if (useOldCache())
		{
			oldLeaderboardObject.ExpireCachedData();
		}
		else
		{
			leaderboardObject.ExpireCachedData();
		}
	}

	/// <summary>
	/// On the new-accessor path no request is made here: the cache is optionally expired and
	/// completion is reported at once, and fresh scores arrive later through OnLeaderboardUpdated.
	/// On the old path, scores are fetched asynchronously and merged.
	/// </summary>
	public override void RefreshScores(System.Action<bool> callback = null, bool forceUpdate = false)
	{
		if (!useOldCache())
		{	
			if (forceUpdate && leaderboardObject != null)
			{
				leaderboardObject.ExpireCachedData();
			}
			// Success here means only that the board is active, initialized and has an accessor.
			OnRefreshScoresCompleted(callback, IsActive && IsInitialized && leaderboardObjectNotNull());
			return;
		}

		if (IsActive && IsInitialized && leaderboardObjectNotNull())
		{
			// The tier is captured before the request so a result that comes back after
			// SetCurrentTier switched tiers is not merged into the new tier's members.
			string tier = GetTier();
			string playerId = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
			long startedGetTimestamp = SVTime.CurrentUnix();

			oldLeaderboardObject.GetScoreboardData(playerId, (bool success, List<LeaderboardPlayerData> data) =>
			{
				// Round-trip time, measured in the same Unix units as SVTime.CurrentUnix.
				long getCallDuration = SVTime.CurrentUnix() - startedGetTimestamp;

				if (success && data != null)
				{
					SVDebugLog.SplunkLogError( "RealLeaderboard RefreshScores succeeded callDuration=" + getCallDuration );

					string tierAtThatTime = GetTier();
					if (leaderboardObjectNotNull() && tier == tierAtThatTime)
					{
						RefreshScores(_members, data);
						SortBoard(true);

						SVGameManager.RequestSaveUserBlob();
						if (forceUpdate)
						{
							// On this path, passes are checked only for forced refreshes.
							ProcessPassedPlayers();
						}
					}
				}
				else
				{
					SVDebugLog.SplunkLogError( "RealLeaderboard RefreshScores failed callDuration=" + getCallDuration );
				}
				// Reports completion for both outcomes; on a success whose result was discarded
				// because the tier changed, the board is still sorted and the update event still
				// fires.
				OnRefreshScoresCompleted(callback, success);
			}, forceUpdate);
		}
		else
		{
			OnRefreshScoresCompleted(callback, false);
		}
	}

	// Update a member list with new data from a server query
	private void RefreshScores(List<BaseLeaderboardMember> members, List<LeaderboardPlayerData> data)
	{
		// Merges server rows into the given list. A row matches a member by id, or the "me"
		// placeholder matches the local player's id. Unknown rows are added only while the list is
		// below the league's participant count, and scores only go up: a local 120 against a
		// server 100 stays 120, while a server 150 raises it to 150.
		if (data != null)
		{
			string playerId = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);

			foreach (LeaderboardPlayerData pp in data)
			{
				if (string.IsNullOrEmpty(pp.PlayerId))
					continue;
				BaseLeaderboardMember member = members.Find(m => (m.PlayerId == pp.PlayerId) || (m.PlayerId == "me" && pp.PlayerId == playerId));
				if (member == null)
				{
					member = new RealLeaderboardMember(pp);
					// For example, with numParticipants 30 and 30 members, a new row is dropped;
					// the error is logged only for players other than the local one.
					if (members.Count < CurrentLeague.numParticipants)
					{
						members.Add(member);
					}
					else if (member.PlayerId != playerId && member.PlayerId != "me")
					{
						SVDebugLog.SplunkLogError("RealLeaderboard RefreshScores membersCount=" + members.Count + " > leagueParticipants=" + CurrentLeague.numParticipants + " NOT_ADDING");
					}
				}
				else if (member is RealLeaderboardMember)
				{
					(member as RealLeaderboardMember).Setup(pp);
				}
				else if (member.PlayerId != playerId && member.PlayerId != "me")
				{
					SVDebugLog.SplunkLogError("RealLeaderboard RefreshScores playerId=" + member.PlayerId + " NOT_REAL_LEADERBOARD_MEMBER not setting up (also not me)");
				}

				// The server score is truncated to int before the compare.
				int playerScore = (int)pp.Score;
				if (playerScore > member.Score)
					member.Score = playerScore;
			}
		}
	}

	/// <summary>
	/// Sorts and raises the update event only on success; the callback, if any, always receives the
	/// result.
	/// </summary>
	private void OnRefreshScoresCompleted(System.Action<bool> callback, bool success)
	{
		if (success)
		{
			SortBoard(true);
			LeaderboardManager.RaiseLeaderboardUpdated(this);
		}

		if (callback != null)
		{
			callback(success);
		}
	}

	/// <summary>
	/// The event is static and fires for any board, so rows are merged only when the name matches
	/// this board's active accessor. After merging, the board is sorted, saved, checked for passes
	/// and announced as updated.
	/// </summary>
	private void OnLeaderboardUpdated(string name, List<LeaderboardPlayerData> players)
	{
		if (useOldCache())
		{
			if (oldLeaderboardObject.LeaderboardName != name)
			{
				return;
			}

			RefreshScores(_members, oldLeaderboardObject.GetCachedScoreboard());
		}
		else
		{
			if (leaderboardObject.LeaderboardName != name)
			{
				return;
			}

			RefreshScores(_members, leaderboardObject.Scores);
		}

		SortBoard(true);
		
		SVGameManager.RequestSaveUserBlob();
		ProcessPassedPlayers();

		// Make sure the leaderboard is updated in LeaderboardManager after we are done.
		OnRefreshScoresCompleted(null, true);
	}

	/// <summary>
	/// Ignored once the period has ended. Otherwise the board is sorted before and after the base
	/// update so the two id orderings can be compared for passes; then the game is saved and the
	/// score is posted through the active accessor.
	/// </summary>
	public override void SetPlayerScore(int score)
	{
		if (!IsActive)
		{
			// This leaderboard period has already ended
			PlayerLeaderboardMember memberBeforeIgnoredUpdate = GetPlayerMember(false);
			SVDebugLog.SplunkLogError("RealLeaderboard SetPlayerScore score=" + score + " IsActive=false NOT UPDATING oldscore=" + memberBeforeIgnoredUpdate .Score );
			return;
		}

		// Important - sort before, so that when we sort after we have the delta
		SortBoard(true);

		List<string> oldRanking = _members.Select(x => x.PlayerId).ToList();

		base.SetPlayerScore(score);
		SortBoard(true);

		// We need to generate a list of members that we passed 
		List<string> newRanking = _members.Select(x => x.PlayerId).ToList();
		DetectPassedPlayers(oldRanking, newRanking);

		SVGameManager.RequestSaveUserBlob();

		// Write to server
		if (useOldCache())
		{
			if (oldLeaderboardObject != null)
			{
				// The result callback is empty, so a failed write is not retried here.
				oldLeaderboardObject.SetScore(score, (bool success, LeaderboardPlayerData data) => {}, false);
			}
		}
		else
		{
			if (leaderboardObject != null)
			{
				leaderboardObject.SetScore(score, true);
			}
		}
	
	}

	/// <summary>
	/// The local player appears as "me" in both rankings. Nothing happens unless the player moved
	/// up. Example: old [A,B,me,C] and new [me,A,B,C] give oldRank 2 and newRank 0; A (now 1) and B
	/// (now 2) both sit below their old index and below the player, so each is recorded with its
	/// old index, provided its score meets the minimum and that index is below the max rank.
	/// </summary>
	private void DetectPassedPlayers(List<string> oldRanking, List<string> newRanking)
	{
		// We need to generate a list of members that we passed 
		// If we passed a player that was near the top when we started the push, but we've since fallen below them, we consider that a pass
		int oldRank = oldRanking.FindIndex(id => (id == "me"));
		int newRank = newRanking.FindIndex(id => (id == "me"));
		if (oldRank < 0 || newRank < 0 || oldRank <= newRank)
			return;

		// Both limits come from proto settings and are cast to int.
		int combinedMaxRank = (int)SVProtoDatabase.GetSetting("Leaderboard_Passed_MaxRank");
		int combinedMinScore = (int)SVProtoDatabase.GetSetting("Leaderboard_Passed_MinScore");
		
		// limit calls here to within the known values 
		for (int i = 0; i < oldRank; i++)
		{
			// Grab the id at the old rank - if we're looking at this list in our final state, it's who we passed
			string otherPlayerID = oldRanking[i];

			// Check if we've already created a record of passing this member in this leaderboard
			if (_passedPlayers.ContainsKey(otherPlayerID))
				continue;

			// Check if this player's score is high enough for us to care
			BaseLeaderboardMember member = _members.Where(x => x.PlayerId == otherPlayerID).FirstOrDefault();
			// A player missing from _members counts as score 0, so any positive minimum skips
			// them.
			int otherScore = (member != null) ? member.Score : 0;
			if (otherScore < combinedMinScore)
				continue;
			
			// Check if this player was high enough for us to care
			if (i >= combinedMaxRank)
				break;
			
			// Now, check if we're still below their position
			int currentOtherRank = newRanking.FindIndex(id => (id == otherPlayerID));
			// An id missing from the new ranking gives -1, which also skips.
			if (currentOtherRank <= i || currentOtherRank <= newRank)
				continue;
			
			// Promising! We passed them at the time we were checking
			_passedPlayers.Add(otherPlayerID, new PassedPlayerInfo(i));
		}
	}

	/// <summary>
	/// Sends a push for each recorded pass whose player is still below both their recorded index
	/// and the local player, then removes entries older than 7200 seconds. Removal happens after
	/// the loop because the dictionary cannot change while it is being enumerated.
	/// </summary>
	private void ProcessPassedPlayers()
	{
		// Grab our current state ( it's possible we're in the middle of an update and don't want it to get wrecked )
		PlayerLeaderboardMember me = GetPlayerMember(false);
		// Stops entirely if the player's member is missing or any member is null.
		if (me == null)
		{
			SVDebugLog.SplunkLogError("RealLeaderboard.ProcessPassedPlayers myMember=null");
			return;
		}
		foreach (BaseLeaderboardMember other in _members)
		{
			if (other == null)
			{
				SVDebugLog.SplunkLogError("RealLeaderboard.ProcessPassedPlayers _members contains a null");
				return;
			}
		}
		int myRank = me.Rank;
		
		// There is a possibility that we've fallen off the bottom of the leaderboard. If this is the case, we shouldn't send a push. 
		if (myRank < 0)
			return;
		
		long curtime = SVTime.CurrentUnix();
		List<string> expired = new List<string>();
		foreach (var kvp in _passedPlayers)
		{
			string otherPlayerID = kvp.Key;
			// A value that is not a PassedPlayerInfo becomes null and is treated as expired.
			PassedPlayerInfo info = kvp.Value as PassedPlayerInfo;

			// If the timer on the pass data has expired, we'll remove it
			if (info == null || curtime > info.timestamp + 2 * 60 * 60) // 2 hours for now
			{
				expired.Add(kvp.Key);
				continue;
			}
			
			if (!info.processed)
			{
				int oldRank = info.oldRank;
				
				// Is this player still behind us?
				int currentOtherRank = _members.FindIndex(x => x.PlayerId == otherPlayerID);
				if (currentOtherRank > oldRank && currentOtherRank > myRank)
				{
					// Yes, they are and we have a matching player in the population
					PushNotificationManager.Instance.LeaderboardManager_LeaderboardPassed(otherPlayerID);
				}
			
				// We processed to current state ( if we failed to process this message, we should attempt it again next time the player does something )
				info.processed = true;
			}
		}
		
		foreach (string id in expired)
		{
			_passedPlayers.Remove(id);
		}
	}
	
	/// <summary>
	/// oldRank is the passed player's index in the ranking from before the push, and timestamp is
	/// the creation time in Unix seconds, used for the two-hour expiry.
	/// </summary>
	private class PassedPlayerInfo
	{
		public int oldRank;
		public long timestamp;
		public bool processed;
		
		public PassedPlayerInfo(int rank)
		{
			// Save where we lived in the player's population when we passed them ( this way we avoid race condition with Player update )
			this.oldRank = rank;
			this.timestamp = SVTime.CurrentUnix();
			this.processed = false;
		}
	}
	
	public void GetFinalScores(System.Action<bool> callback)
	{
		// Just in case the final scores were not requested at the end date
		Update();

		// Runs only while the current period is not final; otherwise the callback gets true at
		// once.
		if (NeedFinalScores())
		{
			LeaderboardHistory.PeriodData info = _history.Current;
			long startTime = info.StartTime;
			// Counts how many whole periods lie between the saved period's start and the current
			// StartTimestamp. Example: periodSeconds 100, saved start 1000 and StartTimestamp 1200
			// give floor(200/100) = 2.
			int periodOffset = Mathf.FloorToInt((float)(StartTimestamp - startTime) / _protoData.periodSeconds);
			LogDiagnostic("Get final scores for startTime=" + startTime + ", periodOffset=" + periodOffset);

			LeaderboardsV2.GetLeaderboardData(_protoData.leaderboardServerKey, 0, 0, 32, info.Tier, false, true, periodOffset, true,
				(LeaderboardsV2.CallbackArgs<LeaderboardData> cba) =>
			{
				if (cba.Result == LeaderboardsV2.Result.Success && cba.ResponseContainer.Data != null)
				{
					LeaderboardData data = cba.ResponseContainer.Data;
					// If the server's period number differs from the one computed from the saved
					// start time, the saved rank is left as it was.
					int saveGamePeriodNumber = GetPeriodNumber(startTime);
					int dataPeriodNumber = (int)data.periodNumber;
					if (dataPeriodNumber != saveGamePeriodNumber)
					{
						LogDiagnostic("time cheating detected - don't adjust final rank");
						SVDebugLog.SplunkLogError("RealLeaderboard GetFinalScores startTime=" + startTime + " periodNumber=" + saveGamePeriodNumber +
							" != dataPeriodNumber=" + dataPeriodNumber +
							" NOT ADJUSTING FINAL RANK??"
						);
					}
					else
					{
						// Adjust my final rank
						RefreshScores(info.Members, data.PlayerData);
						info.SortMembers();

						int numCompetedSeen = 0;
						BaseLeaderboardMember memberFinal = info.GetPlayerMember();
						foreach(BaseLeaderboardMember member in info.Members)
						{
							if (member == memberFinal)
							{
								continue;
							}

							// Rank is zero-based, so this covers the top six places with a
							// positive score; everyone else is reported as seen.
							if (member.Score > 0 && member.Rank < 6)
							{
								GraphManager.RaiseFriendableInteraction(member.PlayerId, GraphManager.FriendReason.COMPETED_WITH, member.Score.ToString());
								numCompetedSeen++;
							}
							else
							{
								GraphManager.RaiseFriendableInteraction(member.PlayerId, GraphManager.FriendReason.SEEN_RANDOMLY);
							}
						}
					
						SVGameManager.RequestSaveUserBlob();
					}
				}
				else
				{
					LogDiagnostic("No data for that period");
					SVDebugLog.SplunkLogError("RealLeaderboard GetFinalScores result=" + cba.Result + " != Success OR data=" + ((cba.ResponseContainer.Data == null) ? "null" : "not_null") + " == null?");
				}

				// Any result except a network failure, including errors and empty data, marks the
				// period final, so the request is retried only after a network failure.
				bool didget = (cba.Result != LeaderboardsV2.Result.NetworkFail);
				if (didget)
				{
					info.Final = true;
					SVGameManager.RequestSaveUserBlob();

					if (cba.Result != LeaderboardsV2.Result.Success || cba.ResponseContainer.Data == null)
					{
						SVDebugLog.SplunkLogError("RealLeaderboard GetFinalScores FINAL_NOT_SYNCED result=" + cba.Result + " != Success OR data=" + ((cba.ResponseContainer.Data == null) ? "null" : "not_null") + " == null?");
					}
				}

				callback(didget);
			});
		}
		else
		{
			callback(true);
		}
	}
	
	public bool NeedFinalScores()
	{
		// Returns true only when a current period exists and is not final; a missing history
		// returns false.
		LeaderboardHistory.PeriodData info = _history.Current;
		if (info != null && !info.Final)
		{
			return true;
		}
		else
		{
			if (info == null)
			{
				SVDebugLog.SplunkLogError( "RealLeaderboard NeedFinalScores history_current=null !  so don't need final scores??" );
			}
				
			return false;
		}
	}

	public override PeriodicLeaderboard.LeaderboardSnapshot GetLeaderboardSnapshotFromTimestamp(long startTime)
	{
		// The startTime argument is used only in the log; the snapshot is always built from the
		// current period, with its reward taken from the player's saved rank.
		PeriodicLeaderboard.LeaderboardSnapshot ss = null;
		Update(); // Trigger any cleanup

		LeaderboardHistory.PeriodData info = _history.Current;
		if (info != null)
		{
			ProtoLeague league = SVProtoDatabase.GetDataByTypeAndId<ProtoLeague>(info.League);
			BaseLeaderboardMember selfMember = info.GetPlayerMember();
			ss = new PeriodicLeaderboard.LeaderboardSnapshot();
			ss.StartTimestamp = info.StartTime;
			ss.LeagueId = info.League;
			ss.LeagueChange = info.LeagueChange;
			ss.Members = info.Members.ToArray();
			ss.Player = info.GetPlayerMember();
			ss.RewardLootTableId = GetRewardsForLeagueAndPlacement(league, selfMember.Rank);
		}
		else
		{
			LogDiagnostic("Cannot find results for startTime=" + startTime);
		}

		return ss;
	}

	/// <summary>
	/// rank is zero-based while reward ranks are one-based. Example: with rewards for ranks 1, 2
	/// and 3, rank 0 gives the rank 1 reward and rank 9 gives the rank 3 reward. A negative rank
	/// returns null, and a league that is not a ProtoRealLeague falls back to the current league.
	/// </summary>
	public ProtoRealLeagueReward GetRewardsForLeagueAndPlacement_Internal(ProtoLeague ll, int rank)
	{
		if (rank < 0)
		{
			return null;
		}

		ProtoRealLeague league = ll as ProtoRealLeague;
		if (league == null)
		{
			AssignPlayerToLeague();
			league = CurrentLeague as ProtoRealLeague;
		}

		ProtoRealLeagueReward reward = null;
		ProtoRealLeagueReward max = null;
		if (league != null && league.rewards != null)
		{
			foreach(ProtoRealLeagueReward r in league.rewards)
			{
				if (rank+1 == r.rank)
				{
					reward = r;
				}

				if (max == null || r.rank > max.rank)
				{
					max = r;
				}
			}
		}

		// If we got no matches, go with the best one
		if (reward == null)
		{
			reward = max;
		}

		if (reward == null)
		{
			return null;
		}

		return reward;
	}

	public override string GetRewardsForLeagueAndPlacement(ProtoLeague ll, int rank)
	{
		// Returns the loot table id of the chosen reward, or null when there is none.
		ProtoRealLeagueReward reward = GetRewardsForLeagueAndPlacement_Internal(ll, rank);
		if (reward != null)
		{
			return reward.lootTableId;
		}
		else
		{
			return null;
		}
	}

	// IPersistableObject
	public override BlobSaveDictionary GetBlobDataToSave()
	{
		// Live scores are copied into the open period before it is serialized under the history
		// key; a final period is saved as stored.
		LeaderboardHistory.PeriodData info = _history.Current;
		if (info != null && !info.Final)
		{
			info.SetScores(_members);
		}

		BlobSaveDictionary rtn = base.GetBlobDataToSave();
		rtn.Add(BLOBDATA_HISTORY, _history.GetBlobDataToSave());
		return rtn;
	}
	// IPersistableObject
	public override void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// Restores the base data, makes sure a league is set, then rebuilds _members from the
		// current period only when it is not final, so a final period leaves the live list empty.
		base.RestoreFromBlobData(membersAndValues);

		if (CurrentLeague == null)
		{
			AssignPlayerToLeague();
		}

		Dictionary<string, object> historyDict = membersAndValues.GetDictionary(BLOBDATA_HISTORY);
		if (historyDict != null)
		{
			_history.RestoreFromBlobData(historyDict);
		}

		_members.Clear();
		LeaderboardHistory.PeriodData info = _history.Current;
		if (info != null && !info.Final)
		{
			foreach (BaseLeaderboardMember members in info.Members)
			{
				_members.Add(members);
			}
		}
	}

	public SVLeaderboardDAO oldLeaderboardObject
	{
		get 
		{		
			// A read under the wrong variant is logged but still served. While the board is
			// locked, both accessors are released and null is returned; otherwise an accessor is
			// built for the tier in the current history record.
			if (useOldCache() == false)
			{
				SVDebugLog.SplunkLogError( "RealLeaderboard oldLeaderboardObject used but useOldCache=false" );
			}		
			
			
			// Stop running if we do not have what we need to sync up
			if (IsUnlocked == false)
			{
				DisposeDAO();
				return null;
			}
			else if (_oldLeaderboardObject == null)
			{
				string tier = GetCurrentTier();
				_oldLeaderboardObject = new SVLeaderboardDAO(_protoData.leaderboardServerKey, tier, RealLeaderboardMember.GetExtraDataPredicate, "Leaderboard_DAOKillSwitchEnabled", "Leaderboard_DAOSyncRate");
			}
			
			return _oldLeaderboardObject;
		}
	}

	public LeaderboardAccessor leaderboardObject
	{
		get 
		{		
			// Each creation also subscribes the update handler, which is paired with the
			// unsubscribe in DisposeDAO; the cache lifetime comes from a proto setting.
			if (useOldCache() == true)
			{
				SVDebugLog.SplunkLogError( "RealLeaderboard leaderboardObject used but useOldCache=true" );
			}		
			
			
			// Stop running if we do not have what we need to sync up
			if (IsUnlocked == false)
			{
				DisposeDAO();
				return null;
			}
			else if (_leaderboardObject == null)
			{
				string tier = GetCurrentTier();
				int cacheInSecs = (int)SVProtoDatabase.GetSetting("trt_leaderboard_cache_ttl");
				_leaderboardObject = new LeaderboardAccessor();
				_leaderboardObject.Initialize(_protoData.leaderboardServerKey, tier, RealLeaderboardMember.GetExtraDataPredicate, cacheInSecs, true);
				SimpleLeaderboardAccessor.OnScoresUpdated += OnLeaderboardUpdated;
			}
			
			return _leaderboardObject;
		}
	}

	public bool leaderboardObjectNotNull()
	{
		// Reading the accessor property may build an accessor or, while locked, release both.
		if (useOldCache() == true)
		{
			return oldLeaderboardObject != null;
		}
		else
		{
			return leaderboardObject != null;
		}
	}

	// Return the leaderboard tier
	public string GetTier()
	{
		// Returns the tier the active accessor was built with; RefreshScores compares it before
		// and after its request.
		if (useOldCache() == true)
		{
			return oldLeaderboardObject.Tier;
		}
		else
		{
			return leaderboardObject.Tier;
		}
	}

	public bool useOldCache()
	{
		// Variants 0 and 1, and anything lower, use the legacy accessor. The variant is read on
		// every call.
		int variant = EosManager.Instance.GetExperimentVariantAsInt("tt_trt_leaderboard_cache");
		return variant <= 1;
	}

	private void SetCurrentTier(string tier)
	{
		// Runs only for an open period moving to a different tier. The old score is read before
		// the lists are cleared, the score on the old board is deleted, the tier is stored, the
		// accessors are dropped so the next one uses the new tier, both member lists are cut down
		// to the player alone, and the old score is re-posted.
		LeaderboardHistory.PeriodData last = _history.Current;
		string oldTier = GetCurrentTier();
		if (last != null && !last.Final && oldTier != tier)
		{
			// Do this here so that there is not a race condition switching which set of data you have pushed against
			int oldscore = GetPlayerScore(false);

			// Erase our score in the old leaderboard
			if (leaderboardObjectNotNull())
			{
				string playerId = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
				LeaderboardsV2.DeleteScore(playerId, _protoData.leaderboardServerKey, 0);
				SVDebugLog.SplunkLogError( "RealLeaderboard SetCurrentTier oldTier=" + oldTier + " newTier=" + tier );
			}

			if (last.Tier != tier)
			{
				LogDiagnostic("Switching player tier from " + last.Tier + " to tier " + tier);
				last.Tier = tier;
			}

			DisposeDAO();

			BaseLeaderboardMember myMember = last.GetPlayerMember();
			last.Members.Clear();
			last.Members.Add(myMember);

			_members.Clear();
			_members.Add(myMember);
			RefreshScores();

			SetPlayerScore(oldscore);
		}
	}
	public string GetCurrentTier()
	{
		// Returns an empty string when there is no history.
		LeaderboardHistory.PeriodData history = _history.Current;
		if (history != null)
		{
			return history.Tier;
		}
		else
		{
			return string.Empty;
		}
	}

	public string GetIdealTier()
	{
		// Builds the tier name from the league prefix and the tier id. Example: prefix "gold" and
		// tier id "b" give "gold_b"; with no matching tier the name ends in a bare underscore.
		if (IsCheater())
		{
			return GetCheaterTier();
		}

		ProtoRealLeague league = CurrentLeague as ProtoRealLeague;
		return league.tierPrefix + "_" + GetIdealLeagueTierId();
	}

	private string GetIdealLeagueTierId()
	{
		// The first tier whose requirements evaluate true wins, so the order of league.tiers
		// matters.
		ProtoRealLeague league = CurrentLeague as ProtoRealLeague;
		if (league == null || league.tiers == null || league.tiers.Length == 0)
		{
			return string.Empty;
		}

		foreach (ProtoRealLeagueTier tier in league.tiers)
		{
			if (tier.requirements.EvaluateOrDefault(true))
			{
				return tier.tierId;
			}
		}

		return string.Empty;
	}

	public bool IsCheater()
	{
		// Key and score cheaters stay flagged for good. Other cheaters stay flagged for a set
		// number of periods: with a penalty of 2 and a cheat in period 10, periods 10 to 12 count
		// and period 13 does not. A penalty of 0 turns this rule off.
		if (!BehaviorAnalyzer.IsCheater())
		{
			return false;
		}

		if (BehaviorAnalyzer.IsKeyCheater() || BehaviorAnalyzer.IsScoreCheater())
		{
			return true;
		}

		// Number of period after cheat to still be considered a cheater
		int periods = (int)SVProtoDatabase.GetSetting("Leaderboard_Cheat_Penalty_InPeriods");
		if (periods > 0)
		{
			long now = SVTime.CurrentUnix();
			long cheattime = BehaviorAnalyzer.GetTimeOfLastCheat();
			int periodDiff = GetPeriodNumber(now) - GetPeriodNumber(cheattime);
			if (periodDiff <= periods)
			{
				return true;
			}
		}

		return false;
	}

	public string GetCheaterTier()
	{
		ProtoRealLeague league = CurrentLeague as ProtoRealLeague;
		// Key and score cheaters share the "c" suffix; all other cheaters get "tc".
		if (BehaviorAnalyzer.IsKeyCheater() || BehaviorAnalyzer.IsScoreCheater())
		{
			// Key cheater
			return league.tierPrefix + "_" + "c";
		}
		else
		{
			// Time cheater
			return league.tierPrefix + "_" + "tc";
		}
	}

	// Error value is 0
	public int GetLastResultRank()
	{
		// Converts the zero-based Rank to a one-based place, so Rank 0 gives 1.
		LeaderboardHistory.PeriodData last = _history.Current;
		if (last != null)
		{
			BaseLeaderboardMember memberFinal = last.GetPlayerMember();
			if (memberFinal != null)
			{
				return memberFinal.Rank + 1;
			}
		}

		return 0;
	}

	// Actions
	public int GetMatchmakingScore()
	{
		// The proto curve is rounded to the nearest int, with 0 as the fallback.
		return Mathf.RoundToInt(_protoData.matchmakingScore.EvaluateOrDefault(0f));
	}
	private int GetLeagueIndex(ProtoLeague current = null)
	{
		// Returns the league's position in leagueProtoIds, or -1 when there is no league, leagues
		// are off, or the id is not listed.
		int leagueIndex = -1;
		if (current == null)
		{
			current = CurrentLeague;
		}
		
		if (current != null && LeaderboardManager.areLeaguesEnabled)
		{
			for(int i=0; i<_protoData.leagueProtoIds.Length; ++i)
			{
				if (_protoData.leagueProtoIds[i] == current.id)
				{
					leagueIndex = i;
					break;
				}
			}
		}
		
		return leagueIndex;
	}
	public ProtoRealLeague GetAdjacentLeague(int offset, ProtoLeague current=null)
	{
		ProtoRealLeague nextLeague = null;
		
		// The offset moves along leagueProtoIds. Example: index 2 with offset +1 gives index 3;
		// anything outside the array gives null.
		int leagueIndex = GetLeagueIndex(current);
		if (leagueIndex != -1)
		{
			leagueIndex += offset;
			if (leagueIndex >= 0 && leagueIndex < _protoData.leagueProtoIds.Length)
			{
				nextLeague = SVProtoDatabase.GetDataByTypeAndId<ProtoRealLeague>(_protoData.leagueProtoIds[leagueIndex]);
			}
		}
		
		return nextLeague;
	}
	
	private void AssignPlayerToLeague()
	{

		// With leagues on, an existing ProtoRealLeague is kept and otherwise the first listed
		// league is used; with leagues off, the no-leagues entry always replaces it.
		if (LeaderboardManager.areLeaguesEnabled)
		{
			ProtoRealLeague league = CurrentLeague as ProtoRealLeague;
			if (league == null)
			{
				// Use the first league as the starting league
				string firstLeagueId = _protoData.leagueProtoIds.FirstOrDefault();
				CurrentLeague = SVProtoDatabase.GetDataByTypeAndId<ProtoRealLeague>(firstLeagueId);
			}
		}
		else
		{
			CurrentLeague = SVProtoDatabase.GetDataByTypeAndId<ProtoRealLeague>(_protoData.noLeaguesId);
		}
	}
	
	/* Technique:
	 * 
	 * Using the leaderboard, the players should be promoted or demoted based on the current league
	*/
	public void ProcessLeaguePromotion()
	{
		// Applies the last result: it counts Diamond weeks, moves to the adjacent league, raises
		// the stored max league, sets a promotion flag for the new league, records the change on
		// the current period and tracks the outcome.
		ProtoRealLeague league = (CurrentLeague as ProtoRealLeague);
		if (league == null)
		{
			return;
		}

		if (league.leagueCategory == LeagueCategory.Diamond)
		{
			LeaderboardManager.IncrementWeeksDiamond();
		}

		// CheckLeaguePromotion may first move a no-leagues player into the first league, in which
		// case the change is 0.
		int change = CheckLeaguePromotion(GetLastResultRank());

		if (change != 0)
		{
			// Get our new league data
			ProtoRealLeague newLeague = GetAdjacentLeague(change);
			if (newLeague != null && newLeague != league)
			{
				LogDiagnostic("Promote/Demote from " + league.id + " to " + newLeague.id);
				CurrentLeague = newLeague;

				ProtoLeague maxLeague = LeaderboardManager.GetMaxLeague();
				// The max league is compared by its position in leagueProtoIds.
				if (maxLeague == null || GetLeagueIndex(CurrentLeague) > GetLeagueIndex(maxLeague))
				{
					LeaderboardManager.SetMaxLeague(CurrentLeague);
				}

				if (change > 0)
				{
					InventoryHelper.SetFlag(CurrentLeague.id + "_Promotion", 1);
				}

				LeaderboardManager.RaiseLeaderboardLeagueChanged();
			}
		}
			
		LeaderboardHistory.PeriodData history = _history.Current;
		if (history != null)
		{
			history.LeagueChange = change;
			SVGameManager.RequestSaveUserBlob();
		}

		if (CurrentLeague != null)
		{		
			string leagueAction;
			if (change > 0)
			{
				leagueAction = "league_promotion";
			}
			else if (change < 0)
			{
				leagueAction = "league_demotion";
			}
			else
			{
				leagueAction = "league_unchanged";
			}
			
			StatManager.Instance.TrackCount("game_actions", "wpc_leagues", leagueAction, CurrentLeague.id, 1);
		}
	}
	
	public bool StartInLeagues()
	{
		// Only a player parked in the no-leagues entry while leagues are on is moved; the league
		// is cleared first so AssignPlayerToLeague picks the first listed league.
		if (LeaderboardManager.areLeaguesEnabled && 
			CurrentLeague != null && CurrentLeague.id == _protoData.noLeaguesId)
		{
			CurrentLeague = null;
			AssignPlayerToLeague();
			return true;
		}
		
		return false;
	}
	/// <summary>
	/// rank is one-based, and 0 means no result. Example: 30 participants, promoteRank 5 and
	/// demoteRank 26 give rank 3 → +1, rank 27 → -1 and rank 10 → 0. Promotion is checked first, so
	/// a rank meeting both limits is promoted, and a limit of 0 turns that side off.
	/// </summary>
	public int CheckLeaguePromotion(int rank)
	{
		int change = 0;
		
		// Check for unassigned state first
		if (StartInLeagues())
		{
			change = 0;
		}
		else
		{
			ProtoRealLeague league = (CurrentLeague as ProtoRealLeague);
			if (league != null && LeaderboardManager.areLeaguesEnabled)
			{
				if (rank > 0 && rank <= CurrentLeague.numParticipants)
				{
					if (league.promoteRank > 0 && rank <= league.promoteRank)
					{
						change = 1;
					}
					else if (league.demoteRank > 0 && rank >= league.demoteRank)
					{
						change = -1;
					}
				}
			}
		}
		
		return change;
	}

	/// <summary>
	/// Each entry is built once per player id and kept, so its ExtraData rank is the one from when
	/// it was first created.
	/// </summary>
	private Dictionary<string, GraphRecommendedFriend> _cachedRecommendations = new Dictionary<string, GraphRecommendedFriend>();

	public bool IsReadyToRecommendFriends()
	{
		// Reading leaderboardObjectNotNull may build an accessor as a side effect.
		return !IsActive || (IsInitialized && leaderboardObjectNotNull());
	}

	public IEnumerable<GraphRecommendedFriend> GetRecommendedFriends()
	{
		// The body runs lazily as the sequence is enumerated, skipping the player, the "me"
		// placeholder and existing friends.
		if (_members != null && IsActive)
		{
			foreach (BaseLeaderboardMember member in _members)
			{
				if (member == null || string.IsNullOrEmpty(member.PlayerId))
					continue;

				// Skip if it is ourselves or a friend
				if (member.PlayerId == SVGameManager.PlayerID.ToString() ||
					member.PlayerId == "me" || 
					GraphManager.Instance.IsAlreadyFriend(member.PlayerId))
					continue;

				GraphRecommendedFriend recFriend;
				if (!_cachedRecommendations.TryGetValue(member.PlayerId, out recFriend))
				{
					recFriend = new GraphRecommendedFriend(member.PlayerId, GraphManager.FriendReason.COMPETING_WITH);
					recFriend.ExtraData = (member.Rank + 1).ToString();
					recFriend.SetFriendData(true);
					_cachedRecommendations.Add(member.PlayerId, recFriend);
				}

				yield return recFriend;
			}
		}
	}

	public void DisposeDAO()
	{
		// Can be called repeatedly; the event is unsubscribed only when the newer accessor
		// existed, matching its subscription on creation.
		if (_oldLeaderboardObject != null)
		{
			_oldLeaderboardObject.Dispose();
			_oldLeaderboardObject = null;
		}
		if (_leaderboardObject != null)
		{
			_leaderboardObject.Dispose();
			_leaderboardObject = null;
			
			SimpleLeaderboardAccessor.OnScoresUpdated -= OnLeaderboardUpdated;
		}
	}
	
	/// <summary>
	/// Releases both accessors and removes the friend-provider registration made in Initialize.
	/// </summary>
	public void Dispose()
	{
		DisposeDAO();

		if (GraphManager.Instance != null)
		{
			GraphManager.Instance.Recommended.UnregisterRecommendedFriendProvider(this);
		}
	}
	
	private ProtoRealLeaderboard _protoData = null;
	public ProtoRealLeaderboard RealProtoData
	{
		get { return _protoData; }
	}
	
	// IPersistable obj stuff
	// PLEASE BE SURE TO LET SERVER KNOW IF THE SAVEGAME STRUCTURE CHANGES
	private const string BLOBDATA_HISTORY = "his";
}
