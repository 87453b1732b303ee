/// <summary>
/// View model of the selling flow. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SellingFlowViewModel : ViewModelBase
{
}
