/*
 * Drives a club dialog that shows one panel at a time. The panel is chosen by matching a ViewState
 * against the serialized viewStateTargets list: a panel's prefab is spawned on its first visit and
 * refreshed on later ones. Initialize enters Loading, waits for AllianceManager.Refresh, then
 * either opens a given alliance or picks a starting tab. Update closes the dialog when
 * connectivity is lost, re-reads the player's alliance when the manager's copy changes, and
 * refreshes members every 60 seconds. Join, leave, create and edit requests are refused while
 * Loading; otherwise they enter Loading and route the server result to a new state.
 * HandleFatalError turns network failures into the Error state and sets a flag that stops Update's
 * alliance and member refreshes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Legacy.Wellezo.Zdk.GuildsV2;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Legacy.Wellezo.Zdk.ZLocalization;

public class BeachClubDialog : ViewModelBase
{
	public enum ViewState
	{
		Join,
		Create,
		FeaturedClubs,
		MyClub,
		Loading,
		Error,
		None,
	}
	
	/// <summary>
	/// A tuple whose prefabToSpawn is set has not been built yet. After its first SetState visit,
	/// the prefab is cleared and target points at the spawned instance, so later visits refresh
	/// that instance instead of spawning another.
	/// </summary>
	[Serializable]
	protected class ViewStateContentsTuple
	{
		public BeachClubDialog.ViewState state;
		public GameObject target;
		public ViewModelBase prefabToSpawn;
	}
	
	[SerializeField]
	protected ViewStateContentsTuple[] viewStateTargets;
	
	[SerializeField]
	protected ToggleTab initialInAllianceTab;
	
	[SerializeField]
	protected ToggleTab initialNotInAllianceTab;
	
	[SerializeField]
	protected GameObject[] tabGroups;
	
	public AllianceInfo Alliance {get; private set;}
	public AllianceInfo ViewedAlliance {get; private set;}
	/// <summary>
	/// Read only by Refresh(true) when the player is not in an alliance. Its default is Join, the
	/// first enum member, and Refresh resets it to Join after its first use.
	/// </summary>
	private ViewState initialSateToView;
	
	/// <summary>
	/// Invoked once after the first AllianceManager.Refresh in Initialize, then cleared. It is
	/// skipped when that refresh reports a network failure or the dialog is already destroyed.
	/// </summary>
	public System.Action CallbackAfterInitialRefresh = null;
	
	public bool IsLeader
	{
		get { return Alliance != null && Alliance.LocalPlayerIsLeader; }
	}
	
	protected ViewState _currentState = ViewState.None;
	
	public ViewState GetPreviousState()
	{
		return _previousState;
	}
	
	/// <summary>
	/// Changes only when SetState moves to a different state, so re-entering the current state
	/// keeps the older history for the back button.
	/// </summary>
	protected ViewState _previousState = ViewState.None;
	private const int kSecondsBetweenFullMemberRefreshes = 60;
	private const double kSecondsToAutoSetInitialPanel = 2;
	/// <summary>
	/// Pushed 60 seconds ahead by every RefreshPlayerAlliance, so Update's member refresh fires 60
	/// seconds after the most recent alliance refresh, not on a fixed schedule.
	/// </summary>
	private DateTime nextMemberRequesterRefresh;
	/// <summary>
	/// Set only by HandleFatalError and never reset in this class. Once it is true,
	/// BlockUpdateMethod stays true and the error label stays visible for the rest of the dialog's
	/// life.
	/// </summary>
	private bool _receivedNetworkError = false;
	
	/// <summary>
	/// True only when the dialog was opened on a specific alliance, so Back closes the dialog
	/// instead of walking the state history. Any real state change in SetState clears it.
	/// </summary>
	private bool _closeOnGoBack = false;
	
	private const string lsOK = "AllianceCommon_OK";
	
	// "Join alliance" locast keys
	private const string lsReqSent = "AllianceJoin_RequestSent";
	private const string lsJoined = "AllianceJoin_Success";
	
	// "Leave alliance" locast keys
	private const string lsYes = "Yes";
	private const string lsNo = "No";
	private const string lsLeaveTitle = "AllianceInfoPanel_LeaveTitle";
	private const string lsLeaveConfirm = "AllianceInfoPanel_LeaveConfirm";
	private const string lsLeaveConfirm_Cruise = "AllianceInfoPanel_LeaveConfirm_SocialBoosts_CruiseShip";
	private const string lsLeavingBody = "AllianceInfoPanel_LeavingBody";
	
	// "promote/eject member" locast keys
	private const string lsPromoteTitle = "AllianceMemberTile_PromoteMember";
	private const string lsEjectTitle = "AllianceMemberTile_DemoteMember";
	private const string lsAreYouSure_Promote = "AllianceManager_AreYouSure_Promote";
	private const string lsAreYouSure_Eject = "AllianceManager_AreYouSure_Eject";	
	
	// "Create alliance" locast keys
	private const string lsPopupTitle = "AllianceCreateTab_PopupTitle";
	private const string lsNotEnoughMoney = "AllianceCreateTab_NotEnoughMoney_Generic";
	private const string lsNoName = "AllianceCreateTab_NoName";
	private const string lsMustSelectBanner = "AllianceCreateTab_MustSelectBanner";
	private const string lsMustLeaveFirst = "AllianceCreateTab_MustLeaveFirst";
	
	// "Edit alliance" locast keys
	private const string lsEditTitle = "AllianceManager_EditTitle";
	private const string lsEditSuccess = "AllianceManager_EditSuccess";
	
	// "left alliance" toaster
	private const string lsToasterLeft = "AllianceManager_Toaster_Left";
	
	/// <summary>
	/// Subscribes to static events. OnDestroy removes the same handlers so the static events do not
	/// keep calling into a destroyed dialog.
	/// </summary>
	private void Awake()
	{
		AllianceManager.RequestAccepted += AllianceManager_RequestAccepted;
		AllianceManager.PromotedToLeader += AllianceManager_Promoted;
		AllianceManager.DemotedToMember += AllianceManager_Demoted;
		AllianceManager.KickedFromAlliance += AllianceManager_KickedFromAlliance;

		NetStatus.ConnectionEvent += NetStatus_ConnectionEvent;

		_currentState = ViewState.None;
		_previousState = ViewState.None;
	}

	private void Start()
	{
		GameProtoActions.ToggleHUD(false, null);
	}
	
	/// <summary>
	/// The initial state must be stored before Initialize, because Refresh(true) reads it inside
	/// Initialize's refresh callback.
	/// </summary>
	public void InitializeWithView(ViewModelBase parent, ViewState InitialSateToView, params object[] models)
	{
		initialSateToView = InitialSateToView;
		Initialize(parent, models);
	}
		
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		// Entering Loading first blocks Update through BlockUpdateMethod and makes the join,
		// create, edit and leave requests return early until the refresh answers.
		SetState(ViewState.Loading);
		
		AllianceInfo initialAllianceToView = null;
		if (models != null && models.Length > 0 && models[0] is AllianceInfo)
		{
			initialAllianceToView = models[0] as AllianceInfo;
		}
		
		AllianceManager.Refresh(delegate(CallbackArgs result)
		{
			if (HandleFatalError(result)) { return; }
			// UnityEngine.Object overloads ==, so a destroyed dialog compares equal to null here.
			// HandleFatalError runs before this check and guards its own SetState with the same
			// test.
			if( this == null ) { return; }
			
			
			if (initialAllianceToView != null)
			{
				Refresh(initialAllianceToView);
				// Must follow Refresh: ViewClubInfo's SetState clears _closeOnGoBack on the state
				// change, so setting it earlier would be lost.
				_closeOnGoBack = true;
			}
			else
			{
				Refresh(true);
			}
			
			if (CallbackAfterInitialRefresh != null)			
			{
				CallbackAfterInitialRefresh();
				CallbackAfterInitialRefresh = null;
			}
		});
	}
	
	/// <summary>
	/// Scans viewStateTargets for the first tuple with a matching state and a non-null target;
	/// tuples with a null target are skipped and the scan continues. The only early exit is
	/// re-entering the current state with refreshContents false. The state is still recorded and
	/// properties still notified when no tuple matches.
	/// </summary>
	private void SetState(ViewState state, bool refreshContents = true)
	{
		if (_currentState == state && !refreshContents)
		{
			return;
		}
		
		int index = 0;
		bool addedChild = false;
		for (index = 0; index < viewStateTargets.Length; index++)
		{
			ViewStateContentsTuple tuple = viewStateTargets [index];
			if (tuple.state == state)
			{
				if (tuple.target != null)
				{
					// We use a prefab and spawn a new object, add it as a child.
					if (tuple.prefabToSpawn != null)
					{
						// The spawned child is initialized with this dialog as its parent. It gets
						// no RefreshContents call on this visit, so its own Initialize must load
						// its data.
						GameObject content = NGUITools.AddChild(tuple.target, tuple.prefabToSpawn.gameObject);
						
						ViewModelBase viewModel = content.GetComponent<ViewModelBase>();
						
						if (viewModel != null)
						{
							viewModel.Initialize(this);
						}
						
						tuple.prefabToSpawn = null;
						tuple.target = content;
						
						// Spawned widgets get their panel depths offset by this dialog's UIPanel
						// depth when one exists; otherwise the front-adjust call is used.
						SVDialog svDialog = gameObject.GetComponent<SVDialog>();
						if (svDialog != null)
						{
							UIPanel panel = gameObject.GetComponent<UIPanel>();
							if (panel != null)
							{
								svDialog.AdjustAddedWidgetPanelDepthsByOffset(content, panel.depth);
							}
							else
							{
								svDialog.AdjustAddedWidgetPanelDepthsToFront(content);
							}
						}
					}
					else
					{
						// Tell the contents to refresh as it's already spawned.
						if (refreshContents)
						{
							BeachClubBaseContents baseContents = tuple.target.GetComponent<BeachClubBaseContents>();
							if (baseContents != null)
							{
								baseContents.RefreshContents();
							}
						}
					}
					
					break;
				}
			}
		}
		
		// History is written only on a real change. Example: going from Join to Create records
		// Join as the previous state, while a refreshing SetState(Create) issued afterwards leaves
		// Join in place.
		if (state != _currentState)
		{
			_previousState = _currentState;
			_currentState = state;
			_closeOnGoBack = false;
		}
		
		NotifyAllPropertiesChanged();
	}
	
	public void CloseDialog()
	{
		SVUIManager.Instance.CloseDialog(gameObject);
	}
	
	public void GotoClubChat()
	{
		AllianceManager.GotoClubChat();

		CloseDialog();
	}
	
	private void Update()
	{
		// Checked before BlockUpdateMethod, so a lost connection closes the dialog even while
		// Loading or after a network error.
		if(!SocialManager.FastConnectivityCheck()) {
			ToasterHelper.ShowMDSToaster(5.0f);
			CloseDialog();
			return;
		}
		
		if (BlockUpdateMethod)
		{
			return;
		}
		
		// A reference comparison: any new alliance object from the manager, including null after
		// leaving, triggers a full refresh with a tab switch.
		if(AllianceManager.CurrentAlliance != Alliance)
		{
			Refresh(true);
		}
		
		if (SVDateTime.Now >= nextMemberRequesterRefresh)
		{
			// The next deadline is set before the request is sent, so frames that run while the
			// request is pending do not send it again.
			nextMemberRequesterRefresh = SVDateTime.Now.AddSeconds(kSecondsBetweenFullMemberRefreshes);
			
			if (Alliance != null)
			{
				Alliance.RefreshMembers(delegate(CallbackArgs result) 
				{
					if( this == null ) { return; }
					if (HandleFatalError(result)) { return; }
					Refresh(false);
				});
			}
		}
	}
	
	/// <summary>
	/// Always re-reads the player's alliance, but picks a panel only when switchToInitialTab is
	/// true. Members: MyClub. Non-members: Join when requested; otherwise the tab whose first bound
	/// function matches the requested state.
	/// </summary>
	private void Refresh(bool switchToInitialTab)
	{
		RefreshPlayerAlliance();
		
		// Show club info panel for alliance, or show either browse list or creation panel based on state.
		if (switchToInitialTab)
		{
			if (AllianceManager.InAlliance)
			{
				SwitchToMyClubContents();

				if (initialInAllianceTab)
				{
					initialInAllianceTab.Select();
				}
			}
			else
			{				
				if (initialSateToView == BeachClubDialog.ViewState.Join)
				{
					SetState(initialSateToView);
					
					if (initialNotInAllianceTab)
					{
						initialNotInAllianceTab.Select();
					}
				}
				else
				{
					// Each group is checked on its own. A group with no matching binder calls
					// SwitchToJoinContents, which replaces a panel chosen by an earlier group.
					foreach(GameObject obj in tabGroups)
					{
						ToggleTab[] tabs = obj.GetComponentsInChildren<ToggleTab>();
				
						bool foundTab = false;
						foreach(ToggleTab t in tabs)
						{
							UIFunctionBinder[] fxBinder = t.GetComponentsInChildren<UIFunctionBinder>();
							foreach(UIFunctionBinder fx in fxBinder)
							{
								if(fx.bindFunctions[0] == "SwitchToFeaturedContents" && initialSateToView == BeachClubDialog.ViewState.FeaturedClubs)
								{
									t.Select();
									SwitchToFeaturedContents();
									foundTab = true;
									break;
								}
								else if(fx.bindFunctions[0] == "SwitchToCreateContents" && initialSateToView == BeachClubDialog.ViewState.Create)
								{
									t.Select();
									SwitchToCreateContents();
									foundTab = true;
									break;
								}
								else if(fx.bindFunctions[0] == "SwitchToMyClubContents" && initialSateToView == BeachClubDialog.ViewState.MyClub)
								{
									t.Select();
									SwitchToMyClubContents();
									foundTab = true;
									break;
								}
							}	
						}
					
						if(!foundTab)
							SwitchToJoinContents();
					}
				}
				// Later full refreshes, such as those Update triggers when the alliance changes,
				// fall back to Join instead of reopening the requested tab.
				initialSateToView = ViewState.Join;
			}
		}
	}
	
	private void Refresh(AllianceInfo alliance)
	{
		RefreshPlayerAlliance();
		
		ViewClubInfo(alliance);
	}
	
	/// <summary>
	/// The success callback reads AllianceManager.CurrentAlliance at callback time, not the cached
	/// Alliance, when deciding whether pending requesters need an inbox update.
	/// </summary>
	private void RefreshPlayerAlliance()
	{
		Alliance = AllianceManager.CurrentAlliance;
		
		nextMemberRequesterRefresh = SVDateTime.Now.AddSeconds(kSecondsBetweenFullMemberRefreshes);
		
		if (Alliance != null)
		{
			Alliance.RefreshRequesters(delegate(CallbackArgs result) {
				if( this == null ) { return; }
				if (HandleFatalError(result)) { return; }
				if (result.Result == Result.Success)
				{
					AllianceInviteManager.FilterOutDisbandedInvites (null);
					if (AllianceManager.CurrentAlliance.Requesters != null && AllianceManager.CurrentAlliance.Requesters.Count > 0)
					{	//force an update of our join requests
						SocialCenterCacheManager.Instance.CheckUpdateInboxList();
					}
				}
			}, false);
		}
	}
	
	public void SwitchToJoinContents()
	{
		SetState(ViewState.Join);
	}
	
	public void SwitchToCreateContents()
	{
		StatManager.Instance.TrackCount ("game_actions", "beach_club", "create_co-op", "view", 1);
		SetState(ViewState.Create);
	}
	
	public void SwitchToFeaturedContents()
	{
		StatManager.Instance.TrackCount ("game_actions", "beach_club", "featured_co-op", "view", 1);
		SetState(ViewState.FeaturedClubs);
	}
	
	/// <summary>
	/// Resets the viewed alliance to the player's own, which may be null, so MyClub does not keep
	/// showing another club opened through ViewClubInfo.
	/// </summary>
	public void SwitchToMyClubContents()
	{
		ViewedAlliance = Alliance;
		SetState(ViewState.MyClub);
	}
	
	/// <summary>
	/// Back passes refreshContents false, so panels are shown as they were left. Example: Join then
	/// Create leaves previous Join; Back moves to Join and records Create, so a second Back returns
	/// to Create. Back after Loading goes to Join, and nothing happens when the previous state is
	/// None or Error.
	/// </summary>
	public void OnBackButtonClicked()
	{			
		if(_closeOnGoBack)
		{
			CloseDialog();
		}
		else if (_previousState != ViewState.None && 
			_previousState != ViewState.Loading && 
			_previousState != ViewState.Error)
		{
			SetState(_previousState, false);
		}
		else if (_previousState == ViewState.Loading)
		{
			SetState(ViewState.Join, false);
		}
	}
	
	private bool BlockUpdateMethod
	{
		get
		{
			return _currentState == ViewState.Loading || _receivedNetworkError;
		}
	}
	
	/// <summary>
	/// A null alliance is ignored and leaves the state unchanged.
	/// </summary>
	public void ViewClubInfo(AllianceInfo alliance)
	{
		if (alliance != null)
		{
			ViewedAlliance = alliance;
			SetState(ViewState.MyClub);
		}
	}
	
	public void ManagerRefresh(AllianceResultCallback callback)
	{
		AllianceManager.Refresh(callback);
	}
	
	private void RefreshMemberList()
	{
		Alliance.RefreshMembers(delegate(CallbackArgs result) {
			if( this == null ) { return; }
			if (HandleFatalError(result)) { return; }
			NotifyAllPropertiesChanged();
		});
	}
	
	private void AllianceManager_RequestAccepted()
	{
		AllianceManager.Refresh(delegate(CallbackArgs result) {
			if (HandleFatalError(result)) { return; }
			Refresh(true);
		});
	}
	
	/// <summary>
	/// Promotion and demotion refresh the cached alliance without changing the shown panel.
	/// </summary>
	private void AllianceManager_Promoted(CallbackArgs result)
	{
		if (HandleFatalError(result)) { return; }
		Refresh(false);
	}
	
	private void AllianceManager_Demoted(CallbackArgs result)
	{
		if (HandleFatalError(result)) { return; }
		Refresh(false);
	}

	private void AllianceManager_KickedFromAlliance()
	{
		AllianceManager.Refresh(delegate(CallbackArgs result) 
		{
			if (HandleFatalError(result)) { return; }
			Refresh(true);
		}); 
	}

	/// <summary>
	/// Only one request runs at a time: a call made while Loading returns without invoking
	/// callback.
	/// </summary>
	public void JoinAlliance(AllianceInfo allianceInfo, AllianceResultCallback callback = null)
	{
		if (_currentState == BeachClubDialog.ViewState.Loading)
		{
			return;
		}
		
		SetState(BeachClubDialog.ViewState.Loading);
			
		AllianceManager.JoinAlliance (allianceInfo, delegate(CallbackArgs<GuildMembersDataModel> result) {
			// Network failures return before the switch through HandleFatalError, which moves the
			// dialog from Loading to Error.
			if ((this == null) || HandleFatalError(result)) { return; }
			
			switch (result.ResponseCodeAsEnum)
			{
			// A request to a closed club returns to that club's page, and the caller is notified.
			case ResultCode.REQUEST_JOIN_CLOSED_GUILD_SUCCEEDED:
				ViewClubInfo(allianceInfo);
				
				if(callback != null)
				{
					callback(result);
				}
				break;
			case ResultCode.REQUEST_JOIN_OPEN_GUILD_SUCCEEDED:
			case ResultCode.REQUEST_JOIN_INVITE_ACCEPTED:
			case ResultCode.SUCCESS:
				// The caller's callback runs immediately, before this manager refresh finishes.
				// The chat coroutine runs on the UI manager, so it is not tied to this dialog's
				// lifetime.
				ManagerRefresh(delegate(CallbackArgs res) 
				{
					if(CommunityDialog.Instance != null) 
					{
						CommunityDialog.Instance.Close();
					}
					SVUIManager.Instance.CloseDialogsByType<RichProfileDialog>();
					
					//launch our chat screen immediately after a success
					SVUIManager.Instance.StartCoroutine(AllianceManager.DelayedGotoChat());
				});
				
				if(callback != null)
				{
					callback(result);
				}
				break;
			default:
				// Unlisted result codes notify the caller first and then show the club's page
				// again, which leaves Loading.
				if(callback != null)
				{
					callback(result);
				}
				ViewClubInfo(allianceInfo);
				break;
			}
		});
	}
	
	/// <summary>
	/// The buttons are passed as No, Yes, matching the callback order: the first only closes the
	/// popup and the second performs the leave. The confirmation text changes when the cruise ship
	/// feature is enabled.
	/// </summary>
	public void LeaveAlliance()
	{
		string lsLeaveBody = CruiseShipManager.IsFeatureEnabled() ? lsLeaveConfirm_Cruise : lsLeaveConfirm;

		SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton(
			lsLeaveTitle,
			lsLeaveBody,
			true,
			new string[] { lsNo, lsYes}
		);

		dialog.SetButtonCallbacks(
			delegate() 
			{
				if (dialog != null)
				{
					dialog.Close();
				}
			},
			delegate() 
			{ 
				// Repeated Yes presses while a request is pending are ignored.
				if (_currentState == BeachClubDialog.ViewState.Loading)
				{
					return;
				}
				SetState(BeachClubDialog.ViewState.Loading);

				dialog.SetLocKeys(lsLeaveTitle, lsLeavingBody);
				dialog.SwitchToWaiting();
				
				Alliance.Leave(delegate(CallbackArgs result)
				{ 
					// handle situations where the dialog is gone already
					if (dialog != null)
					{
						// The popup is closed before the network-failure check, so a failed leave
						// does not leave it waiting.
						dialog.Close();
					}
					
					if (HandleFatalError(result)) { return; }
					
					if (result.Result == Result.Success)
					{
						SocialHelpManager.Instance.CancelClubRequestIfLeaveClub(WellezoConvert.ToStringInvariant(SVGameManager.PlayerID));
						CloseDialog();
						
						// Alliance still holds the reference cached before leaving, because Update
						// does not re-read it while the state is Loading.
						ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", lsToasterLeft, new object[] {"allianceName", Alliance.Name}), 3f);
					}
					else
					{
						AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
						SetState(ViewState.Error);
					}
				});
			}
		);
	}
	
	/// <summary>
	/// Validates in order: not already Loading, not already in a club, non-empty name, non-default
	/// banner, enough items. Only the first requirement pair fills the not-enough-items message.
	/// </summary>
	public void CreateAlliance(string name, string description, string flagSprite, int minLevel, string locale, bool isPrivate)
	{
		if (_currentState == BeachClubDialog.ViewState.Loading)
		{
			return;
		}
		
		if (Alliance != null)
		{
			SVGenericDialog.OpenLocalized(lsPopupTitle, lsMustLeaveFirst, lsOK);
			return;
		}
		
		// Do validation
		SVInventory playerInv = InventoryHelper.Currency;
		
		IEnumerable<KeyValuePair<string, int>> requirements = AllianceManager.AllianceCreationRequirements;
		
		Dictionary<string, object> replacements = new Dictionary<string, object>();
		
		if (requirements.Count() > 0)
		{
			replacements["amount"] = requirements.First().Value;
			replacements["itemName"] = ZLoc.TK("Item", requirements.First().Key + "_name");
		}
		
		if( string.IsNullOrEmpty(name) )
		{
			SVGenericDialog.OpenLocalized(lsPopupTitle, lsNoName, lsOK);
			return;
		}
		
		if( flagSprite == "alliancesFlag_default")
		{
			SVGenericDialog.OpenLocalized(lsPopupTitle, lsMustSelectBanner, lsOK);
			return;
		}

		if (!InventoryHelper.CheckItems(requirements, playerInv))
		{
			SVGenericDialog.OpenLocalizedWithReplacements(lsPopupTitle, lsNotEnoughMoney, lsOK, replacements);
			return;
		}
		
		// Loading is entered only after every check passes, so a failed check leaves the create
		// panel untouched.
		SetState(BeachClubDialog.ViewState.Loading);
		
		AllianceInfo.Create(name, description, flagSprite, minLevel, locale, isPrivate, delegate(CallbackArgs<GuildCreateResponseDataModel> result) 
		{
			if( this == null ) 
			{
				return; 
			}
			
			if (HandleFatalError(result)) { return; }
			
			if (result.Result == Result.Success)
			{
				// Keys are concatenated and amounts summed for tracking. Example: requirements
				// A=50 and B=10 give currency "AB" and amount -60.
				string scurr = "";
				
				foreach (KeyValuePair<string, int> kv in requirements)
				{
					scurr += kv.Key;
				}
				
				StatManager.Instance.TrackEconomy(-requirements.Sum(req => req.Value), scurr, 
					"outflow", "beach_club", "creation", string.Empty, string.Empty);
				
				InventoryHelper.DeductRequirements(requirements, playerInv, "CreateAlliance", 0, null);
				
				ManagerRefresh(delegate(CallbackArgs res) 
				{
					if (HandleFatalError(res)) { return; }
					AllianceCreationIntroDialog dialog = SVUIManager.Instance.OpenCustomDialog<AllianceCreationIntroDialog>();
					Refresh(true);
				});
			}
			else if(result.ResponseMessage != null && result.ResponseMessage.Contains("profanity"))
			{
				AllianceManager.ShowErrorDialog("PROFANITY");
				// _previousState is the panel active when Loading began, normally Create, so the
				// form is shown again with its contents refreshed.
				SetState(_previousState);
			}
			else if(result.ResponseMessage != null && result.ResponseMessage.Contains("name cannot be null"))
			{
				AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
				SetState(_previousState);
			}
			else
			{
				AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
				SetState(ViewState.Error);
			}
		});
	}
	
	public void EditAllianceInfo(string description, string flagSprite, int minLevel, string locale, bool isPrivate)
	{
		if (_currentState == BeachClubDialog.ViewState.Loading)
		{
			return;
		}
		
		if (Alliance == null)
		{
			return;
		}
		
		SetState(BeachClubDialog.ViewState.Loading);
		
		// The last flag is passed inverted, unlike CreateAlliance, which passes isPrivate
		// unchanged.
		Alliance.EditDetails(description, flagSprite, minLevel, locale, !isPrivate, delegate(CallbackArgs result) {
			if( this == null || gameObject == null) { return; }
			
			if (HandleFatalError(result)) { return; }
			
			if (result.Result == Result.Success)
			{
				SVGenericDialog.OpenLocalized(lsEditTitle, lsEditSuccess, lsOK);
				SetState(ViewState.MyClub);
			}
			else if(result.ResponseMessage != null && result.ResponseMessage.Contains("profanity"))
			{
				AllianceManager.ShowErrorDialog("PROFANITY");
				SetState(_previousState);
			}
			else
			{
				AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
				SetState(ViewState.Error);
			}
		});
	}
	
	/// <summary>
	/// Restores the HUD hidden in Start.
	/// </summary>
	private void OnDialogClosing()
	{
		GameProtoActions.ToggleHUD(true, null);
	}

	protected override void OnDestroy() 
	{
		base.OnDestroy();

		AllianceManager.RequestAccepted -= AllianceManager_RequestAccepted;
		AllianceManager.PromotedToLeader -= AllianceManager_Promoted;
		AllianceManager.DemotedToMember -= AllianceManager_Demoted;
		AllianceManager.KickedFromAlliance -= AllianceManager_KickedFromAlliance;

		NetStatus.ConnectionEvent -= NetStatus_ConnectionEvent;
	}
	
	private void NetStatus_ConnectionEvent(bool online)
	{
		if (!online)
		{
			CloseDialog();
		}
	}

	/// <summary>
	/// Only NetworkFail counts as fatal. The flag is set even when the dialog is destroyed, and
	/// true tells the caller to stop. Other failures return false and are left to the caller's own
	/// result checks.
	/// </summary>
	public bool HandleFatalError(CallbackArgs result) 
	{
		if (result.Result == Result.NetworkFail)
		{
			_receivedNetworkError = true;
			if (this != null)
			{
				SetState(ViewState.Error);
				
				string message = result.ResponseMessage;
				SVDebugLog.SplunkLog("GuildsV2.Result.NetworkFail - " + message, string.Empty, string.Empty, false);
			}
			return true;
		}
		return false;
	}
	
	public ViewState CurrentView
	{
		get { return _currentState; }
	}
	
	/// <summary>
	/// True while Loading or at any point after a network failure.
	/// </summary>
	public bool ShouldShowNetworkInfo
	{
		get { return BlockUpdateMethod; }
	}
	
	public bool ShouldShowNetworkSpinner
	{
		get
		{ 
			return CurrentView == ViewState.Loading;
		}
	}
	
	public bool ShouldShowNetworkErrorLabel
	{
		get { return _receivedNetworkError; }
	}
	
	public bool IsInAlliance 
	{
		get
		{
			return AllianceManager.InAlliance;
		}
	}
}
