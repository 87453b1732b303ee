/// <summary>
/// View model of the dialog that takes a screenshot of the farm. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class TakeScreenshotDialog : ViewModelBase
{
}
