using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.MarketV2Entity;

/// <summary>
/// The rewards for friends who joined through the player's invites, shown as one gift: accepting
/// it claims every reward of the bundle.
/// </summary>
public class BundledInvitesV2GiftInboxMessage : BundledInboxMessage, IAcceptableGiftInboxMessage
{
	public BundledInvitesV2GiftInboxMessage(string genericKey) : base(genericKey)
	{
	}

	private List<MarketV2EntitySocial> ActiveItems
	{
		get
		{
			List<MarketV2EntitySocial> items = new List<MarketV2EntitySocial>();
			foreach (BaseInboxMessage message in _messages.Values)
			{
				MarketItemInboxMessage itemMessage = message as MarketItemInboxMessage;
				if (itemMessage != null && itemMessage.IsActive)
				{
					items.Add(itemMessage.MarketItem);
				}
			}
			return items;
		}
	}

	/// <summary>
	/// All the bundle's rewards together: the item of the first, in the sum of their amounts.
	/// </summary>
	public ItemReward Reward
	{
		get
		{
			List<MarketV2EntitySocial> items = ActiveItems;
			if (items.Count == 0)
			{
				return null;
			}
			int amount = 0;
			foreach (MarketV2EntitySocial item in items)
			{
				amount += item.Amount;
			}
			return new ItemReward(items[0].ItemId, amount);
		}
	}

	public string Reason
	{
		get { return "invites_v2"; }
	}

	public void AcceptGift(Action onAccepted)
	{
		List<MarketV2EntitySocial> items = ActiveItems;
		int pending = items.Count;
		if (pending == 0)
		{
			if (onAccepted != null)
			{
				onAccepted();
			}
			return;
		}
		foreach (MarketV2EntitySocial item in items)
		{
			item.GrantAndClose(delegate
			{
				pending--;
				if (pending == 0)
				{
					MarkRead();
					if (onAccepted != null)
					{
						onAccepted();
					}
				}
			});
		}
	}
}
