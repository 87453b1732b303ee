// Stands in for the maker's trading (auction) service, served by ServiceHost: an in-memory store of
// market offers. An offer put at auctions/app/{app}/player/{player}/market/{id} is kept as sent,
// owned by that player and at rank 0. Under that offer's path a player buys it (PUT .../buy: the
// offer closes, sold to the buyer), the owner cancels it (POST .../cancel) or collects the coins of
// a sold one (POST .../reward), and a player claims an open one (POST .../claim: it is reserved
// for the claimer; an offer put active for no one, a request for help, any other player may buy).
// A select of players' offers (auctions/app/{app}/market/select/player) answers,
// for each player asked for, the player's offers that pass the request's "range,field,low,high"
// and "term,field,value" filters; a search (market/search) answers the offers of other players
// whose fields match the query's params; a search of players (market/search/players) answers,
// for up to params.numPlayers players other than params.playerId, each one's offers that pass the
// filters. A refused call answers 409 with the reason in error_data, as the server does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Wellezo.Zdk.Services.Common
{
	public static class Trading
	{
		// The offer states of the game's TradingOffer.State.
		const long Open = 0, Active = 1, Closed = 2, Cancelled = 4, Rewarded = 5;

		static readonly Dictionary<string, Dictionary<string, object>> offers = new Dictionary<string, Dictionary<string, object>>();

		public static ServiceHost.Reply Answer(string method, string[] path, Dictionary<string, object> payload)
		{
			path = path.SkipWhile(segment => segment != "auctions").ToArray();
			if (path.Length < 5 || path[1] != "app")
			{
				return null;
			}
			if (path[3] == "player" && path.Length >= 7 && path[5] == "market")
			{
				return path.Length == 7 ? (method == "PUT" && payload != null ? Put(path[4], path[6], payload) : null) : Act(method, path[7], path[4], path[6]);
			}
			if (method != "POST" || path[3] != "market" || payload == null)
			{
				return null;
			}
			List<object> filters = payload.ContainsKey("filters") ? payload["filters"] as List<object> : null;
			if (path.Length == 6 && path[4] == "select" && path[5] == "player")
			{
				List<object> players = new List<object>();
				foreach (object playerId in payload.ContainsKey("playerIds") ? payload["playerIds"] as List<object> : new List<object>())
				{
					players.Add(new Dictionary<string, object> { { "data", OffersOf(playerId, filters) } });
				}
				return Data(players);
			}
			Dictionary<string, object> query = payload.ContainsKey("params") ? payload["params"] as Dictionary<string, object> : null;
			query = query ?? new Dictionary<string, object>();
			object me = query.ContainsKey("playerId") ? query["playerId"] : null;
			if (path.Length == 5 && path[4] == "search")
			{
				List<object> found = new List<object>(offers.Values.Where(offer => !Equals(offer["ownerId"], me) && Equals(offer["state"], Open)
					&& query.All(p => p.Key == "playerId" || !offer.ContainsKey(p.Key) || Equals(Convert.ToString(offer[p.Key], CultureInfo.InvariantCulture), Convert.ToString(p.Value, CultureInfo.InvariantCulture)))));
				return Data(new Dictionary<string, object> { { "markets", found } });
			}
			if (path.Length == 6 && path[4] == "search" && path[5] == "players")
			{
				int count = query.ContainsKey("numPlayers") ? Convert.ToInt32(query["numPlayers"], CultureInfo.InvariantCulture) : 1;
				List<object> players = new List<object>();
				foreach (object owner in offers.Values.Select(offer => offer["ownerId"]).Where(owner => !Equals(owner, me)).Distinct())
				{
					List<object> open = OffersOf(owner, filters);
					if (open.Count > 0 && players.Count < count)
					{
						players.Add(new Dictionary<string, object> { { "data", open } });
					}
				}
				return Data(players);
			}
			return null;
		}

		static ServiceHost.Reply Put(string playerId, string offerId, Dictionary<string, object> payload)
		{
			payload["marketId"] = offerId;
			payload["ownerId"] = playerId;
			if (!payload.ContainsKey("rank"))
			{
				payload["rank"] = 0L;
			}
			payload["state"] = payload.ContainsKey("state") ? Convert.ToInt64(payload["state"], CultureInfo.InvariantCulture) : Open;
			offers[offerId] = payload;
			return Data(payload);
		}

		// An action of playerId on the offer: buy, cancel, claim or reward.
		static ServiceHost.Reply Act(string method, string action, string playerId, string offerId)
		{
			Dictionary<string, object> offer;
			if (!offers.TryGetValue(offerId, out offer))
			{
				return Refused(404, "no such offer");
			}
			bool owner = Equals(offer["ownerId"], playerId);
			long state = (long)offer["state"];
			if (action == "buy" && method == "PUT")
			{
				if (owner || !(state == Open || (state == Active && (offer["buyerId"] == null || Equals(offer["buyerId"], playerId)))))
				{
					return Refused(409, owner ? "own offer" : "offer not for sale");
				}
				return Data(Set(offer, Closed, playerId));
			}
			if (method != "POST")
			{
				return null;
			}
			switch (action)
			{
				case "cancel":
					return owner && (state == Open || state == Active) ? Data(Set(offer, Cancelled, null)) : Refused(409, "offer cannot be cancelled");
				case "claim":
					return !owner && state == Open ? Data(Set(offer, Active, playerId)) : Refused(409, "offer cannot be claimed");
				case "reward":
					return owner && state == Closed ? Data(Set(offer, Rewarded, offer.ContainsKey("buyerId") ? offer["buyerId"] : null)) : Refused(409, "offer not sold");
			}
			return null;
		}

		static Dictionary<string, object> Set(Dictionary<string, object> offer, long state, object buyerId)
		{
			offer["state"] = state;
			offer["buyerId"] = buyerId;
			return offer;
		}

		static List<object> OffersOf(object playerId, List<object> filters)
		{
			return new List<object>(offers.Values.Where(offer => Equals(offer["ownerId"], playerId) && Passes(offer, filters)));
		}

		static ServiceHost.Reply Data(object data)
		{
			return new ServiceHost.Reply(200, new Dictionary<string, object> { { "data", data } });
		}

		static ServiceHost.Reply Refused(int status, string message)
		{
			return new ServiceHost.Reply(status, new Dictionary<string, object>
			{
				{ "error_data", new Dictionary<string, object> { { "code", (long)status }, { "msg", message }, { "category", "auction" } } },
			});
		}

		static bool Passes(Dictionary<string, object> offer, List<object> filters)
		{
			foreach (object filter in filters ?? new List<object>())
			{
				string[] parts = ((string)filter).Split(',');
				object field;
				offer.TryGetValue(parts[1], out field);
				double value = Convert.ToDouble(field ?? 0L, CultureInfo.InvariantCulture);
				if (parts[0] == "range" && (value < double.Parse(parts[2], CultureInfo.InvariantCulture) || value > double.Parse(parts[3], CultureInfo.InvariantCulture)))
				{
					return false;
				}
				if (parts[0] == "term" && value != double.Parse(parts[2], CultureInfo.InvariantCulture))
				{
					return false;
				}
			}
			return true;
		}
	}
}
