/*
 * Extends the generic MOTD view with invite data: the CTA shares the invite link when the invites
 * manager exists, and bindings expose the player's display friend code and the thank-you loot name
 * and amount.
 */
using Legacy.Wellezo.Zdk.ZLocalization;

public class Invitesv2_InviteFriendsDialogViewModel : GenericMOTDViewModel
{
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
	}

	public void OnCTAClick()
	{
		if (Invitesv2Manager.Instance != null)
		{
			Invitesv2Manager.Instance.ShareInviteLink();
		}
	}

	public ILocalizerToken GetInviteThanksLootToken => Invitesv2Manager.Instance.GetInviteThanksLootItemNameToken;

	public string FriendCode => GraphManager.Instance.FriendCodes.GetMyDisplayFriendCode();

	public int GetInviteThanksLootAmount => Invitesv2Manager.Instance.GetInviteThanksLootAmount;
}
