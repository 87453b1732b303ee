/*
 * Requires being online, then opens the speed seed intro for eligible players.
 */
using UnityEngine;

public class ButtonOpenSpeedSeed : SVButtonOpenDialog 
{
	protected override void OpenDialog()
	{
		if (!NetStatus.IsOnline())
		{
			ToasterHelper.ShowMDSToaster();
			return;
		}
		
		if (SpeedSeedIntroDialog.IsEligible())
		{
			SVDialog dialogPrefab = SVUIManager.Instance.GetCustomDialogPrefab<SpeedSeedIntroDialog>();
			SVUIManager.Instance.QueueOrOpenDialog(dialogPrefab, isQueued);
		}
		else
		{
			// Ineligible players get the social center dialog queued instead, initialized with the
			// single argument "sunshine" once it opens.
			SVUIManager.Instance.QueueCustomDialog<SocialCenterDialog>(delegate(GameObject dialog, object o)
			{
				if (dialog != null)
				{
					SocialCenterDialog socialCenterDialog = dialog.GetComponent<SocialCenterDialog>();
					if (socialCenterDialog != null)
					{
						object[] args = { "sunshine" };
						socialCenterDialog.Initialize(null, args);	
					}
				}
			});
		}
	}
}
