using Wellezo.Core.Util;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;


/// <summary>
/// Leaderboard whose rivals are simulated: each rival's score follows a curve from zero to a preset
/// target over the event, and the last few periods' top results are kept as history.
/// </summary>
public class FauxLeaderboard : PeriodicLeaderboard
{
	const int SNAPSHOT_LENGTH = 4;
	const int SNAPSHOT_NUM_PERIODS_TO_KEEP = 5;	// Keep last 5 periods (7 days each)
	const int kNumPassingSamples = 50;
	
	private ProtoFauxPeriodicLeaderboard _fauxData;
	List<BaseLeaderboardMember> _membersByTargetScore;
	
	/// <summary>
	/// Keyed by the period start timestamp, so entries stay in ascending time order; the save step
	/// relies on this to keep the newest periods.
	/// </summary>
	SortedList<long, BaseLeaderboardMember[]> _periodicHistory = new SortedList<long, BaseLeaderboardMember[]>();
	SortedList<long, string> _leagueHistory = new SortedList<long, string>();
	
	// Set in RestoreFromBlobData().
	// This is a bit of a hacky way to avoid the issue of having stale data on stuck clients after turning over a leaderboard.
	// If a player had only gone to the main page for the first leaderboard, RestoreFromBlobData() was skipping over setup due
	// to not being idle. Then turning over failed because the player had no members (and thus no score). We can use this to tell
	// whether we need to turn over once we hit the main page.
	long _savedStartTime;
	
	public FauxLeaderboard(ProtoFauxPeriodicLeaderboard leaderboardData) : base(leaderboardData)
	{
		_fauxData = leaderboardData;
	}
	
	public List<BaseLeaderboardMember> FinalLeaderboardEstimate
	{
		get
		{
			// Make an estimate of the final membersByTargetScore for the player to sort by.
			// This sort won't be perfect because some may have passed the player and others
			// may never catch up so sort by what we suspect the final result will be (which
			// always puts the player at the top).  They shouldn't actually be that different
			// anyway, but since the player's position is all that matters to passing precise
			// passing counts don't matter as much as for sorting by current score.
			// This list is requested every frame during gameplay so it should be fast like pagination.
			if (_membersByTargetScore == null && _members != null && _members.Count > 0)
			{
				// Copy and sort.
				_membersByTargetScore = new List<BaseLeaderboardMember>(_members);
			}
			if (_membersByTargetScore != null)
			{
				_membersByTargetScore.Sort(FauxLeaderboardMember.CompareByFinalScore);
			}
			return _membersByTargetScore;
		}
	}
	
	public override void Initialize(long lastSeenTimestamp)
	{
		base.Initialize(lastSeenTimestamp);
		
		// A saved start older than the current period means the earlier period was never turned
		// over, so it is archived under its own start before a new one is set up.
		if (_savedStartTime > 0 && _savedStartTime < StartTimestamp)
		{
			SVDebugLog.SplunkLog(string.Format("Turning over leaderboard for stuck player at: {0}, current start: {1}, end time: {2}", _savedStartTime, StartTimestamp, EndTimestamp));
			TurnoverLeaderboardData(_savedStartTime);
			if (IsActive)
			{
				// Followup setup, since the turnover removed any actual data.
				SetupLeaderboard();
			}
		}
	}
	
