/// <summary>
/// View model of the early-access critter HUD button.
/// </summary>
public class EACritterHUD : ViewModelBase
{
}
