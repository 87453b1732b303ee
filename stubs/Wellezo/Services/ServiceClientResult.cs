// Stands in for the maker's SDK service-call result (Wellezo.Zdk.Services.Common): the transport
// error if any, the request and response, and the reply's value.
namespace Wellezo.Zdk.Services.Common
{
	public enum TransportError
	{
		None,
		InternalError
	}

	public enum WebMethod
	{
		Get,
		Post,
		Put,
		Delete
	}

	public interface IWebResponse
	{
		int Status { get; }
		string Text { get; }
	}

	public class ServiceClientResult<T> : Wellezo.Core.Net.Result
	{
		public ServiceClientResult(TransportError error, object request, IWebResponse response, string errorMessage, T responseValue, bool isSuccessful) : base(isSuccessful)
		{
			Request = request;
			Response = response;
			ResponseValue = responseValue;
		}

		public object Request { get; private set; }
		public IWebResponse Response { get; private set; }
		public T ResponseValue { get; private set; }
	}
}
