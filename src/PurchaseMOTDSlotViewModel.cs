/// <summary>
/// View model of one offer slot of the purchase message of the day. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class PurchaseMOTDSlotViewModel : ViewModelBase
{
}
