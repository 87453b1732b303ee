/// <summary>
/// The social center's dialog for inviting friends, opened from the buddies page. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialCenterInviteFriendsViewModel : ViewModelBase
{
}
