/// <summary>
/// View model of the dialog that shows the rewards of a cross-promotion. Its bindable members are
/// resolved by name through ViewModelCacheManager.
/// </summary>
public class XPromoRewardDialogViewModel : ViewModelBase
{
	/// <summary>One reward row of the dialog.</summary>
	public class XPromoReward
	{
	}
}
