using Legacy.Wellezo.Zdk.MarketV2Entity;

/// <summary>
/// One slot of the active social boosts: empty, or holding a club boost bought on the market.
/// </summary>
public class SocialBoostSlotModel
{
	public MarketV2EntityBoost MarketItem { get; private set; }

	/// <summary>True while the slot holds a boost that is running.</summary>
	public bool HasBoost
	{
		get { return MarketItem != null && MarketItem.IsActive(); }
	}

	/// <summary>Seconds until the boost ends; 0 for an empty slot.</summary>
	public int TimeLeft
	{
		get { return MarketItem != null ? MarketItem.SecondsUntilExpired() : 0; }
	}

	public void InitializeBoost(MarketV2EntityBoost boost)
	{
		MarketItem = boost;
	}
}
