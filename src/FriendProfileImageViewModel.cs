/// <summary>
/// View model of a friend's profile picture.
/// </summary>
public class FriendProfileImageViewModel : ViewModelBase
{
}
