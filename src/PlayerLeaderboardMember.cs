using Legacy.Wellezo.Zdk;

/// <summary>
/// The player's own row on a leaderboard. It is stored under the id "me"; its name and picture
/// are the player's.
/// </summary>
public class PlayerLeaderboardMember : BaseLeaderboardMember
{
	public const string kPlayerId = "me";

	public PlayerLeaderboardMember() : base(kPlayerId)
	{
	}

	public override string GetDisplayName()
	{
		return SocialManager.Instance == null ? null : SocialManager.Instance.AnonymousPlayerName;
	}

	public override string GetPlayerImage()
	{
		return WellezoMiSocial.PictureURL;
	}
}
