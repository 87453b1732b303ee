/// <summary>
/// View model of one help-request cell in the wholesaler visit view. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WholesalerVisitCellViewModel : ViewModelBase
{
}
