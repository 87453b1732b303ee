/// <summary>
/// View model of the farm scene dialog.
/// </summary>
public class FarmSceneDialog : ViewModelBase
{
}
