// Stands in for the server that carries goods between a player's two farms, this (mobile) farm and
// the web farm, which is another program: an in-memory mailbox per player and farm. A farm posts
// goods to the other farm's mailbox; the other farm takes what waits in its own. The web farm's side
// (what it was sent, what it sends) is met through the same calls, by a caller playing that farm.
using System.Collections.Generic;

namespace Wellezo.Zdk.Services.Common
{
	public static class BackForty
	{
		public const string MobileFarm = "mobile";
		public const string WebFarm = "web";

		static readonly Dictionary<string, List<KeyValuePair<string, int>>> mailboxes = new Dictionary<string, List<KeyValuePair<string, int>>>();

		static List<KeyValuePair<string, int>> Mailbox(string farm, string playerId)
		{
			List<KeyValuePair<string, int>> mailbox;
			string key = farm + "/" + playerId;
			if (!mailboxes.TryGetValue(key, out mailbox))
			{
				mailbox = new List<KeyValuePair<string, int>>();
				mailboxes[key] = mailbox;
			}
			return mailbox;
		}

		// Posts amount of the item to the player's farm (MobileFarm or WebFarm).
		public static void Post(string farm, string playerId, string itemId, int amount)
		{
			if (!string.IsNullOrEmpty(itemId) && amount > 0)
			{
				Mailbox(farm, playerId).Add(new KeyValuePair<string, int>(itemId, amount));
			}
		}

		// What waits for the player's farm, taken out of its mailbox.
		public static List<KeyValuePair<string, int>> Take(string farm, string playerId)
		{
			List<KeyValuePair<string, int>> mailbox = Mailbox(farm, playerId);
			List<KeyValuePair<string, int>> taken = new List<KeyValuePair<string, int>>(mailbox);
			mailbox.Clear();
			return taken;
		}
	}
}
