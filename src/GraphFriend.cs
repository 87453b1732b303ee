/// <summary>
/// Wraps a server friend bond keyed by its With id; Delete hands that id to GraphManager's friend
/// service, or reports false when there is no manager.
/// </summary>
public class GraphFriend : GraphConnection<Wellezo.Zdk.Services.Graph.Bond>
{
	public GraphFriend(Wellezo.Zdk.Services.Graph.Bond player) : base(player.With)
	{
		GraphData = player;
	}

	public GraphFriend(Friend friend) : base(friend)
	{
	}

	public void Delete(System.Action<bool> callback)
	{
		if(GraphManager.Instance != null)
		{
			GraphManager.Instance.Friends.DeleteFriend(PlayerId, callback);
		}
		else if (callback != null)
		{
			callback(false);
		}
	}

}
