// Stands in for the maker's Unity Ads wrapper (UnityAdsBootstrap, Wellezo.Ads.UnityAdsWrapper):
// no ad network is reachable, so the ads service does not initialize, no ad is ever ready to show
// and no reward is proposed; the watch-to-earn tracker keeps what it is told. Only a test's own
// call (ReadyWatchedAd) makes one ad of a slot ready: it is proposed, and once shown it is watched
// to its end, its result coming on the next frame as a played ad's does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wellezo.Ads.UnityAdsWrapper
{
	// The outcome of one shown ad.
	public class AdResult
	{
		public bool ShouldGrant { get; private set; }

		internal AdResult(bool shouldGrant)
		{
			ShouldGrant = shouldGrant;
		}
	}

	// Names one attempt to show an ad.
	public class AttemptId
	{
	}

	public class UnityAdsService
	{
		// The slots with an ad ready to be watched (a test's own call puts them here).
		internal static readonly List<string> ready = new List<string>();

		// A test's own call: the next ad of the slot is ready and will be watched to its end.
		public static void ReadyWatchedAd(string slotId)
		{
			ready.Add(slotId);
		}

		public bool Initialize()
		{
			return Implementations.AdvertisementWrapper.isInitialized;
		}

		// Shows an ad of the slot and calls back with its result; null where no ad is ready.
		public AttemptId ShowAd(string slotId, Action<AdResult> callback)
		{
			if (!ready.Remove(slotId))
			{
				return null;
			}
			new GameObject("UnityAdsPlayer").AddComponent<Player>().Finished = callback;
			return new AttemptId();
		}

		// Plays a ready ad: on the next frame it has been watched to its end.
		sealed class Player : MonoBehaviour
		{
			public Action<AdResult> Finished;

			void Update()
			{
				Destroy(gameObject);
				Finished(new AdResult(true));
			}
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

		// A reward is proposed only where an ad of the slot can be shown.
		public bool CanProposeReward(string slotId)
		{
			return UnityAdsService.ready.Contains(slotId);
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
