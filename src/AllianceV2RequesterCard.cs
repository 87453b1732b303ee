/*
 * Card for a single join request or sent invite. SetPlayerInfo picks the label texts according to
 * isRequest. Refresh shows the action buttons only when the viewer is the leader. Accept and
 * reject clicks are raised as events, with the card as the sender, for the owning panel to handle.
 */
using Legacy.Wellezo.Zdk.GuildsV2;
using System;

public class AllianceV2RequesterCard : AllianceV2CommonPlayerCard
{
	public SVLocLabel AskedToJoinLabel;

	public SVLocLabel DenyButtonLabel;

	public UILabel StarsLabel;

	public SVButtonCallDelegate AcceptButton;

	public SVButtonCallDelegate RejectButton;

	public event Action<AllianceV2RequesterCard> AcceptClicked;

	public event Action<AllianceV2RequesterCard> RejectClicked;

	private void Awake()
	{
		AcceptButton.Clicked += AcceptButton_Clicked;
		RejectButton.Clicked += RejectButton_Clicked;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void SetPlayerInfo(string playerId, string name, string pictureUrl, long stars, long knightsDonated, long likes, bool isFriend, bool isLeader, bool isRequest)
	{
		base.SetPlayerInfo(playerId, name, pictureUrl, stars, knightsDonated, likes, isFriend, isLeader, isRequest);
		// isRequest true means the player asked to join; false means an invite was sent to them,
		// so the labels read as "invited" and "delete invite".
		if (isRequest)
		{
			if (AskedToJoinLabel != null)
			{
				AskedToJoinLabel.LocKey = "AllianceManager_RequestingToJoinMyGuild";
				// The playerName replacement puts the player's name into the localized sentence.
				AskedToJoinLabel.Localize("playerName", name);
			}
			if (DenyButtonLabel != null)
			{
				DenyButtonLabel.LocKey = "AllianceMemberTile_DenyRequest";
				DenyButtonLabel.Localize();
			}
		}
		else
		{
			if (AskedToJoinLabel != null)
			{
				AskedToJoinLabel.LocKey = "AllianceManager_InvitedToJoinMyGuild";
				AskedToJoinLabel.Localize("playerName", name);
			}
			if (DenyButtonLabel != null)
			{
				DenyButtonLabel.LocKey = "AllianceMemberTile_DeleteInvite";
				DenyButtonLabel.Localize();
			}
		}
	}

	protected override void Refresh()
	{
		// Accept appears only when a leader views a request from a non-leader. Reject appears for
		// any non-leader card when the viewer leads, so invite cards get only the reject button.
		AcceptButton.gameObject.SetActive(Manager.IsLeader && !IsLeader && IsRequest);
		RejectButton.gameObject.SetActive(Manager.IsLeader && !IsLeader);
		// Invariant formatting keeps the star count the same in every locale.
		StarsLabel.text = WellezoConvert.ToStringInvariant(Stars);
	}

	private void AcceptButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (this.AcceptClicked != null)
		{
			this.AcceptClicked(this);
		}
	}

	private void RejectButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (this.RejectClicked != null)
		{
			this.RejectClicked(this);
		}
	}
}
