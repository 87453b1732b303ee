using Legacy.Wellezo.Zdk.GuildsModelV2;
using Legacy.Wellezo.Zdk.GuildsV2;

/// <summary>
/// The answer to fetching one co-op's full information: the call's result and, on success, the
/// co-op built from it.
/// </summary>
public class AllianceInfoFetchResult
{
	public CallbackArgs Result { get; private set; }
	public AllianceInfo AllianceInfo { get; private set; }

	public AllianceInfoFetchResult(CallbackArgs<FullGuildDataModel> result)
	{
		Result = result;
		if (result != null && result.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success
			&& result.ResponseContainer != null && result.ResponseContainer.SingleItem != null)
		{
			AllianceInfo = new AllianceInfo(result.ResponseContainer.SingleItem);
		}
	}
}
