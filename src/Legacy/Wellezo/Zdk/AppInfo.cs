namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// What the SDK knows of an app: its id and the secret its app-authorized calls carry. This build
	/// holds no app secret, so the secret is empty.
	/// </summary>
	public class AppInfo
	{
		AppInfo(string appId)
		{
			Secret = string.Empty;
		}

		public string Secret { get; private set; }

		public static AppInfo Get(string appId)
		{
			return new AppInfo(appId);
		}
	}
}
