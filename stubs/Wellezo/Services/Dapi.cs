// Stands in for the maker's DAPI service (calls by method name with JSON arguments), holding the
// group conversations (chat) in memory: created, joined, subscribed to, messages posted, edited,
// removed and read back. A method it does not hold answers an error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Wellezo.Zdk.Services.Common
{
	public static class Dapi
	{
		// One answer: the data, or the error message (data null).
		public sealed class Reply
		{
			public object Data;
			public string ErrorMessage;

			public Reply(object data, string errorMessage)
			{
				Data = data;
				ErrorMessage = errorMessage;
			}
		}

		sealed class Conversation
		{
			public string Id;
			public Dictionary<string, object> Meta = new Dictionary<string, object>();
			public HashSet<string> Participants = new HashSet<string>();
			public HashSet<string> Subscribers = new HashSet<string>();
			public List<Dictionary<string, object>> Messages = new List<Dictionary<string, object>>();
			public Dictionary<string, string> LastRead = new Dictionary<string, string>();
		}

		static readonly Dictionary<string, Conversation> conversations = new Dictionary<string, Conversation>();
		static long nextMessageId = 1;

		static Reply Ok(object data)
		{
			return new Reply(data, null);
		}

		static Conversation Get(string id, bool create)
		{
			Conversation c;
			if (id != null && !conversations.TryGetValue(id, out c) && create)
			{
				c = new Conversation { Id = id };
				conversations[id] = c;
			}
			conversations.TryGetValue(id ?? string.Empty, out c);
			return c;
		}

		static Dictionary<string, object> Json(Conversation c)
		{
			return new Dictionary<string, object>
			{
				{ "id", c.Id },
				{ "meta", new Dictionary<string, object>(c.Meta) },
				{ "participants", c.Participants.Cast<object>().ToList() },
				{ "messages", c.Messages.Select(m => (object)new Dictionary<string, object>(m)).ToList() }
			};
		}

		static void AddMeta(Conversation c, object meta)
		{
			Dictionary<string, object> dict = meta as Dictionary<string, object>;
			if (dict != null)
			{
				foreach (KeyValuePair<string, object> pair in dict)
				{
					c.Meta[pair.Key] = pair.Value;
				}
			}
		}

		static IEnumerable<string> Strings(object value)
		{
			System.Collections.IEnumerable list = value as System.Collections.IEnumerable;
			if (list == null || value is string)
			{
				return value == null ? new string[0] : new[] { Convert.ToString(value, CultureInfo.InvariantCulture) };
			}
			return list.Cast<object>().Select(o => Convert.ToString(o, CultureInfo.InvariantCulture));
		}

		// Answers method as called by playerId ("zid" in the arguments, where given, names the player).
		public static Reply Call(string playerId, string method, Dictionary<string, object> args)
		{
			args = args ?? new Dictionary<string, object>();
			string zid = args.GetOrDefault("zid", playerId);
			string id = args.GetOrDefault("id", (string)null);
			Conversation c;
			switch (method)
			{
				case "Conversation.create":
				case "Conversation.join":
					c = Get(id, true);
					if (c == null)
					{
						return new Reply(null, "missing conversation id");
					}
					AddMeta(c, args.GetOrDefault("meta", (object)null));
					c.Participants.Add(zid);
					foreach (string s in Strings(args.GetOrDefault("subscribers", (object)null)))
					{
						c.Subscribers.Add(s);
					}
					c.Subscribers.Add(zid);
					return Ok(Json(c));
				case "Conversation.subscribe":
				case "Conversation.unsubscribe":
					c = Get(id, false);
					if (c == null)
					{
						return new Reply(null, "no such conversation");
					}
					if (method == "Conversation.subscribe")
					{
						c.Subscribers.Add(zid);
					}
					else
					{
						c.Subscribers.Remove(zid);
					}
					return Ok(Json(c));
				case "Conversation.remove":
					conversations.Remove(id ?? string.Empty);
					return Ok(new Dictionary<string, object> { { "id", id } });
				case "Conversation.get":
					Dictionary<string, object> found = new Dictionary<string, object>();
					foreach (string each in Strings(args.GetOrDefault("ids", (object)null)))
					{
						c = Get(each, false);
						if (c != null)
						{
							found[each] = Json(c);
						}
					}
					return Ok(new Dictionary<string, object> { { "conversations", found } });
				case "Conversation.message":
					c = Get(id, false);
					if (c == null || !c.Participants.Contains(zid))
					{
						return new Reply(null, "not joined to the conversation");
					}
					Dictionary<string, object> message = new Dictionary<string, object>
					{
						{ "messageID", (nextMessageId++).ToString(CultureInfo.InvariantCulture) },
						{ "zid", zid },
						{ "text", args.GetOrDefault("text", string.Empty) },
						{ "meta", args.GetOrDefault("meta", string.Empty) },
						{ "time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }
					};
					c.Messages.Add(message);
					return Ok(new Dictionary<string, object>(message));
				case "Conversation.editMessage":
				case "Conversation.removeMessage":
				case "Conversation.markRead":
					c = Get(id, false);
					string messageId = args.GetOrDefault("messageID", (string)null);
					Dictionary<string, object> target = c == null ? null : c.Messages.FirstOrDefault(m => (string)m["messageID"] == messageId);
					if (target == null)
					{
						return new Reply(null, "no such message");
					}
					if (method == "Conversation.editMessage")
					{
						target["meta"] = args.GetOrDefault("meta", string.Empty);
					}
					else if (method == "Conversation.removeMessage")
					{
						c.Messages.Remove(target);
					}
					else
					{
						c.LastRead[zid] = messageId;
					}
					return Ok(new Dictionary<string, object>(target));
				case "Conversation.getSubscribedConversations":
					return Ok(new Dictionary<string, object>
					{
						{ "info", conversations.Values.Where(x => x.Subscribers.Contains(zid)).Select(x => (object)new Dictionary<string, object> { { "convId", x.Id } }).ToList() }
					});
				case "Conversation.hideUsers":
				case "Conversation.showUsers":
				case "Conversation.reportUsers":
				case "Conversation.reportMessage":
					return Get(id, false) == null ? new Reply(null, "no such conversation") : Ok(new Dictionary<string, object> { { "id", id } });
			}
			return new Reply(null, "unknown method " + method);
		}
	}
}
