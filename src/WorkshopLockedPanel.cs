/// <summary>
/// View model of the panel shown on a workshop that is still locked. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WorkshopLockedPanel : ViewModelBase
{
}
