/*
 * Two purchase buttons. The first raises a market-buy notification for its item and closes the buy
 * dialog. The second moves currency directly, adding the bought amount and deducting the
 * hard-currency price.
 */
using UnityEngine;
using System;

public class ButtonBuy : MonoBehaviour 
{
	public GameObject DialogToClose = null;	//The buy dialog to close.
	
	public IProtoMarketItem buyableItem;	//The IProtoMarketItem that this button represents.

	void OnClick()
	{
		// buyableItem must also be a ProtoData, because its id is read through that cast.
		SVGameNotifications.RaiseMarketBuy((buyableItem as ProtoData).id, buyableItem);

		if(DialogToClose != null)
		{
			SVUIManager.Instance.CloseDialog(DialogToClose);
		}
	}
}

[System.Serializable]
public class ButtonBuyCraftItem : MonoBehaviour
{
	public string ItemId;
	public int Amount;
	public int Price;

	private void OnClick()
	{
		// If the item manager, player or currency inventory is missing, the method returns and
		// nothing changes.
		ItemManager im = ItemManager.Instance;
		if (im == null) {
			return;
		}

		SVPlayer player = SVPlayer.Instance;
		if (player == null) {
			return;
		}

		SVInventory currencyInventory = player.GetInventory ("currency");
		if (currencyInventory == null) {
			return;
		}

		string analyticsMessage = ("ButtonBuyCraftItem- " + ItemId);
		// The item is added before the price is removed, and both changes carry the same analytics
		// tag, "ButtonBuyCraftItem- " followed by ItemId.
		currencyInventory.Add (ItemId, Amount, analyticsMessage);
		currencyInventory.Remove((string)SVProtoDatabase.GetSetting("HardCostCurrency"), Price, analyticsMessage);
	}
}
