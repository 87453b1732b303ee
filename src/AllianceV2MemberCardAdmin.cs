/*
 * Presents moderation actions for one alliance member: eject, promote to leader, block or unblock
 * their chat messages, and report their name. Setup must run before Start, because Start reads the
 * copied values to choose visible buttons and the initial block state. Each click handler closes
 * this dialog first and then hands its action to CommonAsyncProcess. That static helper shows a
 * yes/no confirmation, switches the same dialog to a waiting state, runs the action, and finally
 * shows a success or failure message. OnDestroy always invokes the cancel callback, so the owning
 * card learns of every dismissal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;
using Legacy.Wellezo.Zdk.MarketV2Entity;
using Wellezo.Zdk;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Legacy.Wellezo.Zdk.GuildsV2;
using Legacy.Wellezo.Zdk.ZLocalization;

public class AllianceV2MemberCardAdmin : MonoBehaviour 
{
	private bool _isLeader;
	private bool _isLocalPlayerLeader = false;
	private AllianceInfo _alliance;
	private string _name;
	private string _playerId;
	private bool _blocked = false;
	private Action _cancelCallback = null;
	private Action _refreshCallback = null;

	public SVButtonCallDelegate EjectButton;
	public SVButtonCallDelegate PromoteButton;
	public SVButtonCallDelegate BlockButton;
	public SVButtonCallDelegate ReportButton;
	public UILabel BlockedText;
	public UILabel MemberNameText;
	public GameObject PromoteButtonDisabled;
	public GameObject EjectButtonDisabled;
	
	/// <summary>
	/// Init
	/// </summary>
	private void Awake()
	{		
		EjectButton.Clicked += EjectButton_Clicked;
		PromoteButton.Clicked += PromoteButton_Clicked;
		BlockButton.Clicked += BlockButton_Clicked;
		ReportButton.Clicked += ReportButton_Clicked;
	}

	/// <summary>
	/// Setup
	/// </summary>
	/// <param name="name"></param>
	/// <param name="playerId"></param>
	/// <param name="isLeader"></param>
	/// <param name="cancelCallback"></param>
	public void Setup(AllianceInfo alliance, string name, string playerId, bool isLeader, Action cancelCallback, Action refreshCallback = null)
	{
		this._alliance = alliance;
		_isLeader = isLeader;
		// The alliance must not be null here, since LocalPlayerIsLeader is read from it
		// immediately.
		_isLocalPlayerLeader = _alliance.LocalPlayerIsLeader;
		_name = name;
		_playerId = playerId;
		_cancelCallback = cancelCallback;
		_refreshCallback = refreshCallback;
	}

	private void OnDestroy()
	{
		// Runs on any destruction, including the CloseDialog at the start of every click handler.
		if (_cancelCallback != null)
		{
			_cancelCallback();
		}
	}

	#region UI
	
	/// <summary>
	/// Start
	/// </summary>
	void Start()
	{	
		// Custom toggling per platform on more button options.
		EjectButton.gameObject.SetActive(_isLocalPlayerLeader);
		// Working eject and promote appear only for a leader viewer, and promote is also hidden
		// when the member already leads. Each disabled placeholder is the exact complement of its
		// real button.
		PromoteButton.gameObject.SetActive(_isLocalPlayerLeader && !_isLeader);
		
		EjectButtonDisabled.gameObject.SetActive(!_isLocalPlayerLeader);
		PromoteButtonDisabled.gameObject.SetActive(!_isLocalPlayerLeader || _isLeader);
		
		ReportButton.gameObject.SetActive(true);
		BlockButton.gameObject.SetActive(true);

		MemberNameText.text = _name;

		if (_alliance != null)
		{	
			// If this player's messages are already hidden in the alliance chat, the button starts
			// in the Unblock state.
			SVConversationInfo conversation = SVConversationInfo.Get(_alliance.ChatConversationId);
			if (conversation.ArePlayerIdMessagesHidden(_playerId))
			{
				this.SetBlocked(true);
			}
		}
	}
	
	private void SetBlocked(bool block)
	{
		_blocked = block;
		// The label names the action the next click will take.
		BlockedText.text = _blocked ? ZLoc.T2("Dialogs", "AllianceCommon_Unblock") : ZLoc.T2("Dialogs", "AllianceCommon_Block");
	}
	
	#endregion
	
	#region EventHandles
	
	void EjectButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{	
		
		// The dialog is closed before the null check, so with no alliance the click only dismisses
		// it.
		SVUIManager.Instance.CloseDialog(this.gameObject);
		
		if (this._alliance == null)
		{
			return;
		}

		//check for social boosts
		foreach (MarketV2EntityBoost allianceBoost in SocialBoostManager.Instance.GetActiveMarketBoosts())
		{
			if (allianceBoost.ActivatorId == _playerId)
			{
				SVGenericMultifunctionDialog mfd = SVGenericMultifunctionDialog.OpenLocalized("SocialBoosts_KickMember_Error_Title", "SocialBoosts_KickMember_Error_Desc", "Okay");
				mfd.DismissOnAnyButton = true;
				mfd.SetLocReplacements(new Dictionary<string, object>{ { "farmName", _name}});

				return;
			}
		}

		Dictionary<string, object> locReplacements = new Dictionary<string, object>();
		locReplacements["playerName"] = _name;
		CommonAsyncProcess("AllianceMemberTile_EjectMember", "AllianceManager_AreYouSure_Eject", 
			"AllianceMemberTile_EjectingMember", "AllianceAR_Success", "AllianceAR_Failure",
			locReplacements, callWhenDone => {
				// The refresh callback runs on every result, success or failure, before the result
				// message is shown.
				_alliance.KickMember(_playerId, _name, (CallbackArgs cba) => {
					if (_refreshCallback != null) _refreshCallback();
					callWhenDone(cba.Result == Result.Success);
				});
			});
	}
	
	void PromoteButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		SVUIManager.Instance.CloseDialog(this.gameObject);

		if (this._alliance == null)
		{
			return;
		}

		Dictionary<string, object> locReplacements = new Dictionary<string, object>();
		locReplacements["playerName"] = _name;
		CommonAsyncProcess("AllianceMemberTile_PromoteMember", "AllianceManager_AreYouSure_Promote", 
			"AllianceMemberTile_PromotingMember", "AllianceAR_Success", "AllianceAR_Failure",
			locReplacements, callWhenDone => {
				// Unlike eject, promotion triggers no refresh callback.
				_alliance.PromoteMemberToLeader(_playerId, (CallbackArgs cba) => {
				callWhenDone(cba.Result == Result.Success);
				});
			});
	}

	void BlockButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		SVUIManager.Instance.CloseDialog(this.gameObject);

		if (this._alliance == null)
		{
			return;
		}

		// The conversation is fetched once and captured by the lambda that runs after Yes.
		SVConversationInfo conversation = SVConversationInfo.Get(_alliance.ChatConversationId);

		if (!_blocked)
		{
			CommonAsyncProcess("AllianceAR_BlockPlayer", "AllianceAR_BlockPlayer_AreYouSure",
				"AllianceAR_BlockingPlayer", "AllianceAR_Success_BlockedPlayer", "AllianceAR_Failure",
				null, callWhenDone =>
				{
					conversation.HideMessagesByTheSender(_playerId, callWhenDone);
				});

			// The label flips as soon as the confirmation opens, before the user answers or the
			// hide completes.
			this.SetBlocked(true);
		} else
		{
			CommonAsyncProcess("AllianceAR_UnblockPlayer", "AllianceAR_UnblockPlayer_AreYouSure",
				"AllianceAR_UnblockingPlayer", "AllianceAR_Success", "AllianceAR_Failure",
				null, callWhenDone =>
				{
					conversation.UnhideMessagesByTheSender(_playerId, callWhenDone);
				});

			this.SetBlocked(false);
		}
	}

	void ReportButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		SVUIManager.Instance.CloseDialog(this.gameObject);
		// The report is sent with a fixed category and reason text; there is no alliance check.
		CommonAsyncProcess("AllianceAR_ReportPlayerName", "AllianceAR_ReportPlayerName_AreYouSure",
			"AllianceAR_SendingReport", "AllianceAR_Success", "AllianceAR_Failure",
			null, callWhenDone => AllianceContextMenus.MakeCSReport(_playerId, "guilds", "The player's name is offensive.", callWhenDone));
	}

	/// <summary>
	/// With a confirmation body, Yes moves the same dialog to waiting and runs yesAction, while No
	/// closes it. With a null body, the dialog opens straight into waiting. locReplacements apply
	/// only to the dialog's first keys.
	/// </summary>
	public static void CommonAsyncProcess(string locTitle,
		string locBodyAreYouSure, string locBodyPleaseWait, 
		string locBodySuccess, string locBodyFailure, 
		Dictionary<string, object> locReplacements, Action<Action<bool>> yesAction)
	{
		SVGenericMultifunctionDialog mfd = null;
		if (locBodyAreYouSure != null)
		{
			mfd = SVGenericMultifunctionDialog.OpenLocalized(
				locTitle, locBodyAreYouSure, "Yes", "No");
			if (locReplacements != null) mfd.SetLocReplacements(locReplacements);
			mfd.SetButtonCallbacks(() => CommonAsyncProcess_ShowPleaseWait(mfd, locTitle, locBodyPleaseWait, locBodySuccess, locBodyFailure, yesAction), () => mfd.Close());
		}
		else
		{
			mfd = SVGenericMultifunctionDialog.OpenLocalized(
				locTitle, locBodyPleaseWait);
			if (locReplacements != null) mfd.SetLocReplacements(locReplacements);
			CommonAsyncProcess_ShowPleaseWait(mfd, locTitle, locBodyPleaseWait, locBodySuccess, locBodyFailure, yesAction);
		}
		// In confirmation mode, button index 1 is No, so the hardware back button cancels.
		mfd.HardwareBackButtonIndex = 1;
	}

	/// <summary>
	/// yesAction receives a completion callback, and the dialog stays in its waiting state until
	/// that callback runs. Example: an eject that succeeds re-keys the dialog to its title with
	/// AllianceAR_Success and a single OK button. A null body for the outcome closes the dialog
	/// instead.
	/// </summary>
	public static void CommonAsyncProcess_ShowPleaseWait(
		SVGenericMultifunctionDialog mfd, string locTitle,
		string locBodyPleaseWait,
		string locBodySuccess, string locBodyFailure,
		Action<Action<bool>> yesAction)
	{
		mfd.SetLocKeys(locTitle, locBodyPleaseWait);
		mfd.SwitchToWaiting();

		yesAction(success =>
		{
			string body = success ? locBodySuccess : locBodyFailure;
			if (body != null)
			{
				mfd.SetLocKeys(locTitle, body, "OK");
				mfd.SetButtonCallbacks(() => mfd.Close());
				mfd.SwitchToReady();
			}
			else
			{
				mfd.Close();
			}
		});
	}
	
	#endregion
}
