/// <summary>
/// View model of the critter center dialog.
/// </summary>
public class CritterCenterDialog : ViewModelBase
{
}
