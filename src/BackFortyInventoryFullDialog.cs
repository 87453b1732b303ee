/*
 * Offers two ways out when received goods don't fit: opening the barn upgrade dialog or selling
 * the goods at the manager's price. Both buttons set _closedByNonX before closing, so
 * OnDialogClosing logs the inventory_full close stat only for other closes.
 */
using UnityEngine;

public class BackFortyInventoryFullDialog : MonoBehaviour 
{
	private bool _closedByNonX = false;
	
	public UILabel priceText;
	
	private void Start()
	{
		if (priceText != null)
		{
			priceText.text = BackFortyManager.Instance.GetBarnFullSellPrice().ToStringInvariant();
		}
	}
	
	private void OnUpgradeClicked()
	{
		_closedByNonX = true;
		
		SVUIManager.Instance.CloseDialog(gameObject);
		
		SVUIManager.Instance.OpenDialogByName("Barn-New");
	}
	
	private void OnSellClicked()
	{
		_closedByNonX = true;
		
		// The dialog's position is read before it closes and then passed to SellGoods.
		Vector3 sourcePosition = gameObject.transform.position;
		SVUIManager.Instance.CloseDialog(gameObject);
		
		BackFortyManager.Instance.SellGoods(sourcePosition);
	}
	
	private void OnDialogClosing()
	{
		if (!_closedByNonX)
		{
			StatManager.Instance.TrackCount("game_actions", "web_truck", "truck_received", "inventory_full", "close_dialog");
		}
	}
}
