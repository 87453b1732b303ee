/*
 * Lists the alliance invites the player has received and, when in an alliance, its pending join
 * requesters as tiles in a grid. Refresh clears the grid and fetches requesters from the server if
 * there is an alliance. It then filters out disbanded invites and calls Populate, which rebuilds
 * the tiles. Invite tiles route to the join, more-info, decline and report handlers; requester
 * tiles route to accept and reject, each behind a confirmation dialog. Successful accept or reject
 * refreshes this panel and raises MembersRefreshRequested.
 */
using Legacy.Wellezo.Zdk.GuildsV2;
using System.Collections.Generic;

public class AllianceV2RequestsPanel : AllianceV2BasePanel
{
	public UIScrollView DraggablePanel;

	public UIGrid ItemGrid;

	public UnityEngine.GameObject Spinner;

	public UnityEngine.GameObject RequestPrefab;

	public UnityEngine.GameObject InvitePrefab;

	public UILabel NoRequestsLabel;

	public UnityEngine.GameObject ScrollableHitZone;

	private const string lsAcceptRequestTitle = "AllianceMemberTile_AcceptRequest";

	private const string lsDenyRequestTitle = "AllianceMemberTile_DenyRequest";

	private const string lsAcceptInviteTitle = "AllianceMemberTile_AcceptInvite";

	private const string lsDeclineInviteTitle = "AllianceMemberTile_DeclineInvite";

	private const string lsAreYouSure_Accept = "AllianceManager_AreYouSure_Accept";

	private const string lsAreYouSure_Reject = "AllianceManager_AreYouSure_Reject";

	private const string lsAreYouSure_AcceptInvite = "AllianceManager_AreYouSure_AcceptInvite";

	private const string lsAreYouSure_DeclineInvite = "AllianceManager_AreYouSure_DeclineInvite";

	private const string lsYes = "Yes";

	private const string lsNo = "No";

	public event AllianceV2JoinAllianceHandler JoinClicked;

	public event System.Action<string> MoreInfoClicked;

	public event System.Action MembersRefreshRequested;

	public event AllianceV2ReportInviteHandler ReportInviteClicked;

	public override void Refresh()
	{
		// Without a manager the panel does nothing at all.
		if (Manager != null)
		{
			Clear();
			NoRequestsLabel.gameObject.SetActive(false);
			if (Manager.Alliance != null)
			{
				Spinner.SetActive(true);
				Manager.Alliance.RefreshRequesters(delegate(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result)
				{
					// The request can finish after the panel is destroyed; Unity's null check
					// skips the update in that case.
					if (!(this == null))
					{
						Spinner.SetActive(false);
						if (!Manager.HandleFatalError(result))
						{
							AllianceInviteManager.FilterOutDisbandedInvites(Populate);
						}
					}
				}, true);
			}
			else
			{
				// With no alliance there are no requesters to fetch, so only the invites are
				// filtered and shown.
				Spinner.SetActive(false);
				AllianceInviteManager.FilterOutDisbandedInvites(Populate);
			}
		}
	}

	public void Populate()
	{
		Clear();
		List<AllianceInviteManager.Invite> receivedInvites = AllianceInviteManager.ReceivedInvites;
		List<AllianceMemberInfo> requesters = (Manager.Alliance == null) ? null : Manager.Alliance.Requesters;
		// Every received invite is marked as viewed each time the list is built.
		AllianceInviteManager.MarkAllInvitesAsViewed();
		bool hasRequests = (receivedInvites != null && receivedInvites.Count > 0) || (requesters != null && requesters.Count > 0);
		NoRequestsLabel.gameObject.SetActive(!hasRequests);
		// Invite tiles come first, then requester tiles, each in list order; the grid and scroll
		// position are reset afterwards.
		if (receivedInvites != null)
		{
			foreach (AllianceInviteManager.Invite invite in receivedInvites)
			{
				CreateTileForInvite(ItemGrid, invite);
			}
		}
		if (requesters != null)
		{
			foreach (AllianceMemberInfo requester in requesters)
			{
				// Only entries still flagged as requesting membership get a tile.
				if (requester.IsRequestingMembership)
				{
					CreateTileForRequester(ItemGrid, requester);
				}
			}
		}
		ItemGrid.Reposition();
		DraggablePanel.ResetPosition();
	}

