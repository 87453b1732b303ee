using System.Collections.Generic;
using Wellezo.Zdk.Services.Common;

/// <summary>
/// Turns the friend-graph service's notifications (JSON: "type" and the other player's "pid")
/// into changes of the player's graph: an invite received, an invite accepted, a friend removed.
/// Subclasses say how the notifications arrive.
/// </summary>
public abstract class GraphNotifierCommon
{
	protected readonly ServiceClientBase _serviceClient;

	protected GraphNotifierCommon(ServiceClientBase serviceClient)
	{
		_serviceClient = serviceClient;
	}

	protected void HandleGraphNotification(string jsonPayload)
	{
		Dictionary<string, object> notification = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(jsonPayload) as Dictionary<string, object>;
		GraphManager graph = GraphManager.Instance;
		if (notification == null || graph == null)
		{
			return;
		}
		string type = notification.GetOrDefault<string>("type", null);
		string playerId = notification.GetOrDefault<string>("pid", null);
		if (string.IsNullOrEmpty(playerId))
		{
			return;
		}
		switch (type)
		{
			case "invite":
				graph.Invites.ReceiveInvite(playerId);
				break;
			case "accept":
				graph.Invites.CancelOutgoingInvite(playerId, null);
				graph.Friends.AddFriend(playerId);
				break;
			case "remove":
				graph.Friends.DeleteFriend(playerId, null);
				break;
		}
	}
}
