using Legacy.Wellezo.Zdk;
using LeaderboardsV2Model = Legacy.Wellezo.Zdk.LeaderboardsV2Model;
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using System.Linq;

public class LeaderboardAccessor : SimpleLeaderboardAccessor
{
	const string kLogGroup = "LeaderboardAccessor";
	
	public string Tier;
	public Func<string> extraDataPredicate;
	/// <summary>
	/// Prevents a second upload from starting while one is in flight; a score changed meanwhile is
	/// uploaded on the next sync.
	/// </summary>
	protected bool _syncScoreBusy = false;
	
	// This variable is NOT used as a bool but as a count.
	protected int numFailures;
	protected const int MAX_FAILURES_TO_RETRY = 6; // Stop retrying after 6 failures in a row
	
	// Used to track whether set scores succeeded, so get and set scores together make up an "update" success.
	// Without this, the handlers for get and set scores can conflict when it comes to marking "last update" unsuccessful,
	// as well as primary data from the leaderboard sometimes showing our score as a line before or after the update completes.
	public bool lastSetScoreSucceeded = false;
	
	// Local Player Score for client authoritative tiers, otherwise this is only used for informational display.
	public long localScore = -1;
	
	// Last score that was uploaded, to reduce potential for score misrepresentations.
	public long lastUploadedScore = -1;

	// Straight up replacing this so there's no chance of calling the deprecated Initialize()
	public void Initialize(string leaderboardName, string inTier, Func<string> inExtraDataPredicate, int updateInterval = 300, bool loadOnStart = true)
	{
		Initialize(SVGameManager.PlayerIDString, null, null, updateInterval, 0, 0, 250, null, true, true);
		shouldSplunkWhenNoScores = true;
		LeaderboardName = leaderboardName;
		Tier = inTier;
		extraDataPredicate = inExtraDataPredicate;
		
        getScoresIncludesCardinality = true;
		getScoresIncludesDetails = true;
		getScoresIncludesExtra = true;
		
		ExpireCachedData();
	}

	public override void ExpireCachedData()
	{
		base.ExpireCachedData();
		
		Scheduler scheduler = SchedulerManager.Instance.Scheduler();
		if (scheduler != null)
		{
			scheduler.OneTimeCallbackRelative(0, delegate() {
				PeriodicUpdate();
			});
		}
	}
	
	protected override int MarkErrorAndGetUpdateInterval()
	{
		// adding client side retry logic for set/get score failures
		// here we retry on the client side until we reach the max set number of retries,
		// then fallback to server retry logic.
		// Doing client side retry helps get around any server problem.
		// We dont keep waiting indefinately with checks becoz waiting can be different for
		// get and set scores calls and we might end up with a wrong complete wait time.
		
		// Back off retries are not allowed becoz dance party makes a synchronous call, hence they need a constant fast value to show output in time.
		
		numFailures++;
		// The first MAX_FAILURES_TO_RETRY consecutive failures retry at once (interval 0); after
		// that the base interval applies until a successful parse resets the count.
		if (numFailures <= MAX_FAILURES_TO_RETRY)
		{
			// retrying client side
			return 0;
		}
		else
		{
			// server retry logic 
			return base.MarkErrorAndGetUpdateInterval();
		}
	}
		
	protected override void ParseLeaderboard(List<LeaderboardsV2Model.LeaderboardPlayerData> data)
	{
		base.ParseLeaderboard(data);
		// Re-applies the local score after parsing so the player's own entry reflects it, without
		// uploading.
		SetScore(localScore, false);
		
		// Reset the failure count if we've successfully parsed one GetScores response
		numFailures = 0;
	}
	
	protected override void RefreshScores()
	{
		base.RefreshScores();
		SetScore(localScore, true);
	}
	 	
	public override void MarkStartingRefresh()
	{
		base.MarkStartingRefresh();
		
		lastSetScoreSucceeded = false;
	}
	
	public override bool LastRefreshSucceeded()
	{
		// Overridden to make sure that set and get scores both succeed to constitute a successful refresh
		return (base.LastRefreshSucceeded() && lastSetScoreSucceeded);
	}
	
	public void SetScore(long newScore, bool syncNow = false)
	{
		// Only increases are reported as expected points. The gain is cast to int, so a gap beyond
		// int range would wrap.
		if (TargetPlayerScore < newScore)
		{
			long pointsGained = newScore - TargetPlayerScore;
			AddExpectedPoints((int)pointsGained);
		}
		
		localScore = newScore;
		if (syncNow)
		{
			SyncScore();
		}
	}

	private void SyncScore() 
	{
		// An unchanged score counts as a successful set without a network call.
		if (localScore == lastUploadedScore)
		{
			lastSetScoreSucceeded = true;
			return;
		}
		
		if (_syncScoreBusy)
		{
			return;
		}
		
		string playerId = SVGameManager.PlayerID.ToStringInvariant();
		string extraData = extraDataPredicate != null ? extraDataPredicate() : null;
		
		// Captured so a success records the score actually sent, even if localScore changes before
		// the callback.
		long currentScore = localScore;
		
		_syncScoreBusy = true;
		Legacy.Wellezo.Zdk.LeaderboardsV2.SetScore(playerId, LeaderboardName, currentScore, Tier, extraData, delegate(Legacy.Wellezo.Zdk.LeaderboardsV2.CallbackArgs<LeaderboardsV2Model.GenericDataModel> cba) 
		{
			_syncScoreBusy = false;
			if (cba.Result != Legacy.Wellezo.Zdk.LeaderboardsV2.Result.Success)
			{
				string errMsg = string.Empty;
				if (cba.ResponseContainer != null)
				{
					errMsg = cba.ResponseContainer.ErrorData.ToString();
				}
				SVDebugLog.SplunkLogError(string.Format("LeaderboardAccessor SetScore failed, errMsg='{0}' will retry", errMsg));
			}
			else // Success
			{
				lastUploadedScore = currentScore;
				lastSetScoreSucceeded = true;
			}
		});		
	}	
}
