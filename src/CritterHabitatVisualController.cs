/// <summary>
/// View model of a critter habitat's look, which follows the habitat's state.
/// </summary>
public class CritterHabitatVisualController : ViewModelBase
{
	public enum VisualState
	{
		Idle,
		Active,
		Done
	}
}
