/// <summary>
/// View model of one critter treat offered for sale.
/// </summary>
public class CritterBuyTreatsCell : ViewModelBase
{
}
