/// <summary>
/// View model of the critter order board.
/// </summary>
public class CrittersOrderboardViewModel : ViewModelBase
{
}