	protected override void SetupLeaderboard()
	{
		base.SetupLeaderboard();
		CurrentLeague = SortPlayerIntoLeague();
		
		// Recorded before members are created so that a later turnover files history under this
		// period's start, not under the time the turnover runs.
		_savedStartTime = StartTimestamp;
		SetupMembers(CurrentLeague as ProtoFauxLeague);
		
		LeaderboardManager.RaiseLeaderboardStarted(this);
	}
	
	
	protected override void TurnoverLeaderboardData(long lastActiveStartTimestamp)
	{
		// Fudge to prevent restarting the leaderboard at a later time yielding different
		// pregenerated inmates and thus a different history list.
		lastActiveStartTimestamp = (_savedStartTime > 0) ? _savedStartTime : lastActiveStartTimestamp;
		
		// Brings scores up to the current time and re-sorts, so the snapshot below reflects final
		// ranks.
		RefreshScores();	// will reshuffle list to current time estimate.
		
		if (_members == null || _members.Count == 0 || CurrentLeague == null)
		{
			// No data to turnover.
			return;
		}
		
		// SortedList.Add throws on a duplicate key; in that case the live data is dropped and
		// nothing is archived.
		if (_periodicHistory.ContainsKey(lastActiveStartTimestamp) || _leagueHistory.ContainsKey(lastActiveStartTimestamp))
		{
			SVDebugLog.SplunkLogSampled("Trying to duplicate history in periodic history dict! " + lastActiveStartTimestamp);
			ClearLeaderboardData();
			return;
		}
		
		
		// Extract the top 4 members of the list, plus
		// the player's member entry, if the player wasn't
		// already in the list.
		BaseLeaderboardMember[] top4;
		
		int memberCount = 0;
		bool playerAlreadyInList = false;
		int playerIndex = 0;
		
		top4 = new BaseLeaderboardMember[SNAPSHOT_LENGTH];
		// Walks the rank order and fills at most SNAPSHOT_LENGTH slots. While the player has not
		// yet been seen, the last slot is kept free for them. With 4 slots and the player ranked
		// 10th, the snapshot holds ranks 0, 1, 2 and the player.
		for (int i = 0; i < _members.Count; i++)
		{
			var member = _members[i];
			if (member is PlayerLeaderboardMember)
			{
				playerAlreadyInList = true;
				playerIndex = i;
			}
			else if (!playerAlreadyInList && (memberCount == SNAPSHOT_LENGTH - 1))
			{
				// We may need to store the player in the snapshot, so allow one
				// extra spot for them.
				continue;
			}
			
			top4[memberCount] = new BaseLeaderboardMember(member);
			memberCount++;
			if (memberCount >= SNAPSHOT_LENGTH)
			{
				break;
			}
		}
		
		// playerIndex stays 0 both when the player is first and when the player is absent, so the
		// first-place reward also requires that the player was found in the list.
		if (playerAlreadyInList && playerIndex == 0)
		{
			IncrementFirstPlaceLoot(CurrentLeague);
		}
		
		// Save the highest score members for the previous leaderboard with the start
		// time as the key so we can show the champs from last time at the main UI.
		_periodicHistory.Add(lastActiveStartTimestamp, top4);
		_leagueHistory.Add(lastActiveStartTimestamp, CurrentLeague.id);
		ClearLeaderboardData();
		
		LeaderboardManager.RaiseLeaderboardEnded(this);
	}
	
	/// <summary>
	/// Leaves _members empty, so the later turnover and setup checks see "no data".
	/// </summary>
	private void ClearLeaderboardData()
	{
		_members.Clear();
		CurrentLeague = null;
		_membersByTargetScore = null;
	}
	
