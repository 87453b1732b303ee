using System.Collections.Generic;

/// <summary>
/// View model of the wholesaler seen while visiting a friend. Its bindable members are resolved by
/// name through ViewModelCacheManager.
/// </summary>
public class WholesalerVisitViewModel : ViewModelBase
{
	/// <summary>
	/// Item counts already notified during the current visit; SocialHelpManager starts it afresh
	/// when visit mode ends.
	/// </summary>
	public static Dictionary<string, int> itemCache = new Dictionary<string, int>();
}
