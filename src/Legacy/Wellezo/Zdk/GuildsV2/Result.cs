namespace Legacy.Wellezo.Zdk.GuildsV2
{
	/// <summary>
	/// How a guild service call ended: NotSet until it has, Success, NetworkFail where no session or
	/// connection let it reach the service, MethodFail where the service refused it (the reason is in
	/// the ResultCode).
	/// </summary>
	public enum Result
	{
		NotSet,
		Success,
		NetworkFail,
		MethodFail
	}
}
