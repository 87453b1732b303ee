/*
 * Shows the local player's own alliance. Refresh hides the info card, shows a spinner and starts
 * three requests: alliance info, member list and member summary blobs. Each request's callback
 * calls RefreshIfReady, and only the third arrival fills the panel and picks a rank badge. The
 * busy flag stops a new refresh or a leave from starting while one is running. Leaving goes
 * through a confirmation dialog, then Leave, and raises LeftAlliance on success; other buttons
 * forward their clicks as events or open the chat and invite dialogs.
 */
using Legacy.Wellezo.Zdk.GuildsV2;
using Legacy.Wellezo.Zdk.ZLocalization;

public class AllianceV2MyAlliancePanel : AllianceV2CommonInfoPanel
{
	public SVButtonCallDelegate MoreOptionsButton;

	public UnityEngine.GameObject Spinner;

	public SVButtonCallDelegate LeaveButton;

	public SVButtonCallDelegate EditButton;

	public SVButtonCallDelegate InviteButton;

	public SVButtonCallDelegate GoToChatButton;

	public UnityEngine.GameObject ScrollableHitZone;

	public UISprite rankSpriteGold;

	public UISprite rankSpriteSilver;

	public UISprite rankSpriteBronze;

	private const string lsYes = "Yes";

	private const string lsNo = "No";

	private const string lsLeaveTitle = "AllianceInfoPanel_LeaveTitle";

	private const string lsLeaveConfirm = "AllianceInfoPanel_LeaveConfirm";

	private const string lsLeaveConfirm_Cruise = "AllianceInfoPanel_LeaveConfirm_SocialBoosts_CruiseShip";

	private const string lsLeavingBody = "AllianceInfoPanel_LeavingBody";

	private const string lsPromoteTitle = "AllianceMemberTile_PromoteMember";

	private const string lsEjectTitle = "AllianceMemberTile_DemoteMember";

	private const string lsAreYouSure_Promote = "AllianceManager_AreYouSure_Promote";

	private const string lsAreYouSure_Eject = "AllianceManager_AreYouSure_Eject";

	/// <summary>
	/// True while a refresh or a leave is running; Refresh and LeaveButton_Clicked do nothing while
	/// it is set. RefreshIfReady clears it once all three refreshes have reported back, and the
	/// Leave callback clears it after any result.
	/// </summary>
	private bool busy;

	/// <summary>
	/// Counts refresh callbacks since Refresh last reset it to zero; RefreshIfReady does its work
	/// only when the count reaches exactly 3.
	/// </summary>
	private int refreshReady;

	public event System.Action LeftAlliance;

	public event System.Action MembersRefreshRequested;

	public event AllianceV2ReportAllianceHandler AllianceMoreOptionsClicked;

	public event System.Action EditButtonClicked;

	private void Awake()
	{
		LeaveButton.Clicked += LeaveButton_Clicked;
		InviteButton.Clicked += InviteButton_Clicked;
		MoreOptionsButton.Clicked += MoreOptionsButton_Clicked;
		GoToChatButton.Clicked += GoToChatButton_Clicked;
		if (EditButton != null)
		{
			// The edit button is shown only to the leader, and this is decided once, when the
			// panel wakes.
			EditButton.gameObject.SetActive(Manager.IsLeader);
			EditButton.Clicked += EditButton_Clicked;
		}
		// All rank badges start hidden; RefreshIfReady shows at most one of them once data has
		// arrived.
		rankSpriteGold.gameObject.SetActive(false);
		rankSpriteSilver.gameObject.SetActive(false);
		rankSpriteBronze.gameObject.SetActive(false);
		InviteButton.gameObject.SetActive(true);
	}

	public override void Refresh()
	{
		if (busy)
		{
			return;
		}
		if (Manager.Alliance == null)
		{
			return;
		}
		// Leaders get no more-options button, so it is hidden here if it is still active.
		if (Manager.Alliance.LocalPlayerIsLeader && MoreOptionsButton != null && MoreOptionsButton.gameObject.activeSelf)
		{
			MoreOptionsButton.gameObject.SetActive(false);
		}
		refreshReady = 0;
		busy = true;
		AllianceInfoCard.gameObject.SetActive(false);
		Spinner.SetActive(true);
		PlayerList.Populate(null, null);
		// This callback and the next one skip counting when the panel has been destroyed or when
		// the manager reports a fatal error.
		Manager.Alliance.Refresh(delegate(CallbackArgs result)
		{
			if (!(this == null))
			{
				if (!Manager.HandleFatalError(result))
				{
					RefreshIfReady();
				}
			}
		});
		Manager.Alliance.RefreshMembers(delegate(CallbackArgs result)
		{
			if (!(this == null))
			{
				if (!Manager.HandleFatalError(result))
				{
					RefreshIfReady();
				}
			}
		});
		// This request passes RefreshIfReady directly, so it is counted without the
		// destroyed-panel or fatal-error checks.
		Manager.Alliance.RefreshMemberSummaryBlobs(RefreshIfReady);
	}

