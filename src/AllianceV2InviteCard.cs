using System;
using UnityEngine;

/// <summary>
/// One received alliance invite: the alliance's and the sender's names, with join, more-info,
/// decline and more-options buttons that raise the card's events.
/// </summary>
public class AllianceV2InviteCard : MonoBehaviour
{
	public UILabel AllianceNameLabel;
	public UILabel SenderNameLabel;
	public SVButtonCallDelegate JoinButton;
	public SVButtonCallDelegate MoreInfoButton;
	public SVButtonCallDelegate DeclineButton;
	public SVButtonCallDelegate MoreOptionsButton;

	public AllianceV2ManagerDialog Manager;

	public event Action<AllianceV2InviteCard> JoinClicked;
	public event Action<AllianceV2InviteCard> MoreInfoClicked;
	public event Action<AllianceV2InviteCard> DeclineClicked;
	public event Action<AllianceV2InviteCard> MoreOptionsClicked;

	public AllianceInviteManager.Invite Invite { get; private set; }

	private void Awake()
	{
		JoinButton.Clicked += delegate { Raise(JoinClicked); };
		MoreInfoButton.Clicked += delegate { Raise(MoreInfoClicked); };
		DeclineButton.Clicked += delegate { Raise(DeclineClicked); };
		MoreOptionsButton.Clicked += delegate { Raise(MoreOptionsClicked); };
	}

	private void Raise(Action<AllianceV2InviteCard> handler)
	{
		if (handler != null)
		{
			handler(this);
		}
	}

	public void SetInviteInfo(AllianceInviteManager.Invite invite)
	{
		Invite = invite;
		AllianceNameLabel.text = invite.AllianceName;
		SenderNameLabel.text = invite.SenderName;
	}

	/// <summary>
	/// Forwards presses and drags on the card's colliders to the scroll zone.
	/// </summary>
	public void SetScrollableHitZone(GameObject hitZone)
	{
		if (hitZone != null)
		{
			foreach (BoxCollider bc in GetComponentsInChildren<BoxCollider>())
			{
				UIForwardEvents forward = bc.gameObject.AddComponent<UIForwardEvents>();
				forward.onPress = forward.onDrag = true;
				forward.target = hitZone;
			}
		}
	}
}
