using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The panel that sends (or requests) a social gift to friends: it shows a friend cell for each
/// friend who plays (in Grid, copies of CellPrefab), and the friends checked get ItemId x Amount
/// as a gift of RequestType when the send button is tapped; their cells then show it sent.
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

	public UIGrid Grid;

	public GameObject CellPrefab;

	private void Start()
	{
		if (SendButton != null)
		{
			SendButton.OnActivateMethod = delegate { SendToChecked(); };
		}
		SVEngineNotifications.FriendsDataUpdated += OnFriendsDataUpdated;
		SetupFriends();
	}

	private void OnDestroy()
	{
		SVEngineNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;
	}

	private void OnFriendsDataUpdated(bool error)
	{
		if (!error)
		{
			SetupFriends();
		}
	}

	private void SetupFriends()
	{
		if (Grid == null || CellPrefab == null || SocialManager.Instance == null)
		{
			return;
		}
		NGUITools.DestroyChildren(Grid.transform);
		foreach (Friend friend in SocialManager.Instance.AppUserFriends.Values)
		{
			FriendCell cell = NGUITools.AddChild(Grid.gameObject, CellPrefab).GetComponent<FriendCell>();
			cell.Setup(friend, FriendCell.State.SEND_GIFT, Amount, true);
		}
		Grid.Reposition();
	}

	private void SendToChecked()
	{
		List<FriendCell> cells = new List<FriendCell>();
		foreach (FriendCell cell in GetComponentsInChildren<FriendCell>())
		{
			UIToggle check = cell.GiftingCheckBox != null ? cell.GiftingCheckBox : cell.MFSCheckBox;
			if (cell.Friend != null && check != null && check.value)
			{
				cells.Add(cell);
			}
		}
		List<Friend> friends = cells.ConvertAll(cell => cell.Friend);
		if (friends.Count == 0 || SocialGiftManager.Instance == null)
		{
			Raise(false, friends);
			return;
		}
		int pending = friends.Count;
		bool allSent = true;
		foreach (FriendCell cell in cells)
		{
			FriendCell sentCell = cell;
			SocialGiftManager.Instance.SendSocialEntityToPlayerId(cell.Friend.PlayerID, ItemId, Amount, RequestType, Destination, delegate(bool sent)
			{
				if (sent)
				{
					sentCell.SetState(FriendCell.State.SENT_GIFT);
				}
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
