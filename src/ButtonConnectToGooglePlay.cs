/*
 * On press, connects to Google Games through SocialManager, or shows a five-second offline toaster
 * instead when there is no network.
 */
using UnityEngine;
using System;
using Legacy.Wellezo.Zdk.ZLocalization;

public class ButtonConnectToGooglePlay : SVButtonAction {
	public SVDialog parentDialog = null; // dialog user launched Google connect from
	public Action<bool> callback;

	protected override void PerformAction() 
	{
		base.PerformAction ();

		SocialManager socialManager = SocialManager.Instance;

		if (!NetStatus.IsOnline()) 
		{
			ToasterHelper.ShowMDSToaster (5f);
		}
		else if (socialManager != null) 
		{
			socialManager.Connect(Legacy.Wellezo.Zdk.ZDKSNID.GoogleGames, callback);
		}
	}
	
}
