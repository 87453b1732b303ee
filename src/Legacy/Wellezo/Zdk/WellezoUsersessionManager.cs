using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The player's sessions by network. The SDK signs the player in anonymously when it starts,
	/// as the same player on this device each time (the account's id is kept in PlayerPrefs); no
	/// social network sign-in happens here, so other networks have no session.
	/// </summary>
	public class WellezoUsersessionManager
	{
		static WellezoUsersessionManager singleton;

		readonly Dictionary<ZDKSNID, WellezoUsersession> sessions = new Dictionary<ZDKSNID, WellezoUsersession>();

		public static WellezoUsersessionManager Singleton
		{
			get
			{
				if (singleton == null)
				{
					singleton = new WellezoUsersessionManager();
				}
				return singleton;
			}
		}

		const string kAnonymousZidPref = "ZDK.AnonymousZid";

		WellezoUsersessionManager()
		{
			long zid;
			if (!long.TryParse(UnityEngine.PlayerPrefs.GetString(kAnonymousZidPref, ""), out zid) || zid <= 0)
			{
				Random random = new Random();
				zid = 1 + (long)(random.NextDouble() * 999999999999L);
				UnityEngine.PlayerPrefs.SetString(kAnonymousZidPref, WellezoConvert.ToStringInvariant(zid));
			}
			sessions[ZDKSNID.Anonymous] = new WellezoUsersession(ZDKSNID.Anonymous, zid,
				WellezoConvert.ToStringInvariant(zid), Guid.NewGuid().ToString("N"));
		}

		/// <summary>
		/// The session signed in on snid, or null. validOnly is kept for the SDK's signature; every
		/// session held here is valid.
		/// </summary>
		public WellezoUsersession GetSession(ZDKSNID snid, bool validOnly = true)
		{
			WellezoUsersession session;
			return sessions.TryGetValue(snid, out session) ? session : null;
		}
	}
}
