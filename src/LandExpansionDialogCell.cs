/// <summary>
/// View model of one cell of the land expansion dialog.
/// </summary>
public class LandExpansionDialogCell : ViewModelBase
{
}
