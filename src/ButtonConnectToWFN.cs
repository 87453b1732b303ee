/*
 * Closes the parent dialog, then starts a WellezoWithFriends connect through SocialManager with no
 * completion callback and no online check.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

public class ButtonConnectToWFN : SVButtonAction {

	public SVDialog parentDialog = null; // dialog user launched ZDK Connect from

    protected override void PerformAction()
    {
        base.PerformAction();
        if (parentDialog != null)
        {
            SVUIManager.Instance.CloseDialog(parentDialog.gameObject);
        }

        SocialManager socialManager = SocialManager.Instance;
		if (socialManager != null) 
		{
			socialManager.Connect(Legacy.Wellezo.Zdk.ZDKSNID.WellezoWithFriends, null);
		}
	}
}
