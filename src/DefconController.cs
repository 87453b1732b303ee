using UnityEngine;

/// <summary>
/// Holds the defence level that the server can raise to turn features off. The level last
/// received is kept in PlayerPrefs so that it holds from the very start of the next launch.
/// </summary>
public static class DefconController
{
	private const string kDefconKey = "DefconLevel";

	private static int level;

	/// <summary>Loads the stored level; a fresh install has none and starts at 0.</summary>
	public static void InitializeStaticDefcon()
	{
		level = PlayerPrefs.GetInt(kDefconKey, 0);
	}
}
