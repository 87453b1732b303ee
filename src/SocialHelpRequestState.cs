/// <summary>
/// A help request is open until someone fulfils it.
/// </summary>
public enum SocialHelpRequestState
{
	Requested,
	Fulfilled
}
