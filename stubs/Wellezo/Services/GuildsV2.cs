// Stands in for the maker's guild (club/co-op) service: an in-memory store of clubs, members,
// join requests, invites, meta, attributes and currencies, answering each call from what earlier
// calls sent. Roles as the game reads them: the creator is CREATOR, MEMBER, LEADER and OWNER (a
// leader holds LEADER and OWNER, a moderator LEADER), a joiner MEMBER and a requester REQUESTER.
// Replies are parsed-JSON payloads (dictionaries, lists, strings, longs) with the service's result
// code by name, as the typed client in Legacy.Wellezo.Zdk.GuildsV2 reads them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Wellezo.Zdk.Services.Common
{
	public static class GuildsV2
	{
		public const string Success = "SUCCESS";

		// One reply: the result code's name and the payload (null on failure).
		public sealed class Reply
		{
			public string Code;
			public object Data;

			public Reply(string code, object data)
			{
				Code = code;
				Data = data;
			}
		}

		sealed class Member
		{
			public string PlayerId;
			public long JoinDate;
			public List<string> Roles = new List<string>();
			public Dictionary<string, long> Currencies = new Dictionary<string, long>();
		}

		sealed class Club
		{
			public string Id;
			public string Name;
			public string Description;
			public string InviteStatus = "OPEN";
			public int AdditionalMaxMembers;
			public long LastUpdated;
			public Dictionary<string, object> Meta = new Dictionary<string, object>();
			public Dictionary<string, object> Attributes = new Dictionary<string, object>();
			public Dictionary<string, long> Currencies = new Dictionary<string, long>();
			public List<Member> Members = new List<Member>();
			public List<Member> Requests = new List<Member>();
			public List<string> Invites = new List<string>();
		}

		// Clubs hold at most this many members plus their AdditionalMaxMembers.
		public static int MaxMembers = 30;

		static readonly Dictionary<string, Club> clubs = new Dictionary<string, Club>();
		static readonly Dictionary<string, Dictionary<string, long>> playerCurrencies = new Dictionary<string, Dictionary<string, long>>();
		static int nextId = 1;

		static long NowMs()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		static Reply Fail(string code)
		{
			return new Reply(code, null);
		}

		static Club ClubOf(string playerId)
		{
			return clubs.Values.FirstOrDefault(c => c.Members.Any(m => m.PlayerId == playerId));
		}

		static Club Find(string guildId)
		{
			Club club;
			return guildId != null && clubs.TryGetValue(guildId, out club) ? club : null;
		}

		static bool IsLeader(Club club, string playerId)
		{
			Member m = club.Members.FirstOrDefault(x => x.PlayerId == playerId);
			return m != null && (m.Roles.Contains("OWNER") || m.Roles.Contains("LEADER"));
		}

		static Dictionary<string, object> Longs(Dictionary<string, long> values)
		{
			return values.ToDictionary(p => p.Key, p => (object)p.Value);
		}

		static Dictionary<string, object> ClubJson(Club c)
		{
			return new Dictionary<string, object>
			{
				{ "guildId", c.Id },
				{ "name", c.Name },
				{ "description", c.Description },
				{ "inviteStatus", c.InviteStatus },
				{ "memberCount", (long)c.Members.Count },
				{ "additionalMaxMembers", (long)c.AdditionalMaxMembers },
				{ "active", true },
				{ "lastUpdated", c.LastUpdated },
				{ "meta", new Dictionary<string, object>(c.Meta) },
				{ "attributes", new Dictionary<string, object>(c.Attributes) },
				{ "currencies", Longs(c.Currencies) }
			};
		}

		static Dictionary<string, object> MemberJson(Member m)
		{
			return new Dictionary<string, object>
			{
				{ "playerId", m.PlayerId },
				{ "joinDate", m.JoinDate },
				{ "roles", m.Roles.Cast<object>().ToList() }
			};
		}

		static Dictionary<string, object> MembersJson(Club c)
		{
			return new Dictionary<string, object>
			{
				{ "guildId", c.Id },
				{ "memberCount", (long)c.Members.Count },
				{ "members", c.Members.Select(m => (object)MemberJson(m)).ToList() }
			};
		}

		static Dictionary<string, object> FullJson(Club c)
		{
			return new Dictionary<string, object> { { "guild", ClubJson(c) }, { "members", MembersJson(c) } };
		}

		static Dictionary<string, long> CurrenciesOf(string playerId)
		{
			Dictionary<string, long> values;
			if (!playerCurrencies.TryGetValue(playerId, out values))
			{
				values = new Dictionary<string, long>();
				playerCurrencies[playerId] = values;
			}
			return values;
		}

		static Dictionary<string, object> PlayerJson(string playerId)
		{
			List<object> guilds = new List<object>();
			Club club = ClubOf(playerId);
			if (club != null)
			{
				Member m = club.Members.First(x => x.PlayerId == playerId);
				guilds.Add(new Dictionary<string, object>
				{
					{ "guildId", club.Id },
					{ "roles", m.Roles.Cast<object>().ToList() },
					{ "currencies", Longs(m.Currencies) },
					{ "lastActivity", club.LastUpdated }
				});
			}
			return new Dictionary<string, object>
			{
				{ "playerId", playerId },
				{ "guilds", guilds },
				{ "currencies", Longs(CurrenciesOf(playerId)) }
			};
		}

		// A club's currency is the sum of its members' amounts of that currency.
		static void Total(Club club, IEnumerable<string> keys)
		{
			foreach (string key in keys.ToList())
			{
				long sum = 0;
				foreach (Member m in club.Members)
				{
					long v;
					if (m.Currencies.TryGetValue(key, out v))
					{
						sum += v;
					}
				}
				club.Currencies[key] = sum;
			}
		}

		static void Join(Club club, string playerId)
		{
			club.Requests.RemoveAll(r => r.PlayerId == playerId);
			club.Invites.Remove(playerId);
			foreach (Club other in clubs.Values)
			{
				other.Requests.RemoveAll(r => r.PlayerId == playerId);
			}
			club.Members.Add(new Member { PlayerId = playerId, JoinDate = NowMs(), Roles = { "MEMBER" } });
			club.LastUpdated = NowMs();
		}

		static object Convert(object value)
		{
			if (value is int || value is short || value is byte || value is uint)
			{
				return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
			}
			if (value is float)
			{
				return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			return value;
		}

		public static Reply Create(string playerId, Dictionary<string, object> parameters)
		{
			if (ClubOf(playerId) != null)
			{
				return Fail("PLAYER_ALREADY_IN_GUILD");
			}
			Club club = new Club { Id = (100000 + nextId++).ToString(CultureInfo.InvariantCulture), LastUpdated = NowMs() };
			club.Name = parameters.GetOrDefault("name", (string)null);
			club.Description = parameters.GetOrDefault("description", (string)null);
			club.InviteStatus = parameters.GetOrDefault("inviteStatus", "OPEN").ToUpperInvariant();
			club.AdditionalMaxMembers = parameters.GetOrDefault("additionalMaxMembers", 0);
			Dictionary<string, object> meta = parameters.GetDictionary("meta");
			if (meta != null)
			{
				foreach (KeyValuePair<string, object> pair in meta)
				{
					club.Meta[pair.Key] = Convert(pair.Value);
				}
			}
			clubs[club.Id] = club;
			Join(club, playerId);
			club.Members[0].Roles.AddRange(new[] { "CREATOR", "LEADER", "OWNER" });
			return new Reply(Success, new Dictionary<string, object> { { "guildId", club.Id } });
		}

		public static Reply GetPlayer(string playerId)
		{
			return new Reply(Success, PlayerJson(playerId));
		}

		public static Reply StartSession(string playerId)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			Club club = ClubOf(playerId);
			if (club != null)
			{
				club.LastUpdated = NowMs();
				data["fullGuild"] = FullJson(club);
			}
			return new Reply(Success, data);
		}

		// The ids of the clubs that the player asked to join and that have not answered yet.
		public static Reply GetRequests(string playerId)
		{
			return new Reply(Success, clubs.Values.Where(c => c.Requests.Any(r => r.PlayerId == playerId)).Select(c => (object)c.Id).ToList());
		}

		public static Reply GetFull(string guildId)
		{
			Club club = Find(guildId);
			return club == null ? Fail("GUILD_NOT_FOUND") : new Reply(Success, FullJson(club));
		}

		public static Reply GetMembers(string guildId)
		{
			Club club = Find(guildId);
			return club == null ? Fail("GUILD_NOT_FOUND") : new Reply(Success, MembersJson(club));
		}

		public static Reply GetPending(string guildId, int offset, int limit)
		{
			Club club = Find(guildId);
			if (club == null)
			{
				return Fail("GUILD_NOT_FOUND");
			}
			return new Reply(Success, new Dictionary<string, object>
			{
				{ "guildId", club.Id },
				{ "userCount", (long)club.Requests.Count },
				{ "users", club.Requests.Skip(Math.Max(0, offset)).Take(Math.Max(0, limit)).Select(m => (object)MemberJson(m)).ToList() }
			});
		}

		// playerId null or the caller: the caller asks to join (joins at once where the club is open
		// or has invited them). Another player: a leader accepts that player's request, or invites them.
		public static Reply PostRequestOrInvite(string actingPlayerId, string guildId, string playerId)
		{
			Club club = Find(guildId);
			if (club == null)
			{
				return Fail("GUILD_NOT_FOUND");
			}
			bool self = playerId == null || playerId == actingPlayerId;
			string target = self ? actingPlayerId : playerId;
			Club current = ClubOf(target);
			if (current == club)
			{
				return Fail("PLAYER_ALREADY_IN_GUILD");
			}
			if (current != null)
			{
				return Fail("PLAYER_IN_ANOTHER_GUILD");
			}
			bool full = club.Members.Count >= MaxMembers + club.AdditionalMaxMembers;
			if (self)
			{
				bool invited = club.Invites.Contains(target);
				if (invited || club.InviteStatus == "OPEN")
				{
					if (full)
					{
						return Fail("GUILD_IS_FULL");
					}
					Join(club, target);
					return new Reply(invited ? "REQUEST_JOIN_INVITE_ACCEPTED" : "REQUEST_JOIN_OPEN_GUILD_SUCCEEDED", MembersJson(club));
				}
				if (!club.Requests.Any(r => r.PlayerId == target))
				{
					club.Requests.Add(new Member { PlayerId = target, JoinDate = NowMs(), Roles = { "REQUESTER" } });
				}
				return new Reply("REQUEST_JOIN_CLOSED_GUILD_SUCCEEDED", MembersJson(club));
			}
			if (!IsLeader(club, actingPlayerId))
			{
				return Fail("PERMISSION_DENIED");
			}
			if (club.Requests.Any(r => r.PlayerId == target))
			{
				if (full)
				{
					return Fail("GUILD_IS_FULL");
				}
				Join(club, target);
				return new Reply(Success, MembersJson(club));
			}
			if (club.Invites.Contains(target))
			{
				return Fail("PLAYER_ALREADY_INVITED");
			}
			club.Invites.Add(target);
			return new Reply(Success, MembersJson(club));
		}

		public static Reply DeleteRequestOrInvite(string guildId, string playerId)
		{
			Club club = Find(guildId);
			if (club == null)
			{
				return Fail("GUILD_NOT_FOUND");
			}
			club.Requests.RemoveAll(r => r.PlayerId == playerId);
			club.Invites.Remove(playerId);
			return new Reply(Success, new Dictionary<string, object> { { "guildId", guildId }, { "playerId", playerId } });
		}

		// A club whose last member leaves is gone.
		public static Reply RemoveMember(string actingPlayerId, string guildId, string playerId)
		{
			Club club = Find(guildId);
			string target = playerId ?? actingPlayerId;
			if (club == null || !club.Members.Any(m => m.PlayerId == target))
			{
				return Fail("PLAYER_NOT_IN_GUILD");
			}
			if (target != actingPlayerId && !IsLeader(club, actingPlayerId))
			{
				return Fail("PERMISSION_DENIED");
			}
			club.Members.RemoveAll(m => m.PlayerId == target);
			Total(club, club.Currencies.Keys);
			club.LastUpdated = NowMs();
			if (club.Members.Count == 0)
			{
				clubs.Remove(club.Id);
			}
			return new Reply(Success, MembersJson(club));
		}

		public static Reply SetRole(string guildId, string playerId, string role, bool add)
		{
			Club club = Find(guildId);
			Member m = club == null ? null : club.Members.FirstOrDefault(x => x.PlayerId == playerId);
			if (m == null)
			{
				return Fail("PLAYER_NOT_IN_GUILD");
			}
			m.Roles.Remove(role);
			if (add)
			{
				m.Roles.Add(role);
			}
			return new Reply(Success, MemberJson(m));
		}

		// Name, description and invite status are the club's own fields; other keys are attributes.
		public static Reply PutAttributes(string guildId, Dictionary<string, object> attributes)
		{
			Club club = Find(guildId);
			if (club == null)
			{
				return Fail("GUILD_NOT_FOUND");
			}
			foreach (KeyValuePair<string, object> pair in attributes)
			{
				switch (pair.Key)
				{
					case "name": club.Name = pair.Value as string; break;
					case "description": club.Description = pair.Value as string; break;
					case "inviteStatus": club.InviteStatus = System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture).ToUpperInvariant(); break;
					default: club.Attributes[pair.Key] = Convert(pair.Value); break;
				}
			}
			club.LastUpdated = NowMs();
			return new Reply(Success, ClubJson(club));
		}

		public static Reply GetAttributes(string guildId, IEnumerable<string> keys)
		{
			Club club = Find(guildId);
			if (club == null)
			{
				return Fail("GUILD_NOT_FOUND");
			}
			Dictionary<string, object> json = ClubJson(club);
			Dictionary<string, object> data = new Dictionary<string, object>();
			foreach (string key in keys)
			{
				object value;
				if (json.TryGetValue(key, out value) || club.Attributes.TryGetValue(key, out value))
				{
					data[key] = value;
				}
			}
			return new Reply(Success, data);
		}

		public static Reply PutMeta(string guildId, Dictionary<string, object> meta)
		{
			Club club = Find(guildId);
			if (club == null)
			{
				return Fail("GUILD_NOT_FOUND");
			}
			foreach (KeyValuePair<string, object> pair in meta)
			{
				club.Meta[pair.Key] = Convert(pair.Value);
			}
			club.LastUpdated = NowMs();
			return new Reply(Success, ClubJson(club));
		}

		// The same as PutMeta, for a club named by a path segment of url.
		public static Reply PutMetaAt(string url, Dictionary<string, object> meta)
		{
			string guildId = (url ?? string.Empty).Split('/', '?', '&', '=').FirstOrDefault(part => clubs.ContainsKey(part));
			return PutMeta(guildId, meta);
		}

		public static Reply GetMeta(string guildId, string key)
		{
			Club club = Find(guildId);
			if (club == null)
			{
				return Fail("GUILD_NOT_FOUND");
			}
			Dictionary<string, object> data = new Dictionary<string, object>();
			object value;
			if (club.Meta.TryGetValue(key, out value))
			{
				data[key] = value;
			}
			return new Reply(Success, data);
		}

		// A meta group is a dictionary under one meta key; Put replaces the entries it sends.
		public static Reply PutMetaGroup(string guildId, string group, Dictionary<string, object> entries)
		{
			Club club = Find(guildId);
			if (club == null)
			{
				return Fail("GUILD_NOT_FOUND");
			}
			Dictionary<string, object> current = club.Meta.GetDictionary(group) ?? new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> pair in entries)
			{
				current[pair.Key] = pair.Value;
			}
			club.Meta[group] = current;
			return new Reply(Success, ClubJson(club));
		}

		public static Reply DeleteMetaGroupEntry(string guildId, string group, string key)
		{
			Club club = Find(guildId);
			if (club == null)
			{
				return Fail("GUILD_NOT_FOUND");
			}
			Dictionary<string, object> current = club.Meta.GetDictionary(group);
			if (current != null)
			{
				current.Remove(key);
			}
			return new Reply(Success, ClubJson(club));
		}

		// Sets the player's amounts; with a club id they are the player's amounts in that club, which
		// add up to the club's amounts.
		public static Reply PutPlayerCurrencies(string playerId, string guildId, Dictionary<string, object> amounts, bool add)
		{
			Dictionary<string, long> target = CurrenciesOf(playerId);
			Club club = null;
			if (guildId != null)
			{
				club = Find(guildId);
				Member m = club == null ? null : club.Members.FirstOrDefault(x => x.PlayerId == playerId);
				if (m == null)
				{
					return Fail("PLAYER_NOT_IN_GUILD");
				}
				target = m.Currencies;
			}
			foreach (KeyValuePair<string, object> pair in amounts)
			{
				long amount = System.Convert.ToInt64(pair.Value, CultureInfo.InvariantCulture);
				long current;
				target.TryGetValue(pair.Key, out current);
				target[pair.Key] = add ? current + amount : amount;
			}
			if (club != null)
			{
				Total(club, amounts.Keys);
			}
			return new Reply(Success, PlayerJson(playerId));
		}

		// Adds each amount to the club's own amount of that currency.
		public static Reply PostGuildTransactions(string guildId, Dictionary<string, long> amounts)
		{
			Club club = Find(guildId);
			if (club == null)
			{
				return Fail("GUILD_NOT_FOUND");
			}
			List<object> transactions = new List<object>();
			foreach (KeyValuePair<string, long> pair in amounts)
			{
				long current;
				club.Currencies.TryGetValue(pair.Key, out current);
				club.Currencies[pair.Key] = current + pair.Value;
				transactions.Add(new Dictionary<string, object>
				{
					{ "name", pair.Key },
					{ "amount", pair.Value },
					{ "targetGuildId", guildId },
					{ "targetScope", "GUILD" },
					{ "applied", true },
					{ "transactionDate", NowMs() },
					{ "resultingBalance", club.Currencies[pair.Key] }
				});
			}
			List<object> objects = new List<object> { new Dictionary<string, object> { { "object", transactions } } };
			return new Reply(Success, new Dictionary<string, object> { { "objects", objects } });
		}

		public static Reply GetGuildCurrency(string guildId, string key)
		{
			Club club = Find(guildId);
			if (club == null)
			{
				return Fail("GUILD_NOT_FOUND");
			}
			long amount;
			club.Currencies.TryGetValue(key, out amount);
			return new Reply(Success, new Dictionary<string, object> { { key, amount } });
		}

		static object Field(Dictionary<string, object> json, string key)
		{
			object value;
			if (json.TryGetValue(key, out value))
			{
				return value;
			}
			if (((Dictionary<string, object>)json["meta"]).TryGetValue(key, out value))
			{
				return value;
			}
			((Dictionary<string, object>)json["currencies"]).TryGetValue(key, out value);
			return value;
		}

		static int Compare(object a, object b)
		{
			if (a == null || b == null)
			{
				return (a == null ? 0 : 1) - (b == null ? 0 : 1);
			}
			if (a is string || b is string)
			{
				return string.Compare(System.Convert.ToString(a, CultureInfo.InvariantCulture), System.Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
			}
			return System.Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(System.Convert.ToDouble(b, CultureInfo.InvariantCulture));
		}

		// Clubs whose name holds name (every club where wildcard), whose fields equal the given
		// parameters (name and description: hold them), whose numbers lie within the given ranges,
		// in the given order (key, descending), from offset, at most limit.
		public static Reply Search(string name, bool wildcard, int? offset, int? limit, Dictionary<string, string> parameters,
			Dictionary<string, long[]> ranges, List<KeyValuePair<string, bool>> order)
		{
			IEnumerable<Dictionary<string, object>> found = clubs.Values.Select(ClubJson);
			if (!wildcard)
			{
				found = found.Where(j => ((string)j["name"] ?? string.Empty).IndexOf(name ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0);
			}
			if (parameters != null)
			{
				foreach (KeyValuePair<string, string> p in parameters)
				{
					KeyValuePair<string, string> param = p;
					bool contains = param.Key == "name" || param.Key == "description";
					found = found.Where(j =>
					{
						string value = System.Convert.ToString(Field(j, param.Key), CultureInfo.InvariantCulture) ?? string.Empty;
						return contains ? value.IndexOf(param.Value, StringComparison.OrdinalIgnoreCase) >= 0
							: string.Equals(value, param.Value, StringComparison.OrdinalIgnoreCase);
					});
				}
			}
			if (ranges != null)
			{
				foreach (KeyValuePair<string, long[]> r in ranges)
				{
					KeyValuePair<string, long[]> range = r;
					found = found.Where(j =>
					{
						object value = Field(j, range.Key);
						double d = value == null ? 0 : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
						return d >= range.Value[0] && d <= range.Value[1];
					});
				}
			}
			List<Dictionary<string, object>> list = found.ToList();
			if (order != null && order.Count > 0)
			{
				list.Sort((x, y) =>
				{
					foreach (KeyValuePair<string, bool> o in order)
					{
						int c = Compare(Field(x, o.Key), Field(y, o.Key));
						if (c != 0)
						{
							return o.Value ? -c : c;
						}
					}
					return 0;
				});
			}
			int from = Math.Max(0, offset ?? 0);
			int count = Math.Max(0, limit ?? list.Count);
			return new Reply(Success, new Dictionary<string, object>
			{
				{ "offset", (long)from },
				{ "limit", (long)count },
				{ "resultSet", list.Skip(from).Take(count).Cast<object>().ToList() }
			});
		}

		// Clubs of the given invite status and language (the language is preferred, not required),
		// with a member count within the bounds, leaving out the excluded ids (comma separated), the
		// club nearest the player's level first.
		public static List<object> Recommend(int level, string inviteStatus, string language, int minMembers, int maxMembers, int limit, string excludedIds)
		{
			HashSet<string> excluded = new HashSet<string>((excludedIds ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
			return clubs.Values
				.Where(c => !excluded.Contains(c.Id) && c.Members.Count >= minMembers && c.Members.Count <= maxMembers
					&& (string.IsNullOrEmpty(inviteStatus) || string.Equals(c.InviteStatus, inviteStatus, StringComparison.OrdinalIgnoreCase)))
				.OrderBy(c => string.Equals(c.Meta.GetOrDefault("language", (string)null), language, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
				.ThenBy(c => Math.Abs(c.Meta.GetOrDefault("levelRequirement", 0L) - level))
				.Take(Math.Max(0, limit))
				.Select(c => (object)FullJson(c))
				.ToList();
		}

		// The meta of each of the clubs that still exist, as {"data":{"metaList":[{"guildId","meta"}]}}.
		public static void GetBatchMeta(List<string> guildIds, Action<ServiceClientResult<string>> callback)
		{
			List<object> metaList = new List<object>();
			foreach (string id in guildIds ?? new List<string>())
			{
				Club club = Find(id);
				if (club != null)
				{
					metaList.Add(new Dictionary<string, object> { { "guildId", club.Id }, { "meta", new Dictionary<string, object>(club.Meta) } });
				}
			}
			string json = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Serialize(new Dictionary<string, object>
			{
				{ "data", new Dictionary<string, object> { { "metaList", metaList } } }
			});
			callback(new ServiceClientResult<string>(TransportError.None, null, new JsonResponse(json), null, json, true));
		}

		sealed class JsonResponse : IWebResponse
		{
			public JsonResponse(string text)
			{
				Text = text;
			}

			public int Status { get { return 200; } }
			public string Text { get; private set; }
		}
	}
}
