using System;
using UnityEngine;

/// <summary>
/// Thanks the player after a purchase. It is opened for the purchase (under the purchase's own
/// thank-you dialog when it names one) and, when it closes, tells its caller whether the player
/// chose to send the social-buy gift to the alliance.
/// </summary>
public class InAppPurchaseThankYouDialog : ViewModelBase
{
	private ProtoInAppPurchase _purchase;

	private bool _socialBuy;

	private int _bonusAmount;

	private string _giftItemId;

	private bool _sendGift;

	private Action<bool> _onClose;

	public static InAppPurchaseThankYouDialog Open(ProtoInAppPurchase purchase, bool socialBuy, int bonusAmount, string giftItemId, Action<bool> onClose)
	{
		GameObject go = purchase != null && !string.IsNullOrEmpty(purchase.iapThankYouDialog)
			? SVUIManager.Instance.OpenDialogByName(purchase.iapThankYouDialog)
			: SVUIManager.Instance.OpenDialog(SVUIManager.Instance.GetCustomDialogPrefab<InAppPurchaseThankYouDialog>());
		InAppPurchaseThankYouDialog dialog = go != null ? go.GetComponent<InAppPurchaseThankYouDialog>() : null;
		if (dialog == null)
		{
			if (onClose != null)
			{
				onClose(false);
			}
			return null;
		}
		dialog._purchase = purchase;
		dialog._socialBuy = socialBuy;
		dialog._bonusAmount = bonusAmount;
		dialog._giftItemId = giftItemId;
		dialog._onClose = onClose;
		dialog.GetComponent<SVDialog>().CloseDelegate = dialog.OnClosed;
		dialog.Initialize(null, purchase);
		dialog.NotifyAllPropertiesChanged();
		return dialog;
	}

	public string PurchaseName
	{
		get { return _purchase != null ? _purchase.GetItemName() : string.Empty; }
	}

	/// <summary>The bonus granted with the purchase, as shown ("+5"); empty without one.</summary>
	public string BonusText
	{
		get { return _bonusAmount > 0 ? "+" + _bonusAmount : string.Empty; }
	}

	/// <summary>The free gift item that came with the purchase; empty without one.</summary>
	public string GiftItemId
	{
		get { return _giftItemId ?? string.Empty; }
	}

	/// <summary>The send-gift button, offered with a social buy: closes the dialog sending the gift.</summary>
	public void OnSendGiftClicked()
	{
		_sendGift = _socialBuy;
		GetComponent<SVDialog>().CloseDialog();
	}

	/// <summary>The collect button: closes the dialog without sending the gift.</summary>
	public void OnCollectClicked()
	{
		GetComponent<SVDialog>().CloseDialog();
	}

	private void OnClosed()
	{
		if (_onClose != null)
		{
			Action<bool> onClose = _onClose;
			_onClose = null;
			onClose(_sendGift);
		}
	}
}
