/// <summary>
/// The tier a league belongs to.
/// </summary>
public enum LeagueCategory
{
	None,
	Ruby,
	Diamond
}
