/*
 * Each public call first checks Enabled and, when it is false, calls back at once with false and
 * an empty value. Otherwise it asks the Leaderboards service, turns the answer into entries
 * through Parse, stores the result in its cache field and calls back before returning. Only the
 * scoreboard and the player count are reused while Fresh holds. The player's entry and the given
 * players' scores are fetched on every call and kept only for the GetCached readers.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;
using Wellezo.Zdk.Services.Common;

/// <summary>
/// Reads and writes one tier of a leaderboard on the leaderboard service for the current player,
/// keeping the last answers: the player's entry, the board around the player, the given players'
/// entries and the number of players. A cached answer is reused for the runtime setting named by
/// syncRateKey (seconds, default 60) unless forceRefresh is asked for; the runtime setting named
/// by killSwitchKey turns the calls off.
/// </summary>
public class SVLeaderboardDAO : IDisposable
{
	private const int kScoreboardSize = 50;

	private readonly Func<string> extraDataPredicate;
	private readonly string killSwitchKey;
	private readonly string syncRateKey;

	private LeaderboardPlayerData playerData;
	private List<LeaderboardPlayerData> scoreboard;
	private List<LeaderboardPlayerData> playerScores;
	private long cardinality;
	/// <summary>
	/// Unix seconds of the last fetch. Zero means never fetched, so Fresh reports it stale.
	/// </summary>
	private long scoreboardTime;
	private long cardinalityTime;
	private bool disposed;

	public string LeaderboardName { get; private set; }
	public string Tier { get; private set; }

	public SVLeaderboardDAO(string leaderboardName, string tier, Func<string> extraDataPredicate, string killSwitchKey, string syncRateKey)
	{
		LeaderboardName = leaderboardName;
		Tier = tier;
		this.extraDataPredicate = extraDataPredicate;
		this.killSwitchKey = killSwitchKey;
		this.syncRateKey = syncRateKey;
	}

	public void SetScore(int score, Action<bool, LeaderboardPlayerData> callback, bool useCache = true)
	{
		if (!Enabled)
		{
			callback(false, null);
			return;
		}
		string extra = extraDataPredicate == null ? null : extraDataPredicate();
		// The score is written first and the entry is then read back, so the callback gets the
		// entry as the service holds it after this write.
		Leaderboards.SetScore(SVGameManager.PlayerIDString, LeaderboardName, score, Tier, extra);
		GetPlayerData(callback);
	}

	public void GetPlayerData(Action<bool, LeaderboardPlayerData> callback)
	{
		if (!Enabled)
		{
			callback(false, null);
			return;
		}
		string playerId = SVGameManager.PlayerIDString;
		// Asks for one entry around the player and keeps the first parsed one. With none,
		// playerData becomes null and the callback gets false.
		List<LeaderboardPlayerData> entries = Parse(Leaderboards.AroundPlayer(playerId, LeaderboardName, 0, 0, 1, Tier, 0));
		playerData = entries.Count > 0 ? entries[0] : null;
		callback(playerData != null, playerData);
	}

	public void GetCardinality(Action<bool, long> callback, bool forceRefresh = false)
	{
		if (!Enabled)
		{
			callback(false, 0);
			return;
		}
		if (forceRefresh || !Fresh(cardinalityTime))
		{
			// The count is the number of entries parsed from a top list of up to int.MaxValue
			// entries, so entries that fail to load are not counted.
			cardinality = Parse(Leaderboards.Top(LeaderboardName, Tier, int.MaxValue, 0)).Count;
			cardinalityTime = SVTime.CurrentUnix();
		}
		callback(true, cardinality);
	}

	/// <summary>The board's state: active, with its top entries.</summary>
	public void GetLeaderboardData(Action<bool, LeaderboardData> callback)
	{
		if (!Enabled)
		{
			callback(false, null);
			return;
		}
		LeaderboardData data = new LeaderboardData();
		data.isActive = true;
		data.PlayerData = Parse(Leaderboards.Top(LeaderboardName, Tier, kScoreboardSize, 0));
		callback(true, data);
	}

	/// <summary>The entries around the player's rank.</summary>
	public void GetScoreboardData(string playerId, Action<bool, List<LeaderboardPlayerData>> callback, bool forceRefresh = false)
	{
		if (!Enabled)
		{
			callback(false, null);
			return;
		}
		// One list is cached for whatever playerId is given. It is fetched again when stale, when
		// cleared by ExpireCachedData, or when forced. The 25 entries on each side come from half
		// of kScoreboardSize.
		if (forceRefresh || scoreboard == null || !Fresh(scoreboardTime))
		{
			scoreboard = Parse(Leaderboards.AroundPlayer(playerId, LeaderboardName, kScoreboardSize / 2, kScoreboardSize / 2, kScoreboardSize, Tier, 0));
			scoreboardTime = SVTime.CurrentUnix();
		}
		callback(true, scoreboard);
	}

	public void GetScoresForPlayers(List<string> playerIds, Action<bool, List<LeaderboardPlayerData>> callback)
	{
		if (!Enabled)
		{
			callback(false, null);
			return;
		}
		playerScores = Parse(Leaderboards.OfPlayers(playerIds.ToArray(), LeaderboardName, Tier));
		callback(true, playerScores);
	}

	public LeaderboardPlayerData GetCachedPlayerData()
	{
		return playerData;
	}

	public List<LeaderboardPlayerData> GetCachedScoreboard()
	{
		return scoreboard;
	}

	public List<LeaderboardPlayerData> GetCachedPlayerScores()
	{
		return playerScores;
	}

	public long GetCachedCardinality()
	{
		return cardinality;
	}

	public void ExpireCachedData()
	{
		// Zeroing the fetch times makes Fresh false, so the next timed call goes to the service.
		playerData = null;
		scoreboard = null;
		playerScores = null;
		cardinality = 0;
		scoreboardTime = 0;
		cardinalityTime = 0;
	}

	public void Dispose()
	{
		ExpireCachedData();
		disposed = true;
	}

	private bool Enabled
	{
		// Read on every call, so a change to the kill switch setting takes effect at once; once
		// disposed, the object stays off.
		get { return !disposed && !SVZRuntime.GetOrDefault(killSwitchKey, false); }
	}

	private bool Fresh(long fetchedAt)
	{
		// Example: with the default of 60, a value fetched at 1000 is reused up to 1059 and
		// fetched again from 1060.
		return SVTime.CurrentUnix() - fetchedAt < SVZRuntime.GetOrDefault(syncRateKey, 60L);
	}

	/// <summary>Entries from an answer of the form {board: [entries]} or {board: {player: [entries]}}.</summary>
	private static List<LeaderboardPlayerData> Parse(Dictionary<string, object> answer)
	{
		List<LeaderboardPlayerData> entries = new List<LeaderboardPlayerData>();
		foreach (object board in answer.Values)
		{
			List<object> list = board as List<object>;
			if (list == null && board is Dictionary<string, object>)
			{
				foreach (object byPlayer in ((Dictionary<string, object>)board).Values)
				{
					list = byPlayer as List<object>;
				}
			}
			if (list == null)
			{
				continue;
			}
			foreach (object item in list)
			{
				LeaderboardPlayerData entry = new LeaderboardPlayerData();
				// Items that LoadJson rejects are left out, so the result can be shorter than the
				// answer, and an empty answer gives an empty list.
				if (entry.LoadJson(item))
				{
					entries.Add(entry);
				}
			}
		}
		return entries;
	}
}
