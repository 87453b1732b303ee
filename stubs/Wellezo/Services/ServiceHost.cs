// Stands in for the hosts of the game's web services: one in-memory server that the service client
// (ServiceClientBase) and the HTTP client (HTTP.Request) send their requests to. It routes a
// request by its method and URL path to the service that serves it (Experiments, Trading, the
// game server's cruise ship functions in CruiseShips) and, as
// the real hosts do, puts the server's current Unix time in an X-Timestamp header of the reply to
// any request that asks for it with an x-request-timestamp header. A path that no service serves
// gets no reply (null); each client answers that in its own way.
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZMiniJSON;

namespace Wellezo.Zdk.Services.Common
{
	public static class ServiceHost
	{
		public sealed class Reply
		{
			public readonly int Status;
			public readonly string Text;
			public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();

			public Reply(int status, object body)
			{
				Status = status;
				Text = body == null ? string.Empty : Json.Serialize(body);
			}
		}

		// method is the HTTP verb, body the request's JSON text (or null), header gives a request
		// header's value by name (null where absent).
		public static Reply Answer(string method, string url, string body, Func<string, string> header)
		{
			method = method.ToUpperInvariant();
			string[] path = PathOf(url);
			Dictionary<string, object> payload = body == null ? null : Json.Deserialize(body) as Dictionary<string, object>;

			Reply reply = Experiments.Answer(method, path, payload) ?? Trading.Answer(method, path, payload)
				?? CruiseShips.Answer(method, path, payload, header);
			if (header("x-request-timestamp") != null)
			{
				if (reply == null)
				{
					reply = new Reply(200, null);
				}
				reply.Headers["X-Timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
			}
			return reply;
		}

		// The segments of the URL's path, without scheme, host and query.
		static string[] PathOf(string url)
		{
			int query = url.IndexOf('?');
			if (query >= 0)
			{
				url = url.Substring(0, query);
			}
			int scheme = url.IndexOf("://", StringComparison.Ordinal);
			if (scheme >= 0)
			{
				int slash = url.IndexOf('/', scheme + 3);
				url = slash < 0 ? string.Empty : url.Substring(slash);
			}
			return url.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
