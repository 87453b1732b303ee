/// <summary>
/// View model of a critter's look in its habitat.
/// </summary>
public class CritterVisualController : ViewModelBase
{
}
