/// <summary>
/// View model of one tool cell of the obstacle clearing window. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class ObstacleClearCell : ViewModelBase
{
}
