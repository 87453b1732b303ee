/*
 * Exposes the invite thank-you loot amount and item-name token from the invites manager for an
 * info dialog's bindings.
 */
using Legacy.Wellezo.Zdk.ZLocalization;

public class Invitesv2_InviteInfoDialogViewModel : ViewModelBase
{
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
	}

	public int GetInviteThanksLootAmount => Invitesv2Manager.Instance.GetInviteThanksLootAmount;

	public ILocalizerToken GetInviteThanksLootToken => Invitesv2Manager.Instance.GetInviteThanksLootItemNameToken;
}
