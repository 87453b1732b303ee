/// <summary>
/// View model of a single label.
/// </summary>
public class LabelViewModel : ViewModelBase
{
}
