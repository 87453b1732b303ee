/// <summary>
/// Base of the view models of tabbed UI pages. Its bindable members are resolved by name through
/// ViewModelCacheManager.
/// </summary>
public class UITabViewModelBase : ViewModelBase
{
}
