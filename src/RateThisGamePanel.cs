using UnityEngine;

/// <summary>
/// The message that asks the player to rate the game. canShowRateGameMotd (an expression function)
/// tells whether it may be shown now: never once the player has rated, and LaterDays days after a
/// "later".
/// </summary>
public class RateThisGamePanel : MonoBehaviour
{
	private const string RatedPref = "RateThisGame.Rated";
	private const string LaterPref = "RateThisGame.LaterTime";
	private const long LaterDays = 7;

	public static object canShowRateGameMotd(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (PlayerPrefs.GetInt(RatedPref, 0) != 0)
		{
			return false;
		}
		long later;
		long.TryParse(PlayerPrefs.GetString(LaterPref, "0"), out later);
		return SVTime.CurrentUnix() - later >= LaterDays * 86400L;
	}
}
