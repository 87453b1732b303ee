// Stands in for the maker's SDK operation result base (Wellezo.Core.Net.Result).
namespace Wellezo.Core.Net
{
	public class Result
	{
		public Result(bool isSuccessful)
		{
			IsSuccessful = isSuccessful;
		}

		public bool IsSuccessful { get; private set; }
	}
}
