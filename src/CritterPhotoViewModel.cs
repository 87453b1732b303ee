/// <summary>
/// View model of a critter's photo.
/// </summary>
public class CritterPhotoViewModel : ViewModelBase
{
}
