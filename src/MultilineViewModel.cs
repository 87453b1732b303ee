/// <summary>
/// View model of a text block made of several labels. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class MultilineViewModel : ViewModelBase
{
}
