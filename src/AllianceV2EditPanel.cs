/*
 * Save sends only the edited description; the banner, level requirement, language and open-invite
 * flag are copied from the current alliance, so they stay as they are.
 */
using Legacy.Wellezo.Zdk.GuildsV2;
using Legacy.Wellezo.Zdk.GuildsModelV2;

/// <summary>
/// Lets the leader change the alliance's description. Back raises BackButtonClicked; a successful
/// save raises ChangesCommitted.
/// </summary>
public class AllianceV2EditPanel : AllianceV2BasePanel
{
	public UIInput DescriptionInput;
	public SVButtonCallDelegate BackButton;
	public SVButtonCallDelegate SaveButton;

	public event System.Action BackButtonClicked;
	public event System.Action ChangesCommitted;

	private bool busy;

	private void Awake()
	{
		BackButton.Clicked += BackButton_Clicked;
		SaveButton.Clicked += SaveButton_Clicked;
	}

	public override void Refresh()
	{
		if (Manager.Alliance != null)
		{
			DescriptionInput.value = Manager.Alliance.Description;
		}
	}

	private void BackButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (BackButtonClicked != null)
		{
			BackButtonClicked();
		}
	}

	private void SaveButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		AllianceInfo alliance = Manager.Alliance;
		if (busy || alliance == null)
		{
			return;
		}
		// Stays set until the reply arrives, so repeated presses send one request at a time; the
		// callback clears it before any other check.
		busy = true;
		alliance.EditDetails(DescriptionInput.value, alliance.BannerIcon, alliance.LevelRequirement, alliance.Language,
		                     alliance.InviteStatus == GuildInviteStatus.OPEN, delegate(CallbackArgs result)
		{
			busy = false;
			// Unity's null check is true once the panel is destroyed, so a late reply does
			// nothing; errors that the manager treats as fatal also stop here.
			if (this == null || Manager.HandleFatalError(result))
			{
				return;
			}
			if (result.Result == Result.Success)
			{
				if (ChangesCommitted != null)
				{
					ChangesCommitted();
				}
			}
			else
			{
				AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum, null);
			}
		});
	}
}
