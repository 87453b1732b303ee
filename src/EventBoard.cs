using UnityEngine;

public class EventBoard : SVTouchBehavior
{
	public static EventBoard Instance = null;

	public void Awake()
	{
		//Singleton
		Instance = this;
	}

	/// <summary>
	/// Only taps count, and nothing happens while visiting another city. Returning true marks the
	/// touch as handled.
	/// </summary>
	public override bool OnTouch(SVGestureEvent gesture)
	{
		//We're viewing another player's city or the HUD beneath the raidWindow.
		if (SVGameManager.VisitMode || gesture == null ||  !(gesture is SVTapEvent))
			return false;

		SpawnDialog();

		return true;
	}

	public void SpawnDialog()
	{
		// When the feature is locked, a panel shows the unlock level instead of the board.
		if (EventBoardManager.Instance.IsFeatureActive() == true)
		{
			//Spawn a dialog
			EventBoardManager.Instance.OpenEventBoardDialog();
		}
		else
		{
			//Show what level we need to reach to be able to see the dialog.
			GenericLockedPanel.SpawnGenericLockedDialog(EventBoardManager.Instance.GetUnlockLevel(), "EventsLocked_LevelLock_Title", "EventsLocked_LevelLock_Level", "EventsLocked_LevelLock_Description",
				GenericLockedPanel.IconType.Events, false, false, string.Empty, -1L, false);
		}
	}
}
