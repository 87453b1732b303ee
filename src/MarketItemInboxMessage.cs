/*
 * Presents a market item that another player sent as an inbox message. The sender, ids, active
 * state, reward and expiry all come from that item, with fixed fallbacks when it is null.
 * Accepting hands off to the item's GrantAndClose, and only that call's completion marks the
 * message read and calls the caller back.
 */
using System;
using Legacy.Wellezo.Zdk.MarketV2Entity;

/// <summary>
/// Inbox message for a gift or reward that another player sent through the market. Accepting it
/// grants the gift and closes its market item; it expires as its gift does.
/// </summary>
public class MarketItemInboxMessage : BaseInboxMessage, IAcceptableGiftInboxMessage, IExpirableInboxMessage
{
	private const string kReason = "gift";

	private MarketV2EntitySocial _marketItem;

	public MarketItemInboxMessage(MarketV2EntitySocial marketItem)
	{
		_marketItem = marketItem;
	}

	public MarketV2EntitySocial MarketItem
	{
		get { return _marketItem; }
	}

	public override Friend Sender
	{
		get { return (SenderId == null) ? null : SocialManager.Instance.GetFriendByPID(SenderId); }
	}

	public override string SenderId
	{
		get { return (_marketItem == null) ? null : _marketItem.OwnerId; }
	}

	public override bool IsActive
	{
		// A null item counts as inactive, and so does an item that is inactive or expired.
		get { return _marketItem != null && _marketItem.IsActive() && !_marketItem.IsExpired(); }
	}

	public override string MessageId
	{
		// The id uses the parent item's market id, while GenericIdentifier uses the item id.
		get { return (_marketItem == null) ? "gift_unknown" : ("gift_" + _marketItem.ParentItem.MarketId); }
	}

	public override string GenericIdentifier
	{
		get { return (_marketItem == null) ? "gift_generic_unknown" : ("gift_" + _marketItem.ItemId); }
	}

	public ItemReward Reward
	{
		get { return (_marketItem == null) ? null : new ItemReward(_marketItem.ItemId, _marketItem.Amount); }
	}

	public string Reason
	{
		get { return kReason; }
	}

	public void AcceptGift(Action onAccepted)
	{
		_marketItem.GrantAndClose(delegate
		{
			// This runs only after the grant finishes, so the message stays unread until then.
			MarkRead();
			if (onAccepted != null)
			{
				onAccepted();
			}
		});
	}

	public bool DoesExpire
	{
		get { return true; }
	}

	public int SecondsUntilExpiry
	{
		get { return (_marketItem == null) ? 0 : _marketItem.SecondsUntilExpired(); }
	}
}
