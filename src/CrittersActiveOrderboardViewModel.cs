/// <summary>
/// View model of the active critter order board.
/// </summary>
public class CrittersActiveOrderboardViewModel : ViewModelBase
{
}
