// Stands in for the maker's ad SDK (Wellezo.ZAP.Unity): the runner starts, but no ad network is
// reachable, so no rewarded or interstitial ad ever loads (Available stays false and no ad event is
// raised) and no credit becomes available.
using System;

namespace Wellezo.ZAP.Unity
{
	public class AdClientConfigOptions
	{
		public bool DevelopmentModeEnabled;
	}

	// Who the ads are for: the player's sign-in and id.
	public class TargetingContext
	{
		string snId;
		string zid;
		string token;

		public string PlayerId;

		public void UserAuthInfo(string snId, string zid, string token)
		{
			this.snId = snId;
			this.zid = zid;
			this.token = token;
		}
	}

	public class AdsRunner
	{
		public enum ZAPEnvironment
		{
			staging,
			production
		}

		ZAPEnvironment environment = ZAPEnvironment.production;

		public bool Started { get; private set; }

		public void Start(TargetingContext context, string appId, int clientId, AdClientConfigOptions options)
		{
			Started = true;
		}

		public void SetEnvironment(ZAPEnvironment environment)
		{
			this.environment = environment;
		}
	}

	public class RewardedAd : IDisposable
	{
		readonly string slotId;

		public RewardedAd(string slotId)
		{
			this.slotId = slotId;
		}

		public bool Available { get { return false; } }

		public event EventHandler AdLoaded;
		public event EventHandler AdDisplayed;
		public event EventHandler AdClicked;
		public event EventHandler<bool> AdDismissedWithResult;
		public event EventHandler AdFailedToDisplay;
		public event EventHandler AdFailedToLoad;

		// Asks the network for an ad; none answers.
		public void Precache()
		{
		}

		// Only an available ad shows; none is.
		public void Show()
		{
		}

		// Tell the network whether the ad was offered to the player.
		public void DidOfferAd()
		{
		}

		public void DidNotOfferAd()
		{
		}

		public void Dispose()
		{
		}
	}

	public class InterstitialAd : IDisposable
	{
		readonly string slotId;

		public InterstitialAd(string slotId)
		{
			this.slotId = slotId;
		}

		public bool Available { get { return false; } }
		public string OfferImageUrl { get { return null; } }

		public event EventHandler AdLoaded;
		public event EventHandler AdDisplayed;
		public event EventHandler AdClicked;
		public event EventHandler AdDismissed;
		public event EventHandler AdFailedToDisplay;
		public event EventHandler AdFailedToLoad;

		public void Precache()
		{
		}

		public void Show()
		{
		}

		public void Dispose()
		{
		}
	}

	// The reward a validated credit grants.
	public class Reward : IDisposable
	{
		public void Dispose()
		{
		}
	}

	// A reward the player earned from an ad, to validate with the network, grant and acknowledge.
	public class Credit : IDisposable
	{
		public static event Action<Credit> CreditAvailable;

		public void Validate(Action<Reward> callback)
		{
			callback(null);
		}

		public void NotifyGranted()
		{
		}

		public void Dispose()
		{
		}
	}
}
