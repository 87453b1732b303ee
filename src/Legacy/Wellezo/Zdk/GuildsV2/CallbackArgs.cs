using Legacy.Wellezo.Zdk.GuildsModelV2;

namespace Legacy.Wellezo.Zdk.GuildsV2
{
	/// <summary>
	/// What a guild service call answered: how it ended, the service's code and message, and any
	/// data the caller attaches on the way.
	/// </summary>
	public class CallbackArgs
	{
		public Result Result;
		public ResultCode ResponseCodeAsEnum;
		public string ResponseMessage;
		public string ExtraData;

		/// <summary>The service's code by name.</summary>
		public string ResponseCode
		{
			get { return ResponseCodeAsEnum.ToString(); }
		}

		public CallbackArgs(string responseMessage)
		{
			ResponseMessage = responseMessage ?? string.Empty;
		}
	}

	/// <summary>
	/// A guild service answer with its typed payload.
	/// </summary>
	public class CallbackArgs<T> : CallbackArgs where T : ILoadJson, new()
	{
		public ResponseContainer<T> ResponseContainer;

		public CallbackArgs(string responseMessage) : base(responseMessage)
		{
		}
	}
}
