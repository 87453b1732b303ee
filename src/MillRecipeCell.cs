/// <summary>
/// View model of one mill recipe cell.
/// </summary>
public class MillRecipeCell : ViewModelBase
{
}
