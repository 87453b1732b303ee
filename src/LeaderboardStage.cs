/*
 * Tracks one leaderboard stage: the player's score, rank, reward tier and reward claim, against
 * one of two cache back ends chosen per call by an experiment variant. The old path polls through
 * Update on a timer, while the new path reacts to the static OnScoresUpdated event. SyncScore
 * reads the score from inventory and pushes it, and the rank snapshots taken before and after are
 * compared to record players the user overtook, who later get a push notification. Rank and
 * cardinality resolve to reward tiers through the percentile-sorted tiers. State persists through
 * the user blob callbacks, and Dispose must run to drop the static event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;

/// <summary>
/// Holds one stage of a leaderboard group; the stage id is the group id and the proto id joined by
/// an underscore.
/// </summary>
public class LeaderboardStage: IUserBlobCallbacks2, IDisposable {

	public delegate void WorldLeaderboardInitialized();
	public event WorldLeaderboardInitialized OnWorldLeaderboardInitialized;
	/// <summary>
	/// Raised by GetWorldLeaderboard on the old path and by OnLeaderboardUpdated on the new path.
	/// </summary>
	protected void RaiseOnWorldLeaderboardInitialized() {
		if (OnWorldLeaderboardInitialized != null) {
			OnWorldLeaderboardInitialized();
		}
	}
	
	public delegate void FriendLeaderboardInitialized();
	public event FriendLeaderboardInitialized OnFriendLeaderboardInitialized;
	protected void RaiseOnFriendLeaderboardInitialized() {
		if(OnFriendLeaderboardInitialized != null) {
			OnFriendLeaderboardInitialized();
		}
	}

	/// <summary>
	/// Raised on every matching new-cache score update, after sorting and passed-player processing.
	/// </summary>
	public event Action OnLeaderboardDataUpdated;
	protected void RaiseOnLeaderboardDataUpdated() {
		if (OnLeaderboardDataUpdated != null) {
			OnLeaderboardDataUpdated();
		}
	}

	/// <summary>
	/// Tier names that replace the proto-selected tier while the cheat penalty lasts; kCheaterTier
	/// is applied last and so wins over the time cheater tier.
	/// </summary>
	private const string kCheaterTier       = "cx";
	private const string kTimeCheaterTier   = "tc"; 

	/// <summary>
	/// Until a first active-state sync succeeds in Update, polling runs every
	/// FIRST_SYNC_UPDATE_DELAY_SEC rather than every _updateDelaySec.
	/// </summary>
	private bool _performedFirstSync = false;
	private const int FIRST_SYNC_UPDATE_DELAY_SEC = 1;
	private int _updateDelaySec = 60;     // the update delay to wait in seconds for leaderboard data to refresh, used for regular updates in the game loop, pre/post init
	private bool initialized = false;
	private DateTime nextUpdateTime = DateTime.Now;

	public int finalRank;
	public int finalCardinality;

	/// <summary>
	/// Both poll intervals are runtime-configurable with a 60 second default; the post-init value
	/// replaces the pre-init one after the first successful world fetch.
	/// </summary>
	private int PRE_INITIALIZATION_UPDATE { get { return SVZRuntime.GetOrDefault("LeaderboardStage_PreInitUpdate", 60); } }
	private int POST_INITIALIZATION_UPDATE { get { return SVZRuntime.GetOrDefault("LeaderboardStage_PostInitUpdate", 60); } }

	/// <summary>
	/// Runs on construction, on blob restore and whenever the analyzer reports a cheat status
	/// change; when the penalty has expired it leaves tier unchanged.
	/// </summary>
	private void UpdateCheaterTier() {
		if (IsCheater()) {
			int timeCheaterTierEnabled = (int)SVProtoDatabase.GetSetting("Leaderboard_TimeCheaterTiers_Enabled");
			if (timeCheaterTierEnabled > 0 && BehaviorAnalyzer.IsTimeCheater()) {
				tier = kTimeCheaterTier;
			}
			
			// Checked after the time-cheater branch so a key or score cheater always ends in
			// kCheaterTier even if also a time cheater.
			if (BehaviorAnalyzer.IsKeyCheater() || BehaviorAnalyzer.IsScoreCheater()) {
				tier = kCheaterTier;
			}
		}
	}
		
	/// <summary>
	/// True only when the analyzer flags a cheat, the penalty setting parses to a positive integer,
	/// server time is known and the cheat is younger than the penalty.
	/// </summary>
	public bool IsCheater() {
		if (!BehaviorAnalyzer.IsCheater()) {
			return false;
		}
			
		long cheatTimestamp = BehaviorAnalyzer.GetTimeOfLastCheat();
		string timePenaltySeconds = (string)SVProtoDatabase.GetSetting("Leaderboard_Cheat_Penalty_InSeconds"); 
		int penaltySeconds;
		// A missing or unparseable penalty setting falls through to false, so no cheater tier
		// applies.
		if (!String.IsNullOrEmpty(timePenaltySeconds) && int.TryParse(timePenaltySeconds, out penaltySeconds)) {
			if (penaltySeconds <= 0) {
				// No penalty, so don't eligible for the cheater tier
				return false;
			}
			
			long serverTime = NetStatus.ServerTime;
			if (serverTime == -1) {
				// No authoritative server time available
				return false;
			}
			
			// Example: penalty 3600, cheat at T, server time T+100 gives 100 < 3600, so true; at
			// T+3600 the difference equals the penalty and the result is false.
			if ((serverTime - cheatTimestamp) < penaltySeconds) {
				// Still in cheater tier since cheat was recent
				return true;
			}
		}
			
		return false;
	}

	/// <summary>
	/// Leaves protoData null, so id and both accessors stay null until RestoreFromBlobData loads
	/// the proto.
	/// </summary>
	public LeaderboardStage() {
		_updateDelaySec = PRE_INITIALIZATION_UPDATE;
		BehaviorAnalyzer.CheatStatusUpdated += UpdateCheaterTier;		
	}
	
	/// <summary>
	/// The handler subscribed here is removed only by Dispose.
	/// </summary>
	public LeaderboardStage(ProtoLeaderboard protoData, string groupId) {
		_updateDelaySec = PRE_INITIALIZATION_UPDATE;
		this.protoData = protoData;
		this.groupId = groupId;
		// Falls back to "unkn" when no proto is given or the selector yields nothing.
		this.tier = protoData != null ? protoData.tierSelector.EvaluateOrDefault("unkn") : "unkn";
		
		BehaviorAnalyzer.CheatStatusUpdated += UpdateCheaterTier;
		UpdateCheaterTier();
	}

	/// <summary>
	/// Null without proto data, which also makes the reward stat names in TrackRewardStats begin
	/// with nothing.
	/// </summary>
	public string id { get { return protoData != null ? GetStageId(groupId, protoData.id) : null; } }

	public static string GetStageId(string groupId, string protoId) {
		return string.Format("{0}_{1}", groupId, protoId);
	}

	public string groupId { get; set; }
	public ProtoLeaderboard protoData { get; private set; }
	public string tier { get; private set; }
	public int score { get; private set; }
	public bool isRewarded { get; private set; }
	public bool isActive { get; private set; }
	public bool finalScoreSynced { get; set; }
	public bool finalScoreSyncing { get; set; }

	public string InventoryPointKey {
		get {
			if (protoData != null) {
				return protoData.inventoryPointKey;
			} else {
				return string.Empty;
			}
		}
	}

	private const string EXTRA_DATA_FORMAT = "{{\"name\":\"{0}\",\"Level\":{1},\"Picture\":\"{2}\",\"Guild\":\"{3}\",\"BoostId\":\"{4}\"}}";
	private long _endTime = 0;
	
	private SVLeaderboardDAO _oldLeaderboardObject = null;
	/// <summary>
	/// Created lazily on first access with the tier current at that moment; null while protoData is
	/// null.
	/// </summary>
	public SVLeaderboardDAO oldLeaderboardObject {
		get {
			if (_oldLeaderboardObject == null && protoData != null) {
				_oldLeaderboardObject = new SVLeaderboardDAO(protoData.leaderboardServerKey, tier, GetExtraDataPredicate, "Leaderboard_DAOKillSwitchEnabled", "Leaderboard_DAOSyncRate");
			}
			return _oldLeaderboardObject;
		}
	}
	
	private LeaderboardAccessor _leaderboardObject = null;
	/// <summary>
	/// Created lazily; the cache time-to-live comes from a setting and the friend id list is copied
	/// once here, so friends added later are not included.
	/// </summary>
	public LeaderboardAccessor leaderboardObject {
		get {
			// The first access also subscribes OnLeaderboardUpdated to a static event. Dispose
			// unsubscribes that handler.
			if (_leaderboardObject == null && protoData != null) {
				_leaderboardObject = new LeaderboardAccessor();
				int ttl = (int)SVProtoDatabase.GetSetting("leaderboard_event_cache_ttl");
				_leaderboardObject.Initialize(protoData.leaderboardServerKey, 
				                              tier, 
				                              GetExtraDataPredicate, 
				                              ttl,
				                              loadOnStart: true);
				List<string> playerIDs = new List<string>(SocialManager.Instance.AppUserFriends.Keys);
				_leaderboardObject.SetPlayerIds(playerIDs);
				SimpleLeaderboardAccessor.OnScoresUpdated += OnLeaderboardUpdated;
			}
			return _leaderboardObject;
		}
	}
	
	/// <summary>
	/// Variant 1 or lower selects SVLeaderboardDAO and anything higher selects LeaderboardAccessor;
	/// it is read on each call, so the branch taken can change between calls.
	/// </summary>
	public bool useOldCache()
	{
		int cache_version = EosManager.Instance.GetExperimentVariantAsInt("tt_leaderboard_event_cache");
		return cache_version <= 1;
	}

	public void ExpireCachedData()
	{
		if (useOldCache()) {
			oldLeaderboardObject.ExpireCachedData();
		}else {
			leaderboardObject.ExpireCachedData();
		}

	}
	/// <summary>
	/// Reading the property builds the accessor, so this is true whenever protoData is set.
	/// </summary>
	public bool HasLeaderboardObject()
	{
		if (useOldCache()) {
			return oldLeaderboardObject != null;
		}
		else {
			return leaderboardObject != null;
		}
	}

	/// <summary>
	/// Returns -1 when nothing is cached yet; the rank is the zero-based position assigned by
	/// SortBoard or the accessor.
	/// </summary>
	public int GetRank()
	{
		if (useOldCache()) {
			return (oldLeaderboardObject != null && oldLeaderboardObject.GetCachedPlayerData() != null) ? (int)oldLeaderboardObject.GetCachedPlayerData().Rank : -1;
		}
		else {
			// On this path only IsSuccessfullyInitialized is checked, unlike liveRank, which also
			// requires Scores and TargetPlayerData.
			return (leaderboardObject != null && leaderboardObject.IsSuccessfullyInitialized) ? (int)leaderboardObject.TargetPlayerData.Rank : -1;
		}
	}

	/// <summary>
	/// Assumes protoData is set and, on the old path, that a cached entry exists.
	/// </summary>
	public LeaderboardPlayerData GetPlayerData()
	{
		if (useOldCache()) {
			return oldLeaderboardObject.GetCachedPlayerData();
		}
		else {
			return leaderboardObject.TargetPlayerData;
		}
	}

	public string GetPlayerId()
	{
		if (useOldCache()) {
			return oldLeaderboardObject.GetCachedPlayerData().PlayerId;
		}
		else {
			return leaderboardObject.TargetPlayerData.PlayerId;
		}
	}
	
	/// <summary>
	/// Does nothing once the final score is synced. When the callback is given it receives (false,
	/// null) if there is no currency inventory. A sync only happens if the score changed or force
	/// is set. On the unchanged path the callback reads the cache in use.
	/// </summary>
	public void SyncScore(bool force = false, Action<bool, LeaderboardPlayerData> callback = null, bool finalSync = false) {
		// A final sync freezes the stage: later calls report failure without touching the score.
		if (finalScoreSynced || InventoryHelper.Currency == null) {
			if (callback != null) callback(false, null);
			return;
		}

		int freshScore = 0;
		if (InventoryHelper.Currency != null && protoData != null) {
			freshScore = InventoryHelper.Currency.GetCount(protoData.inventoryPointKey);
		}

		// Skipping unchanged scores keeps the periodic Update calls from resubmitting the same
		// value.
		if (freshScore != this.score || force) {
			this.score = freshScore;

			if (useOldCache()) {
				SyncPlayerDataFromLeaderboard(force, callback, finalSync);
			}
			else {
				// The final sync only sets finalScoreSyncing here; finalScoreSynced flips in
				// OnLeaderboardUpdated once a fresh update arrives.
				if (finalSync) {
					finalScoreSyncing = true;
					ExpireCachedData();
				}

				SortBoard();

				// Player ids in sorted order before the local score change, compared below with
				// the order after it to find players who were overtaken.
				List<string> oldRanking = worldLeaderboard != null ? worldLeaderboard.Select((x) => { return x.PlayerId; }).ToList() : null;

				// Really just setting the local score on the accessor for immediate feedback
				leaderboardObject.SetScore(this.score, true);

				SortBoard();

				List<string> newRanking = worldLeaderboard != null ? worldLeaderboard.Select((x) => { return x.PlayerId; }).ToList() : null;

				// Both rankings come from the same list before and after the local SetScore, so
				// any move of the user up the board reflects only this score change.
				DetectPassedPlayers(oldRanking, newRanking);

				if (callback != null) callback(leaderboardObject.IsSuccessfullyInitialized, leaderboardObject.TargetPlayerData);
			}
		}
		else if (callback != null) {
			if (useOldCache()) {
				callback(oldLeaderboardObject.GetCachedPlayerData() != null, oldLeaderboardObject.GetCachedPlayerData());
			}
			else {
				callback(leaderboardObject.IsSuccessfullyInitialized, leaderboardObject.TargetPlayerData);
			}
		}
	}

	/// <summary>
	/// Old-cache path of SyncScore; every branch reports to the callback, with (false, null) when
	/// the write fails or no DAO exists.
	/// </summary>
	private void SyncPlayerDataFromLeaderboard(bool force = false, Action<bool, LeaderboardPlayerData> callback = null, bool finalSync = false) {
		if (!useOldCache()) {
			return;
		}

		if (oldLeaderboardObject != null && !finalScoreSynced) {
			SortBoard();

			List<string> oldRanking = worldLeaderboard != null ? worldLeaderboard.Select((x) => { return x.PlayerId; }).ToList() : null;

			// The new ranking is taken inside the success callback, after the DAO has applied the
			// score.
			oldLeaderboardObject.SetScore((int)this.score, (success, data) => {
				if (success) {
					GetPlayerData((getPlayerDataSuccess, playerData) => {
						// finalScoreSynced is set only after the player data read also succeeds,
						// so a failed read lets a later final sync retry.
						if (getPlayerDataSuccess && finalSync) {
							finalScoreSynced = true;
						}

						if (callback != null) callback(getPlayerDataSuccess, playerData);
					});

					SortBoard();

					List<string> newRanking = worldLeaderboard != null ? worldLeaderboard.Select((x) => { return x.PlayerId; }).ToList() : null;

					DetectPassedPlayers(oldRanking, newRanking);
				}
				else if (callback != null) {
					callback(false, null);
				}
			}, force);
		}
		else if (callback != null) {
			callback(false, null);
		}
	}

	/// <summary>
	/// Old-cache only; on the new path it logs an error and the callback is never invoked.
	/// </summary>
	public void GetPlayerData(Action<bool, LeaderboardPlayerData> callback = null) {
		if (!useOldCache()) {
			SVDebugLog.SplunkLogError("LeaderboardStage GetPlayerData Called for new cache");
			return;
		}

		if (oldLeaderboardObject != null) {
			oldLeaderboardObject.GetPlayerData((success, data) => {
				if (callback != null) callback(success, data);
			});
		}
		else if (callback != null) {
			callback(false, null);
		}
	}

	/// <summary>
	/// The static event fires for every accessor, so updates for other leaderboard names are
	/// ignored.
	/// </summary>
	private void OnLeaderboardUpdated(string name, List<LeaderboardPlayerData> players)
	{
		if (useOldCache()) {
			SVDebugLog.SplunkLogError("LeaderboardStage OnLeaderboardUpdated Called for old cache");
			return;
		}

		// Sorting first means ProcessPassedPlayers and the listeners see ranks that match the new
		// scores.
		if (leaderboardObject.LeaderboardName != name) {
			return;
		}

		SortBoard();

		SVGameManager.RequestSaveUserBlob();

		ProcessPassedPlayers();
		
		// The initialized flag ensures both initialization events fire once, on the first
		// successful update.
		if (!initialized && leaderboardObject.IsSuccessfullyInitialized) {
			RaiseOnWorldLeaderboardInitialized();
			RaiseOnFriendLeaderboardInitialized();
			initialized = true;
		}

		RaiseOnLeaderboardDataUpdated();

		// Completes a final sync started in SyncScore.
		if (finalScoreSyncing && leaderboardObject.IsSuccessfullyInitialized) {
			finalScoreSynced = true;
		}
	}

	/// <summary>
	/// On the new path nothing happens without a callback; the old path still triggers the DAO
	/// fetch.
	/// </summary>
	public void GetCardinality(Action<bool, int> callback = null) {
		if (useOldCache()) {
			if (oldLeaderboardObject != null) {
				oldLeaderboardObject.GetCardinality((success, count) => {
					if (callback != null) callback(success, cardinality);
				}, false);
			}
			else if (callback != null) {
				callback(false, 0);
			}
		}
		else {
			if (callback == null) {
				return;
			}

			if (leaderboardObject != null && leaderboardObject.IsSuccessfullyInitialized) {
				callback(true, (int) leaderboardObject.cachedCardinality);
			}
			else {
				callback(false, 0);
			}
		}
	}

	/// <summary>
	/// Stores the server's active flag in isActive, which is false on any failure, then reports it.
	/// </summary>
	public void GetLeaderboardState(Action<bool> callback = null) {
		if (!useOldCache()) {
			SVDebugLog.SplunkLogError("LeaderboardStage GetLeaderboardState Called For New Cache");
			return;
		}

		if (oldLeaderboardObject != null) {
			oldLeaderboardObject.GetLeaderboardData((success, data) => {
				if (success && data != null) {
					isActive = data.isActive;
				}
				else {
					isActive = false;
				}

				if (callback != null) callback(isActive);
			});
		}
		else if (callback != null) {
			callback(false);
		}
	}

	/// <summary>
	/// The null check is done before the request, so the initialized event and the switch to the
	/// post-init delay happen only for the first successful fetch.
	/// </summary>
	void GetWorldLeaderboard() {
		if (!useOldCache()) {
			SVDebugLog.SplunkLogError("LeaderboardStage GetWorldLeaderboard Called For New Cache");
			return;
		}

		bool notInitialized = worldLeaderboard == null ? true : false;
		
		string playerId = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
		oldLeaderboardObject.GetScoreboardData(playerId, (success, data) => {
				if (notInitialized && success && data != null) {
					_updateDelaySec = POST_INITIALIZATION_UPDATE;
					RaiseOnWorldLeaderboardInitialized();
				}
			}, false);		
	}
	
	/// <summary>
	/// Fetches scores for the app friend ids captured at call time; on success every cached friend
	/// rank is reset to -1.
	/// </summary>
	void GetFriendLeaderboard() {
		if (!useOldCache()) {
			SVDebugLog.SplunkLogError("LeaderboardStage GetFriendLeaderboard Called For New Cache");
			return;
		}

		bool notInitialized = friendLeaderboard == null ? true : false;

		List<string> playerIDs = new List<string>(SocialManager.Instance.AppUserFriends.Keys);
		oldLeaderboardObject.GetScoresForPlayers(playerIDs,
		                                         (success, data) => {
		                                         	if(success && data != null) {
			                                            // reset all the ranks
			                                            foreach (LeaderboardPlayerData player in friendLeaderboard) {
			                                                player.Rank = -1;
			                                            }
			                                            if(notInitialized) {
				                                            RaiseOnFriendLeaderboardInitialized();
			                                            }
		                                            }
		                                        });
		
	}

	/// <summary>
	/// Returns whichever cache is in use, or null when no proto data exists; SortBoard and the tier
	/// math read this list.
	/// </summary>
	public List<LeaderboardPlayerData> worldLeaderboard {
		get {
				if (useOldCache())
				{
					return oldLeaderboardObject != null ? oldLeaderboardObject.GetCachedScoreboard() : null;
				}
				else
				{
					return leaderboardObject != null ? leaderboardObject.Scores : null;
				}
		}
	}

	public List<LeaderboardPlayerData> friendLeaderboard {
		get {
				if (useOldCache())
				{
					return oldLeaderboardObject != null ? oldLeaderboardObject.GetCachedPlayerScores() : null;
				}
				else
				{
					return leaderboardObject != null ? leaderboardObject.PlayerScores : null;
				}
		}
	}

	/// <summary>
	/// On the old path this starts an async refresh and returns the previously cached rank, so a
	/// value read right after a change can lag by one fetch.
	/// </summary>
	public int liveRank {
		get {
			if (useOldCache()) {
				GetPlayerData();
				if (oldLeaderboardObject != null && oldLeaderboardObject.GetCachedPlayerData() != null) {
					return (int) oldLeaderboardObject.GetCachedPlayerData().Rank;
				}
				return -1;
			}
			else {
				if (leaderboardObject != null && leaderboardObject.Scores != null && leaderboardObject.TargetPlayerData != null && leaderboardObject.IsSuccessfullyInitialized) {
					return (int) leaderboardObject.TargetPlayerData.Rank;
				}
				return -1;
			}
		}
	}
	
	/// <summary>
	/// After a final sync a stored non-negative finalRank wins; RestoreFromBlobData defaults it to
	/// -1, which falls back to the live rank.
	/// </summary>
	public int rank {
		get {
			if (finalScoreSynced && finalRank >= 0) {
				return finalRank;
			}
			else {
				return liveRank;
			}
		}
	}
	
	/// <summary>
	/// Like liveRank, the old path triggers a fetch and returns what was cached before it.
	/// </summary>
	public int liveCardinality {
		get {
			if (useOldCache()) {
				GetCardinality();
				return oldLeaderboardObject != null ? (int) oldLeaderboardObject.GetCachedCardinality() : 0;
			}
			else {
				return leaderboardObject != null ? (int) leaderboardObject.cachedCardinality : 0;
			}
		}
	}
	
	/// <summary>
	/// finalCardinality must be positive to be used, so a restored default of -1 or 0 falls back to
	/// the live count.
	/// </summary>
	public int cardinality {
		get {
			if (finalScoreSynced && finalCardinality > 0) {
				return finalCardinality;
			}
			else {
				return liveCardinality;
			}
		}
	}

	private ProtoLeaderboardRewardTier[] _sortedRewardTiers = null;
	/// <summary>
	/// Sorted ascending by rankPercentile on first access; the proto's array is sorted in place
	/// since it is the same array object.
	/// </summary>
	public ProtoLeaderboardRewardTier[] sortedRewardTiers {
		get {
			if (_sortedRewardTiers == null && protoData != null && protoData.rewardTiers != null) {
				_sortedRewardTiers = protoData.rewardTiers;
				Array.Sort(_sortedRewardTiers, delegate(ProtoLeaderboardRewardTier a, ProtoLeaderboardRewardTier b) {
					return a.rankPercentile.CompareTo(b.rankPercentile);
				});
			}
			return _sortedRewardTiers;
		}
	}

	public ProtoLeaderboardRewardTier currentRewardTier {
		get {
			return GetRewardTierByRank(rank);
		}			
	}

	/// <summary>
	/// Returns null for a negative rank, an empty board, or a percentile no tier's threshold
	/// exceeds.
	/// </summary>
	public ProtoLeaderboardRewardTier GetRewardTierByRank(int rank) {
		if (sortedRewardTiers != null && rank >= 0 && cardinality > 0) {
			// Small boards map rank to tier index directly: cardinality 3 with five tiers gives
			// rank 2 the tier at index 2.
			if (cardinality <= sortedRewardTiers.Length && rank < sortedRewardTiers.Length) {
				// For base case that cardinality is equal to or less than the list of tiers
				return sortedRewardTiers[rank];
			}
			else {
				// Example: rank 7 of 100 gives 0.07; with thresholds 0.01, 0.1 and 0.5 the first
				// strictly greater is 0.1, so that tier is returned.
				float percentile = (float) rank / (float) cardinality;
				foreach (ProtoLeaderboardRewardTier rewardTier in sortedRewardTiers) {
					if (percentile < rewardTier.rankPercentile) {
						return rewardTier;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the best (top) or worst rank that maps to the tier, or -1 if no rank from 0 to the
	/// ceiling bound does.
	/// </summary>
	public int GetRankThresholdByRewardTier(ProtoLeaderboardRewardTier tier, bool top) {
		if (tier != null) {
			if (sortedRewardTiers != null && cardinality <= sortedRewardTiers.Length) {
				// For base case that cardinality is equal to or less than the list of tiers
				for (int i = 0; i < sortedRewardTiers.Length; i++) {
					if (sortedRewardTiers[i] == tier) {
						return i;
					}
				}
			}
			int answer = -1;
			// Example: cardinality 100 and threshold 0.1 scan ranks 0 to 10; with a 0.01 tier
			// above it, ranks 1 to 9 map to this tier, so top gives 1 and otherwise 9.
			int maxRank = Mathf.CeilToInt(cardinality * tier.rankPercentile);
			for (int i = 0; i <= maxRank; i++) {
				if (GetRewardTierByRank(i) == tier) {
					if (top) {
						return i;
					}
					else {
						answer = i;
					}
				}
			}
			return answer; 
		} 
		return -1;
	}

	/// <summary>
	/// Walks from the current tier toward lower percentiles and returns the nearest one some rank
	/// can reach on this board; null at the best tier or without a tier.
	/// </summary>
	public ProtoLeaderboardRewardTier nextRewardTier {
		get {
			ProtoLeaderboardRewardTier tier = currentRewardTier;
			if (sortedRewardTiers != null && tier != null) {
				for (int i = Array.IndexOf(sortedRewardTiers, tier) - 1; i >= 0; i--) {
					if (GetRankThresholdByRewardTier(sortedRewardTiers[i], true) >= 0) {
						return sortedRewardTiers[i];
					}
				}
			}
			return null;
		}			
	}

	/// <summary>
	/// Example: the worst rank in the next tier holds 500 points and the user has 450, giving 500 -
	/// 450 + 1 = 51 to pass that player.
	/// </summary>
	public int pointsToNextTier {
		get {
			ProtoLeaderboardRewardTier nTier = nextRewardTier;
			if (worldLeaderboard != null && nTier != null) {
				int nRank = GetRankThresholdByRewardTier(nTier, false);
				if (nRank >= 0 && nRank < worldLeaderboard.Count) {
					int nScore = (int) worldLeaderboard[nRank].Score;
					int difference = nScore - score + 1;
					return difference;
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Zero when already first, -1 for an empty board; otherwise one more than the gap to the top
	/// score.
	/// </summary>
	public int pointsToFirst {
		get {
			if (worldLeaderboard != null && worldLeaderboard.Count > 0) {
				return rank == 0 ? 0 : (int) worldLeaderboard[0].Score + 1 - score;
			}
			return -1; 
		}
	}

	/// <summary>
	/// Example: the user at rank 15 with the next tier's worst rank at 9 needs to climb 6 places;
	/// -1 when there is no next tier.
	/// </summary>
	public int rankDifferenceToNextTier {
		get {
			ProtoLeaderboardRewardTier nTier = nextRewardTier;
			if (nTier != null) {
				int nRank = GetRankThresholdByRewardTier(nTier, false);
				if (nRank <= rank) {
					return rank - nRank;
				}
			}
			return -1; 
		}
	}

	/// <summary>
	/// Every reward tier except the last entry of the proto's array, which after sortedRewardTiers
	/// is read is the one with the highest percentile.
	/// </summary>
	public ProtoLeaderboardRewardTier[] rewards {
		get {
			ProtoLeaderboardRewardTier[] result = protoData.rewardTiers.Take(protoData.rewardTiers.Count() - 1).ToArray();
			return result;
		}
	}

	/// <summary>
	/// A positive value set from outside overrides the proto's end time; setting 0 or less restores
	/// the proto value.
	/// </summary>
	public long endTime {
		get {
			if (_endTime > 0) {
				return _endTime;
			}
			else if (protoData != null) {
				return protoData.endTime.EvaluateOrDefault(0L);
			}
			else {
				return 0;
			}
		}
		set {
			_endTime = value;
		}
	}

	public long startTime {
		get {
			if (protoData != null) {
				return protoData.startTime.EvaluateOrDefault(0L);
			}
			else {
				return 0;
			}
		}
	}

	public void Awake() {
		
	}

	/// <summary>
	/// Must be called to remove the static subscriptions; only accessors that were actually created
	/// are disposed.
	/// </summary>
	public void Dispose() {
		BehaviorAnalyzer.CheatStatusUpdated -= UpdateCheaterTier;

		if (_oldLeaderboardObject != null) {
			_oldLeaderboardObject.Dispose();
		}

		if (_leaderboardObject != null) {
			_leaderboardObject.Dispose();
			SimpleLeaderboardAccessor.OnScoresUpdated -= OnLeaderboardUpdated;
		}
	}

	/// <summary>
	/// Old-cache polling only; the new path is driven by OnLeaderboardUpdated, and polling stops
	/// once the reward is claimed.
	/// </summary>
	public void Update() {
		if (!useOldCache()) {
			return;
		}

		if (DateTime.Now > nextUpdateTime && !isRewarded) {
			// Scheduled from the previous due time, not from now; the first interval is one second
			// until an active-state sync has happened.
			nextUpdateTime = nextUpdateTime.AddSeconds(_performedFirstSync ? _updateDelaySec : FIRST_SYNC_UPDATE_DELAY_SEC);

			// The score is pushed only when the server reports the stage active, and only then is
			// the first sync counted.
			GetLeaderboardState((bool isActive) => { 
				if(isActive) {
					SyncScore(false, null);
					_performedFirstSync = true;
				}
			});
			GetPlayerData();
			GetWorldLeaderboard();
			GetFriendLeaderboard();

			ProcessPassedPlayers();
		}
	}

	/// <summary>
	/// On the old path this makes the next Update poll at once; on the new path it expires the
	/// accessor cache so fresh data is loaded.
	/// </summary>
	public void UpdateNow() {
		if (useOldCache()) {
			nextUpdateTime = DateTime.Now;
		}
		else {
			leaderboardObject.ExpireCachedData();
		}
	} 
	
	/// <summary>
	/// Returns the rolled rewards, or null when already rewarded, with no tier, no loot table or
	/// missing managers.
	/// </summary>
	public List<BaseReward> SpawnReward(Vector3 position, string description = "") {
		if (!isRewarded) {
			ProtoLeaderboardRewardTier tier = currentRewardTier;
			if (tier != null && LootTableManager.Instance != null && InventoryHelper.GrantedMarketItems != null) {

				ProtoLootTable loot = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(tier.lootTableId);
				if (loot != null) {
					// Set before granting, so a second call returns null even if some grants fail.
					isRewarded = true;
					
					List<BaseReward> rewards = LootTableManager.Instance.RollRewards(loot.id);
					
					string grantFailureMessage = string.Empty;
					// Rewards that support doobers are granted with the world position; others use
					// Grant, and a failed grant is skipped.
					foreach (BaseReward reward in rewards) {
						if (reward is IGrantableReward) {
							if (reward is IDooberableReward) {
								(reward as IDooberableReward).GrantWithDoobers(position);
							}
							else {
								if (!(reward as IGrantableReward).Grant()) {
									// couldn't grant whatever this is, probably an aud item
									continue;
								}
							}
						}
					}

					if (!string.IsNullOrEmpty(grantFailureMessage)) {
						Market.OpenDialog(grantFailureMessage);
					}

					TrackRewardStats(rewards);
					SVGameManager.RequestSaveUserBlob();
					return rewards;
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Previews the current tier's loot without rolling it or setting isRewarded.
	/// </summary>
	public Dictionary<string, int> PeekRewards() {
		if (!isRewarded) {
			ProtoLeaderboardRewardTier tier = currentRewardTier;
			if (tier != null && LootTableManager.Instance != null && InventoryHelper.GrantedMarketItems != null) {
				ProtoLootTable loot = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(tier.lootTableId);
				if (loot != null) {
					LootArgs args = new LootArgs(loot.id);
					var doobers = LootTableManager.Instance.PeekDoobers(args);
					return doobers;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Reports the claim three ways: a milestone, a push message to all social friends when any
	/// exist, and a counter.
	/// </summary>
	void TrackRewardStats(List<BaseReward> rewards) {

		long timestamp = SVTime.CurrentUnix();

		List<long> friendZId = new List<long>(0);

		if (SocialManager.Instance.SocialFriends != null && SocialManager.Instance.SocialFriends.Values != null) {
			Dictionary<string, Friend> friends = SocialManager.Instance.SocialFriends;
			foreach (KeyValuePair<string, Friend> entry in friends) {
				friendZId.Add(Convert.ToInt64(entry.Value.ZID));
			}
		}

		// Example: two rewards build "gem(5);coin(100);", using each item id and quantity.
		var builder = new System.Text.StringBuilder();
		foreach (BaseReward reward in rewards) {
			builder.Append(reward.ItemId);
			builder.Append("(");
			builder.Append(reward.Quantity);
			builder.Append(");");
		}
		StatManager.Instance.TrackMilestone(id + "_reward_redeemed", builder.ToString());

		if (friendZId != null && friendZId.Count > 0) {
			StatManager.Instance.TrackMessage(friendZId, /*Type*/                       "push_notif",
			                                  /*Action*/                     "sent",
			                                  /*SubAction2*/               "friend_won_event_reward",
			                                  /*SubAction3*/               builder.ToString(),
			                                  /*CampaignIdOriginating*/     string.Empty,
			                                  /*CreativeIdOriginating*/      timestamp.ToStringInvariant());
		}
		StatManager.Instance.TrackCount("game_stats", "num_event_reward", "num_stage", builder.ToString(), 1);
	}

	/// <summary>
	/// Sorts using the element type's default ordering, then rewrites each Rank to its zero-based
	/// index.
	/// </summary>
	public void SortBoard() {
		if (worldLeaderboard != null) {
			worldLeaderboard.Sort();
			//Update the proper rank field
			for (int i = 0; i < worldLeaderboard.Count; i++) {
				worldLeaderboard[i].Rank = i;
			}

		}
	}

	/// <summary>
	/// Records a player the user overtook: their rank before being passed and the detection time
	/// used for expiry.
	/// </summary>
	class PassedPlayerInfo {
		public int oldRank = -1;
		public long timestamp;
		public bool processed = false;

		public PassedPlayerInfo(int rank) {
			this.oldRank = rank;
			timestamp = SVTime.CurrentUnix();
			processed = false;
		}
	}

	/// <summary>
	/// Keyed by the overtaken player's id; an entry stays after processing until it expires, so the
	/// same player is not detected again.
	/// </summary>
	SODictionary<PassedPlayerInfo> _passedPlayers = new SODictionary<PassedPlayerInfo>();

	/// <summary>
	/// Needs both rankings and the user present in both; does nothing unless the user moved to a
	/// better, lower-numbered rank.
	/// </summary>
	void DetectPassedPlayers(List<string> oldRanking, List<string> newRanking)
	{
		if (oldRanking == null || newRanking == null) {
			return;
		}

		string playerId = GetPlayerId();
		int oldRank = oldRanking.FindIndex((id) => { return id == playerId; });
		int newRank = newRanking.FindIndex((id) => { return id == playerId; });

		// Example: the user going from rank 5 to rank 2 checks old ranks 0 to 4.
		if (oldRank < 0 || newRank < 0 || oldRank <= newRank) {
			// This player didn't pass anyone
			return;
		}

		int maxRank = (int)SVProtoDatabase.GetSetting("Leaderboard_Passed_MaxRank");
		int minScore = (int)SVProtoDatabase.GetSetting("Leaderboard_Passed_MinScore");

		// Candidates need at least the configured minimum score and an old rank below the
		// configured maximum.
		for (int i = 0; i < oldRank; i++) {
			string otherPlayerID = oldRanking[i];
			if (_passedPlayers.ContainsKey(otherPlayerID)) {     // already detected
				continue;
			}

			LeaderboardPlayerData playerData = worldLeaderboard.Where((x) => { return x.PlayerId == otherPlayerID; }).FirstOrDefault();
			long score = playerData != null ? playerData.Score : 0;

			if ((score >= minScore) && (i < maxRank))	// only check for potential candidates - players with minimum score and ranking not too low
			{
				int currentOtherPlayerRank = newRanking.FindIndex((id) => { return id == otherPlayerID; });
				// A candidate counts only if they now sit below both their old rank and the user,
				// so a player who was passed and then climbed back is skipped.
				if ((currentOtherPlayerRank > i) && (currentOtherPlayerRank > newRank))      // find out who has fallen behind
				{
					_passedPlayers.Add(otherPlayerID, new PassedPlayerInfo(i));
				}
			}
		}
	}

	/// <summary>
	/// Sends at most one notification per detected player, and only if they are still below both
	/// their old rank and the user's rank.
	/// </summary>
	void ProcessPassedPlayers() {

		long myRank = GetRank();
		if (myRank < 0) {
			return;
		}

		long now = SVTime.CurrentUnix();
		List<string> removeList = new List<string>();

		foreach(KeyValuePair<string, object> pair in _passedPlayers) {
			string otherPlayerID = pair.Key;

			PassedPlayerInfo playerInfo = pair.Value as PassedPlayerInfo;
			if (playerInfo == null || now > playerInfo.timestamp + 7200) { // delete expired items (detection time passed 2 hours ago)
				removeList.Add(pair.Key);
				continue;
			}

			// Processed entries are kept until they expire so DetectPassedPlayers keeps skipping
			// them.
			if (!playerInfo.processed) {
				int oldRank = playerInfo.oldRank;

				int currentRank = worldLeaderboard.FindIndex((x) => { return x.PlayerId == otherPlayerID; });
				if ((currentRank > oldRank) && (currentRank > myRank))
				{
					PushNotificationManager.Instance.LeaderboardManager_LeaderboardEventPassed(otherPlayerID);
				}

				//Setting to "processed" but not yet removing from dictionary
				playerInfo.processed = true;
			}
		}

		foreach (string otherPlayerID in removeList) {
			_passedPlayers.Remove(otherPlayerID);
		}
	}

	#region IUserBlobCallbacks members
	/// <summary>
	/// Requires protoData; rank and cardinality are saved as computed, so they become the final
	/// values when final sync data exists.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave() {
		return new BlobSaveDictionary() {
			{"protoId", 			protoData.id},
			{"groupId",				groupId},
			{"tier", 				tier},
			{"score",				score},
			{"rank", 				rank},
			{"cardinality",			cardinality},
			{"rewarded",			isRewarded},
			{"finalScoreSynced",	finalScoreSynced},
			{"finalRank", finalRank},
			{"finalCardinality", finalCardinality}
		};
	}
	
	/// <summary>
	/// Reads back only these keys; the saved score, rank and cardinality are not restored here.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues) {
		string protoId 	= membersAndValues.GetOrDefault<string, object, string>("protoId", string.Empty);
		groupId 	= membersAndValues.GetOrDefault<string, object, string>("groupId", string.Empty);
		tier 	= membersAndValues.GetOrDefault<string, object, string>("tier", string.Empty);
		isRewarded 	= membersAndValues.GetOrDefault<string, object, bool>("rewarded", false);
		finalScoreSynced = membersAndValues.GetOrDefault<string, object, bool>("finalScoreSynced", false);
		// A missing final rank or cardinality defaults to -1, so rank and cardinality use live
		// values.
		finalRank = membersAndValues.GetOrDefault ("finalRank", -1);
		finalCardinality = membersAndValues.GetOrDefault ("finalCardinality", -1);
		
		// Leaves protoData null when the saved id is unknown; the cheater check that follows may
		// replace the restored tier.
		protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoLeaderboard>(protoId);

		UpdateCheaterTier();
	}
	#endregion
	
	/// <summary>
	/// Builds the per-player extra data string, such as {"name":"P","Level":12,...}; the doubled
	/// braces in the format produce literal braces.
	/// </summary>
	private string GetExtraDataPredicate() 
	{
		//If the minimum conditions weren't met, return nothing
		if (SocialManager.Instance == null || SVLevelManager.Instance == null || BoostManager.Instance == null)
		{
			return null;
		}
		return string.Format(EXTRA_DATA_FORMAT, SocialManager.Instance.AnonymousPlayerName, SVLevelManager.Instance.Level, Legacy.Wellezo.Zdk.WellezoMiSocial.PictureURL, AllianceManager.InAlliance ? AllianceManager.CurrentAlliance.Id : string.Empty, BoostManager.Instance.ActiveBoost == null ? string.Empty : BoostManager.Instance.ActiveBoost.id);
	}
}
