// Stands in for the maker's leaderboard service: scores posted per board are kept in memory for the
// board's period in which they were posted, and ranked (highest first, an earlier post first on a
// tie); reads answer the entries of the period asked for (periodOffset periods before the current
// one) as the service's JSON (id, name, rank, score, tier, extra), the top entries with the period's
// number. A board's periods are those that its leaderboard in the game's content sets (its start and
// period length, which the host hands over with Schedule); a board with none has a single period.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wellezo.Zdk.Services.Common
{
	public static class Leaderboards
	{
		sealed class Entry
		{
			public string PlayerId;
			public long Score;
			public string Tier;
			public string Extra;
			public long Order;
		}

		static readonly Dictionary<string, Dictionary<string, Entry>> boards = new Dictionary<string, Dictionary<string, Entry>>();
		static readonly Dictionary<string, long[]> periods = new Dictionary<string, long[]>();
		static long posts;

		// The board's periods start at startTimestamp, one every periodSeconds.
		public static void Schedule(string board, long startTimestamp, long periodSeconds)
		{
			periods[board] = new[] { startTimestamp, Math.Max(1, periodSeconds) };
		}

		// The number of the board's period periodOffset periods before the current one.
		static long Period(string board, int periodOffset)
		{
			long[] period;
			long current = board != null && periods.TryGetValue(board, out period)
				? (long)Math.Floor((double)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - period[0]) / period[1]) : 0;
			return current - periodOffset;
		}

		// Where the entries of the board's period periodOffset periods back are kept.
		static string Key(string board, int periodOffset)
		{
			return board + "#" + Period(board, periodOffset);
		}

		static List<Entry> Ranked(string board, string tier, int periodOffset)
		{
			Dictionary<string, Entry> entries;
			if (board == null || !boards.TryGetValue(Key(board, periodOffset), out entries))
			{
				return new List<Entry>();
			}
			return entries.Values
				.Where(e => string.IsNullOrEmpty(tier) || tier == "all" || e.Tier == tier)
				.OrderByDescending(e => e.Score).ThenBy(e => e.Order).ToList();
		}

		static Dictionary<string, object> Json(string board, Entry e, int rank, int periodOffset)
		{
			return new Dictionary<string, object>
			{
				{ "id", e.PlayerId }, { "name", board }, { "rank", (long)rank }, { "score", e.Score },
				{ "period_offset", (long)periodOffset }, { "tier", e.Tier }, { "extra", e.Extra }
			};
		}

		static List<object> Slice(string board, List<Entry> ranked, int start, int count, int periodOffset)
		{
			start = Math.Max(0, start);
			return ranked.Skip(start).Take(Math.Max(0, count)).Select((e, i) => (object)Json(board, e, start + i + 1, periodOffset)).ToList();
		}

		public static void SetScore(string playerId, string board, long score, string tier, string extra)
		{
			Dictionary<string, Entry> entries;
			if (!boards.TryGetValue(Key(board, 0), out entries))
			{
				entries = new Dictionary<string, Entry>();
				boards[Key(board, 0)] = entries;
			}
			entries[playerId] = new Entry { PlayerId = playerId, Score = score, Tier = tier, Extra = extra, Order = posts++ };
		}

		public static void DeleteScore(string playerId, string board)
		{
			Dictionary<string, Entry> entries;
			if (boards.TryGetValue(Key(board, 0), out entries))
			{
				entries.Remove(playerId);
			}
		}

		// The top count entries of the board (of tier, "all" for every tier), with the period's number:
		// {board: [entries], metadata: {board: {period_number}}}.
		public static Dictionary<string, object> Top(string board, string tier, int count, int periodOffset)
		{
			return new Dictionary<string, object>
			{
				{ board, Slice(board, Ranked(board, tier, periodOffset), 0, count, periodOffset) },
				{ "metadata", new Dictionary<string, object> { { board, new Dictionary<string, object> { { "period_number", Period(board, periodOffset) } } } } }
			};
		}

		// The entries around the player's rank, from before (after where none given) ranks above it,
		// count of them: {board: {playerId: [entries]}}; empty where the player has no score.
		public static Dictionary<string, object> AroundPlayer(string playerId, string board, int? before, int after, int count, string tier, int periodOffset)
		{
			List<Entry> ranked = Ranked(board, tier, periodOffset);
			int index = ranked.FindIndex(e => e.PlayerId == playerId);
			List<object> around = index < 0 ? new List<object>() : Slice(board, ranked, index - (before ?? after), count, periodOffset);
			return new Dictionary<string, object> { { board, new Dictionary<string, object> { { playerId, around } } } };
		}

		// The entries of the given players: {board: [entries]}.
		public static Dictionary<string, object> OfPlayers(string[] playerIds, string board, string tier)
		{
			List<Entry> ranked = Ranked(board, tier, 0);
			HashSet<string> wanted = new HashSet<string>(playerIds ?? new string[0]);
			List<object> found = new List<object>();
			for (int i = 0; i < ranked.Count; i++)
			{
				if (wanted.Contains(ranked[i].PlayerId))
				{
					found.Add(Json(board, ranked[i], i + 1, 0));
				}
			}
			return new Dictionary<string, object> { { board, found } };
		}
	}
}
