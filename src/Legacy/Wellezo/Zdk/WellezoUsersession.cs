using System;

namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// One signed-in player session on one network: the player's id, the network's user id (zid) and
	/// the session token the services take.
	/// </summary>
	public class WellezoUsersession
	{
		/// <summary>
		/// Raised with (new id, old id) when the player id of a session changes.
		/// </summary>
		public static event Action<string, string> PlayerIDChanged;

		string playerId;

		public WellezoUsersession(ZDKSNID snId, long zid, string playerId, string sessionToken)
		{
			SnId = snId;
			Zid = zid;
			this.playerId = playerId;
			SessionToken = sessionToken;
		}

		public ZDKSNID SnId { get; private set; }
		public long Zid { get; private set; }
		public string SessionToken { get; private set; }

		public string UserId
		{
			get { return WellezoConvert.ToStringInvariant(Zid); }
		}

		public string PlayerId
		{
			get { return playerId; }
			set
			{
				string oldId = playerId;
				playerId = value;
				if (oldId != value && PlayerIDChanged != null)
				{
					PlayerIDChanged(value, oldId);
				}
			}
		}
	}
}
