/*
 * Facebook connect button. Each frame it relabels itself for the logged-in, incentive-eligible or
 * plain state and toggles its incentive visuals. On press it shows a toaster when offline or logs
 * out when authenticated. Otherwise it marks a FriendsConnectDialog parent with how the connect
 * began, closes dialogs and starts the Facebook connect with the stored callback.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;
using System;


public class ButtonConnectToFacebook : SVButtonAction {

	public SVDialog parentDialog = null; // dialog user launched facebook connect from
	public UILabel buttonLabel = null;
	public UISprite crownIcon;
	public bool forceCloseParentDialogs = false;
	public bool incentivizedVersion = false;
	public GameObject incentivizedGroup = null;
	public string StatsCounter;
	public string StatsKingdom;
	public string StatsPhylum;
	public string StatsClass;
	public string StatsFamily;
	public Action<bool> callback;

	void Start() 
	{
		// Runs the refresh once up front so the first frame already shows the right label.
		Update();
	}

	void Update() 
	{
		// Without a label, the incentive visuals are not refreshed either.
		if (buttonLabel == null) {
			return;
		}

		if (SocialManager.IsFacebookAuthenticated)
		{
			buttonLabel.text = ZLoc.T2("Dialogs", "FacebookConnect_Logout_Button");
		}
		else if (SocialManager.IsEligibleForFBIncentive())
		{
			buttonLabel.text = ZLoc.T2("Dialogs", "FacebookConnectIncentive_Button", "amount", SocialManager.GetFBIncentiveCrownAmount());
		}
		else
		{
			buttonLabel.text = ZLoc.T("Dialogs", "FacebookConnect_Button");
		}

		UpdateIncentivizedIcon();
	}

	void UpdateIncentivizedIcon()
	{
		if (crownIcon != null)
		{
			crownIcon.gameObject.SetActive(SocialManager.IsEligibleForFBIncentive() && !SocialManager.IsFacebookAuthenticated);
		}

		// A button is shown only when incentivizedVersion matches incentive eligibility and the
		// player is not authenticated. So of an incentivized button and a plain one, one shows at
		// a time, and both hide after login. If no group is set, the button's own object is
		// hidden, and Unity then stops calling Update on it.
		GameObject target = incentivizedGroup != null ? incentivizedGroup : gameObject;

		bool shouldShowButton = (incentivizedVersion == SocialManager.IsEligibleForFBIncentive()) && !SocialManager.IsFacebookAuthenticated;

		target.SetActive(shouldShowButton);
	}



	protected override void PerformAction() 
	{
		base.PerformAction ();
		if (!NetStatus.IsOnline()) 
		{
			ToasterHelper.ShowMDSToaster (5f);
		}
		else if (SocialManager.IsFacebookAuthenticated) 
		{
			SocialManager.Logout(Legacy.Wellezo.Zdk.ZDKSNID.Facebook);	
		}
		else
		{
			if (parentDialog != null) 
			{
				FriendsConnectDialog friendsDialog = parentDialog.GetComponent<FriendsConnectDialog>();
				if (friendsDialog != null)
				{
					friendsDialog.connectButtonClicked = true;
					// These flags are written on the parent's FriendsConnectDialog before that
					// dialog is closed.
					friendsDialog.incentivizedConnect = SocialManager.IsEligibleForFBIncentive() ? true : false;
				}
				SVUIManager.Instance.CloseDialog(parentDialog.gameObject);
			}

			if (forceCloseParentDialogs)
			{
				// Closes every open dialog, not only parentDialog.
				SVUIManager.Instance.CloseAllDialogs();
			}

			SocialManager socialManager = SocialManager.Instance;
			if (socialManager != null) 
			{
				socialManager.Connect(Legacy.Wellezo.Zdk.ZDKSNID.Facebook, callback);
				StatManager.Instance.TrackCount("hud_clicks", "social", "chat", "view", AllianceChatManager.GetNewMessageCount(AllianceChatConversationType.Chat).ToString());
			}

			if (!string.IsNullOrEmpty(StatsCounter))
			{
				string isEligable = SocialManager.IsEligibleForFBIncentive() ? "incentivized" : "non_incentivized";
			}
		}
	}

	void OnDestroy()
	{
		// Clearing the callback on destroy drops the reference it holds.
		callback = null;
	}
}
