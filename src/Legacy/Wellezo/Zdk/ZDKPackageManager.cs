using System;
using Wellezo.Core.CustomCoroutines;
using Wellezo.Zdk.Services.Common;
using Wellezo.Zdk.Services.Track;

namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The SDK's service packages: the web service clients (as the player and as the app), the
	/// tracking service, the analytics hooks and the coroutine host, and the event raised when the
	/// packages have authenticated.
	/// </summary>
	public static class ZDKPackageManager
	{
		public sealed class ServicePackage
		{
			public readonly ServiceClientBase Client = new ServiceClientBase();
		}

		public sealed class AnalyticsPackage
		{
			public readonly AnalyticsServiceClient AnalyticsService = new AnalyticsServiceClient();
		}

		public sealed class AnalyticsServiceClient
		{
			/// <summary>Marks the app start for analytics; it is tracked as a count.</summary>
			public void OnAppStarted()
			{
				TrackService.LogCount("app_started", 1, new Taxonomy(null, null, null, null, null));
			}
		}

		/// <summary>Raised with the session and whether it was an automatic sign-in.</summary>
		public static event Action<ServiceSession, bool> ServicePackageAuthenticate;

		public static readonly ServicePackage ServicesCommon = new ServicePackage();
		public static readonly ServicePackage ServicesCommonAppAuth = new ServicePackage();
		public static readonly AnalyticsPackage Analytics = new AnalyticsPackage();
		public static readonly ITrackService TrackService = new TrackService();

		static Coroutines coroutines;

		internal static void Authenticate()
		{
			if (DapiClientV2.Singleton.CurrentSessionObject == null)
			{
				return;
			}
			ServicesCommon.Client.HasUserAuth = true;
			ServicesCommonAppAuth.Client.HasUserAuth = true;
			if (ServicePackageAuthenticate != null)
			{
				ServicePackageAuthenticate(new ServiceSession(), true);
			}
		}

		public static Coroutines Coroutines
		{
			get
			{
				if (coroutines == null)
				{
					coroutines = ZDKComponent.Initialize().gameObject.AddComponent<Coroutines>();
				}
				return coroutines;
			}
		}
	}
}
