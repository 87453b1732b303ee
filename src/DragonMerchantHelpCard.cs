/// <summary>
/// View model of a card of a friend who helped the dragon merchant.
/// </summary>
public class DragonMerchantHelpCard : ViewModelBase
{
}
