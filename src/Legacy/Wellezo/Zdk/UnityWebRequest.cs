namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The settings of the SDK's engine web requests: how long one may take.
	/// </summary>
	public static class UnityWebRequest
	{
		public static int TimeOutSeconds = 30;
	}
}
