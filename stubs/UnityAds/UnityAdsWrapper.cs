// Stands in for the maker's Unity Ads wrapper (UnityAdsBootstrap, Wellezo.Ads.UnityAdsWrapper):
// no ad network is reachable, so the ads service does not initialize, no ad is ever ready to show
// and no reward is proposed; the watch-to-earn tracker keeps what it is told.
using System;
using System.Collections.Generic;

namespace Wellezo.Ads.UnityAdsWrapper
{
	// The outcome of one shown ad.
	public class AdResult
	{
		public bool ShouldGrant { get; private set; }
	}

	// Names one attempt to show an ad.
	public class AttemptId
	{
	}

	public class UnityAdsService
	{
		public bool Initialize()
		{
			return Implementations.AdvertisementWrapper.isInitialized;
		}

		// Shows an ad of the slot and calls back with its result; null where no ad is ready.
		public AttemptId ShowAd(string slotId, Action<AdResult> callback)
		{
			return null;
		}
	}

	public abstract class WatchToEarnTrackerServiceBase
	{
		public enum GrantRewardStage
		{
			Displayed,
			FailedToShow,
			FailedToGrant,
			Granted
		}

		public enum ProposeRewardStage
		{
			Displayed,
			Accepted
		}
	}

	public class WatchToEarnTrackerService : WatchToEarnTrackerServiceBase
	{
		readonly List<string> stages = new List<string>();

		// A reward is proposed only where an ad of the slot can be shown; none can here.
		public bool CanProposeReward(string slotId)
		{
			return false;
		}

		public void TrackProposeReward(string slotId, ProposeRewardStage stage)
		{
			stages.Add("propose " + slotId + " " + stage);
		}

		public void TrackGrantReward(AdResult adResult, GrantRewardStage stage, string reason = null)
		{
			stages.Add("grant " + stage + " " + reason);
		}
	}

	public class UnityAdsPackage
	{
		public readonly UnityAdsService UnityAdsService = new UnityAdsService();
		public readonly WatchToEarnTrackerService WatchToEarnTrackerService = new WatchToEarnTrackerService();
	}
}

namespace Wellezo.Ads.UnityAdsWrapper.Implementations
{
	public static class AdvertisementWrapper
	{
		public static bool isInitialized
		{
			get { return false; }
		}
	}
}

public static class UnityAdsBootstrap
{
	public static readonly Wellezo.Ads.UnityAdsWrapper.UnityAdsPackage UnityAdsPackage = new Wellezo.Ads.UnityAdsWrapper.UnityAdsPackage();
}
