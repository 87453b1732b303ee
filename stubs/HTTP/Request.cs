// Stands in for the HTTP client library the maker's SDK uses (namespace HTTP): a request with
// method, address, headers and body, sent with a callback. A sent request goes to the in-memory
// service host (Wellezo.Zdk.Services.Common.ServiceHost), or to the content server (ContentServer)
// when it is addressed to its host, and completes at once with its reply; where the host serves no
// such path (no other host is reachable from here) the response stays null, as for a failed
// connection.
using System;
using System.Collections.Generic;
using System.Text;
using Wellezo.Zdk.Services.Common;

namespace HTTP
{
	public class Headers
	{
		readonly Dictionary<string, List<string>> values = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

		public void Add(string name, string value)
		{
			List<string> list;
			if (!values.TryGetValue(name, out list))
			{
				list = new List<string>();
				values[name] = list;
			}
			list.Add(value);
		}

		// The first value of the header; null where it is absent.
		public string Get(string name)
		{
			List<string> list;
			return values.TryGetValue(name, out list) && list.Count > 0 ? list[0] : null;
		}
	}

	public class Response
	{
		public int status;
		public string Text;
		public Headers headers = new Headers();
	}

	public class Request
	{
		public static int MaxSimultaneousRequests = 4;
		public static int SendTimeout = 30000;
		public static int ReceiveTimeout = 30000;
		public static int MaximumRetry = 3;
		public static bool AbortRetryIfWriteSucceeds = true;

		public readonly string method;
		public readonly Uri uri;
		public Headers headers = new Headers();
		public byte[] bytes;
		public int artificialLatencyMilliseconds;
		public bool artificialFailure;
		public Action<Uri> OnRedirect;
		public Response response;
		public bool isDone;

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = new Uri(uri);
		}

		public void Send(Action<Request> callback = null)
		{
			response = null;
			if (ContentServer.Serves(uri))
			{
				int status;
				byte[] content = ContentServer.Get(uri, out status);
				response = new Response();
				response.status = status;
				response.Text = content == null ? string.Empty : Encoding.UTF8.GetString(content);
			}
			else
			{
				ServiceHost.Reply reply = ServiceHost.Answer(method, uri.AbsoluteUri, bytes == null ? null : Encoding.UTF8.GetString(bytes), headers.Get);
				if (reply != null)
				{
					response = new Response();
					response.status = reply.Status;
					response.Text = reply.Text;
					foreach (KeyValuePair<string, string> header in reply.Headers)
					{
						response.headers.Add(header.Key, header.Value);
					}
				}
			}
			isDone = true;
			if (callback != null)
			{
				callback(this);
			}
		}
	}

	public static class URL
	{
		public static string Encode(string text)
		{
			return Uri.EscapeDataString(text ?? string.Empty);
		}
	}
}
