/// <summary>
/// View model of a credit cell of the game of chance.
/// </summary>
public class GameOfChanceCreditCellViewModel : ViewModelBase
{
}
