// Stands in for the maker's SDK operation results (Wellezo.Core.Net): whether an operation
// succeeded, and on failure its error (a typed reason and a message).
namespace Wellezo.Core.Net
{
	public class ErrorInfo
	{
		public ErrorInfo(object error, string message)
		{
			Error = error;
			Message = message;
		}

		public object Error { get; private set; }
		public string Message { get; private set; }

		public override string ToString()
		{
			return (Error == null ? string.Empty : Error + ": ") + Message;
		}
	}

	public class ErrorInfo<TError> : ErrorInfo
	{
		public ErrorInfo(TError error, string message) : base(error, message)
		{
			Error = error;
		}

		public new TError Error { get; private set; }
	}

	// A failed web call's error: the transport error and the response, if one came.
	public class WebErrorInfo<TError>
	{
		public WebErrorInfo(TError error, Wellezo.Zdk.Services.Common.IWebResponse response)
		{
			Error = error;
			Response = response;
		}

		public TError Error { get; private set; }
		public Wellezo.Zdk.Services.Common.IWebResponse Response { get; private set; }

		public override string ToString()
		{
			return Error + (Response == null ? string.Empty : " (" + Response.Status + ")");
		}
	}

	public class Result
	{
		public Result(bool isSuccessful)
		{
			IsSuccessful = isSuccessful;
		}

		public Result(ErrorInfo errorInfo)
		{
			ErrorInfo = errorInfo;
		}

		public bool IsSuccessful { get; private set; }
		public ErrorInfo ErrorInfo { get; private set; }

		public static Result Success()
		{
			return new Result(true);
		}

		public override string ToString()
		{
			return IsSuccessful ? "Success" : "Failed: " + ErrorInfo;
		}
	}

	public class Result<TSuccess, TError>
	{
		public Result(TSuccess value)
		{
			IsSuccessful = true;
			SuccessValue = value;
		}

		public Result(ErrorInfo<TError> errorInfo)
		{
			ErrorInfo = errorInfo;
		}

		public bool IsSuccessful { get; private set; }
		public TSuccess SuccessValue { get; private set; }
		public ErrorInfo<TError> ErrorInfo { get; private set; }
	}
}
