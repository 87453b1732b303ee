/*
 * Closes the social center if it is open, then pans the camera to the beach club object. Once the
 * pan finishes, it opens the manager or locked dialog in its join view; a missing beach club
 * object is only logged.
 */
using UnityEngine;

public class ButtonOpenClubManager : SVButtonAction
{ 
	protected override void PerformAction()
	{
		base.PerformAction();
		
		// Close the social center
		if (CommunityDialog.Instance != null)
		{
			CommunityDialog.Instance.Close();
		}
		
		// go to the beach club
		GameObject beachClub = AllianceManager.GetBeachClubGO();
		if (beachClub != null)
		{
			GameActionUtils.PanCameraUninterrupted(beachClub.transform.position, 50f, delegate(){
				AllianceManager.OpenManagerOrLockedDialog( false, null, BeachClubDialog.ViewState.Join);
			});
		}
		else
		{
			SVDebugLog.SplunkLogError("ButtonOpenClubManager.PerformAction beach club game object is null?!");
		}
	}
}
