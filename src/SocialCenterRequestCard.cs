/// <summary>
/// An inbox card of the social center for a friend invite that another player sent: accepting
/// sends an invite back (which makes them friends), denying rejects it; either takes the card away.
/// </summary>
public class SocialCenterRequestCard : SocialCenterBaseCard
{
	private SocialCenterInboxContent _dialog;
	private GraphInviteInboxMessage _message;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		_dialog = parent as SocialCenterInboxContent;
		_message = models != null && models.Length > 0 ? models[0] as GraphInviteInboxMessage : null;
		NotifyAllPropertiesChanged();
	}

	public void OnAcceptButtonClicked()
	{
		if (_message != null && GraphManager.Instance != null)
		{
			GraphManager.Instance.Invites.SendFriendInvite(_message.SenderId, (success, result) => Answered(success));
		}
	}

	public void OnDenyButtonClicked()
	{
		if (_message != null && GraphManager.Instance != null)
		{
			GraphManager.Instance.Invites.RejectIncomingInvite(_message.SenderId, Answered);
		}
	}

	private void Answered(bool success)
	{
		if (success && this != null)
		{
			_message.MarkRead();
			if (_dialog != null)
			{
				_dialog.RemoveInboxItem(gameObject, _message);
			}
		}
	}

	public Friend Friend
	{
		get { return _message == null ? null : _message.Sender; }
	}

	public string Name
	{
		get { return Friend == null ? string.Empty : Friend.FarmName; }
	}

	public int Level
	{
		get { return Friend == null ? 0 : Friend.Level; }
	}
}
