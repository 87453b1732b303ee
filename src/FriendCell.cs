using UnityEngine;

/// <summary>
/// One friend in the social lists (gifts, requests, message-from-friends, trade sellers): the
/// friend's name and picture and, by State, the control that list needs: an accept button, a
/// received mark, a gifting check box, a sent mark or a message check box.
/// </summary>
public class FriendCell : MonoBehaviour
{
	public enum State
	{
		EMPTY,
		MFS,
		SEND_GIFT,
		SENT_GIFT,
		ACCEPT_GIFT,
		ACCEPTED_GIFT
	}

	public delegate void ToggleCheckBoxHandler(bool isChecked, FriendCell cell);

	public UILabel nameLabel;
	public MaskedProfilePicture ProfilePicture;
	public UILabel AmountLabel;
	public UILabel ExpiryLabel;
	public GameObject PlayerBadge;
	public GameObject FirstTimeGiftBadge;

	public UIButton AcceptButton;
	public GameObject ReceivedGroup;
	public UIToggle GiftingCheckBox;
	public GameObject SentGroup;
	public UIToggle MFSCheckBox;
	public UILabel MFSStatusLabel;

	/// <summary>Whether a long press on the cell may open the friend's context menu.</summary>
	public bool EnableContextMenu;

	public ToggleCheckBoxHandler OnToggleCheckbox;

	public Friend Friend { get; private set; }

	private void Awake()
	{
		if (MFSCheckBox != null)
		{
			UIEventListener.Get(MFSCheckBox.gameObject).onClick += OnMFSCheckBoxClicked;
		}
	}

	private void OnMFSCheckBoxClicked(GameObject checkBox)
	{
		if (OnToggleCheckbox != null)
		{
			OnToggleCheckbox(MFSCheckBox.value, this);
		}
	}

	/// <summary>
	/// Shows the friend in the given state; amount is the number of gifts (shown above one),
	/// isPlayer marks a friend who plays the game.
	/// </summary>
	public void Setup(Friend friend, State state, int amount, bool isPlayer = false, bool isFirstTimeGift = false)
	{
		Friend = friend;
		if (nameLabel != null && friend != null)
		{
			nameLabel.text = friend.FarmName;
		}
		if (PlayerBadge != null)
		{
			PlayerBadge.SetActive(isPlayer);
		}
		if (FirstTimeGiftBadge != null)
		{
			FirstTimeGiftBadge.SetActive(isFirstTimeGift);
		}
		SetAmount(amount);
		SetState(state);
	}

	/// <summary>
	/// Shows the game's own trader in place of a friend.
	/// </summary>
	public void SetupNPC(State state, int amount)
	{
		Friend = null;
		if (PlayerBadge != null)
		{
			PlayerBadge.SetActive(false);
		}
		if (FirstTimeGiftBadge != null)
		{
			FirstTimeGiftBadge.SetActive(false);
		}
		SetAmount(amount);
		SetState(state);
	}

	public void SetState(State state)
	{
		if (AcceptButton != null)
		{
			AcceptButton.gameObject.SetActive(state == State.ACCEPT_GIFT);
		}
		if (ReceivedGroup != null)
		{
			ReceivedGroup.SetActive(state == State.ACCEPTED_GIFT);
		}
		if (GiftingCheckBox != null)
		{
			GiftingCheckBox.gameObject.SetActive(state == State.SEND_GIFT);
		}
		if (SentGroup != null)
		{
			SentGroup.SetActive(state == State.SENT_GIFT);
		}
		if (MFSCheckBox != null)
		{
			MFSCheckBox.gameObject.SetActive(state == State.MFS);
		}
		if (MFSStatusLabel != null)
		{
			MFSStatusLabel.gameObject.SetActive(state == State.MFS);
		}
		if (ExpiryLabel != null && state != State.ACCEPT_GIFT)
		{
			ExpiryLabel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows how long until the gift expires (a Unix time), in whole hours.
	/// </summary>
	public void SetExpiry(long expirationTime)
	{
		if (ExpiryLabel == null)
		{
			return;
		}
		long seconds = System.Math.Max(0L, SVTime.SecondsUntilWithFeatureOffset("gifting", expirationTime));
		ExpiryLabel.gameObject.SetActive(true);
		ExpiryLabel.text = (seconds / 3600).ToString(System.Globalization.CultureInfo.InvariantCulture) + "h";
	}

	/// <summary>
	/// Forwards presses and drags on the cell's colliders to the scroll zone.
	/// </summary>
	public void SetupForwardEvents(GameObject hitZone)
	{
		if (hitZone == null)
		{
			return;
		}
		foreach (BoxCollider bc in GetComponentsInChildren<BoxCollider>(true))
		{
			UIForwardEvents forward = bc.gameObject.AddComponent<UIForwardEvents>();
			forward.onPress = forward.onDrag = true;
			forward.target = hitZone;
		}
	}

	private void SetAmount(int amount)
	{
		if (AmountLabel != null)
		{
			AmountLabel.gameObject.SetActive(amount > 1);
			AmountLabel.text = "x" + amount.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
