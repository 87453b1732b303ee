namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The social networks a player session can be signed in through; Facebook is network 1.
	/// </summary>
	public enum ZDKSNID
	{
		Anonymous = 0,
		Facebook = 1,
		Google = 2,
		GoogleGames = 3,
		WellezoWithFriends = 4
	}
}
