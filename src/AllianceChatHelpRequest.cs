/// <summary>
/// Chat row for a member's help request.
/// </summary>
public class AllianceChatHelpRequest : AllianceChatTile
{
	public void SetMessage(AllianceChatMessage message, SocialHelpRequest request)
	{
		SetMessage(message);

	}
}
