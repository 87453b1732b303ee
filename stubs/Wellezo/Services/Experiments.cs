// Stands in for the maker's experiment service (optimize/v3), served by ServiceHost. It holds the
// assignments that a caller or a test sets with Assign: a variant (and the variant's variables) of an
// experiment for one player, or for every player when no player is named; a player's own assignment
// wins. An assignment request answers each experiment asked for with the player's assignment, and an
// experiment it holds none of with the server's error for an experiment it does not know
// (EXPERIMENT_DOES_NOT_EXIST). A batch of logged events is taken and each event acknowledged as
// logged. Replies carry a "data" list, one entry per entry of the request, as the callers parse it.
using System.Collections.Generic;

namespace Wellezo.Zdk.Services.Common
{
	public static class Experiments
	{
		sealed class Assignment
		{
			public string Variant;
			public Dictionary<string, object> Variables;
		}

		static readonly Dictionary<string, Assignment> assignments = new Dictionary<string, Assignment>();

		public static void Assign(string experiment, string variant, Dictionary<string, object> variables = null, string playerId = null)
		{
			assignments[Key(playerId, experiment)] = new Assignment { Variant = variant, Variables = variables };
		}

		static string Key(string playerId, string experiment)
		{
			return (playerId ?? string.Empty) + "/" + experiment;
		}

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

			object asked, player;
			payload.TryGetValue(events ? "events" : "assignments", out asked);
			payload.TryGetValue("playerId", out player);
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
				else
				{
					Assignment assignment;
					if (assignments.TryGetValue(Key(player as string, experiment as string), out assignment) || assignments.TryGetValue(Key(null, experiment as string), out assignment))
					{
						answer["variant"] = assignment.Variant;
						if (assignment.Variables != null)
						{
							answer["variables"] = new Dictionary<string, object>(assignment.Variables);
						}
					}
					else
					{
						answer["error"] = new Dictionary<string, object> { { "code", "EXPERIMENT_DOES_NOT_EXIST" }, { "message", "Experiment " + experiment + " does not exist" } };
					}
				}
				data.Add(answer);
			}
			return new ServiceHost.Reply(200, new Dictionary<string, object> { { "data", data } });
		}
	}
}
