/// <summary>
/// Chat row for a member's help request; keeps the request read from the message payload.
/// </summary>
public class AllianceChatHelpRequest : AllianceChatTile
{
	private SocialHelpRequest _request;

	public SocialHelpRequest Request
	{
		get { return _request; }
	}

	public void SetMessage(AllianceChatMessage message, SocialHelpRequest request)
	{
		_request = request;
		SetMessage(message);
	}
}
