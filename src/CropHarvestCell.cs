/// <summary>
/// View model of a crop harvest cell.
/// </summary>
public class CropHarvestCell : ViewModelBase
{
}
