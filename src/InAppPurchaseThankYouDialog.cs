using System;
using UnityEngine;

/// <summary>
/// Thanks the player after a purchase. It is opened for the purchase (under the purchase's own
/// thank-you dialog when it names one) and, when it closes, tells its caller that no gift is sent.
/// </summary>
public class InAppPurchaseThankYouDialog : ViewModelBase
{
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
		dialog._onClose = onClose;
		dialog.GetComponent<SVDialog>().CloseDelegate = dialog.OnClosed;
		dialog.Initialize(null, purchase);
		dialog.NotifyAllPropertiesChanged();
		return dialog;
	}

	private void OnClosed()
	{
		if (_onClose != null)
		{
			Action<bool> onClose = _onClose;
			_onClose = null;
			onClose(false);

		}
	}
}
