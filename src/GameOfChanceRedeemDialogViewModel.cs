/// <summary>
/// View model of the dialog that redeems game of chance credits.
/// </summary>
public class GameOfChanceRedeemDialogViewModel : ViewModelBase
{
}
