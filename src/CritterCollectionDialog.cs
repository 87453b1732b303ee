/// <summary>
/// View model of the critter collection dialog.
/// </summary>
public class CritterCollectionDialog : ViewModelBase
{
}
