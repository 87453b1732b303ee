using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The panel that sends (or requests) a social gift to friends: the friends checked in its
/// friend cells get ItemId x Amount as a gift of RequestType when the send button is tapped.
/// OnRequestSent then tells whether every send went through, and to whom.
/// </summary>
public class SendSocialGiftsPanel : MonoBehaviour
{
	public event Action<bool, List<Friend>> OnRequestSent;

	public SocialGiftManager.RequestType RequestType = SocialGiftManager.RequestType.Gift;

	public SocialGiftManager.DestinationType Destination = SocialGiftManager.DestinationType.INBOX;

	public string ItemId;

	public int Amount = 1;

	public SVButtonCallDelegate SendButton;

	private void Start()
	{
		if (SendButton != null)
		{
			SendButton.OnActivateMethod = delegate { SendToChecked(); };
		}
	}

	private void SendToChecked()
	{
		List<Friend> friends = new List<Friend>();
		foreach (FriendCell cell in GetComponentsInChildren<FriendCell>())
		{
			UIToggle check = cell.GiftingCheckBox != null ? cell.GiftingCheckBox : cell.MFSCheckBox;
			if (cell.Friend != null && check != null && check.value)
			{
				friends.Add(cell.Friend);
			}
		}
		if (friends.Count == 0 || SocialGiftManager.Instance == null)
		{
			Raise(false, friends);
			return;
		}
		int pending = friends.Count;
		bool allSent = true;
		foreach (Friend friend in friends)
		{
			SocialGiftManager.Instance.SendSocialEntityToPlayerId(friend.PlayerID, ItemId, Amount, RequestType, Destination, delegate(bool sent)
			{
				allSent &= sent;
				if (--pending == 0)
				{
					Raise(allSent, friends);
				}
			});
		}
	}

	private void Raise(bool succeeded, List<Friend> friends)
	{
		if (OnRequestSent != null)
		{
			OnRequestSent(succeeded, friends);
		}
	}
}
