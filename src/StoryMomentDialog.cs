/// <summary>
/// View model of a story moment dialog. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class StoryMomentDialog : ViewModelBase
{
}
