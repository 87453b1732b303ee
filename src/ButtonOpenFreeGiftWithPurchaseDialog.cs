/*
 * Closes dialogToClose, then queues or opens the free-gift dialog depending on isQueued.
 */
using UnityEngine;

public class ButtonOpenFreeGiftWithPurchaseDialog : SVButtonAction 
{
	public SVDialog freeGiftWithPurchasePrefab;
	public GameObject dialogToClose = null;	//The buy dialog to close.
	public bool isQueued = false;
	
	protected override void PerformAction()
	{
		SVUIManager.Instance.CloseDialog(dialogToClose);
		SVUIManager.Instance.QueueOrOpenDialog(freeGiftWithPurchasePrefab, isQueued);
	}
}
