/*
 * Lists friends to welcome, capped by a runtime setting, and sends gifts to that capped list when
 * the player taps send-to-all. Awake starts SetUpFriends, shows the gift count and turns on the
 * spinner; the coroutine adds one NeighborCell per frame and hides the spinner after the first.
 * Send-to-all waits CLOSE_DELAY_SECONDS before closing the host MotdMainDialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;

public class WelcomeWagonMOTDDialog : MonoBehaviour, IMotdData
{
	public const float CLOSE_DELAY_SECONDS = 1.5f;
	public const int FRIENDS_VISIBLE_COUNT = 4;
	public const float DRAGPANEL_X_POSITION = 285f;
	public const int MAX_FRIENDS_TO_WELCOME = 50;
	public const string MAX_FRIENDS_TO_WELCOME_ZRUNTIME_KEY = "WelcomeWagonMaxSimultaneousFriends"; 

	public UIGrid FriendGrid;
	public GameObject FriendCellPrefab;
	public UIScrollView DraggablePanel;
	public BoxCollider HitZone;
	public UILabel GiftCountLabel;
	public GameObject ScrollLeftArrow;
	public GameObject ScrollRightArrow;
	public GameObject Spinner;

	private List<Friend> _cappedFriendsToWelcome;

	public ProtoMotd MotdData { get; set; }
	public MotdMainDialog MotdMainDialog {get; set;}

	public void Awake()
	{
		// Code before the coroutine's first yield, including the capping and hit zone setup, runs
		// right away inside Awake.
		StartCoroutine(SetUpFriends());

		int giftSendCount = WelcomeWagonManager.Instance.GiftSendCount;
		GiftCountLabel.text = ZLoc.T2("Dialogs", "MOTD_WelcomeWagonGiftCount", "count", giftSendCount);
		
		if (Spinner != null)
		{
			Spinner.SetActive(true);
		}
	}

	public int getMaxFriendsToWelcome()
	{
		// The runtime key overrides the default cap of 50.
		return SVZRuntime.GetOrDefault(MAX_FRIENDS_TO_WELCOME_ZRUNTIME_KEY, MAX_FRIENDS_TO_WELCOME);
	}

	public IEnumerator SetUpFriends()
	{
		int maxFriendsToWelcome = getMaxFriendsToWelcome();
		_cappedFriendsToWelcome = WelcomeWagonManager.Instance.FriendsToWelcome;
		// Trims in place to the first maxFriendsToWelcome entries: 60 friends with a cap of 50
		// removes the last 10.
		if (_cappedFriendsToWelcome.Count > maxFriendsToWelcome)
		{
			_cappedFriendsToWelcome.RemoveRange(maxFriendsToWelcome, _cappedFriendsToWelcome.Count - maxFriendsToWelcome);
		}

		// More than four friends enables scrolling; with four or fewer, the drag hit zone is
		// hidden and all fit on one grid line.
		bool isScrolling = _cappedFriendsToWelcome.Count > FRIENDS_VISIBLE_COUNT;
	
		if (!isScrolling)
		{
			HitZone.gameObject.SetActive(false);
			FriendGrid.maxPerLine = FRIENDS_VISIBLE_COUNT;
		}
		// Cells are added from the end of the list back, one per frame; with an empty list the
		// loop never runs and the spinner stays on.
		for(int i=_cappedFriendsToWelcome.Count - 1; i>=0; i--)
		{
			yield return null;

			Friend friend = _cappedFriendsToWelcome[i];
			NeighborCell friendCell = NGUITools.AddChild(FriendGrid.gameObject, FriendCellPrefab.gameObject).GetComponent<NeighborCell>();
			friendCell.Setup(friend, null, null);

			FriendGrid.Reposition();
			if (isScrolling)	
			{
				DraggablePanel.ResetPosition();
			}
			if (Spinner != null)
			{
				Spinner.SetActive(false);
			}
		}

		ScrollLeftArrow.SetActive(isScrolling);
		ScrollRightArrow.SetActive(isScrolling);
	}

	public void Close()
	{
		if (this.MotdMainDialog != null)
		{
			SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
		}
	}

	public void OnTapClose()
	{
		Close();
	}

	public void OnTapSendToAll()
	{
		WelcomeWagonManager welcomeWagon = WelcomeWagonManager.Instance;
		if (welcomeWagon != null)
		{
			// Sends to the same capped list that was displayed.
			welcomeWagon.SendTo(_cappedFriendsToWelcome);
		}

		StartCoroutine(CloseAfterDelay());
	}

	private IEnumerator CloseAfterDelay()
	{
		yield return new WaitForSeconds(CLOSE_DELAY_SECONDS);
		Close();
	}
}
