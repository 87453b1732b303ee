using System;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// Tells the player that a purchase needs more premium currency than they have (the cost) and
/// offers the store: its button opens the buy page. Closing it without going to the store runs
/// the cancel callback. Both answers are tracked under the caller's stats class and family.
/// </summary>
public class OutOfCurrencyDialog : MonoBehaviour
{
	public UILabel CostLabel;

	public SVButtonCallDelegate StoreButton;

	private string _statsClass;
	private string _statsFamily;
	private Action _cancel;
	private bool _toStore;

	public static OutOfCurrencyDialog Open(string statsClass, string statsFamily, int cost, Action cancelCallback)
	{
		OutOfCurrencyDialog dialog = SVUIManager.Instance.OpenCustomDialog<OutOfCurrencyDialog>();
		if (dialog == null)
		{
			if (cancelCallback != null)
			{
				cancelCallback();
			}
			return null;
		}
		dialog._statsClass = statsClass;
		dialog._statsFamily = statsFamily;
		dialog._cancel = cancelCallback;
		if (dialog.CostLabel != null)
		{
			ProtoInventoryItem currency = ItemManager.Instance.GetItem(GameProtoDatabase.GetHardCostCurrencyName());
			dialog.CostLabel.text = currency != null ? ZLoc.T2("Dialogs", "NeedMoreItems", "itemName", currency.GetItemNameToken(cost)) : cost.ToString();
		}
		if (dialog.StoreButton != null)
		{
			dialog.StoreButton.OnActivateMethod = dialog.OnStore;
		}
		SVDialog svDialog = dialog.GetComponent<SVDialog>();
		if (svDialog != null)
		{
			svDialog.CloseDelegate += dialog.OnClosed;
		}
		return dialog;
	}

	private void OnStore(SVButtonCallDelegate button)
	{
		_toStore = true;
		StatManager.Instance.TrackCount("game_actions", _statsClass, _statsFamily, "out_of_currency_store", 1);
		SVUIManager.Instance.CloseDialog(gameObject);
		IAPManager.OpenBuyPage(IAPPageCurrencyType.HardCurrency);
	}

	private void OnClosed()
	{
		if (_toStore)
		{
			return;
		}
		StatManager.Instance.TrackCount("game_actions", _statsClass, _statsFamily, "out_of_currency_cancel", 1);
		if (_cancel != null)
		{
			_cancel();
		}
	}
}