	/// <summary>
	/// Fills the board with the player plus up to numParticipants - 1 shuffled rivals, each given a
	/// target score from the league thresholds. Any missing config returns early and leaves the
	/// current members as they are.
	/// </summary>
	public void SetupMembers(ProtoFauxLeague league)
	{
		// league is just a convenience to hold on to the protoLeague
		// because it needs to be passed into the members anyway.
		if (league == null)
		{
			return;
		}
		if (_fauxData == null)
		{
			return;
		}
		if (_fauxData.potentialParticipantProtoIds.Length == 0)
		{
			return;
		}

		GameObject curvesGO = SVAssetManager.Load<GameObject>(_fauxData.curvesPrefabName);
		if (curvesGO == null)
		{
			return;
		}
		FauxLeaderboardMemberCurve curves = curvesGO.GetComponent<FauxLeaderboardMemberCurve>();
		if (curves == null || curves._curves.Length == 0)
		{
			return;
		}
		Dictionary<string, AnimationCurve> curveMap = new Dictionary<string, AnimationCurve>();
		foreach (FauxLeaderboardMemberCurve.CurveMapping map in curves._curves)
		{
			// Dictionary.Add throws if the curves asset lists the same id twice.
			curveMap.Add(map._id, map._curveData);
		}
		
		_members.Clear();
		_members.Add(new PlayerLeaderboardMember());	// The player's own entry.
		
		List<string> protoIds = new List<string>(_fauxData.potentialParticipantProtoIds);
		Shuffle.InPlaceShuffle(protoIds);
		Shuffle.InPlaceShuffle(protoIds);
		Shuffle.InPlaceShuffle(protoIds);
		
        // The target scores are sized from this count, so targetScores[i] lines up with
        // protoIds[i]. A rival skipped below leaves its target score unused.
        int numInmates = Mathf.Min(league.numParticipants - 1, protoIds.Count);	// The player takes one of the slots.

		int[] targetScores = GetCompetitorScoresForWRRT(league.weeklychallengeTuningThreshholds, numInmates);

        for (int i = 0; i < numInmates; i++)
        {
            string id = protoIds[i];
            ProtoFauxLeaderboardMember pdata = SVProtoDatabase.GetDataByTypeAndId<ProtoFauxLeaderboardMember>(id);
            if (pdata == null)
            {
                continue;
            }

            FauxLeaderboardMember inmate = new FauxLeaderboardMember();
            // The indexer throws KeyNotFoundException for a curve id that is not in the asset, so
            // the null check only catches mappings that hold a null curve.
            AnimationCurve curve = curveMap[pdata.scoreUpdateCurveId];
            if (curve == null)
            {
                continue;
            }

            inmate.Setup(pdata, curve, targetScores[i]);
            _members.Add(inmate);
        }
		
		RefreshScores();	// will pre-sort them for pagination, but this will be ignored until the player requests scores.
	}
	
	/// <summary>
	/// Curves are not part of the save blob, so after a restore each rival's curve is looked up
	/// again by the curve id in its proto data. An unknown id leaves that rival with a null curve.
	/// </summary>
	private void AssignCurvesToMembers()
	{
		// Sometime during the timeline refactor LeaderboardManager's leaderboard definitions
		// were not instantiated on the same start that they had been before.  It's the same
		// workaround that classic leaderboards have to work around this, which is that we
		// can't save the AnimationCurves so we need to reassign them after restoring.
		// This function does that based on the protoData.
		
		// Reload the curves asset.
		GameObject curvesGO = SVAssetManager.Load<GameObject>(_fauxData.curvesPrefabName);
		if (curvesGO == null)
		{
			return;
		}
		FauxLeaderboardMemberCurve curves = curvesGO.GetComponent<FauxLeaderboardMemberCurve>();
		if (curves == null || curves._curves.Length == 0)
		{
			return;
		}
		Dictionary<string, AnimationCurve> curveMap = new Dictionary<string, AnimationCurve>();
		foreach (FauxLeaderboardMemberCurve.CurveMapping map in curves._curves)
		{
			curveMap.Add(map._id, map._curveData);
		}
		
		// Assign the correct curve to each FauxLeaderboardMember according to it's protoData.
		foreach (BaseLeaderboardMember member in _members)
		{
			FauxLeaderboardMember faux = member as FauxLeaderboardMember;
			if (faux != null && faux.ProtoData != null)
			{
				faux.Setup(curveMap.GetOrDefault(faux.ProtoData.scoreUpdateCurveId, (AnimationCurve)null));
			}
		}
		
		// Cleanup in ways that don't break unit tests in editor due to reference counting.
		curvesGO = null;
		curveMap = null;
	}
	
	private void IncrementFirstPlaceLoot(ProtoLeague league)
	{
		// We give doobers out earlier than normally to make the Major League Bash more fun.
		string rewardTableId = GetRewardsForLeagueAndPlacement(league, 0);
		if (rewardTableId != null)
		{
			LootTableManager.Instance.RollDoobers(rewardTableId, null);
		}
	}
	
