// Stands in for the maker's leaderboard service: scores posted per board are kept in memory and
// ranked (highest first, an earlier post first on a tie); reads answer the board's entries as the
// service's JSON (id, name, rank, score, tier, extra). Only the current period is held: an earlier
// period (offset other than 0) has no entries.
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
		static long posts;

		static List<Entry> Ranked(string board, string tier, int periodOffset)
		{
			Dictionary<string, Entry> entries;
			if (periodOffset != 0 || board == null || !boards.TryGetValue(board, out entries))
			{
				return new List<Entry>();
			}
			return entries.Values
				.Where(e => string.IsNullOrEmpty(tier) || tier == "all" || e.Tier == tier)
				.OrderByDescending(e => e.Score).ThenBy(e => e.Order).ToList();
		}

		static Dictionary<string, object> Json(string board, Entry e, int rank)
		{
			return new Dictionary<string, object>
			{
				{ "id", e.PlayerId }, { "name", board }, { "rank", (long)rank }, { "score", e.Score },
				{ "period_offset", 0L }, { "tier", e.Tier }, { "extra", e.Extra }
			};
		}

		static List<object> Slice(string board, List<Entry> ranked, int start, int count)
		{
			start = Math.Max(0, start);
			return ranked.Skip(start).Take(Math.Max(0, count)).Select((e, i) => (object)Json(board, e, start + i + 1)).ToList();
		}

		public static void SetScore(string playerId, string board, long score, string tier, string extra)
		{
			Dictionary<string, Entry> entries;
			if (!boards.TryGetValue(board, out entries))
			{
				entries = new Dictionary<string, Entry>();
				boards[board] = entries;
			}
			entries[playerId] = new Entry { PlayerId = playerId, Score = score, Tier = tier, Extra = extra, Order = posts++ };
		}

		public static void DeleteScore(string playerId, string board)
		{
			Dictionary<string, Entry> entries;
			if (boards.TryGetValue(board, out entries))
			{
				entries.Remove(playerId);
			}
		}

		// The top count entries of the board (of tier, "all" for every tier): {board: [entries]}.
		public static Dictionary<string, object> Top(string board, string tier, int count, int periodOffset)
		{
			return new Dictionary<string, object> { { board, Slice(board, Ranked(board, tier, periodOffset), 0, count) } };
		}

		// The entries around the player's rank, from before (after where none given) ranks above it,
		// count of them: {board: {playerId: [entries]}}; empty where the player has no score.
		public static Dictionary<string, object> AroundPlayer(string playerId, string board, int? before, int after, int count, string tier, int periodOffset)
		{
			List<Entry> ranked = Ranked(board, tier, periodOffset);
			int index = ranked.FindIndex(e => e.PlayerId == playerId);
			List<object> around = index < 0 ? new List<object>() : Slice(board, ranked, index - (before ?? after), count);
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
					found.Add(Json(board, ranked[i], i + 1));
				}
			}
			return new Dictionary<string, object> { { board, found } };
		}
	}
}
