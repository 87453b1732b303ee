using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.MarketV2Entity;
using Legacy.Wellezo.Zdk.MarketV2Model;
using Legacy.Wellezo.Zdk.ZMiniJSON;

/// <summary>
/// Following the market items of players and co-ops: a followed owner's new items arrive as
/// messages through the messaging service (a JSON object whose "marketItem" holds the item), and
/// each is reported through OnZoomCreatedItem with its entity type.
/// </summary>
public static class MarketV2Manager
{
	private const string kItemKey = "marketItem";

	public static event Action<MarketV2EntityType, MarketDataModel> OnZoomCreatedItem;

	private static readonly HashSet<string> _followed = new HashSet<string>();

	static MarketV2Manager()
	{
		SVZoomClient.Instance.MessageReceived += OnMessageReceived;
	}

	public static void FollowPlayer(string ownerId, Action<bool> callback)
	{
		_followed.Add(ownerId);
		SVZoomClient.Instance.AddFriend(ownerId, false);
		if (callback != null)
		{
			callback(true);
		}
	}

	public static void UnfollowPlayer(string ownerId, Action<bool> callback)
	{
		bool wasFollowed = _followed.Remove(ownerId);
		if (wasFollowed)
		{
			SVZoomClient.Instance.RemoveFriend(ownerId);
		}
		if (callback != null)
		{
			callback(wasFollowed);
		}
	}

	private static void OnMessageReceived(string senderId, string text)
	{
		if (!_followed.Contains(senderId) || OnZoomCreatedItem == null)
		{
			return;
		}
		Dictionary<string, object> message = Json.Deserialize(text) as Dictionary<string, object>;
		Dictionary<string, object> item = message == null ? null : message.GetDictionary(kItemKey);
		if (item == null)
		{
			return;
		}
		MarketDataModel model = new MarketDataModel();
		if (model.LoadJson(item))
		{
			OnZoomCreatedItem(model.GetEntityType(), model);
		}
	}
}
