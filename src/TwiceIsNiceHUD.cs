/// <summary>
/// The HUD dialog of an active "twice is nice" offer (the purchase bonus that TwiceIsNiceManager
/// runs). Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class TwiceIsNiceHUD : ViewModelBase
{
	/// <summary>Opens the offer's HUD dialog, right after the offer has been activated.</summary>
	public static TwiceIsNiceHUD OpenDialog()
	{
		return SVUIManager.Instance.OpenCustomDialog<TwiceIsNiceHUD>();
	}
}