	/// <summary>
	/// Fraction of the period elapsed at the timestamp. For example, 3.5 days into a 7-day period
	/// gives 0.5. Values past the end exceed 1 and are clamped by the member.
	/// </summary>
	private float GetTValue(long timestamp)
	{
		return (float)(timestamp - GetPeriodicStartTimeForTimestamp(timestamp)) / _fauxData.durationSeconds;
	}
	
	public override void RefreshScores(System.Action<bool> callback = null, bool forceUpdate = false)
	{
		// The member scores are just curves of what we predict that their score will be, so we don't need to contact
		// any server. We just evaluate the curve to estimate the passing order.
		long currentTime = SVTime.CurrentUnix();
		for (int i = 0; i < _members.Count; i++)
		{
			FauxLeaderboardMember member = _members[i] as FauxLeaderboardMember;
			if (member != null)
			{
				// Score update will be done once per interval.
				long betweenScoreUpdate = currentTime - (currentTime % member.ProtoData.scoreUpdateIntervalSeconds);
				
				int actualCurrentScore = member.GetScoreAtTime(GetTValue(betweenScoreUpdate));
				
				// Emulate not having more fans join a team after a real life player has already started it.
				if (actualCurrentScore > member.Score)
				{
					member.Score = actualCurrentScore;
				}
			}
		}
		SortBoard(true);
		
		// Force a rerender so that the scores will get updated precisely on the board.
		LeaderboardManager.RaiseLeaderboardUpdated(this);

		if (callback != null)
		{
			callback(true);
		}
	}
	
	/// <summary>
	/// Estimates when the next rival will pass the player by sampling that rival's curve over the
	/// remaining event time. Returns 0 when no estimate applies.
	/// </summary>
	public long GetApproximateTimestampForNextPass()
	{
		int playerRank = GetCurrentRank(true);
		
		// Filter some obvious cases to quickly exit with null.
		if (!IsActive || !IsInitialized || (playerRank == _members.Count - 1))
		{
			return 0;
		}
		
		// This gets a final score estimate, even if the member score isn't even started yet leading to a very cheap N^2 search.
		// If this needs to get faster we could also create a lighter weight estimate that stops calculating the multiple while
		// there are still dozens of curves that don't have their scores above 0 yet, but it's not neccesary at the moment.
		// The more expensive is only when a player hasn't passed anyone yet. When the player is first in there is no estimate
		// expense with it. That's already filtered out above.
		List<BaseLeaderboardMember> membersByFinalEstimate = FinalLeaderboardEstimate;
		// The final-estimate list is indexed by the same ranks as _members, so any difference in
		// count makes the indices meaningless.
		if (membersByFinalEstimate == null || membersByFinalEstimate.Count != _members.Count)
		{
			return 0;
		}
		
		// Start and end ranks are confusing. A rank 0 is the best, rank 100 is the lowest. The list goes from rank 0 to rank 100, not the reverse.
		// This list position is the same as the rank, so members by final score is evaluated with the same indexing.
		// So members by final score with only have the index that members by rank as wll if the list has the same length.
		if (membersByFinalEstimate.Count <= playerRank)
		{
			return 0;
		}
		if ((membersByFinalEstimate[0] != null && membersByFinalEstimate[0] is PlayerLeaderboardMember) ||
			(membersByFinalEstimate[playerRank] != null && membersByFinalEstimate[playerRank] is PlayerLeaderboardMember))
		{
			// We're in first place or we're not and it doesn't matter because we won't pass them in final order anyway.
			return 0;
		}
		
		int inmateToCatchRank = playerRank;
		// Finds the rival just ahead of the player in final-estimate order, searching that list
		// from the player's current rank down.
		for (int i = playerRank; i < membersByFinalEstimate.Count; i++)
		{
			if (membersByFinalEstimate[i] != null && membersByFinalEstimate[i] is PlayerLeaderboardMember)
			{
				break;
			}
			inmateToCatchRank = i;
		}
		
		// Looks the index up in the final-estimate list, where it was found.
		FauxLeaderboardMember inmateToCatch = membersByFinalEstimate[inmateToCatchRank] as FauxLeaderboardMember;
		
		int playerScore = GetPlayerScore(false);
		if (inmateToCatch != null)
		{
			float eventLengthLeft = (float)(EndTimestamp - SVTime.CurrentUnix());
			// Splits the remaining event into kNumPassingSamples steps of curve time. For example,
			// 1 day left of 7 gives about 0.00286 per sample.
			float newTPerSample = (eventLengthLeft / _fauxData.durationSeconds) / kNumPassingSamples;
			float tValue = GetTValue(SVTime.CurrentUnix());
			for (int i = 0; i < kNumPassingSamples; i++)
			{
				if (inmateToCatch.GetScoreAtTime(tValue) > playerScore)
				{
					// Start of the leaderboard, plus how far into the curve where this score will happen, times the length of the event will give us the
					// est. timestamp when this score will happen.
					return (long)(tValue * _fauxData.durationSeconds) + StartTimestamp;
				}
				tValue += newTPerSample;
			}
		}
		return 0;
	}
	
