/// <summary>
/// Wraps incoming and outgoing friend invites, keyed by the sender or the recipient id. Each action
/// forwards PlayerId to GraphManager's invite service, and calls back false (with a null result
/// where there is one) when no manager instance exists.
/// </summary>
public class GraphIncomingInvite : GraphConnection<Wellezo.Zdk.Services.Graph.IncomingInvite>
{
	public GraphIncomingInvite(Wellezo.Zdk.Services.Graph.IncomingInvite invite) : base(invite.From)
	{
		GraphData = invite;
	}

	public GraphIncomingInvite(Friend friend) : base(friend)
	{
	}

	public void Reject(System.Action<bool> callback)
	{
		if(GraphManager.Instance != null)
		{
			GraphManager.Instance.Invites.RejectIncomingInvite(PlayerId, callback);
		}
		else if(callback != null)
		{
			callback(false);
		}
	}

	/// <summary>
	/// Accepting works by sending our own friend invite back to the inviting player's id.
	/// </summary>
	public void Accept(System.Action<bool, Wellezo.Zdk.Services.Graph.SendInviteResult> callback)
	{
		if(GraphManager.Instance != null)
		{
			GraphManager.Instance.Invites.SendFriendInvite(PlayerId, callback);
		}
		else if(callback != null)
		{
			callback(false, null);
		}
	}
};

public class GraphOutgoingInvite : GraphConnection<Wellezo.Zdk.Services.Graph.OutgoingInvite>
{
	public GraphOutgoingInvite(Wellezo.Zdk.Services.Graph.OutgoingInvite invite) : base(invite.To)
	{
		GraphData = invite;
	}

	public GraphOutgoingInvite(Friend friend) : base(friend)
	{
	}

	/// <summary>
	/// Withdraws the invite we sent this player; the callback gets false when GraphManager is
	/// absent.
	/// </summary>
	public void Cancel(System.Action<bool> callback)
	{
		if(GraphManager.Instance != null)
		{
			GraphManager.Instance.Invites.CancelOutgoingInvite(PlayerId, callback);
		}
		else if(callback != null)
		{
			callback(false);
		}
	}
};
