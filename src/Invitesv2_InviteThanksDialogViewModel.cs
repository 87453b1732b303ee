/// <summary>
/// View model of the dialog that thanks the player for an invite.
/// </summary>
public class Invitesv2_InviteThanksDialogViewModel : ViewModelBase
{
}
