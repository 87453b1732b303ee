/// <summary>
/// Inbox message for a friend invite that another player sent through the social graph. It stays
/// active while the invite is pending.
/// </summary>
public class GraphInviteInboxMessage : BaseInboxMessage
{
	private GraphIncomingInvite _invite;

	public GraphInviteInboxMessage(GraphIncomingInvite invite)
	{
		_invite = invite;
	}

	public override Friend Sender
	{
		get { return (SenderId == null) ? null : SocialManager.Instance.GetFriendByPID(SenderId); }
	}

	public override string SenderId
	{
		get { return (_invite == null) ? null : _invite.PlayerId; }
	}

	public override bool IsActive
	{
		get
		{
			return _invite != null && !CouldNotFindSender && GraphManager.Instance != null &&
				GraphManager.Instance.Invites.HasInviteFrom(_invite.PlayerId);
		}
	}

	/// <summary>
	/// The same key as SocialCenterCacheManager.GetInboxMessageKey gives the invite.
	/// </summary>
	public override string MessageId
	{
		get { return (_invite == null) ? "invite_unknown" : ("invite_" + _invite.PlayerId); }
	}

	public override string GenericIdentifier
	{
		get { return MessageId; }
	}
}