	private void RefreshIfReady()
	{
		refreshReady++;
		// Only the third callback gets past this check: counts 1 and 2 return here, and so would a
		// 4th.
		if (refreshReady != 3)
		{
			return;
		}
		// Unity's overloaded equality makes this true once the component has been destroyed,
		// because the callback can arrive after that.
		if (this == null)
		{
			return;
		}
		if (Manager.Alliance == null)
		{
			return;
		}
		busy = false;
		Spinner.SetActive(false);
		Populate(Manager.Alliance);
		if (BannerIcon != null)
		{
			BannerIcon.SetSprite(Manager.Alliance.BannerIcon);
		}
		rankSpriteGold.gameObject.SetActive(false);
		rankSpriteSilver.gameObject.SetActive(false);
		rankSpriteBronze.gameObject.SetActive(false);
		// Thresholds are tested in the order Tier1, Tier2, Tier3, and the first one met picks the
		// only badge shown; a star count below Tier3 shows no badge.
		if (Manager.Alliance.Stars >= AllianceManager.AllianceTier1Threshold)
		{
			rankSpriteGold.gameObject.SetActive(true);
		}
		else if (Manager.Alliance.Stars >= AllianceManager.AllianceTier2Threshold)
		{
			rankSpriteSilver.gameObject.SetActive(true);
		}
		else if (Manager.Alliance.Stars >= AllianceManager.AllianceTier3Threshold)
		{
			rankSpriteBronze.gameObject.SetActive(true);
		}
	}

	protected override void CreateTileForMember(UnityEngine.GameObject cell, AllianceMemberInfo player)
	{
		AllianceV2MemberCard component = cell.GetComponent<AllianceV2MemberCard>();
		component.SetScrollableHitZone(ScrollableHitZone);
		component.Manager = Manager;
		component.SetPlayerInfo(player, Manager.Alliance);
		// When a member's options menu closes, MembersRefreshRequested is raised so the owner can
		// reload the members.
		component.MoreOptionsClosed += OnPlayerMoreOptionsClosed;
	}

	private void OnPlayerMoreOptionsClosed()
	{
		if (this.MembersRefreshRequested != null)
		{
			this.MembersRefreshRequested();
		}
	}

	private void MoreOptionsButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (this.AllianceMoreOptionsClicked != null)
		{
			this.AllianceMoreOptionsClicked(this, Manager.Alliance, dispatchingComponent.transform);
		}
	}

	private void GoToChatButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		// Players flagged by the purchase tracker get no response from this button.
		if (!PlayerPurchaseTracker.IsMarkedAsCheater())
		{
			// The dialog that holds this panel is closed before the community dialog opens.
			SVUIManager.Instance.CloseDialog(NGUITools.FindInParents<SVDialog>(gameObject).gameObject, false);
			if (SVUIManager.Instance.OpenCustomDialog<CommunityDialog>() != null)
			{
				// Subscribing to this static event lets the co-op chat tab be chosen once the
				// dialog has started; CoopChatTabSelect unsubscribes itself, so it runs only once.
				CommunityDialog.OnCommunityDialogStarted += CoopChatTabSelect;
			}
		}
	}

	private void CoopChatTabSelect()
	{
		if (CommunityDialog.Instance != null && CommunityDialog.Instance.FarmClubTab != null)
		{
			CommunityDialog.Instance.FarmClubTab.Select();
		}
		CommunityDialog.OnCommunityDialogStarted -= CoopChatTabSelect;
	}

	private void LeaveButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (!busy)
		{
			// The confirmation text changes when the cruise ship feature is enabled.
			string locKey = (!CruiseShipManager.IsFeatureEnabled()) ? "AllianceInfoPanel_LeaveConfirm" : "AllianceInfoPanel_LeaveConfirm_SocialBoosts_CruiseShip";
			SVGenericMultifunctionDialog uninitializedInstance = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton("AllianceInfoPanel_LeaveTitle", locKey, "Yes", "No");
			uninitializedInstance.SetButtonCallbacks(delegate
			{
				// busy is checked again because it may have become true while the dialog was open.
				if (!busy)
				{
					busy = true;
					// The same dialog switches to a waiting state with a "leaving" body while the
					// request runs.
					uninitializedInstance.SetLocKeys("AllianceInfoPanel_LeaveTitle", "AllianceInfoPanel_LeavingBody");
					uninitializedInstance.SwitchToWaiting();
					// The invite button is hidden as soon as leaving begins.
					InviteButton.gameObject.SetActive(false);
					Manager.Alliance.Leave(delegate(CallbackArgs result)
					{
						if (uninitializedInstance != null)
						{
							uninitializedInstance.Close();
						}
						// A fatal error only clears busy. Otherwise success raises LeftAlliance
						// and any other result shows an error dialog, and busy is cleared in both
						// cases.
						if (Manager.HandleFatalError(result))
						{
							busy = false;
						}
						else
						{
							if (result.Result == Result.Success)
							{
								if (this.LeftAlliance != null)
								{
									this.LeftAlliance();
								}
							}
							else
							{
								AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
							}
							busy = false;
						}
					});
				}
			}, delegate
			{
				// Choosing No only closes the dialog; busy is left unchanged.
				if (uninitializedInstance != null)
				{
					uninitializedInstance.Close();
				}
			});
		}
	}

	private void InviteButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		// A player not signed in to Facebook is sent to connect friends first; onlyFacebook is set
		// from the result of AnyFriendChannels.
		if (!SocialManager.IsFacebookAuthenticated)
		{
			FriendsConnectDialog friendsDialog = SVUIManager.Instance.OpenCustomDialog<FriendsConnectDialog>();
			if (friendsDialog != null)
			{
				friendsDialog.onlyFacebook = Legacy.Wellezo.Zdk.WellezoMiSocial.AnyFriendChannels();
			}
		}
		else
		{
			MFSMainDialog.ShowAllianceInviteMFS();
		}
	}

	private void EditButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (this.EditButtonClicked != null)
		{
			this.EditButtonClicked();
		}
	}
}
