/// <summary>
/// View model of the game of chance dialog.
/// </summary>
public class GameOfChanceDialogViewModel : ViewModelBase
{
}
