// Stands in for the maker's market service. Items are listed on the market by the game's servers
// (through the lambda service, which is not reachable here) and nothing in the client lists any, so
// the market holds no items: a read by owner finds none and a buy finds no item.
using System.Collections.Generic;

namespace Wellezo.Zdk.Services.Common
{
	public static class Market
	{
		public static List<object> ItemsOf(List<string> ownerIds)
		{
			return new List<object>();
		}

		// The item after buyerId bought quantity of it; null where there is no such item.
		public static Dictionary<string, object> Buy(string marketId, int quantity, string buyerId)
		{
			return null;
		}
	}
}
