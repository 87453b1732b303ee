// Stands in for the maker's SDK web-call component (Wellezo.Core.Net.WellezoHttpCall): builds an
// HTTP request from the address, body, headers and method and sends it, handing the finished
// request to the callback.
using System;
using System.Collections.Generic;
using System.Text;

namespace Wellezo.Core.Net
{
	public class WellezoHttpCall : UnityEngine.MonoBehaviour
	{
		public bool lowPriority;

		public void ZGCall(string url, Dictionary<string, object> payload, Dictionary<string, string> headers, string method, Action<HTTP.Request> callback)
		{
			HTTP.Request request = new HTTP.Request(method, url);
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> header in headers)
				{
					request.headers.Add(header.Key, header.Value);
				}
			}
			if (payload != null)
			{
				request.bytes = Encoding.UTF8.GetBytes(Legacy.Wellezo.Zdk.ZMiniJSON.Json.Serialize(payload));
			}
			request.Send(callback);
		}
	}
}
