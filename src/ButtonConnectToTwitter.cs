/*
 * Twitter connect toggle that is hidden while Twitter is locked and treats a cached access token
 * as connected. A press logs out by deleting the token, or, when online, starts a connect and
 * disables the button until the result arrives.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

public class ButtonConnectToTwitter : SVButtonAction {

	public SVDialog parentDialog = null;
	public UILabel buttonLabel = null;
	public UIButton button = null;

	private bool _isConnected = false;

	private void Awake ()
	{
		if (!TwitterManager.Instance.IsTwitterUnlocked ()) 
		{
			gameObject.SetActive(false);
		}
	}

	void Start() 
	{
		// The connection state comes only from whether an access token is cached.
		SetButtonState (TwitterManager.Instance.HasCachedAccessToken());
	}

	private void SetButtonState(bool isConnected)
	{
		_isConnected = isConnected;

		if (this != null && buttonLabel != null && buttonLabel != null) 
		{
			if (_isConnected)
			{
				buttonLabel.text = ZLoc.T2("Dialogs", "TwitterConnect_Logout_Button");
			}
			else
			{
				buttonLabel.text = ZLoc.T2("Dialogs", "TwitterConnect_Button");
			}
		}
	}

	protected override void PerformAction() 
	{
		base.PerformAction ();

		// Logging out needs no network, so this case is checked before the online test.
		if (_isConnected) 
		{
			// Logout
			TwitterManager.Instance.DeleteCachedAccessToken ();
			SetButtonState (false);
		} 
		else if (!NetStatus.IsOnline()) 
		{
			ToasterHelper.ShowMDSToaster (5f);
		}
		else
		{
			// Connect

			if (button != null) 
			{
				// Disabling the button blocks repeat presses, and the callback re-enables it
				// whether or not the connect succeeded.
				button.isEnabled = false;
			}

			TwitterManager.Instance.ConnectToTwitter((success) =>
				{
					if (success) 
					{
						SetButtonState (true);
					}

					if (button != null)
					{
						button.isEnabled = true;
					}
				},
				"settings_dialog");
		}
	}
}
