namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The settings of the SDK's tracking calls: how often and how far apart a failed call is retried.
	/// </summary>
	public static class DAPICallV2_Track
	{
		public static int MaxRetry = 3;
		public static float RetryIntervalInc = 2f;
		public static bool UseOldFacebookCodePath;
	}
}
