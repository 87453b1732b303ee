// Stands in for the maker's HTTP service client (Wellezo.Zdk.Services.Common): requests to the
// game's web services. No service host is reachable here, so each request completes at once with a
// 503 (service unavailable) response and no value.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Wellezo.Zdk.Services.Common
{
	public interface IServiceClient
	{
		Task<ServiceClientResult<string>> SimpleRequestString(string url, WebMethod method, Dictionary<string, object> payload, Dictionary<string, string> headers);

		// Completes once the services can be called.
		Task WaitForReady();

		// Whether a player has signed in to the services.
		bool HasUserAuth { get; }
	}

	public class ServiceClientBase : IServiceClient
	{
		sealed class Unavailable : IWebResponse
		{
			public int Status { get { return 503; } }
			public string Text { get { return string.Empty; } }
		}

		public bool HasUserAuth { get; set; }

		public Task WaitForReady()
		{
			return Task.CompletedTask;
		}

		public Task<ServiceClientResult<string>> SimpleRequestString(string url, WebMethod method, Dictionary<string, object> payload, Dictionary<string, string> headers)
		{
			return Task.FromResult(new ServiceClientResult<string>(TransportError.None, url, new Unavailable(), "service unavailable", null, false));
		}
	}

	// The signed-in session the service packages report on authentication.
	public class ServiceSession
	{
	}
}
