/// <summary>
/// The forager's states in the order of its round, as the save stores them (by number): a new
/// forager waits to be hired; hired, it searches, is gathered from and cools down, until the hire
/// ends and it waits to be hired again.
/// </summary>
public enum HirableForagerState
{
	ReadyToHire,
	ReadyToSearch,
	Searching,
	SearchComplete,
	Gathering,
	GatherComplete,
	Cooldown,
}
