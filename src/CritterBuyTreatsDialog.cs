/// <summary>
/// View model of the dialog that sells critter treats.
/// </summary>
public class CritterBuyTreatsDialog : ViewModelBase
{
}
