using System;
using System.Collections.Generic;
using Service = Wellezo.Zdk.Services.Common.Dapi;

namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The client of the maker's DAPI services: the current player session and immediate calls by
	/// method name, answered by the service as the signed-in player.
	/// </summary>
	public class DapiClientV2
	{
		static DapiClientV2 singleton;

		/// <summary>Batching settings of the DAPI calls; calls here are answered one by one.</summary>
		public static int MaxCallsOneBatch = 20;
		public static int LogMultiCountLimit = 50;
		public static int DapiCallsToBatch = 10;
		public static int DapiCallsToBatchNoDrop = 10;

		public static DapiClientV2 Singleton
		{
			get
			{
				if (singleton == null)
				{
					singleton = new DapiClientV2();
				}
				return singleton;
			}
		}

		/// <summary>
		/// The session the calls go out as: the anonymous session the SDK signs in with.
		/// </summary>
		public WellezoUsersession CurrentSessionObject
		{
			get { return WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Anonymous); }
		}

		public string PlayerId
		{
			get { return CurrentSessionObject == null ? null : CurrentSessionObject.PlayerId; }
		}

		public void CallImmediate(string method, Dictionary<string, object> arguments, Action<DapiResponse> callback)
		{
			Service.Reply reply = PlayerId == null ? new Service.Reply(null, "no session") : Service.Call(PlayerId, method, arguments);
			if (callback != null)
			{
				callback(new DapiResponse(reply.Data, reply.ErrorMessage));
			}
		}

		/// <summary>
		/// Stats are logged as they are tracked, so no queue is left to save.
		/// </summary>
		public void SaveQueuedStatsToNonvolatileStorage(bool offline)
		{
		}
	}
}
