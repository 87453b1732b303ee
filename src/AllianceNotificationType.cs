/// <summary>
/// Seven co-op notification kinds; the default value, zero, is JoinAccepted.
/// </summary>
public enum AllianceNotificationType
{
	JoinAccepted,
	JoinDenied,
	InviteAccepted,
	InviteDenied,
	Kicked,
	Promoted,
	Demoted,
}
