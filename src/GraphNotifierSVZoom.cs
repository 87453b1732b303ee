/*
 * Listens for chat-client messages and keeps only those that start with the fixed prefix. It pulls
 * the quoted msg value out of the JSON-like remainder and passes it to HandleGraphNotification.
 */
using System;
using Wellezo.Zdk.Services.Graph;
using Wellezo.Zdk.Services.Common;

public class GraphNotifierSVZoom : GraphNotifierCommon
{
	const string Idarwin = "idarwin from:wellezo.api.graph msg:";
	readonly SVZoomClient zoomClient;
	public GraphNotifierSVZoom(SVZoomClient zoomClient, ServiceClientBase serviceClient)
		: base(serviceClient)
	{
		this.zoomClient = zoomClient;
		this.zoomClient.MessageReceived += OnZoomCommandReceived;
	}

	protected void OnZoomCommandReceived(string from, string command)
	{
		if (!command.StartsWith(Idarwin))
		{
			return;
		}

		// Example: a remainder of {\"msg\":\"abc\"} unescapes to {"msg":"abc"}. The msg search
		// finds index 1, which leaves abc"}, and cutting at the last "} yields abc. A match at
		// index 0 is skipped, so an empty msg value is never passed on.
		string jsonPayload = command.Substring(Idarwin.Length).Replace("\\\"", "\"");
		const string searchString = "\"msg\":\"";
		int endIdx = jsonPayload.IndexOf(searchString);
		if (endIdx > 0)
		{
			jsonPayload = jsonPayload.Substring(endIdx + searchString.Length);
			endIdx = jsonPayload.LastIndexOf("\"}");
			if (endIdx > 0)
			{
				jsonPayload = jsonPayload.Substring(0, endIdx);
				HandleGraphNotification(jsonPayload);
			}
		}
	}
}
