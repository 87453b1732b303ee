/// <summary>
/// What an action's Validate reports its problems to.
/// </summary>
public interface IActionValidator
{
}
