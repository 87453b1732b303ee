namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The SDK's experiment assignments; it asks through the DAPI client it is set up with.
	/// </summary>
	public static class WellezoExperimentManager
	{
		static DapiClientV2 client;

		public static void Initialize(DapiClientV2 dapi)
		{
			client = dapi;
		}
	}
}
