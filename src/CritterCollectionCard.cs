/// <summary>
/// View model of the card that shows one collected critter.
/// </summary>
public class CritterCollectionCard : ViewModelBase
{
}
