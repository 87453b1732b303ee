/// <summary>
/// View model of the purchase message of the day. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class PurchaseMOTDViewModel : ViewModelBase
{
}
