/// <summary>
/// View model of one phase card of the themed content phases dialog. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class ThemedContentPhases_PhaseCardViewModel : ViewModelBase
{
}