	public override PeriodicLeaderboard.LeaderboardSnapshot GetLeaderboardSnapshotFromTimestamp(long startTime)
	{
		// Runs before reading history so that a finished period is turned over first.
		Update();	// Force lazy periodic data update or we won't know where to find the snapshot.
		
		BaseLeaderboardMember[] members = null;
		// A start time of 0 means "the most recent period in history".
		if (startTime == 0)
		{
			foreach (var kvp in _periodicHistory)
			{
				// Keys are compared after normalizing to the period start, because a stored key
				// may not be exactly a period start.
				long keyTime = GetPeriodicStartTimeForTimestamp(kvp.Key);
				if (startTime < keyTime)
				{
					members = kvp.Value;
					startTime = keyTime;
				}
			}
		}
		else
		{
			startTime = GetPeriodicStartTimeForTimestamp(startTime);
			
			foreach(var kvp in _periodicHistory)
			{
				long keyTime = GetPeriodicStartTimeForTimestamp(kvp.Key);
				if (startTime == keyTime)
				{
					members = kvp.Value;
					break;
				}
			}
		}
		
		LeaderboardSnapshot snapshot = null;
		if (members != null)
		{
			// There may have been a TurnoverTimestamp when the snapshot was
			// created but there isn't any more.  We have to search _leagueHistory
			// and we can't do a TryLookup because the time may have been altered.
			string leagueId = null;
			foreach(var kvp in _leagueHistory)
			{
				long keyTime = GetPeriodicStartTimeForTimestamp(kvp.Key);
				if (startTime == keyTime)
				{
					leagueId = kvp.Value;
					break;
				}
			}
			
			if (leagueId != null)
			{
				// Recreate the snapshot with the player member, since the list we save only contains the
				// top people on the list (top 4) at the end of the event.
				BaseLeaderboardMember playerMember = null;
				for (int i = 0; i < members.Length; i++)
				{
					BaseLeaderboardMember member = members[i];
					// Saved snapshot entries can carry either the real player id or "me".
					if (member.PlayerId == SVGameManager.PlayerID.ToString() || member.PlayerId == "me")
					{
						playerMember = member;
						break;
					}
				}
				if (playerMember != null)
				{
					ProtoLeague league = SVProtoDatabase.GetDataByTypeAndId<ProtoLeague>(leagueId);
					
					snapshot = new LeaderboardSnapshot();
					snapshot.StartTimestamp = startTime;
					snapshot.LeagueId = leagueId;
					snapshot.Members = members;
					snapshot.Player = playerMember;
					string rewardLootTableId = GetRewardsForLeagueAndPlacement(league, playerMember.Rank);
					if (rewardLootTableId != null)
					{
						snapshot.RewardLootTableId = rewardLootTableId;
					}
				}
			}
		}
		return snapshot;
	}

