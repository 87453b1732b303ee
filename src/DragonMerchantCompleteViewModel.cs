/// <summary>
/// View model of the friends who helped complete the dragon merchant's order; the complete dialog initializes it with their ids.
/// </summary>
public class DragonMerchantCompleteViewModel : ViewModelBase
{
}
