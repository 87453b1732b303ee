/// <summary>
/// The social center's dialog for inviting friends, opened from the buddies page. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialCenterInviteFriendsViewModel : ViewModelBase
{
	/// <summary>The player's own friend code, which a friend enters to invite the player.</summary>
	public string FriendCode => GraphManager.Instance.FriendCodes.GetMyDisplayFriendCode();

	/// <summary>Opens the dialog where the player enters a friend's code to invite them.</summary>
	public void OpenEnterFriendCode()
	{
		EnterFriendCodeViewModel d = SVUIManager.Instance.OpenCustomDialog<EnterFriendCodeViewModel>();
		if (d != null)
		{
			d.Initialize(this, null);
		}
	}
}
