namespace Legacy.Wellezo.Zdk.GuildsModelV2
{
	/// <summary>
	/// The guild service's answer code; the service sends it by name and the localization key of
	/// each error is built from the name.
	/// </summary>
	public enum ResultCode
	{
		SUCCESS,
		OFFLINE,
		PLAYER_DATA_IS_BAD,
		PLAYER_NOT_IN_GUILD,
		PLAYER_IN_ANOTHER_GUILD,
		PLAYER_ALREADY_IN_GUILD,
		PLAYER_ALREADY_INVITED,
		PERMISSION_DENIED,
		GUILD_IS_FULL,
		GUILD_NOT_FOUND,
		REQUEST_JOIN_OPEN_GUILD_SUCCEEDED,
		REQUEST_JOIN_CLOSED_GUILD_SUCCEEDED,
		REQUEST_JOIN_INVITE_ACCEPTED
	}
}
