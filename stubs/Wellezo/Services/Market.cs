// Stands in for the maker's market service: an in-memory store of market items. An item is listed
// by the game's create call (Put: it gets an id, the ACTIVE state, no buys and its start time) or
// by the game's servers as they are (the lambda service's stand-ins, e.g. CruiseShips, list them
// with List and take them off with Remove); a read by owner answers the items listed by those
// owners or addressed to them (an entity's targetPlayerId); an item sells once: the buy records
// the buyer and the quantity, and a second buy finds no item.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Legacy.Wellezo.Zdk.ZMiniJSON;

namespace Wellezo.Zdk.Services.Common
{
	public static class Market
	{
		static readonly Dictionary<string, Dictionary<string, object>> items = new Dictionary<string, Dictionary<string, object>>();
		static int nextId = 1;

		static Dictionary<string, object> Copy(Dictionary<string, object> item)
		{
			return new Dictionary<string, object>(item);
		}

		static string TargetOf(Dictionary<string, object> item)
		{
			Dictionary<string, object> entity = item.GetDictionary("entity");
			return entity == null ? null : entity.GetOrDefault("targetPlayerId", (string)null);
		}

		// Lists the item (the market's JSON of it, with marketId and ownerId), or updates it.
		public static void List(Dictionary<string, object> item)
		{
			items[(string)item["marketId"]] = item;
		}

		public static void Remove(string marketId)
		{
			items.Remove(marketId);
		}

		// Lists a new item (its ownerId names the player or club whose market holds it); the answer
		// is the item as kept.
		public static Dictionary<string, object> Put(Dictionary<string, object> item)
		{
			Dictionary<string, object> kept = (Dictionary<string, object>)Json.Deserialize(Json.Serialize(item));
			if (string.IsNullOrEmpty(kept.GetOrDefault("marketId", (string)null)))
			{
				kept["marketId"] = "m" + (nextId++).ToString(CultureInfo.InvariantCulture);
			}
			kept["state"] = "ACTIVE";
			kept["buys"] = 0L;
			kept.Remove("buyerId");
			if (!kept.ContainsKey("startTime"))
			{
				kept["startTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			}
			List(kept);
			return Copy(kept);
		}

		public static List<object> ItemsOf(List<string> ownerIds)
		{
			HashSet<string> owners = new HashSet<string>(ownerIds ?? new List<string>());
			return items.Values
				.Where(i => owners.Contains(i.GetOrDefault("ownerId", (string)null)) || owners.Contains(TargetOf(i) ?? string.Empty))
				.Select(i => (object)Copy(i)).ToList();
		}

		// The item after buyerId bought quantity of it; null where there is no such item for sale.
		public static Dictionary<string, object> Buy(string marketId, int quantity, string buyerId)
		{
			Dictionary<string, object> item;
			if (marketId == null || !items.TryGetValue(marketId, out item) || (string)item["state"] != "ACTIVE"
				|| Convert.ToInt64(item.GetOrDefault("buys", 0L), CultureInfo.InvariantCulture) > 0 || quantity <= 0)
			{
				return null;
			}
			item["buys"] = (long)quantity;
			item["buyerId"] = buyerId;
			return Copy(item);
		}
	}
}
