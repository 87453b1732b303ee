// Stands in for the maker's trading (auction) service, served by ServiceHost: an in-memory store of
// market offers. An offer put at auctions/app/{app}/player/{player}/market/{id} is kept as sent,
// owned by that player and at rank 0; a select of players' offers
// (auctions/app/{app}/market/select/player) answers, for each player asked for, the player's offers
// that pass the request's "range,field,low,high" filters. Other trading calls are not served here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Wellezo.Zdk.Services.Common
{
	public static class Trading
	{
		static readonly Dictionary<string, Dictionary<string, object>> offers = new Dictionary<string, Dictionary<string, object>>();

		public static ServiceHost.Reply Answer(string method, string[] path, Dictionary<string, object> payload)
		{
			path = path.SkipWhile(segment => segment != "auctions").ToArray();
			if (payload == null || path.Length < 3 || path[1] != "app")
			{
				return null;
			}
			if (method == "PUT" && path.Length == 7 && path[3] == "player" && path[5] == "market")
			{
				payload["marketId"] = path[6];
				payload["ownerId"] = path[4];
				if (!payload.ContainsKey("rank"))
				{
					payload["rank"] = 0L;
				}
				offers[path[6]] = payload;
				return new ServiceHost.Reply(200, new Dictionary<string, object> { { "data", payload } });
			}
			if (method == "POST" && path.Length == 6 && path[3] == "market" && path[4] == "select" && path[5] == "player")
			{
				List<object> filters = payload.ContainsKey("filters") ? payload["filters"] as List<object> : null;
				List<object> players = new List<object>();
				foreach (object playerId in payload.ContainsKey("playerIds") ? payload["playerIds"] as List<object> : new List<object>())
				{
					List<object> found = new List<object>(offers.Values.Where(offer => Equals(offer["ownerId"], playerId) && Passes(offer, filters)));
					players.Add(new Dictionary<string, object> { { "data", found } });
				}
				return new ServiceHost.Reply(200, new Dictionary<string, object> { { "data", players } });
			}
			return null;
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
			}
			return true;
		}
	}
}