    /// <summary>
    /// Produces numScores target scores, one per threshold. If there are fewer thresholds than
    /// scores, the tail is filled randomly between the last two threshold scores. Needs at least
    /// two thresholds on that path, otherwise the index below goes out of range.
    /// </summary>
    private int[] GetCompetitorScoresForWRRT(ProtoWeeklyChallengeEventV2Threshold[] threshholds, int numScores)
    {
        int[] targetScores = new int[numScores];
        if (threshholds.Length < numScores)
        {
            // Minimally supports getting us an instance of finals without data installed yet.
            // For that we used ranges because we don't have tuning yet. We need to avoid an
            // array index out of bounds exception.
            // Scores past the last threshold are picked randomly between the last two threshold scores.
            int length = threshholds.Length; 
            for (int i = 0; i < length - 1; i++)
            {
                targetScores[i] = GetFinalScoreForThreshholdData(threshholds[i]);
            }
            int lastThresholdIndex = length - 1;
            int nextToLastScore = targetScores[lastThresholdIndex - 1];
            int lastScore = GetFinalScoreForThreshholdData(threshholds[lastThresholdIndex]);
            for (int i = lastThresholdIndex; i < targetScores.Length; i++)
            {
                // For ints, Range's upper bound is exclusive, and the bounds are passed as (last,
                // next-to-last).
                targetScores[i] = UnityEngine.Random.Range(lastScore, nextToLastScore);
            }
        }
        else
        {
            // This is the expected case.
            for (int i = 0; i < targetScores.Length; i++)
            {
                targetScores[i] = GetFinalScoreForThreshholdData(threshholds[i]);
            }
        }
        return targetScores;
    }
	
	private int GetFinalScoreForThreshholdData(ProtoWeeklyChallengeEventV2Threshold threshholdData)
	{
		// The target comes from the first tier value of the "WeeklyChallenge_1" event; 0 is used
		// when the manager or its values are missing.
		WeeklyChallengeEventV2Manager eventManager = EventV2Manager.Instance.GetEventManager<WeeklyChallengeEventV2Manager>("WeeklyChallenge_1");
		if (eventManager != null)
		{
			int[] scores = eventManager.CalculateArbitraryTierValues(threshholdData);	// We don't save the thresholds anywhere but doesn't seem like
			// the faux path of this code is serving a purpose anyway right now.
			if (scores != null && scores.Length > 0)
			{
				return scores[0];
			}
		}
		return 0;
	}
	
	public override string GetRewardsForLeagueAndPlacement(ProtoLeague ll, int rank)
	{
		if (rank < 0)
		{
			return null;
		}
		ProtoFauxLeague league = ll as ProtoFauxLeague;
		
		if (league == null)
		{
			// This can happen when we request this from the main page of the game before the leaderboard
			// has been initialized (at the start of the match) so we sort the player into a league
			// so that we can get an accurage reward.
			league = SortPlayerIntoLeague();
			if (league == null)
			{
				return null;
			}
		}
		
		// Ranks past the end of the reward table all get its last entry; an empty table would
		// throw here.
		if (rank >= league.rankRewardLootIds.Length)
		{
			rank = league.rankRewardLootIds.Length - 1;
		}
		return league.rankRewardLootIds[rank];
	}
	
	/// <summary>
	/// Picks the first league in listed order whose entry requirements pass. A missing league proto
	/// would throw on the null dereference.
	/// </summary>
	private ProtoFauxLeague SortPlayerIntoLeague()
	{
		// Copy of the logic to pick a league that shows on the PlayerLeaderboardTile.
		for (int i = 0; i < _fauxData.leagueProtoIds.Length; i++)
		{
			ProtoFauxLeague league = SVProtoDatabase.GetDataByTypeAndId<ProtoFauxLeague>(_fauxData.leagueProtoIds[i]);
			if (league.entryRequirements.EvaluateOrDefault(true))
			{
				return league;
			}
		}
		return null;
	}
	