	public void Clear()
	{
		// Detaching each child lowers childCount at once. Unity destroys objects later, so without
		// this GetChild(0) would keep returning the same child.
		while (ItemGrid.transform.childCount > 0)
		{
			UnityEngine.Transform child = ItemGrid.transform.GetChild(0);
			child.parent = null;
			NGUITools.Destroy(child.gameObject);
		}
	}

	private void CreateTileForInvite(UIGrid itemGrid, AllianceInviteManager.Invite invite)
	{
		AllianceV2InviteCard component = NGUITools.AddChild(itemGrid.gameObject, InvitePrefab).GetComponent<AllianceV2InviteCard>();
		component.SetScrollableHitZone(ScrollableHitZone);
		component.Manager = Manager;
		component.SetInviteInfo(invite);
		component.JoinClicked += OnInviteJoinClicked;
		component.MoreInfoClicked += OnInviteMoreInfoClicked;
		component.DeclineClicked += OnInviteDeclineClicked;
		component.MoreOptionsClicked += OnInviteMoreOptionsClicked;
	}

	private void OnInviteJoinClicked(AllianceV2InviteCard sender)
	{
		// A player already in an alliance gets a chooser offering the current alliance and the
		// inviting one.
		if (Manager.Alliance != null)
		{
			UnityEngine.GameObject chooserDialog = SVUIManager.Instance.OpenDialogByName("AllianceV2ChooseCoop");
			AllianceV2ChooseCoop component = chooserDialog.GetComponent<AllianceV2ChooseCoop>();
			if (component == null)
			{
				return;
			}
			AllianceInfo[] possibleChoices = new AllianceInfo[2] { Manager.Alliance, sender.Invite.allianceInfo };
			component.Setup(possibleChoices, delegate(AllianceV2AllianceCard chosenAlliance)
			{
				SVUIManager.Instance.CloseDialog(chooserDialog);
				// Choosing the current alliance (compared by reference) only closes the chooser;
				// choosing the other one leaves first and then joins.
				if (chosenAlliance.AllianceInfo != Manager.Alliance)
				{
					LeaveAndJoinNewAlliance(sender.Invite);
				}
			});
		}
		else
		{
			JoinAlliance(sender.Invite);
		}
	}

	private void LeaveAndJoinNewAlliance(AllianceInviteManager.Invite allianceInvite)
	{
		if (!(Manager == null) && Manager.Alliance != null)
		{
			// The join is sent only after Leave succeeds; any other result shows an error, and
			// fatal errors are left to the manager.
			Manager.Alliance.Leave(delegate(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result)
			{
				if (!Manager.HandleFatalError(result))
				{
					if (result.Result == Result.Success)
					{
						JoinAlliance(allianceInvite);
					}
					else
					{
						AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
					}
				}
			});
		}
	}

	private void JoinAlliance(AllianceInviteManager.Invite allianceInvite)
	{
		// Joining depends on an owner subscribed to JoinClicked; with none, the click has no
		// effect.
		if (this.JoinClicked == null)
		{
			return;
		}
		this.JoinClicked(allianceInvite.allianceInfo, delegate(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result)
		{
			// On success the inviter is notified that the invite was accepted, the invite is
			// deleted and the panel refreshes. A failed join does nothing here.
			if (result.Result == Result.Success)
			{
				allianceInvite.allianceInfo.SendNotificationToMember(allianceInvite.SenderPlayerId, AllianceNotificationType.InviteAccepted);
				AllianceInviteManager.DeleteInvite(allianceInvite, delegate
				{
					Refresh();
				});
			}
		});
	}

	private void OnInviteMoreInfoClicked(AllianceV2InviteCard sender)
	{
		if (this.MoreInfoClicked != null)
		{
			this.MoreInfoClicked(sender.Invite.GuildId);
		}
	}

