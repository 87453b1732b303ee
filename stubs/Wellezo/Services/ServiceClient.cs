// Stands in for the maker's HTTP service client (Wellezo.Zdk.Services.Common): requests to the
// game's web services. A request goes, with its payload as JSON, to the in-memory ServiceHost and
// completes at once with the host's reply; a path that no service serves answers 404 with an error
// body, as the services' gateway does for an unknown function.
using System.Collections.Generic;
using System.Threading.Tasks;
using Legacy.Wellezo.Zdk.ZMiniJSON;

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
		sealed class WebResponse : IWebResponse
		{
			readonly ServiceHost.Reply reply;

			public WebResponse(ServiceHost.Reply reply)
			{
				this.reply = reply;
			}

			public int Status { get { return reply.Status; } }
			public string Text { get { return reply.Text; } }
		}

		public bool HasUserAuth { get; set; }

		public Task WaitForReady()
		{
			return Task.CompletedTask;
		}

		public Task<ServiceClientResult<string>> SimpleRequestString(string url, WebMethod method, Dictionary<string, object> payload, Dictionary<string, string> headers)
		{
			string verb = method.ToString().ToUpperInvariant();
			ServiceHost.Reply reply = ServiceHost.Answer(verb, url, payload == null ? null : Json.Serialize(payload), name =>
			{
				string value;
				return headers != null && headers.TryGetValue(name, out value) ? value : null;
			});
			if (reply == null)
			{
				Dictionary<string, object> error = new Dictionary<string, object>
				{
					{ "category", "service" },
					{ "code", 404L },
					{ "message", "No function at " + verb + " " + url }
				};
				reply = new ServiceHost.Reply(404, new Dictionary<string, object> { { "status_code", "404" }, { "error_data", error } });
			}
			bool successful = reply.Status >= 200 && reply.Status < 300;
			return Task.FromResult(new ServiceClientResult<string>(TransportError.None, url, new WebResponse(reply), successful ? null : reply.Text, reply.Text, successful));
		}
	}

	// The signed-in session the service packages report on authentication.
	public class ServiceSession
	{
	}
}
