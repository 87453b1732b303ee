/*
 * Google sign-in button. It keeps one of two labels visible depending on whether the Google icon
 * is present, and writes login or logout text each frame. On press it logs out of, or connects to,
 * Google Games.
 */
using UnityEngine;
using System;
using Legacy.Wellezo.Zdk.ZLocalization;

public class ButtonConnectToGoogleOrGC : SVButtonAction {
	public SVDialog parentDialog = null; // dialog user launched Google connect from
	public UILabel centeredLabel = null;
	public UILabel iconOffsetLabel = null;
	public GameObject googlePlusIcon = null;
	public Action<bool> callback;

	UILabel buttonLabel {
		get {
			// While the icon is active, the label beside it is used; otherwise the centered label
			// is used.
			return (googlePlusIcon != null && googlePlusIcon.activeSelf) ? iconOffsetLabel : centeredLabel;
		}
	}

	void Start() 
	{
		Update();
	}

	void Update() 
	{
		if (buttonLabel == null) {
			return;
		}

		// Called every frame, so the icon and label layout are set again before the text is
		// written.
		showIcon(true);

		if (IsPlatformAuthenticated()) {
			buttonLabel.text = GetButtonLogoutText();
		}
		else {
			buttonLabel.text = GetButtonLoginText();
		}
	}

	private void showIcon(bool show) {
		if (googlePlusIcon != null) {
			googlePlusIcon.SetActive(show);
		}
		else {
			// With no icon object, the centered label is used, so the text never sits offset
			// beside an absent icon.
			show = false;
		}

		if (centeredLabel != null) {
			centeredLabel.gameObject.SetActive(!show);
		}

		if (iconOffsetLabel != null) {
			iconOffsetLabel.gameObject.SetActive(show);
		}
	}

	protected override void PerformAction() 
	{
		base.PerformAction ();
		if (!NetStatus.IsOnline()) 
		{
			ToasterHelper.ShowMDSToaster (5f);
		}
		else if (IsPlatformAuthenticated()) 
		{
			SocialManager.Logout(GetPlatformSNID());	
		}
		else
		{
			if (parentDialog != null) 
			{
				SVUIManager.Instance.CloseDialog(parentDialog.gameObject);
			}

			SocialManager socialManager = SocialManager.Instance;
			if (socialManager != null) 
			{
				socialManager.Connect(GetPlatformSNID(), callback);
			}
		}
	}

	private string GetButtonLogoutText()
	{
		return ZLoc.T("Dialogs", "Google_Logout_Button");
	}
	
	private string GetButtonLoginText()
	{
		return ZLoc.T("Dialogs", "Google_Login_Button");
	}
	
	private Legacy.Wellezo.Zdk.ZDKSNID GetPlatformSNID()
	{
		return Legacy.Wellezo.Zdk.ZDKSNID.GoogleGames;
	}
	
	private bool IsPlatformAuthenticated()
	{
		// The player counts as signed in if either Google Play or Google Games reports
		// authentication, and either one makes a press log out of Google Games.
		return SocialManager.IsGooglePlayAuthenticated || 
			   SocialManager.IsGoogleGamesAuthenticated;
	}
}
