/*
 * Opens the community dialog only when the fast connectivity check passes, and otherwise shows a
 * toaster. Once the dialog instance exists, it selects the default tab.
 */
using UnityEngine;

public class ButtonOpenSocialCenter : SVButtonAction
{
	protected override void PerformAction()
	{
		base.PerformAction();
		
		if(SocialManager.FastConnectivityCheck() == false)
		{
			ToasterHelper.ShowMDSToaster();
			return;
		}
			
		SVDialog SocialDialog = SVUIManager.Instance.GetCustomDialogPrefab<CommunityDialog>();
		SVUIManager.Instance.QueueOrOpenDialog(SocialDialog, true, delegate(GameObject gameObj, object data)
		{
			// A callback receiving an object without CommunityDialog does nothing.
			CommunityDialog SocialDialogInstance = gameObj.GetComponent<CommunityDialog>();
			
			if (SocialDialogInstance != null)			
			{	
				SocialDialogInstance.ChooseDefaultTab();
			}			
		});			
	}
	
}
