/// <summary>
/// Triggers that the cruise ship states fire to move their shared machine.
/// </summary>
public enum CruiseShipTrigger
{
	Reset,
	StartIntroFtue,
	StartIntro,
	Activate,
	Rewards,
	Cleanup,
	Cooldown,
}
