/// <summary>
/// View model of the land expansion part of the locked panel.
/// </summary>
public class LandExpansionDialog : ViewModelBase
{
}
