/// <summary>
/// View model of one game slot of the game of chance.
/// </summary>
public class GameOfChanceGameSlotViewModel : ViewModelBase
{
}
