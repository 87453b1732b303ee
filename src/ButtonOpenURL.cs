/*
 * Looks up a URL by setting key, preferring SVZRuntime's value and falling back to the proto
 * database's string. It opens the URL in a web view only after the player confirms leaving the
 * app. With closesDialog set, it also closes the nearest enclosing MOTD dialog, or failing that
 * any SVDialog, and logs when neither exists.
 */
using UnityEngine;

public class ButtonOpenURL : SVButtonAction 
{
	public string key;
	public bool closesDialog;
	
	protected override void PerformAction()
	{
		base.PerformAction();
		// An empty key does nothing beyond the base action.
		if (string.IsNullOrEmpty(key))
		{
			return;
		}
		
		string urlNotFromAppConfig = SVProtoDatabase.GetSetting(key).stringValue;
		VisitWebUrl(SVZRuntime.GetOrDefault(key, urlNotFromAppConfig));
		
		// This runs right after the confirmation opens, so the enclosing dialog closes whether or
		// not the player confirms.
		if (closesDialog)
		{
			MotdMainDialog motd = GetComponentInParent<MotdMainDialog>();
			if (motd != null)
			{
				SVUIManager.Instance.CloseDialog(motd.gameObject);
			}
			else
			{
				SVDialog dialog = GetComponentInParent<SVDialog>();
				if (dialog != null)
				{
					SVUIManager.Instance.CloseDialog(dialog.gameObject);
				}
				else
				{
					SVDebugLog.SplunkLogError("ButtonOpenURL.PerformAction closesDialog but no MotdMainDialog or SVDialog found");
				}
			}
		}
	}

	void VisitWebUrl(string url)
	{
		SVGenericMultifunctionDialog confirmDialog = SVGenericMultifunctionDialog.OpenLocalized("GameSettings_ExitingAppConfirmTitle", "GameSettings_ExitingAppConfirmBody", "GameSettings_ExitingAppConfirmButton", "GameSettings_ExitingAppCancelButton");
		// Only the confirm button has a callback, which opens the web view and then closes the
		// confirmation; the second callback is null.
		confirmDialog.SetButtonCallbacks(() =>
		{
			SVPlugin.OpenWebView(url);
			confirmDialog.Close();
		},
		null);
		confirmDialog.HardwareBackButtonIndex = 1;
		confirmDialog.DismissOnFocusOutside = true;
	}
}
