/// <summary>
/// Who a help request is asked of: nobody yet, the club only, or everyone.
/// </summary>
public enum SocialHelpRequestType
{
	None,
	Club,
	All
}
