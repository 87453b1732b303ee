// Stands in for the maker's social graph service: an in-memory store of players and their links.
// A player is a short public record (playerId, name, pic, farmName, level, guildId, and snId and
// userId where the player is known on a social network); links are friend invites, friend bonds
// (an invite answered by an invite the other way) and blocks. Each call answers from what earlier
// calls sent; players are set up by the game's callers or by a test, and met through the game.
using System.Collections.Generic;
using System.Linq;

namespace Wellezo.Zdk.Services.Graph
{
	public static class GraphService
	{
		static readonly Dictionary<string, Dictionary<string, object>> players = new Dictionary<string, Dictionary<string, object>>();
		static readonly HashSet<KeyValuePair<string, string>> invites = new HashSet<KeyValuePair<string, string>>();
		static readonly HashSet<KeyValuePair<string, string>> bonds = new HashSet<KeyValuePair<string, string>>();
		static readonly HashSet<KeyValuePair<string, string>> blocks = new HashSet<KeyValuePair<string, string>>();

		static KeyValuePair<string, string> Link(string from, string to)
		{
			return new KeyValuePair<string, string>(from, to);
		}

		static bool Bonded(string a, string b)
		{
			return bonds.Contains(Link(a, b)) || bonds.Contains(Link(b, a));
		}

		// Sets (or replaces the given fields of) a player's record.
		public static void SetPlayer(string playerId, Dictionary<string, object> record)
		{
			Dictionary<string, object> kept;
			if (!players.TryGetValue(playerId, out kept))
			{
				kept = new Dictionary<string, object>();
				players[playerId] = kept;
			}
			foreach (KeyValuePair<string, object> field in record)
			{
				kept[field.Key] = field.Value;
			}
			kept["playerId"] = playerId;
		}

		// The player's record; null for a player the service does not hold.
		public static Dictionary<string, object> GetPlayer(string playerId)
		{
			Dictionary<string, object> kept;
			return playerId != null && players.TryGetValue(playerId, out kept) ? new Dictionary<string, object>(kept) : null;
		}

		public static List<string> Friends(string playerId)
		{
			return bonds.Where(b => b.Key == playerId || b.Value == playerId).Select(b => b.Key == playerId ? b.Value : b.Key).ToList();
		}

		public static List<string> IncomingInvites(string playerId)
		{
			return invites.Where(i => i.Value == playerId).Select(i => i.Key).ToList();
		}

		public static List<string> OutgoingInvites(string playerId)
		{
			return invites.Where(i => i.Key == playerId).Select(i => i.Value).ToList();
		}

		public static List<string> Blocked(string playerId)
		{
			return blocks.Where(b => b.Key == playerId).Select(b => b.Value).ToList();
		}

		// An invite to a player who invited the sender makes them friends; otherwise it waits for
		// the other player. The answer is null where it went through.
		public static GraphErrorInfo Invite(string from, string to)
		{
			if (to == null || from == to || !players.ContainsKey(to))
			{
				return new GraphErrorInfo(GraphServiceError.PlayerIdNotFound, string.Empty);
			}
			if (blocks.Contains(Link(from, to)) || blocks.Contains(Link(to, from)))
			{
				return new GraphErrorInfo(GraphServiceError.Unknown, string.Empty);
			}
			if (Bonded(from, to))
			{
				return new GraphErrorInfo(GraphServiceError.FailedPrecondition, "IsFriend");
			}
			if (invites.Contains(Link(from, to)))
			{
				return new GraphErrorInfo(GraphServiceError.FailedPrecondition, "AlreadyExists");
			}
			if (invites.Remove(Link(to, from)))
			{
				bonds.Add(Link(from, to));
			}
			else
			{
				invites.Add(Link(from, to));
			}
			return null;
		}

		// Drops the invite from one player to the other (a rejection or a cancel).
		public static bool DeleteInvite(string from, string to)
		{
			return invites.Remove(Link(from, to));
		}

		public static bool Unfriend(string playerId, string friendId)
		{
			return bonds.Remove(Link(playerId, friendId)) | bonds.Remove(Link(friendId, playerId));
		}

		// A block ends the bond and the invites between the two.
		public static bool Block(string playerId, string blockedId)
		{
			Unfriend(playerId, blockedId);
			DeleteInvite(playerId, blockedId);
			DeleteInvite(blockedId, playerId);
			return blocks.Add(Link(playerId, blockedId));
		}

		public static bool Unblock(string playerId, string blockedId)
		{
			return blocks.Remove(Link(playerId, blockedId));
		}
	}
}
