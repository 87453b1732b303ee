public enum HirableForagerState
{
	ReadyToSearch,
	Searching,
	SearchComplete,
	ReadyToHire,
	Gathering,
	GatherComplete,
	Cooldown,
	StartRehireTimer,
}
