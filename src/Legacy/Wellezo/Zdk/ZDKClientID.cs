namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The client (device family) the game reports itself as to the maker's services.
	/// </summary>
	public enum ZDKClientID
	{
		iPad = 1,
		AndroidPhone = 2,
		AndroidTablet = 3,
		Kindle = 4
	}
}
