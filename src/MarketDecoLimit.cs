/// <summary>
/// View model of the MarketDecoLimit dialog; its bindings are registered in ViewModelCacheManager.
/// </summary>
public class MarketDecoLimit : ViewModelBase
{
}
