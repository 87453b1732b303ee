/// <summary>
/// Hero kinds; ExploreHeroes keeps Hero, point-of-interest lookups keep Collectible.
/// </summary>
public enum HeroType
{
	Hero,
	Cat,
	Dog,
	Gopher,
	Collectible,
	LimitedTime,
	All,
}
