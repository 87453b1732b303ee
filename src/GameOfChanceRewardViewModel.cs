/// <summary>
/// View model of one reward of the game of chance.
/// </summary>
public class GameOfChanceRewardViewModel : ViewModelBase
{
}
