/// <summary>
/// View model of the MarketBoostPurchaseConfirm dialog; its bindings are registered in ViewModelCacheManager.
/// </summary>
public class MarketBoostPurchaseConfirm : ViewModelBase
{
}
