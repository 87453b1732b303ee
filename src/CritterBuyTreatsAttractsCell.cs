/// <summary>
/// View model of a cell listing what a critter treat attracts.
/// </summary>
public class CritterBuyTreatsAttractsCell : ViewModelBase
{
}
