namespace Legacy.Wellezo.Zdk.GuildsModelV2
{
	/// <summary>
	/// Whether anyone may join a club at once (OPEN) or joining takes a request the leaders accept
	/// (CLOSED).
	/// </summary>
	public enum GuildInviteStatus
	{
		OPEN,
		CLOSED
	}
}
