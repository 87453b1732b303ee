/// <summary>
/// Backs the avatar picker: it lists every available avatar id and closes its own dialog when a
/// connectivity update fails the fast check. On destruction it unsubscribes and opens the rich
/// profile dialog for the player.
/// </summary>
public class AvatarCustomizationViewModel : ViewModelBase
{
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		NetStatus.ConnectionUpdated += OnConnectionUpdated;
	}

	public string[] GetAvailableAvatars => AvatarManager.Instance.GetAvailableAvatarIds.ToArray();

	public void OnConnectionUpdated()
	{
		if (!SocialManager.FastConnectivityCheck())
		{
			SVDialog component = GetComponent<SVDialog>();
			if (component != null)
			{
				component.CloseDialog(false, true);
			}
		}
	}

	protected override void OnDestroy()
	{
		NetStatus.ConnectionUpdated -= OnConnectionUpdated;
		RichProfileDialog richProfileDialog = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
		if (richProfileDialog != null)
		{
			richProfileDialog.Initialize(null, SocialManager.Instance.PlayerAsFriend);
		}
		base.OnDestroy();
	}
}
