using UnityEngine;

/// <summary>
/// Asks the player to connect to friends. With onlyFacebook set only the Facebook button is
/// offered. The connect button sets connectButtonClicked (and incentivizedConnect when a reward
/// is offered for connecting) before closing the dialog, and the close is tracked with them.
/// </summary>
public class FriendsConnectDialog : MonoBehaviour
{
	public GameObject OtherChannelsGroup;

	public bool onlyFacebook;
	public bool connectButtonClicked;
	public bool incentivizedConnect;

	protected virtual void Start()
	{
		if (OtherChannelsGroup != null)
		{
			OtherChannelsGroup.SetActive(!onlyFacebook);
		}
	}

	protected virtual void OnDestroy()
	{
		if (StatManager.Instance != null)
		{
			StatManager.Instance.TrackCount("hud_clicks", "dialog", "friends_connect",
			                                connectButtonClicked ? (incentivizedConnect ? "connect_incentivized" : "connect") : "close", 1);
		}
	}
}
