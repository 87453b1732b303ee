/*
 * Shows another alliance's details and member list with Join, Back and more-options controls.
 * FetchInfoAndPopulate hides the content, loads the alliance from the server and calls Populate.
 * Populate sets button visibility, the language label and the rank medal, and reloads members when
 * the cached list is incomplete. Joining is delegated to the JoinClicked event. If the player
 * already belongs to an alliance, a chooser offers both, and picking the new one leaves the
 * current alliance first and joins only after that succeeds. Leaving the panel, on Back or after a
 * successful join, is signalled through BackClicked.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Legacy.Wellezo.Zdk.GuildsV2;
using Wellezo.Core.Util;
using Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;

public class AllianceV2MoreInfoPanel : AllianceV2CommonInfoPanel
{
	public SVButtonCallDelegate JoinButton;
	public SVButtonCallDelegate BackButton;
	public SVButtonCallDelegate MoreOptionsButton;
	public GameObject Spinner;
	public GameObject ScrollableHitZone;
	public UISprite rankSpriteGold;
	public UISprite rankSpriteSilver;
	public UISprite rankSpriteBronze;
	
	public GameObject TooltipPrefab;
	
	public event AllianceV2JoinAllianceHandler JoinClicked;
	public event Action BackClicked;
	public event AllianceV2ReportAllianceHandler AllianceMoreOptionsClicked;
	public event AllianceV2ReportPlayerHandler PlayerMoreOptionsClicked;
	
	/// <summary>
	/// Set by Populate; the join and more-options handlers read it, so they rely on Populate having
	/// run.
	/// </summary>
	private AllianceInfo alliance;

	/// <summary>
	/// Init
	/// </summary>
	private void Awake()
	{
		JoinButton.Clicked += OnJoinButtonClicked;
		BackButton.Clicked += OnBackButtonClicked;
		MoreOptionsButton.Clicked += OnAllianceMoreOptionsButtonClicked;

	}

	public void FetchInfoAndPopulate(string guildId)
	{
		AllianceInfoCard.gameObject.SetActive(false);
		Spinner.SetActive(true);
		JoinButton.gameObject.SetActive(false);
		PlayerList.ItemGrid.gameObject.SetActive(false);
		AllianceInfo.GetInfoFromServer(guildId, (AllianceInfoFetchResult args) =>
		{
			// callback can happen after this object has been destroyed.
			if (this == null)
			{
				return;
			}

			this.Spinner.SetActive(false);
			if (Manager.HandleFatalError(args.Result))
			{
				return;
			}
	
			if (args.Result.Result != Result.Success)
			{
				// On a non-fatal failure, the panel is left through BackClicked before the error
				// dialog opens.
				if (BackClicked != null)
				{
					BackClicked();
				}
				
				AllianceManager.ShowErrorResultDialog(args.Result.ResponseCodeAsEnum);
				return;
			}			
			this.Populate(args.AllianceInfo);
			
		});
	}

	public override void Populate(AllianceInfo alliance)
	{
		this.alliance = alliance;
		base.Populate(alliance);

		// A leader of the shown alliance does not get the alliance more-options button.
		if (alliance.LocalPlayerIsLeader && MoreOptionsButton != null && MoreOptionsButton.gameObject.activeSelf)
		{
			MoreOptionsButton.gameObject.SetActive(false);	
		}

		// Join is offered unless the shown alliance is the player's current one.
		if (Manager.Alliance == null || Manager.Alliance.Id != alliance.Id)
		{
			JoinButton.gameObject.SetActive(true);
		}
		else
		{
			JoinButton.gameObject.SetActive(false);
		}
		
		// language override
		if(LanguageLabel != null)
		{
			ZLocManager zlm = ZLocManager.Instance;
			if (zlm != null)
			{
				// Only languages present in the translation table replace the label; otherwise it
				// keeps whatever the base set.
				if (ZLocManager._languageLocaleTranslation.ContainsKey(alliance.Language))
				{
					LanguageLabel.text = "(" + ZLocManager._languageLocaleTranslation[alliance.Language] + ")";
				}
			}
		}

		// Members are reloaded when missing or incomplete, for example 12 loaded of 15. The base
		// Populate then redraws with the fuller list.
		if (alliance.Members == null || (alliance.Members.Count != alliance.MemberCount))
		{
			Spinner.SetActive(true);			
			
			alliance.RefreshMembers(new AllianceResultCallback((result) => 
			{	
				// callback can happen after this object has been destroyed.
				if (this == null)
				{
					return;
				}

				Spinner.SetActive(false);			
				if (Manager.HandleFatalError(result))
				{
					return;
				}
				// In most cases you can call RepopulateMembers. To be
				// safe we're going to use the more base-class Populate
				// method instead.
				base.Populate(alliance);
			}));
		}
		else
		{
			Spinner.SetActive(false);
		}
		
		// RANK		
		this.rankSpriteGold.gameObject.SetActive(false);
		this.rankSpriteSilver.gameObject.SetActive(false);
		this.rankSpriteBronze.gameObject.SetActive(false);
		
		// Tiers are tested from tier 1 down, so only the highest threshold met shows a medal, and
		// an alliance below tier 3 shows none.
		if ( (alliance.Stars >= AllianceManager.AllianceTier1Threshold))
		{
			 this.rankSpriteGold.gameObject.SetActive(true);
		} 
		else if ( (alliance.Stars >= AllianceManager.AllianceTier2Threshold))
		{
			 this.rankSpriteSilver.gameObject.SetActive(true);
		} 
		else if ( (alliance.Stars >= AllianceManager.AllianceTier3Threshold))
		{
			 this.rankSpriteBronze.gameObject.SetActive(true);
		} 
		
	}

	#region Interface
	
	void OnJoinButtonClicked(SVButtonCallDelegate dispatchingComponent) 
	{
		if(JoinButton == null) 
			return;
		
		// Below the level requirement, a tooltip explains why and no join is attempted.
		if (SVLevelManager.Instance.Level < alliance.LevelRequirement) {
			string msg = ZLoc.T2("Dialogs", "AllianceManager_Tooltip_MinLevelNotMet",
			                     new object[]{"level", alliance.LevelRequirement});
			SVTooltip.AddTooltip(JoinButton.gameObject, TooltipPrefab, msg).offset = new Vector3(0, 0.07f, 0);
			return;
		}
		

		
		if (Manager.Alliance != null)
		{
			GameObject chooserDialog = 
				SVUIManager.Instance.OpenDialogByName("AllianceV2ChooseCoop");
			AllianceV2ChooseCoop chooser = 
				chooserDialog.GetComponent<AllianceV2ChooseCoop>();
			if (chooser == null)
				return;
			
			// The current alliance is listed first and the viewed one second.
			AllianceInfo[] choices = 
				new AllianceInfo[] { Manager.Alliance, alliance };
			chooser.Setup(choices, (AllianceV2AllianceCard chosenAlliance) =>
			{
				SVUIManager.Instance.CloseDialog(chooserDialog);
				if (chosenAlliance == null || chosenAlliance.AllianceInfo == null)
				{
					return;
				}
				
				// Choosing the current alliance keeps membership and does nothing else.
				if(chosenAlliance.AllianceInfo == Manager.Alliance)
				{
					return;
				}
				
				// closed guilds only particpate as an invite match
				if(chosenAlliance.AllianceInfo.InviteStatus == GuildInviteStatus.CLOSED)
				{
					SVGenericDialog.OpenLocalized("AllianceJoin_Header", "AllianceJoin_MustLeaveFirst");
					return;
				}
				
				//first leave is called before join, join required to leave " OLD -> before - join, new - after action" 
				Manager.Alliance.Leave(new AllianceResultCallback((result) =>
				                                                  {
					if (Manager.HandleFatalError(result))
					{
						return;
					}
					
					if (result.Result == Result.Success)
					{
						JoinAlliance(chosenAlliance.AllianceInfo);
					}
					else
					{
						AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
					}
				}));
			});
		}
		else
		{
			JoinAlliance(alliance);
		}
	}
	
	void LeaveAndJoinNewAlliance(AllianceInfo allianceInfo)
	{
		Manager.Alliance.Leave(new AllianceResultCallback((result) =>
		                                                  {
			if (Manager.HandleFatalError(result))
			{
				return;
			}
			
			if (result.Result == Result.Success)
			{
				JoinAlliance(allianceInfo);
			}
			else
			{
				AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
			}
		}));
	}
	
	void JoinAlliance(AllianceInfo allianceInfo)
	{
		// Without a JoinClicked subscriber nothing happens. A subscriber must invoke the callback,
		// and only success closes the panel.
		if(JoinClicked != null)
		JoinClicked(allianceInfo, new AllianceResultCallback((result) =>
		     {
				if (result.Result == Result.Success)
				{
					if (BackClicked != null)
					{
						BackClicked();
					}
				}
		    }));
	}
	
	void OnBackButtonClicked(SVButtonCallDelegate dispatchingComponent) 
	{
		if(BackClicked != null)
			BackClicked();
	}



	void OnAllianceMoreOptionsButtonClicked(SVButtonCallDelegate dispatchingComponent) 
	{
		if (AllianceMoreOptionsClicked != null)
		{
			// The alliance more-options subscriber receives this panel, the shown alliance and the
			// button's transform.
			AllianceMoreOptionsClicked(this, alliance, 
			    MoreOptionsButton.transform);
		}
	}
	
	#endregion
	
	#region Player list
	
	protected override void CreateTileForMember(GameObject cell, AllianceMemberInfo player)
	{	
		// Each cell must carry an AllianceV2MemberCard. Its drags are forwarded to
		// ScrollableHitZone, and it gets the panel's Manager, which its refresh callback uses.
		AllianceV2MemberCard memberCard = cell.GetComponent<AllianceV2MemberCard>();
		memberCard.SetScrollableHitZone(ScrollableHitZone);
		memberCard.Manager = Manager;
		memberCard.SetPlayerInfo(player, alliance);

	}

	private void OnMemberMoreOptionsClicked(
		AllianceV2CommonPlayerCard sender, Transform buttonTransform)
	{
		if (PlayerMoreOptionsClicked != null)
		{
			PlayerMoreOptionsClicked(sender, buttonTransform);
		}
	}

	#endregion
}
