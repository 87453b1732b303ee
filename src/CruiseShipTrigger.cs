public enum CruiseShipTrigger
{
	Reset,
	Rewards,
}
