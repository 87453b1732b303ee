// Stands in for the maker's market service. Items are listed on the market by the game's servers
// (the lambda service's stand-ins, e.g. CruiseShips, list them with List and take them off with
// Remove) and nothing in the client lists any: a read by owner answers the items its owners hold.
using System.Collections.Generic;
using System.Linq;

namespace Wellezo.Zdk.Services.Common
{
	public static class Market
	{
		static readonly Dictionary<string, Dictionary<string, object>> items = new Dictionary<string, Dictionary<string, object>>();

		// Lists the item (the market's JSON of it, with marketId and ownerId), or updates it.
		public static void List(Dictionary<string, object> item)
		{
			items[(string)item["marketId"]] = item;
		}

		public static void Remove(string marketId)
		{
			items.Remove(marketId);
		}

		public static List<object> ItemsOf(List<string> ownerIds)
		{
			return items.Values.Where(item => ownerIds != null && ownerIds.Contains(item["ownerId"] as string))
				.Select(item => (object)new Dictionary<string, object>(item)).ToList();
		}

		// The item after buyerId bought quantity of it; null where there is no such item.
		public static Dictionary<string, object> Buy(string marketId, int quantity, string buyerId)
		{
			return null;
		}
	}
}
