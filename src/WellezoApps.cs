using System.Collections.Generic;

/// <summary>
/// The maker's other games, as the social data tells which of them a friend plays.
/// </summary>
public static class WellezoApps
{
	public enum AppCode
	{
		Unknown = -1,
		FarmVille_2 = 1,
		TropicThunder = 2
	}

	/// <summary>
	/// The friends of the list who play app.
	/// </summary>
	public static List<Friend> GetFriendsThatPlay(AppCode app, List<Friend> friends)
	{
		return friends.FindAll(friend => friend.GetPlaysAppToShow() == (int)app);
	}
}
