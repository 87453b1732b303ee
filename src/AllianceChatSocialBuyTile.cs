/// <summary>
/// Chat row announcing a member's social purchase; the name label shows the buyer.
/// </summary>
public class AllianceChatSocialBuyTile : AllianceChatTile
{
}
