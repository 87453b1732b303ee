// Stands in for the maker's experiment service (optimize/v3), served by ServiceHost. No experiment
// is configured on it, so an assignment request answers each experiment asked for with no variant,
// and a batch of logged events is taken and each event acknowledged as logged. Replies carry a
// "data" list, one entry per entry of the request, as the callers parse it.
using System.Collections.Generic;

namespace Wellezo.Zdk.Services.Common
{
	public static class Experiments
	{
		public static ServiceHost.Reply Answer(string method, string[] path, Dictionary<string, object> payload)
		{
			int n = path.Length;
			if (method != "POST" || payload == null || n < 3 || path[n - 3] != "optimize" || path[n - 2] != "v3")
			{
				return null;
			}
			bool events = path[n - 1] == "events";
			if (!events && path[n - 1] != "assignments")
			{
				return null;
			}

			object asked;
			payload.TryGetValue(events ? "events" : "assignments", out asked);
			List<object> data = new List<object>();
			foreach (object item in asked as List<object> ?? new List<object>())
			{
				Dictionary<string, object> entry = item as Dictionary<string, object>;
				if (entry == null)
				{
					continue;
				}
				object experiment;
				entry.TryGetValue("experiment", out experiment);
				Dictionary<string, object> answer = new Dictionary<string, object>();
				answer["experiment"] = experiment;
				if (events)
				{
					object type;
					entry.TryGetValue("type", out type);
					answer["type"] = type;
					answer["success"] = true;
				}
				data.Add(answer);
			}
			return new ServiceHost.Reply(200, new Dictionary<string, object> { { "data", data } });
		}
	}
}
