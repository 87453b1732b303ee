// Stands in for the game server's cruise ship functions (the lambda service's cruiseships/app/{app}/
// guild/{guild}/...), served by ServiceHost; the server itself is not rebuilt. It holds the cruises
// it is given (Schedule: the host hands it the cruise records of the shipped content) and, per club,
// what the club's members did on each cruise:
// - status: the club's running, next and previous cruise, with the club's score and claimed count
//   and the asking player's completed count; a previous cruise the club took part in must first be
//   finalized (error CRUISESHIPS_NOT_FINALIZED, its id in the detail).
// - orders (PUT {amount}): lists that many new orders of the running excursion on the club's market
//   (an excursion holds OrdersPerExcursion; asking for more is refused, CRUISESHIPS_CREATE_ORDERS_TOO_MANY).
//   An order asks for one or two of the cruise's items (1-3 of each) and rewards happiness and xp by
//   how much it asks; it ends with its excursion.
// - order/{id}/claim: the asking player takes an open order; complete: the player hands in an order
//   they claimed, and its happiness goes to the club's and the player's scores on the cruise's
//   leaderboards; cancel (skip): an order in cooldown comes back without it, any other open order is
//   replaced by a new one that waits orderCooldownSeconds; trash: the player's claimed order is
//   replaced by a new one that waits trashCooldownSeconds.
// - ftuecomplete and cruise/{id}/finalize answer success.
// Replies are the lambda container: {status_code: "0", data} or {status_code, error_data}.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wellezo.Zdk.Services.Common
{
	public static class CruiseShips
	{
		public const int OrdersPerExcursion = 20;
		const long NotFinalized = 1, TooMany = 2;

		public sealed class Cruise
		{
			public string Id;
			public string ThemeId;
			public long StartTimestamp;
			public long DurationSeconds;
			public int ExcursionSeconds;
			public int ExcursionCooldownSeconds;
			public int Excursions;
			public long OrderCooldownSeconds;
			public long TrashCooldownSeconds;
			public string[] Items = new string[0];

			public long End { get { return StartTimestamp + DurationSeconds; } }
			public string Leaderboard { get { return "CruiseShip_" + Id; } }
			public string ExcursionLeaderboard { get { return "CruiseShip_Excursion_" + Id; } }
			// Every order of every excursion asking for one item.
			public int Goal { get { return Math.Max(1, Excursions) * OrdersPerExcursion * 10; } }

			public int ExcursionAt(long now)
			{
				return ExcursionSeconds <= 0 ? 0 : (int)((now - StartTimestamp) / ExcursionSeconds);
			}
		}

		// What one club did on one cruise.
		sealed class Voyage
		{
			public long Score;
			public int Claimed;
			public bool Finalized;
			public int Excursion = -1;
			public readonly Dictionary<string, int> Completed = new Dictionary<string, int>();
			public readonly Dictionary<string, long> PlayerScores = new Dictionary<string, long>();
			public readonly Dictionary<string, long> ExcursionScores = new Dictionary<string, long>();
			public readonly Dictionary<string, Dictionary<string, object>> Orders = new Dictionary<string, Dictionary<string, object>>();
			public readonly HashSet<string> Done = new HashSet<string>();
		}

		static readonly List<Cruise> cruises = new List<Cruise>();
		static readonly Dictionary<string, Voyage> voyages = new Dictionary<string, Voyage>();
		static int nextOrder = 1;

		static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

		// Adds a cruise to the server's schedule (or replaces the one with its id).
		public static void Schedule(Cruise cruise)
		{
			cruises.RemoveAll(c => c.Id == cruise.Id);
			cruises.Add(cruise);
		}

		public static ServiceHost.Reply Answer(string method, string[] path, Dictionary<string, object> payload, Func<string, string> header)
		{
			path = path.SkipWhile(segment => segment != "cruiseships").ToArray();
			if (path.Length < 6 || path[1] != "app" || path[3] != "guild")
			{
				return null;
			}
			string guild = path[4];
			string player = header("player-id");
			long now = Now;
			if (method == "GET" && path.Length == 6 && path[5] == "status")
			{
				return Status(guild, player, now);
			}
			if (method == "PUT" && path.Length == 6 && path[5] == "orders")
			{
				object amount = null;
				if (payload != null)
				{
					payload.TryGetValue("amount", out amount);
				}
				return CreateOrders(guild, Convert.ToInt32(amount ?? 0L), now);
			}
			if (method == "POST" && path.Length == 6 && path[5] == "ftuecomplete")
			{
				return Ok(new Dictionary<string, object>());
			}
			if (method == "POST" && path.Length == 8 && path[5] == "cruise" && path[7] == "finalize")
			{
				Voyage voyage;
				if (voyages.TryGetValue(guild + "/" + path[6], out voyage))
				{
					voyage.Finalized = true;
				}
				return Ok(new Dictionary<string, object> { { "cruiseId", path[6] } });
			}
			if (method == "POST" && path.Length == 8 && path[5] == "order")
			{
				return OrderAction(guild, player, path[6], path[7], now);
			}
			return null;
		}

		static ServiceHost.Reply Ok(object data)
		{
			return new ServiceHost.Reply(200, new Dictionary<string, object> { { "status_code", "0" }, { "data", data } });
		}

		static ServiceHost.Reply Refused(long code, string message, string detail = null)
		{
			Dictionary<string, object> error = new Dictionary<string, object>
			{
				{ "category", "cruiseships" }, { "code", code }, { "message", message }, { "detail", detail }
			};
			return new ServiceHost.Reply(400, new Dictionary<string, object> { { "status_code", code.ToString() }, { "error_data", error } });
		}

		static Voyage VoyageOf(string guild, Cruise cruise, bool create)
		{
			Voyage voyage;
			string key = guild + "/" + cruise.Id;
			if (!voyages.TryGetValue(key, out voyage) && create)
			{
				voyage = new Voyage();
				voyages[key] = voyage;
			}
			return voyage;
		}

		static Cruise Running(long now)
		{
			return cruises.Where(c => c.StartTimestamp <= now && now < c.End).OrderBy(c => c.StartTimestamp).FirstOrDefault();
		}

		static ServiceHost.Reply Status(string guild, string player, long now)
		{
			Cruise previous = cruises.Where(c => c.End <= now).OrderByDescending(c => c.End).FirstOrDefault();
			Voyage last = previous == null ? null : VoyageOf(guild, previous, false);
			if (last != null && !last.Finalized)
			{
				return Refused(NotFinalized, "The club's last cruise is not finalized", previous.Id);
			}
			Dictionary<string, object> data = new Dictionary<string, object>();
			Cruise running = Running(now);
			Cruise next = cruises.Where(c => c.StartTimestamp > now).OrderBy(c => c.StartTimestamp).FirstOrDefault();
			if (running != null)
			{
				data["activeCruise"] = Json(guild, player, running);
			}
			if (next != null)
			{
				data["nextCruise"] = Json(guild, player, next);
			}
			if (previous != null)
			{
				data["prevCruise"] = Json(guild, player, previous);
			}
			return Ok(data);
		}

		static Dictionary<string, object> Json(string guild, string player, Cruise cruise)
		{
			Voyage voyage = VoyageOf(guild, cruise, false);
			int completed = 0;
			if (voyage != null && player != null)
			{
				voyage.Completed.TryGetValue(player, out completed);
			}
			return new Dictionary<string, object>
			{
				{ "id", cruise.Id }, { "themeId", cruise.ThemeId }, { "allianceId", guild },
				{ "startTimestamp", cruise.StartTimestamp }, { "duration", cruise.DurationSeconds },
				{ "excursionDuration", (long)cruise.ExcursionSeconds }, { "excursionCooldownDuration", (long)cruise.ExcursionCooldownSeconds },
				{ "goal", (long)cruise.Goal }, { "seed", (long)Math.Abs(cruise.Id.GetHashCode() % 10000) },
				{ "leaderboardId", cruise.Leaderboard }, { "excursionLeaderboardId", cruise.ExcursionLeaderboard },
				{ "claimedCount", (long)(voyage == null ? 0 : voyage.Claimed) }, { "completedCount", (long)completed },
				{ "score", voyage == null ? 0L : voyage.Score }
			};
		}

		// The running excursion's orders that are still listed.
		static List<Dictionary<string, object>> OpenOrders(Voyage voyage)
		{
			return voyage.Orders.Values.Where(order => !voyage.Done.Contains((string)order["marketId"])).ToList();
		}

		static ServiceHost.Reply CreateOrders(string guild, int amount, long now)
		{
			Cruise cruise = Running(now);
			if (cruise == null)
			{
				return Refused(404, "No cruise is running");
			}
			Voyage voyage = VoyageOf(guild, cruise, true);
			NewExcursion(guild, cruise, voyage, now);
			if (amount <= 0 || OpenOrders(voyage).Count + amount > OrdersPerExcursion)
			{
				return Refused(TooMany, "The excursion holds " + OrdersPerExcursion + " orders");
			}
			List<object> ids = new List<object>();
			for (int i = 0; i < amount; i++)
			{
				ids.Add(NewOrder(guild, cruise, voyage, now, 0));
			}
			return Ok(new Dictionary<string, object> { { "orders", ids } });
		}

		// A new excursion starts with no orders and its own excursion scores.
		static void NewExcursion(string guild, Cruise cruise, Voyage voyage, long now)
		{
			int excursion = cruise.ExcursionAt(now);
			if (voyage.Excursion == excursion)
			{
				return;
			}
			voyage.Excursion = excursion;
			foreach (string id in voyage.Orders.Keys.ToList())
			{
				Market.Remove(id);
			}
			voyage.Orders.Clear();
			voyage.Done.Clear();
			foreach (string member in voyage.ExcursionScores.Keys)
			{
				Leaderboards.DeleteScore(member, cruise.ExcursionLeaderboard + "---" + guild);
			}
			voyage.ExcursionScores.Clear();
		}

		static string NewOrder(string guild, Cruise cruise, Voyage voyage, long now, long cooldown, Dictionary<string, object> tasks = null)
		{
			string id = "cruise_order_" + nextOrder++;
			Random random = new Random(cruise.Id.GetHashCode() ^ id.GetHashCode());
			if (tasks == null)
			{
				tasks = new Dictionary<string, object>();
				int kinds = Math.Min(cruise.Items.Length, 1 + random.Next(2));
				foreach (string item in cruise.Items.OrderBy(item => random.Next()).Take(kinds))
				{
					tasks[item] = (long)(1 + random.Next(3));
				}
			}
			long asked = tasks.Values.Sum(quantity => Convert.ToInt64(quantity));
			long excursionEnd = cruise.ExcursionSeconds <= 0 ? cruise.End
				: cruise.StartTimestamp + (long)(cruise.ExcursionAt(now) + 1) * cruise.ExcursionSeconds - cruise.ExcursionCooldownSeconds;
			Dictionary<string, object> entity = new Dictionary<string, object>
			{
				{ "entityType", 4L }, { "tasks", tasks },
				{ "rewards", new Dictionary<string, object> { { "happiness", asked * 10 }, { "xp", asked * 5 } } },
				{ "cruiseId", cruise.Id }, { "leaderboardId", cruise.Leaderboard }, { "hasCooldown", cooldown > 0 },
				{ "visitorId", (long)random.Next(1000) }, { "startTime", now + cooldown }, { "endTime", Math.Min(excursionEnd, cruise.End) }
			};
			Dictionary<string, object> order = new Dictionary<string, object>
			{
				{ "marketId", id }, { "ownerId", guild }, { "buyerId", null }, { "startTime", now }, { "endTime", Math.Min(excursionEnd, cruise.End) },
				{ "state", "ACTIVE" }, { "buys", 0L }, { "entity", entity }
			};
			Market.List(order);
			voyage.Orders[id] = order;
			return id;
		}

		static ServiceHost.Reply OrderAction(string guild, string player, string orderId, string action, long now)
		{
			Cruise cruise = Running(now);
			Voyage voyage = cruise == null ? null : VoyageOf(guild, cruise, false);
			Dictionary<string, object> order;
			if (voyage == null || !voyage.Orders.TryGetValue(orderId, out order) || voyage.Done.Contains(orderId))
			{
				return Refused(404, "No open order " + orderId);
			}
			Dictionary<string, object> entity = (Dictionary<string, object>)order["entity"];
			bool claimed = (string)order["state"] == "CLOSED";
			bool mine = claimed && player != null && (string)order["buyerId"] == player;
			bool cooling = (bool)entity["hasCooldown"] && Convert.ToInt64(entity["startTime"]) > now;
			switch (action)
			{
				case "claim":
					if (claimed || cooling)
					{
						return Refused(409, "The order is taken or cooling down");
					}
					order["state"] = "CLOSED";
					order["buyerId"] = player;
					order["buys"] = 1L;
					voyage.Claimed++;
					Market.List(order);
					return Ok(new Dictionary<string, object> { { "orderId", orderId } });
				case "complete":
					if (!mine)
					{
						return Refused(409, "The order is not the player's");
					}
					return Complete(guild, player, cruise, voyage, order, entity);
				case "cancel":
					if (claimed)
					{
						return Refused(409, "The order is taken");
					}
					Replace(voyage, order);
					NewOrder(guild, cruise, voyage, now, cooling ? 0 : cruise.OrderCooldownSeconds, cooling ? (Dictionary<string, object>)entity["tasks"] : null);
					return Ok(new Dictionary<string, object> { { "orderId", orderId } });
				case "trash":
					if (!mine)
					{
						return Refused(409, "The order is not the player's");
					}
					Replace(voyage, order);
					NewOrder(guild, cruise, voyage, now, cruise.TrashCooldownSeconds);
					return Ok(new Dictionary<string, object> { { "orderId", orderId } });
			}
			return null;
		}

		static void Replace(Voyage voyage, Dictionary<string, object> order)
		{
			voyage.Done.Add((string)order["marketId"]);
			Market.Remove((string)order["marketId"]);
		}

		static ServiceHost.Reply Complete(string guild, string player, Cruise cruise, Voyage voyage, Dictionary<string, object> order, Dictionary<string, object> entity)
		{
			long happiness = Convert.ToInt64(((Dictionary<string, object>)entity["rewards"])["happiness"]);
			Replace(voyage, order);
			int count;
			voyage.Completed.TryGetValue(player, out count);
			voyage.Completed[player] = ++count;
			long mine, excursion;
			voyage.PlayerScores.TryGetValue(player, out mine);
			voyage.ExcursionScores.TryGetValue(player, out excursion);
			voyage.PlayerScores[player] = mine + happiness;
			voyage.ExcursionScores[player] = excursion + happiness;
			voyage.Score += happiness;
			Leaderboards.SetScore(guild, cruise.Leaderboard + "---all", voyage.Score, null, null);
			Leaderboards.SetScore(player, cruise.Leaderboard + "---" + guild, mine + happiness, null, null);
			Leaderboards.SetScore(player, cruise.ExcursionLeaderboard + "---" + guild, excursion + happiness, null, null);
			return Ok(new Dictionary<string, object>
			{
				{ "personalCount", (long)count }, { "addedHappiness", happiness },
				{ "totalAddedHappiness", mine + happiness }, { "score", voyage.Score }
			});
		}
	}
}
