/// <summary>
/// The data of one label of a multi-line view.
/// </summary>
public class LabelModel
{
}
