/// <summary>
/// Gift dialog that listens for social center tab changes and clears the sendGifts alert when the
/// player leaves the sunshine tab, or when it is destroyed while active.
/// </summary>
public class SunshineSocialGiftDialog : SocialGiftDialog
{
	protected override void Start()
	{
		SocialCenterDialog.SocialCenterDialogTabChange += OnMainDialogTabChange;
		base.Start();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		SocialCenterDialog.SocialCenterDialogTabChange -= OnMainDialogTabChange;

		if (IsActive())
		{
			SVAlertManager.RemoveAlertById("sendGifts");
		}
	}

	protected void OnMainDialogTabChange(string previousTab)
	{
		if (previousTab == "sunshine") {
			SVAlertManager.RemoveAlertById("sendGifts");
		}
	}
}