	private void OnInviteDeclineClicked(AllianceV2InviteCard sender)
	{
		SVGenericMultifunctionDialog confirmDialog = SVGenericMultifunctionDialog.OpenLocalized("AllianceMemberTile_DeclineInvite", "AllianceManager_AreYouSure_DeclineInvite", "Yes", "No");
		// With DismissOnAnyButton either button closes the dialog, so the empty No callback is
		// enough.
		confirmDialog.DismissOnAnyButton = true;
		confirmDialog.SetButtonCallbacks(delegate
		{
			// The rejection is tracked with the alliance id and the sender id, then the sender is
			// told it was denied and the invite is deleted.
			StatManager.Instance.TrackCount("game_actions", "beach_club", "manage_co-op", "reject", sender.Invite.allianceInfo.Id, sender.Invite.SenderPlayerId);
			sender.Invite.allianceInfo.SendNotificationToMember(sender.Invite.SenderPlayerId, AllianceNotificationType.InviteDenied);
			AllianceInviteManager.DeleteInvite(sender.Invite, delegate
			{
				Refresh();
			});
		}, delegate
		{
		});
	}

	private void OnInviteMoreOptionsClicked(AllianceV2InviteCard sender)
	{
		if (this.ReportInviteClicked != null)
		{
			// Passes the card and the transform of its more-options button to the owner.
			this.ReportInviteClicked(sender, sender.MoreOptionsButton.transform);
		}
	}

	private void CreateTileForRequester(UIGrid itemGrid, AllianceMemberInfo player)
	{
		AllianceV2RequesterCard component = NGUITools.AddChild(itemGrid.gameObject, RequestPrefab).GetComponent<AllianceV2RequesterCard>();
		component.Manager = Manager;
		component.SetPlayerInfo(player);
		component.AcceptClicked += OnRequesterAcceptClicked;
		component.RejectClicked += OnRequesterRejectClicked;
	}

	/// <summary>
	/// Shared result handler for accept and deny. Success refreshes this panel and raises
	/// MembersRefreshRequested so the member list elsewhere reloads; failure shows an error dialog.
	/// </summary>
	private void CommonMemberActionCallback(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result)
	{
		if (result.Result == Result.Success)
		{
			Refresh();
			if (this.MembersRefreshRequested != null)
			{
				this.MembersRefreshRequested();
			}
		}
		else
		{
			AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
		}
	}

	private void OnRequesterAcceptClicked(AllianceV2RequesterCard sender)
	{
		Dictionary<string, object> replacements = new Dictionary<string, object>();
		// A localized placeholder name is used when PlayerName is null.
		replacements["playerName"] = (sender.PlayerName ?? Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "FromALandFarAway"));
		SVGenericMultifunctionDialog confirmDialog = SVGenericMultifunctionDialog.OpenLocalized("AllianceMemberTile_AcceptRequest", "AllianceManager_AreYouSure_Accept", "Yes", "No");
		confirmDialog.SetLocReplacements(replacements);
		confirmDialog.DismissOnAnyButton = true;
		confirmDialog.SetButtonCallbacks(delegate
		{
			// Manager.Alliance is read when Yes is pressed, not when the dialog opened.
			Manager.Alliance.AcceptRequest(sender.PlayerId, CommonMemberActionCallback);
		}, delegate
		{
		});
	}

	private void OnRequesterRejectClicked(AllianceV2RequesterCard sender)
	{
		Dictionary<string, object> replacements = new Dictionary<string, object>();
		replacements["playerName"] = (sender.PlayerName ?? Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "FromALandFarAway"));
		SVGenericMultifunctionDialog confirmDialog = SVGenericMultifunctionDialog.OpenLocalized("AllianceMemberTile_DenyRequest", "AllianceManager_AreYouSure_Reject", "Yes", "No");
		confirmDialog.SetLocReplacements(replacements);
		confirmDialog.DismissOnAnyButton = true;
		confirmDialog.SetButtonCallbacks(delegate
		{
			Manager.Alliance.DenyRequest(sender.PlayerId, CommonMemberActionCallback);
		}, delegate
		{
		});
	}
}
