// Stands in for the social networks' requests between players (a gift, a welcome gift, a gift
// request or an invite that a player's game sends to friends by their network user ids): each
// request is kept for its recipient, with an id, the sender's user id, the time it was sent, its
// message and its data, until the recipient's game consumes it. Requests are sent by the game's
// social client (WellezoMiSocial) or, for another player, by a caller or a test.
using System;
using System.Collections.Generic;
using System.Globalization;
using Legacy.Wellezo.Zdk.ZMiniJSON;

namespace Wellezo.Zdk.Services.Common
{
	public static class AppRequests
	{
		static readonly Dictionary<string, List<Dictionary<string, object>>> kept = new Dictionary<string, List<Dictionary<string, object>>>();
		static int nextId = 1;

		static List<Dictionary<string, object>> Of(string userId)
		{
			List<Dictionary<string, object>> requests;
			if (!kept.TryGetValue(userId, out requests))
			{
				requests = new List<Dictionary<string, object>>();
				kept[userId] = requests;
			}
			return requests;
		}

		// Keeps a request from the sender for each recipient.
		public static void Send(string fromUserId, List<string> toUserIds, string message, Dictionary<string, string> data)
		{
			foreach (string to in toUserIds)
			{
				Of(to).Add(new Dictionary<string, object>
				{
					{ "id", "r" + (nextId++).ToString(CultureInfo.InvariantCulture) },
					{ "from", new Dictionary<string, object> { { "id", fromUserId } } },
					{ "created_time", DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'", CultureInfo.InvariantCulture) },
					{ "message", message },
					{ "data", data == null ? null : Json.Serialize(data) },
				});
			}
		}

		// The requests kept for the recipient, oldest first, each as the network gives it: id,
		// from.id, created_time, message and data (its JSON text).
		public static List<object> Received(string userId)
		{
			return new List<object>(Of(userId).ConvertAll(request => (object)new Dictionary<string, object>(request)));
		}

		// Removes the recipient's request of that id.
		public static void Consume(string userId, string requestId)
		{
			Of(userId).RemoveAll(request => (string)request["id"] == requestId);
		}
	}
}
