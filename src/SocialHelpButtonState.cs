/// <summary>
/// What a task cell's help button shows.
/// </summary>
public enum SocialHelpButtonState
{
	None,
	Club,
	All,
	Requested,
	Fulfilled
}
