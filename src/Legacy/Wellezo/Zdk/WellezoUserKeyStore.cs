namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The SDK's store of per-user keys, handed to the SDK when it is set up.
	/// </summary>
	public class WellezoUserKeyStore
	{
	}
}
