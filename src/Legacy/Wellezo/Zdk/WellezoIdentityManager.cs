namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The SDK's identity (sign-in) manager; it signs in through the DAPI client it is set up with.
	/// </summary>
	public static class WellezoIdentityManager
	{
		static DapiClientV2 client;

		public static void Initialize(DapiClientV2 dapi)
		{
			client = dapi;
		}
	}
}
