/*
 * Logs the view, close and okay stats of the connected-feature intro dialog; closing it hands off
 * to BackFortyManager.ShowDialog before logging okay.
 */
using UnityEngine;

public class BackFortyIntroDialog : MonoBehaviour
{
	private void Start()
	{
		StatManager.Instance.TrackCount("game_actions", "connected_feature", "ftue_dialog", "view");
	}
	
	private void OnDestroy()
	{
		StatManager.Instance.TrackCount("game_actions", "connected_feature", "ftue_dialog", "close");
	}
	
	void OnDialogClosing() 
	{
		BackFortyManager.Instance.ShowDialog();
		StatManager.Instance.TrackCount("game_actions", "connected_feature", "ftue_dialog", "okay");
	}

}