	private BlobSaveDictionary GetMemberDict(BaseLeaderboardMember member)
	{
		// The type tag is what lets RestoreMember rebuild the right subclass; untagged entries are
		// dropped on restore.
		BlobSaveDictionary blobData = member.GetBlobDataToSave();
		if (member is FauxLeaderboardMember)
		{
			blobData.Add(MEMBER_DATA_TYPE, MEMBER_TYPE_AI);
		}
		else if (member is PlayerLeaderboardMember)
		{
			blobData.Add(MEMBER_DATA_TYPE, MEMBER_TYPE_PLAYER);
		}
		else
		{
			blobData.Add(MEMBER_DATA_TYPE, MEMBER_TYPE_BASE);
		}
		return blobData;
	}
	
	private BaseLeaderboardMember RestoreMember(Dictionary<string, object> memberData)
	{
		BaseLeaderboardMember member = null;
		string memberType = memberData.GetOrDefault(MEMBER_DATA_TYPE, string.Empty);
		if (string.Equals(memberType, MEMBER_TYPE_PLAYER))
		{
			member = new PlayerLeaderboardMember();
			member.RestoreFromBlobData(memberData);
		}
		else if (string.Equals(memberType, MEMBER_TYPE_AI))
		{
			member = new FauxLeaderboardMember();
			member.RestoreFromBlobData(memberData);
		}
		else if (string.Equals(memberType, MEMBER_TYPE_BASE))
		{
			member = new BaseLeaderboardMember();
			member.RestoreFromBlobData(memberData);
		}
		else
		{
			return null;
		}
		
		return member;
	}
	
	private BlobSaveList GetMemberListSaveData(BaseLeaderboardMember[] members)
	{
		BlobSaveList membersList = new BlobSaveList();
		
		foreach (BaseLeaderboardMember member in members)
		{
			if (member == null)
			{
				continue;
			}
			BlobSaveDictionary data = GetMemberDict(member);
			if (data == null)
			{
				// Shouldn't happen because member != null unless the object is an effective black box.
				continue;
			}
			membersList.Add(data);
		}
		
		return membersList;		
	}
	
	private List<BaseLeaderboardMember> RestoreMemberList(List<Dictionary<string, object>> membersListData)
	{
		List<BaseLeaderboardMember> members = new List<BaseLeaderboardMember>();
		foreach (Dictionary<string, object> memberData in membersListData)
		{
			if (memberData == null)
			{
				continue;
			}
			BaseLeaderboardMember member = RestoreMember(memberData);
			if (member != null)
			{
				members.Add(member);
			}
		}
		return members;
	}
	
	const string BLOBDATA_MEMBERLIST = "list";
	const string BLOBDATA_HISTORY = "hist";
	const string BLOBDATA_TIMESTAMP = "t";
	const string MEMBER_DATA_TYPE = "mdt";
	// Different member types and associated type.
	const string MEMBER_TYPE_PLAYER = "p";
	const string MEMBER_TYPE_AI = "a";
	const string MEMBER_TYPE_BASE = "b";
	const string BLOBDATA_LEAGUE = "l";		// League where this was stored.
	
	public override BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blobData = base.GetBlobDataToSave();
		
		// Saving in sorted order means a restore doesn't have to re-sort on the first render.
		SortBoard(true);	// Avoid restoring in sorted order and resorting each render.
		
		// We will write this leaderboard member list.
		// NOTE: Changing the members doesn't change the rest of the blob data fields,
		// so we don't have to worry about migrating members changing how the rest of
		// the data is restored.
		BlobSaveList membersList = GetMemberListSaveData(_members.ToArray());
		
		blobData.Add(BLOBDATA_MEMBERLIST, membersList);

        blobData.Add(BLOBDATA_TIMESTAMP, _savedStartTime);
		
