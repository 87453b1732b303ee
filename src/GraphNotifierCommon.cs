using System.Collections.Generic;
using Wellezo.Zdk.Services.Common;

/// <summary>
/// Turns the friend-graph service's notifications (JSON: "type" and the other player's "pid") of a
/// change to the player's graph (an invite received, an invite accepted, a friend removed) into a
/// fresh read of the graph.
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
		// The graph service holds the invites and friends; a notice of a change reads them again.
		if (type == "invite" || type == "accept" || type == "remove")
		{
			graph.Refresh();
		}
	}
}
