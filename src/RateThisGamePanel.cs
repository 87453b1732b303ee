using UnityEngine;

/// <summary>
/// The message that asks the player to rate the game. Rating answers it for good; "later" asks
/// again after LaterDays days. canShowRateGameMotd (an expression function) tells whether it may
/// be shown now.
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

	private void OnRateClick()
	{
		PlayerPrefs.SetInt(RatedPref, 1);
		StatManager.Instance.TrackCount("hud_clicks", "motd", "rate_game", "rate", 1);
		SVUIManager.Instance.CloseDialog(NGUITools.FindInParents<SVDialog>(gameObject).gameObject);
	}

	private void OnLaterClick()
	{
		PlayerPrefs.SetString(LaterPref, SVTime.CurrentUnix().ToString());
		StatManager.Instance.TrackCount("hud_clicks", "motd", "rate_game", "later", 1);
		SVUIManager.Instance.CloseDialog(NGUITools.FindInParents<SVDialog>(gameObject).gameObject);
	}
}
