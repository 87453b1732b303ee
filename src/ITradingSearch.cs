using System.Collections.Generic;

/// <summary>
/// A trading search that TradingService runs page by page: it names its query and parameters,
/// takes each offer found, and says when it has enough or which page comes next.
/// </summary>
public interface ITradingSearch
{
	string QueryId { get; }
	Dictionary<string, object> GetParams();
	bool IsComplete();
	void ProcessResult(TradingOffer offer);
	ITradingSearch Next();
	List<TradingOffer> GetResults();
	void SetNewNumSearch(int numSearch);
	void OnSuccess();
	void OnFailure();
}