		// History stores results of the past five leaderboards.
		// Key: Timestamp Value: List of members with scores from that leaderboard.
		BlobSaveDictionary periodicHistoryBlobData = new BlobSaveDictionary();
		if (_periodicHistory.Count > 0)
		{
			// <timestamp key, member list>
			for (int i = _periodicHistory.Count - 1; i >= 0 && i >= _periodicHistory.Count - SNAPSHOT_NUM_PERIODS_TO_KEEP; --i)
			{
				long timestamp = _periodicHistory.Keys[i];
				BaseLeaderboardMember[] topMembers = _periodicHistory.Values[i];
				
				long periodicStartTime = GetPeriodicStartTimeForTimestamp(timestamp);
				string leagueId = null;
				foreach(var kvp in _leagueHistory)
				{
					long keyTime = GetPeriodicStartTimeForTimestamp(kvp.Key);
					if (periodicStartTime == keyTime)
					{
						leagueId = kvp.Value;
						break;
					}
				}
				
				if (leagueId != null)
				{
					// We have data from this timestamp to store.
					BlobSaveDictionary historyEntry = new BlobSaveDictionary();
					historyEntry.Add(BLOBDATA_MEMBERLIST, GetMemberListSaveData(topMembers));
					historyEntry.Add(BLOBDATA_LEAGUE, leagueId);
					periodicHistoryBlobData.Add(timestamp.ToString(), historyEntry);
				}
			}
			
			// The history key is only written when history exists; the restore side treats its
			// absence as no history.
			blobData.Add(BLOBDATA_HISTORY, periodicHistoryBlobData);
		}
		
		return blobData;
	}
	
	public override void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		base.RestoreFromBlobData(membersAndValues);
		
		// A missing timestamp restores as 0, which Initialize treats as "nothing pending to turn
		// over".
		_savedStartTime = membersAndValues.GetOrDefault(BLOBDATA_TIMESTAMP, 0);
		
		_members.Clear();

		List<Dictionary<string, object>> members = membersAndValues.GetList<Dictionary<string, object>>(BLOBDATA_MEMBERLIST);
		if (members == null)
		{
			// No saved member list; keep the cleared list.
		}
		else
		{
			_members = RestoreMemberList(members);
		}
		
		Dictionary<string, object> periodicHistory = membersAndValues.GetDictionary<string, object>(BLOBDATA_HISTORY);
		if (periodicHistory != null)
		{
			// Restore each of the keys and values in the history.
			// Each one is a condensed leaderboard snapshot from some block of time in the past.
			foreach (var kvp in periodicHistory)
			{
				long timestamp = 0;
				// History keys are stored as strings; non-numeric or non-positive keys are
				// skipped.
				if (!long.TryParse(kvp.Key, out timestamp) || timestamp <= 0)
				{
					continue;
				}
				// It's a member list.
				Dictionary<string, object> periodicHistoryItem = kvp.Value as Dictionary<string, object>;
				if (periodicHistoryItem == null)
				{
					continue;
				}
				List<Dictionary<string, object>> periodicMembers = periodicHistoryItem.GetList<Dictionary<string, object>>(BLOBDATA_MEMBERLIST);
				if (periodicMembers == null)
				{
					continue;
				}
				List<BaseLeaderboardMember> historyMembers = RestoreMemberList(periodicMembers);
				if (historyMembers == null)
				{
					continue;
				}
				// Restore adds onto whatever history is already in memory, so a duplicate key
				// would throw.
				_periodicHistory.Add(timestamp, historyMembers.ToArray());
				
				string leagueId = periodicHistoryItem.GetOrDefault(BLOBDATA_LEAGUE, string.Empty);
				_leagueHistory.Add(timestamp, leagueId);
			}
		}

        AssignCurvesToMembers();	// We didn't save the curves because they can't easily be serialized.

        // Runs after curves are reassigned, since evaluating a null curve would fail.
        RefreshScores();
    }
}
