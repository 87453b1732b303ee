/// <summary>
/// View model of the wholesaler while it waits for its next visit. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WholesalerWaitViewModel : ViewModelBase
{
}
