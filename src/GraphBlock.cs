/// <summary>
/// Block keyed by the blocked player's pid; only the Block-based constructor fills GraphData.
/// </summary>
public class GraphBlock : GraphConnection<Wellezo.Zdk.Services.Graph.Block>
{
	public GraphBlock(Wellezo.Zdk.Services.Graph.Block block) : base(block.PlayerId)
	{
		GraphData = block;
	}

	// making this public just in case we want to be able to conjure a block from a FriendData
	// will make things like GetPlayerWithPIDOrBlock a lot easier to add GraphBlock support without breaking people who call that
	// method with things they want to be a normal FriendData, instead of a GraphBlock.
	public GraphBlock(Friend friend) : base(friend)
	{
	}

	/// <summary>
	/// Reports false to the callback when GraphManager is missing instead of throwing.
	/// </summary>
	public void Unblock(System.Action<bool> callback)
	{
		if(GraphManager.Instance != null)
		{
			GraphManager.Instance.Blocks.UnblockPid(PlayerId, callback);
		}
		else if (callback != null)
		{
			callback(false);
		}
	}
}
