/// <summary>
/// View model of the game of chance slot machine.
/// </summary>
public class GameOfChanceSlotMachineViewModel : ViewModelBase
{
}
