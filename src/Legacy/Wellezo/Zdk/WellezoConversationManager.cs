using System;
using System.Collections.Generic;
using System.Linq;

namespace Legacy.Wellezo.Zdk
{
	/**
	 * \addtogroup ZDK DAPI
	 * @{
	 */
	public static class WellezoConversationManager
	{
		/**
		 * The overall callback to be used for all Conversation API http requests.
		 *
		 * \param[out] data The raw data of the response.
		 * \param[out] errorMessage Possible error may happen. This parameter provides a detailed description of the error. This paramater is null if the call is succesful.
		 */
		public delegate void WellezoConversationCallback(Dictionary<string, object> data, string errorMessage);

		/// <summary>
		/// Every Conversation request goes through here, so callbacks always get exactly one of
		/// data or errorMessage, and the other is null.
		/// </summary>
		private static void CommonDapiCall(string method, Dictionary<string, object> arguments, WellezoConversationCallback callback)
		{
			// The response handler runs when DapiClientV2 delivers the response, not before
			// CallImmediate returns, so callers must not expect data on return.
			DapiClientV2.Singleton.CallImmediate(method, arguments, delegate (DapiResponse response) {
				// On error, only the message is passed on. No partial data reaches the callback.
				if (response.Error)
				{
					if (callback != null)
					{
						callback(null, response.ErrorMessage);
					}
				}
				else
				{
					// The cast assumes a successful response body is a JSON object. Any other
					// shape throws here, inside the response handler, before the callback runs.
					Dictionary<string, object> dictionary = (Dictionary<string, object>) response.Data;
					// A null callback makes the request fire-and-forget. The response is still
					// parsed, and the result is discarded.
					if (callback != null)
					{
						callback(dictionary, null);
					}
				}
			});
		}

