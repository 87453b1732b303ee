/// <summary>
/// View model of the window that offers the tools to clear an obstacle. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class ObstacleClearWindow : ViewModelBase
{
}
