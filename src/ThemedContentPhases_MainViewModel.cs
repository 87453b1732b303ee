/// <summary>
/// View model of the main themed content phases dialog. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class ThemedContentPhases_MainViewModel : ViewModelBase
{
}
