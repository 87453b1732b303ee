/// <summary>
/// View model of the dialog in which the player names the island. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class NameIslandDialog : ViewModelBase
{
}
