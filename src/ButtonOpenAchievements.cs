/*
 * Queues the opening of the castle keep dialog, with its achievements tab preselected when
 * achievements are enabled. It then plays a tap sound and closes all open dialogs at once.
 */
using UnityEngine;

public class ButtonOpenAchievements : SVButtonOpenDialog 
{
	protected override void OpenDialog()
	{
		DialogManager.Instance.Add(delegate {
			CastleKeepDialog dlg = SVUIManager.Instance.OpenDialog (dialogPrefab).GetComponent<CastleKeepDialog>();
			if(dlg != null)
			{
				dlg.Setup();
				if(CastleKeepDialog.AchievementsEnabled)
				{
					GameSettingsTab tab = dlg.achievementsTab;
					if(tab != null)
					{
						tab.Select();
						dlg.defaultTab = tab;
					}
				}
			}
		});

		SVEngineNotifications.RaiseSound("sndTap");
		SVUIManager.Instance.CloseAllDialogs();
	}
}