		/**
		 * Allows you to join a group conversation. Joining allows setting a meta field to mark the player as a participant in the conversation and is required in order to send messages to the conversation.  The API itself will only allow you to retrieve messages if you are joined into the conversation, however it's expected for client applications to hide messages from the user if they're not joined to the conversation.
		 *
		 * \param[in] conversationId A unique identifier. It is used when you create, get, message or remove a conversation
		 * \param[in] zid The ZID of a player (optional, default value is apps own ZID)
		 * \param[in] meta (optional) A Dictionary of key-value pairs that contains meta information about the conversation
		 * \param[in] subscribers (optional) An array of ZIDs to subscribe to this conversation
		 * \param[in] accessType (optional) App must have permissions to add multiple ZID's if choosing to use subscribers param.
		 * \param[in] filterZids (optional) This will enable you to query for other participating ZIDs\n
		 * The query will return msgs with filterZids in the "onst" attribute\n
		 *
		 * \param[in] filterAttributes (optional) This will also allow you to query for other msgs prefixed with "custom_"
		 * Standard attributes include [zid, created, text]
		 *
		 * \param[in] begin Messages published at or after this many seconds from the creation of the conversation will be returned (using message created time)
		 * \param[in] end Messages published at or before this many seconds from the creation of the conversation will be returned. If begin or end is larger than age of the conversation, 0 messages will be returned
		 * \param[in] limit Limits result set to the newest N messages (based on message created time). If present with 'begin' the N limit is applied first, then the 'begin' date affects the messages returned
		 * \param[in] version API version number
		 * \param[in] apiTimeMS Debug info. For site-tracking purposes. This is timestamp in milliseconds relative to request time.
		 * \param[in] networkCallTimeMS Debug info. For site-tracking purposes. This is the duration of the network call in milliseconds.
		 * \param[in] callback The callback of the Conversation API
		 */
		public static void Join(string conversationId, string zid, Dictionary<string, object> meta, List<string> subscribers, string accessType, List<string> filterAttributes, List<string> filterZids, string begin, string end, string limit, string version, string apiTimeMS, string networkCallTimeMS, WellezoConversationCallback callback)
		{
			// Join builds the same filter shape as GetConversation. Keep the two in step when
			// changing either.
			Dictionary<String, Object> argumentDictionary = new Dictionary<string, object>();

			// The filters, range and debug maps are created up front but attached only when a
			// value needs them. Empty ones are never sent.
			Dictionary<String, Object> filters = new Dictionary<string, object>();
			Dictionary<String, Object> range = new Dictionary<string, object>();
			Dictionary<String, Object> debug = new Dictionary<string, object>();

			// The id is always sent, even when null. Unlike the optional fields, it has no guard.
			argumentDictionary["id"] = conversationId;

			// A null or empty zid leaves the key out, so the server uses the app's own zid.
			if (!String.IsNullOrEmpty(zid))
			{
				// Add throws on a duplicate key. That is safe here only because "zid" is set
				// nowhere else in this method.
				argumentDictionary.Add("zid", zid);
			}

			if (meta != null)
			{
				argumentDictionary["meta"] = meta;
			}

			if (subscribers != null)
			{
				argumentDictionary["subscribers"] = subscribers;
			}

			if (!string.IsNullOrEmpty(accessType))
			{
				argumentDictionary["accessType"] = accessType;
			}

			// Several optional filters share one filters map. Each branch re-assigns the same
			// object, so setting it twice is harmless and all filter keys add up. For example,
			// filterZids plus limit sends filters = { zids, range: { limit } }.
			if (filterAttributes != null)
			{
				argumentDictionary["filters"] = filters;
				filters["attrs"] = filterAttributes;
			}

			if (filterZids != null)
			{
				argumentDictionary["filters"] = filters;
				filters["zids"] = filterZids;
			}

			// begin, end and limit are forwarded as strings, unparsed. The server applies limit
			// first, then begin.
			if (!String.IsNullOrEmpty(begin))
			{
				argumentDictionary["filters"] = filters;
				filters["range"] = range;
				range["begin"] = begin;
			}

			if (!String.IsNullOrEmpty(end))
			{
				argumentDictionary["filters"] = filters;
				filters["range"] = range;
				range["end"] = end;
			}

			if (!String.IsNullOrEmpty(limit))
			{
				argumentDictionary["filters"] = filters;
				filters["range"] = range;
				range["limit"] = limit;
			}

			// version uses Add rather than the indexer. A second "version" insert would throw.
			if (!String.IsNullOrEmpty(version))
			{
				argumentDictionary.Add("version", version);
			}

			// Both debug timings share one debug map, so either one alone, or both, yields a
			// single debug object.
			if (!String.IsNullOrEmpty(apiTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["apiTimeMS"] = apiTimeMS;
			}

			if (!String.IsNullOrEmpty(networkCallTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["networkCallTimeMS"] = networkCallTimeMS;
			}

			CommonDapiCall("Conversation.join", argumentDictionary, callback);
		}

		/**
		 * Creates a conversation in which players can exchange messages. Returns an error if id has already been used.
		 *
		 * \param[in] conversationId A unique identifier. It is used when you create, get, message or remove a conversation
		 * \param[in] zid The ZID of a player (optional, default value is apps own ZID)
		 * \param[in] meta (optional) A Dictionary of key-value pairs that contains meta information about the conversation
		 * \param[in] subscribers (optional) An array of ZIDs to subscribe to this conversation
		 * \param[in] accessType (optional) App must have permissions to add multiple ZID's if choosing to use subscribers param.
		 * \param[in] permissions (optional)  The permissions (or filters) that need to be passed in to use Conversation requests such as "Get" and "Join"
		 * \param[in] version API version number
		 * \param[in] apiTimeMS Debug info. For site-tracking purposes. This is timestamp in milliseconds relative to request time.
		 * \param[in] networkCallTimeMS Debug info. For site-tracking purposes. This is the duration of the network call in milliseconds.
		 * \param[in] callback The callback of the Conversation API
		 */
		public static void Create(string conversationId, string zid, Dictionary<string, object> meta, List<string> subscribers, string accessType, List<string> permissions, string version, string apiTimeMS, string networkCallTimeMS, WellezoConversationCallback callback)
		{
			// Create shares Join's id, zid, meta, subscribers and accessType handling, and adds a
			// permissions list in place of the query filters.
			Dictionary<String, Object> argumentDictionary = new Dictionary<string, object>();
			Dictionary<String, Object> debug = new Dictionary<string, object>();

			// The server rejects a conversationId that has already been used.
			argumentDictionary["id"] = conversationId;

			if(!String.IsNullOrEmpty(zid))
			{
				argumentDictionary["zid"] = zid;
			}

			if(meta != null)
			{
				argumentDictionary["meta"] = meta;
			}

			if(subscribers != null)
			{
				argumentDictionary["subscribers"] = subscribers;
			}

			if(!string.IsNullOrEmpty(accessType))
			{
				argumentDictionary["accessType"] = accessType;
			}

			// An empty permissions list is still sent. Only null leaves the key out.
			if(permissions != null)
			{
				argumentDictionary["permissions"] = permissions;
			}

			if(!String.IsNullOrEmpty(version))
			{
				argumentDictionary["version"] = version;
			}

			if (!String.IsNullOrEmpty(apiTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["apiTimeMS"] = apiTimeMS;
			}

			if (!String.IsNullOrEmpty(networkCallTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["networkCallTimeMS"] = networkCallTimeMS;
			}

			CommonDapiCall("Conversation.create", argumentDictionary, callback);
		}

		/**
		 * Retrieves the conversation object from Conversation API.
		 *
		 * \param[in] conversationIds The unique identifiers of the conversations that you wish to retrieve. 
		 * \param[in] zid The ZID of a player making the call.
		 * \param[in] filterAttributes (optional) Allow you to query for other msgs prefixed with "custom_"
		 * \param[in] filterZids 
		 * Example: filterZids ["123","456","789"]
		 * ==> query for messages which "onst" attribute is in ["123","456","789"]
		 *
		 * \param[in] begin Optional. Messages published at or after this many seconds from the creation of the conversation will be returned (using message created time)
		 * \param[in] end Optional. Messages published at or before this many seconds from the creation of the conversation will be returned. If begin or end is larger than age of the conversation, 0 messages will be returned
		 * \param[in] limit Limits result set to the newest N messages (based on message created time). If present with 'begin' the N limit is applied first, then the 'begin' date affects the messages returned
		 * \param[in] version API version number
		 * \param[in] apiTimeMS Debug info. For site-tracking purposes. This is timestamp in milliseconds relative to request time.
		 * \param[in] networkCallTimeMS Debug info. For site-tracking purposes. This is the duration of the network call in milliseconds.
		 * \param[in] callback The callback of the Conversation API
		 */
		public static void GetConversation(List<string> conversationIds, string zid, List<string> filterAttributes, List<string> filterZids, string begin, string end, string limit, string version, string apiTimeMS, string networkCallTimeMS, WellezoConversationCallback callback)
		{
			// GetConversation sends "ids" as a list, unlike the single "id" used by every other
			// request in this class.
			Dictionary<String, Object> argumentDictionary = new Dictionary<string, object>();

			Dictionary<String, Object> filters = new Dictionary<string, object>();
			Dictionary<String, Object> range = new Dictionary<string, object>();
			Dictionary<String, Object> debug = new Dictionary<string, object>();

			// conversationIds is sent as given. A null list is still put into the request under
			// "ids".
			argumentDictionary["ids"] = conversationIds;

			if (!string.IsNullOrEmpty(zid))
			{
				argumentDictionary["zid"] = zid;
			}

			if (filterAttributes != null)
			{
				argumentDictionary["filters"] = filters;
				filters["attrs"] = filterAttributes;
			}

			if (filterZids != null)
			{
				argumentDictionary["filters"] = filters;
				filters["zids"] = filterZids;
			}

			// Range keys are added only for non-empty strings, so "" behaves like an omitted
			// bound.
			if (!String.IsNullOrEmpty(begin))
			{
				argumentDictionary["filters"] = filters;
				filters["range"] = range;
				range["begin"] = begin;
			}

			if (!String.IsNullOrEmpty(end))
			{
				argumentDictionary["filters"] = filters;
				filters["range"] = range;
				range["end"] = end;
			}

			if (!String.IsNullOrEmpty(limit))
			{
				argumentDictionary["filters"] = filters;
				filters["range"] = range;
				range["limit"] = limit;
			}

			if (!String.IsNullOrEmpty(version))
			{
				argumentDictionary.Add("version", version);
			}

			if (!String.IsNullOrEmpty(apiTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["apiTimeMS"] = apiTimeMS;
			}

			if (!String.IsNullOrEmpty(networkCallTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["networkCallTimeMS"] = networkCallTimeMS;
			}

			CommonDapiCall("Conversation.get", argumentDictionary, callback);
		}

		/**
		 * Deletes a conversation, provided you are the conversation creator. Also associated messages will be no longer available.
		 *
		 * \param[in] conversationId The unique identifier of the conversation that you wish to remove. 
		 * \param[in] zid The ZID of a player (optional, default value is apps own ZID)
		 * \param[in] version API version number
		 * \param[in] apiTimeMS Debug info. For site-tracking purposes. This is timestamp in milliseconds relative to request time.
		 * \param[in] networkCallTimeMS Debug info. For site-tracking purposes. This is the duration of the network call in milliseconds.
		 * \param[in] callback The callback of the Conversation API
		 */
		public static void RemoveConversation(string conversationId, string zid, string version, string apiTimeMS, string networkCallTimeMS, WellezoConversationCallback callback)
		{
			// Only the conversation creator can remove it, and its messages go with it.
			Dictionary<String, Object> argumentDictionary = new Dictionary<string, object>();
			Dictionary<String, Object> debug = new Dictionary<string, object>();

			// Add is safe here because the dictionary is new and empty.
			argumentDictionary.Add("id", conversationId);

			if(!String.IsNullOrEmpty(zid))
			{
				argumentDictionary["zid"] = zid;
			}

			if(!String.IsNullOrEmpty(version))
			{
				argumentDictionary.Add("version", version);
			}

			if (!String.IsNullOrEmpty(apiTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["apiTimeMS"] = apiTimeMS;
			}

			if (!String.IsNullOrEmpty(networkCallTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["networkCallTimeMS"] = networkCallTimeMS;
			}

			CommonDapiCall("Conversation.remove", argumentDictionary, callback);
		}

		/**
		 * Subscribes you to a conversation the creator has given you access to. When you subscribe to a conversation, it will be modified for the Conversation.getSubscribedConversations request and messages will be included for Conversation.get and Conversation.message requests.
		 *
		 * \param[in] conversationId The unique identifier of the conversation to subscribe to. 
		 * \param[in] zid The ZID of a player (optional, default value is apps own ZID)
		 * \param[in] version API version number
		 * \param[in] apiTimeMS Debug info. For site-tracking purposes. This is timestamp in milliseconds relative to request time.
		 * \param[in] networkCallTimeMS Debug info. For site-tracking purposes. This is the duration of the network call in milliseconds.
		 * \param[in] callback The callback of the Conversation API
		 */
		public static void Subscribe(string conversationId, string zid, string version, string apiTimeMS, string networkCallTimeMS, WellezoConversationCallback callback)
		{
			// Subscribing affects what getSubscribedConversations lists, and whether messages
			// appear in get and message responses.
			Dictionary<String, Object> argumentDictionary = new Dictionary<string, object>();
			Dictionary<String, Object> debug = new Dictionary<string, object>();

			argumentDictionary["id"] = conversationId;

			if (!string.IsNullOrEmpty(zid))
			{
				argumentDictionary["zid"] = zid;
			}

			if(!String.IsNullOrEmpty(version))
			{
				argumentDictionary.Add("version", version);
			}

			if (!String.IsNullOrEmpty(apiTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["apiTimeMS"] = apiTimeMS;
			}

			if (!String.IsNullOrEmpty(networkCallTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["networkCallTimeMS"] = networkCallTimeMS;
			}

			CommonDapiCall("Conversation.subscribe", argumentDictionary, callback);
		}

		/**
		 * Unsubscribe you from a conversation. Unsubscribing allows to remove a conversation from the Conversation.getSubscribedConversations request and prevent messages from being returned.
		 *
		 * \param[in] conversationId The unique identifier of the conversation to unsubscribe from. 
		 * \param[in] zid The ZID of a player (optional, default value is apps own ZID)
		 * \param[in] version API version number
		 * \param[in] apiTimeMS Debug info. For site-tracking purposes. This is timestamp in milliseconds relative to request time.
		 * \param[in] networkCallTimeMS Debug info. For site-tracking purposes. This is the duration of the network call in milliseconds.
		 * \param[in] callback The callback of the Conversation API
		 */
		public static void Unsubscribe(string conversationId, string zid, string version, string apiTimeMS, string networkCallTimeMS, WellezoConversationCallback callback)
		{
			// Unsubscribe mirrors Subscribe key for key. Only the method name differs.
			Dictionary<String, Object> argumentDictionary = new Dictionary<string, object>();
			Dictionary<String, Object> debug = new Dictionary<string, object>();

			argumentDictionary["id"] = conversationId;

			if(!string.IsNullOrEmpty(zid))
			{
				argumentDictionary["zid"] = zid;
			}

			if(!String.IsNullOrEmpty(version))
			{
				argumentDictionary.Add("version", version);
			}

			if (!String.IsNullOrEmpty(apiTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["apiTimeMS"] = apiTimeMS;
			}

			if (!String.IsNullOrEmpty(networkCallTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["networkCallTimeMS"] = networkCallTimeMS;
			}

			CommonDapiCall("Conversation.unsubscribe", argumentDictionary, callback);
		}
	
		/**
		 * Allows you to submit a message to a conversation.
		 *
		 * \param[in] conversationId The unique identifier of the conversation. 
		 * \param[in] message A string message to be sent
		 * \param[in] zid The ZID of a player (optional, default value is apps own ZID)
		 * \param[in] meta (optional) A key value pair that contains meta information
		 * \param[in] apiTimeMS Debug info. For site-tracking purposes. This is timestamp in milliseconds relative to request time.
		 * \param[in] networkCallTimeMS Debug info. For site-tracking purposes. This is the duration of the network call in milliseconds.
		 * \param[in] useProfanityFiltering If true, Conversation will filter out profane word submitted with message
		 * \param[in] callback The callback of the Conversation API
		 */
		public static void AddMessageToConversation(string conversationId, string message, string zid, string meta, string apiTimeMS, string networkCallTimeMS,bool useProfanityFiltering, WellezoConversationCallback callback)
		{
			// message is sent as "text" even when null or empty. Only the optional fields are
			// guarded.
			Dictionary<String, Object> argumentDictionary = new Dictionary<string, object>();
			Dictionary<String, Object> debug = new Dictionary<string, object>();

			argumentDictionary["id"] = conversationId;
			argumentDictionary["text"] = message;

			if(!string.IsNullOrEmpty(zid))
			{
				argumentDictionary["zid"] = zid;
			}

			// Here meta is a string. Create and Join send it as a dictionary.
			if(!String.IsNullOrEmpty(meta))
			{
				argumentDictionary["meta"] = meta;
			}

			if (!String.IsNullOrEmpty(apiTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["apiTimeMS"] = apiTimeMS;
			}

			if (!String.IsNullOrEmpty(networkCallTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["networkCallTimeMS"] = networkCallTimeMS;
			}

			// When filtering is off, no profanityFilterLocales key is sent at all.
			if(useProfanityFiltering)
			{
				// Split throws if ZLocManager's Locale is null. Only the part before the first
				// underscore is checked.
				string playerLocale = ZLocManager.Instance.Locale;
				// RemoveEmptyEntries makes a locale such as "_US" yield "US" as its first part.
				// That part is not in validLocales, so it falls back to "all".
				string[] localeParts = playerLocale.Split(new string[] { "_" }, System.StringSplitOptions.RemoveEmptyEntries); // break it up into language, dialect (ie "en", "US")

				// Matching is case-sensitive against the lowercase validLocales list. For example,
				// "EN_us" falls back to "all".
				if(localeParts.Length >= 1 && validLocales.Contains(localeParts[0]))
				{
					// pass in only the language part if this locale is valid for profanity filtering
					argumentDictionary["profanityFilterLocales"] = localeParts[0];
				}
				else
				{
					// play it safe - use "all" profanity locales if we fail to find it
					argumentDictionary["profanityFilterLocales"] = "all";
				}
			}

			CommonDapiCall("Conversation.message", argumentDictionary, callback);
		}

		/**
		 * (Conversation.editMessage)
		 * Edits a message meta field
		 * Sets the meta field on a message to the new value you specify
		 *
		 * \param[in] conversationId The unique identifier of the conversation. This is required
		 * \param[in] messageId The messageID from the Message we want to edit
		 * \param[in] meta The (NEW) string value for the meta field that will be put in the Message
		 * \param[in] zid The ZID of a player (optional, default value is apps own ZID)
		 * \param[in] apiTimeMS Debug info. For site-tracking purposes. This is timestamp in milliseconds relative to request time.
		 * \param[in] networkCallTimeMS Debug info. For site-tracking purposes. This is the duration of the network call in milliseconds.
		 * \param[in] callback The callback of the Conversation API
		 */
		public static void EditMessageMetaField(string conversationId, string messageId, string meta, string zid, string apiTimeMS, string networkCallTimeMS, WellezoConversationCallback callback)
		{
			// messageId and meta are always sent, even when null. meta replaces the message's meta
			// field outright.
			Dictionary<String, Object> argumentDictionary = new Dictionary<string, object>();
			Dictionary<String, Object> debug = new Dictionary<string, object>();

			argumentDictionary["id"] = conversationId;
			argumentDictionary["messageID"] = messageId;
			argumentDictionary["meta"] = meta;

			if(!string.IsNullOrEmpty(zid))
			{
				argumentDictionary["zid"] = zid;
			}

			if (!String.IsNullOrEmpty(apiTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["apiTimeMS"] = apiTimeMS;
			}

			if (!String.IsNullOrEmpty(networkCallTimeMS))
			{
				argumentDictionary["debug"] = debug;
				debug["networkCallTimeMS"] = networkCallTimeMS;
			}

			CommonDapiCall("Conversation.editMessage", argumentDictionary, callback);
		}

		/**
		 * Allows you to submit marking all messages in the specified conversation from your zid as read to the designated message.
		 *
		 * \param[in] conversationId The unique identifier of the conversation. 
		 * \param[in] messageId The id of the latest message to be marked as read
		 * \param[in] callback The callback of the Conversation API
		 */
		public static void MarkRead(string conversationId, string messageId, WellezoConversationCallback callback)
		{
			// MarkRead marks all of this zid's messages up to and including messageId as read.
			Dictionary<String, Object> argumentDictionary = new Dictionary<string, object>();

			argumentDictionary["id"] = conversationId;
			argumentDictionary["messageID"] = messageId;

			CommonDapiCall("Conversation.markRead", argumentDictionary, callback);
		}

		/**
		 * Allows you to get conversations which the current player has joined.  
		 *
		 * \param[in] zid The ZID of a player
		 * \param[in] callback The callback of the Conversation API
		 */
		public static void GetSubscribedConversations(string zid, WellezoConversationCallback callback)
		{
			// zid is sent even when null or empty, unlike the guarded optional zid in the other
			// methods.
			Dictionary<String, Object> argumentDictionary = new Dictionary<string, object>();

			argumentDictionary["zid"] = zid;

			CommonDapiCall("Conversation.getSubscribedConversations", argumentDictionary, callback);
		}

		/**
		 * Allows you to remove a message from a conversation.
		 *
		 * \param[in] conversationId The unique identifier of the conversation. 
		 * \param[in] message The id of the message to be removed from conversation
		 * \param[in] callback The callback of the Conversation API
		 */
		public static void RemoveMessage(string conversationId, string message, WellezoConversationCallback callback)
		{
			Dictionary<String, Object> argumentDictionary = new Dictionary<string, object>();

			argumentDictionary["id"] = conversationId;
			// The message parameter carries a message id, sent as "messageID".
			argumentDictionary["messageID"] = message;

			CommonDapiCall("Conversation.removeMessage", argumentDictionary, callback);
		}

		/**
		 * Allows you to hide users from a conversation.
		 * 
		 * The zid of a hidden user will no longer be returned in any Conversation Response "participants" field, but messages sent will not be filtered
		 * If all users in the message are hidden, the message will not be returned
		 * 
		 * Access type "inbox" will be updated with "participants" field
		 *
		 * \param[in] conversationId The unique identifier of the conversation. 
		 * \param[in] offensiveZid The id of the user in conversation to be hidden
		 * \param[in] callback The callback of the Conversation API
		 */
		public static void HideUser( string conversationId, string offensiveZid, WellezoConversationCallback callback )
		{
			// The key is plural, but a single zid string is sent, not a list.
			Dictionary<String, Object> argumentDictionary = new Dictionary<string, object>();

			argumentDictionary["id"] = conversationId;
			// Hiding drops the zid from "participants" but leaves its messages unfiltered. A
			// message is dropped only when all its users are hidden.
			argumentDictionary["offensiveZIDs"] = offensiveZid;

			CommonDapiCall ("Conversation.hideUsers", argumentDictionary, callback);
		}

		/**
		 * Allows you to show previously hidden users in a conversation again.
		 *
		 * \param[in] conversationId The unique identifier of the conversation. 
		 * \param[in] offensiveZid The id of the user to be re-shown
		 * \param[in] callback The callback of the Conversation API
		 */
		public static void ShowUser( string conversationId, string offensiveZid, WellezoConversationCallback callback )
		{
			Dictionary<String, Object> argumentDictionary = new Dictionary<string, object>();

			argumentDictionary["id"] = conversationId;
			// ShowUser sends the same shape as HideUser and reverses it.
			argumentDictionary["offensiveZIDs"] = offensiveZid;

			CommonDapiCall ("Conversation.showUsers", argumentDictionary, callback);
		}
	
		/**
		 * Allows you to report a user.
		 * Posting a message to a user with bad content and report that user with this interface to add it to reporting queries.
		 *
		 * \param[in] conversationId The unique identifier of the conversation. 
		 * \param[in] offensiveZid The id of the offensive user who used bad content and you did not like it
		 * \param[in] reason (optional) A custom reason string to use for this report. This parameter is optional.
		 * \param[in] callback The callback of the Conversation API
		 */
		public static void ReportUser( string conversationId, string offensiveZid, string reason, WellezoConversationCallback callback )
		{
			Dictionary<String, Object> argumentDictionary = new Dictionary<string, object>();

			//categoryCodes are a list of numeric codes for different report types.
			List<Object> categoryCodes = new List<object> (0);
			// A report always carries the single category code 0. No caller can choose a category.
			categoryCodes.Add (0);

			argumentDictionary["id"] = conversationId;
			argumentDictionary["offensiveZIDs"] = offensiveZid;
			argumentDictionary["categoryCodes"] = categoryCodes;

			// Only null leaves out the reason. An empty string is still sent.
			if (reason != null) {
				argumentDictionary ["reason"] = reason;
			}

			CommonDapiCall ("Conversation.reportUsers", argumentDictionary, callback);
		}

		/**
		 * Allows you to report a message.
		 * Report a message with bad content with this interface to add it to reporting queries.
		 *
		 * \param[in] conversationId The unique identifier of the conversation. 
		 * \param[in] messageId The id of the message to be reported
		 * \param[in] reason (optional) A custom reason string to use for this report. This parameter is optional.
		 * \param[in] callback The callback of the Conversation API
		 */
		public static void ReportMessage( string conversationId, string messageId, string reason, WellezoConversationCallback callback )
		{
			Dictionary<String, Object> argumentDictionary = new Dictionary<string, object>();

			//categoryCodes are a list of numeric codes for different report types.
			List<Object> categoryCodes = new List<object> (0);
			// This uses the same single category code 0 as ReportUser.
			categoryCodes.Add (0);

			argumentDictionary["id"] = conversationId;
			argumentDictionary["messageID"] = messageId;
			argumentDictionary["categoryCodes"] = categoryCodes;

			if (reason != null) {
				argumentDictionary ["reason"] = reason;
			}

			CommonDapiCall ("Conversation.reportMessage", argumentDictionary, callback);
		}

		/**
		 * Language codes accepted for profanity filtering
		 */
		public static string[] validLocales = new string[]
		{
			"ar",
			"da",
			"de",
			"en",
			"es",
			"fr",
			"id",
			"it",
			"ja",
			"ko",
			"ms",
			"nl",
			"no",
			"pl",
			"pt",
			"ru",
			"sv",
			"th",
			"tr",
			"zh",
		};
	}
	/**@}*/
}
