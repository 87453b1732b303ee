/*
 * Both Open and both Setup overloads end in Fill. Fill takes a map of icon name to amount text and
 * lays it into the parallel ItemIcons and AmountLabels slots, then hides the unused slots. The
 * single-item path builds a one-entry map, and the item path looks up each item's icon. When the
 * SVDialog closes, _bought tells a buy apart from a cancel.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// Tells the player what is missing (one item with an amount, or a list of items) and offers to
/// buy it for a price. The buy button runs the buy callback and closes the dialog; closing it any
/// other way runs the cancel callback.
/// </summary>
public class OutOfResourceDialog : MonoBehaviour
{
	public const int DEFAULT_AMOUNT = 1;

	public UILabel TitleLabel;
	public UILabel BodyLabel;
	/// <summary>
	/// The empty defaults let Fill run with no slots when none are assigned.
	/// </summary>
	public UISprite[] ItemIcons = new UISprite[0];
	public UILabel[] AmountLabels = new UILabel[0];
	public UILabel ButtonLabel;
	public UILabel PriceLabel;
	public SVButtonCallDelegate BuyButton;

	private Action _onBuy;
	private Action _onCancel;
	private bool _bought;

	public static string GetTitleText(ILocalizerToken itemName)
	{
		return ZLoc.T2("Dialogs", "OutOfResource_Title", "itemName", itemName);
	}

	public static OutOfResourceDialog Open(string title, string body, string icon, string amount, string buttonText, string price, Action onBuy, Action onCancel = null)
	{
		OutOfResourceDialog dialog = SVUIManager.Instance.OpenCustomDialog<OutOfResourceDialog>();
		// When the dialog cannot open, null is returned and neither callback runs.
		if (dialog != null)
		{
			dialog.Setup(title, body, icon, amount, buttonText, price, onBuy, onCancel);
		}
		return dialog;
	}

	public static OutOfResourceDialog Open(string title, string body, Dictionary<string, int> items, string buttonText, string price, Action onBuy, Action onCancel = null)
	{
		OutOfResourceDialog dialog = SVUIManager.Instance.OpenCustomDialog<OutOfResourceDialog>();
		if (dialog != null)
		{
			dialog.Setup(title, body, items, buttonText, price, onBuy, onCancel);
		}
		return dialog;
	}

	/// <summary>The missing items, priced at what the item manager asks for them.</summary>
	public static OutOfResourceDialog Open(Dictionary<string, int> missing, Action onBuy, Action onCancel)
	{
		int price = 0;
		foreach (KeyValuePair<string, int> item in missing)
		{
			// The price is the sum of the item manager's cost for each item and amount.
			price += ItemManager.Instance.GetItemCost(item.Key, item.Value);
		}
		return Open(ZLoc.T("Dialogs", "Orderboard_OORMany_Title"), ZLoc.T("Dialogs", "Orderboard_OORMany_Description"), missing, ZLoc.T("App", "BuyEm"), price.ToString(), onBuy, onCancel);
	}

	public void Setup(string title, string body, string icon, string amount, string buttonText, string price, Action onBuy, Action onCancel = null)
	{
		Dictionary<string, string> one = new Dictionary<string, string>();
		// A null icon is stored under the empty string, because a Dictionary key cannot be null.
		one[icon ?? string.Empty] = amount;
		Fill(title, body, one, buttonText, price, onBuy, onCancel);
	}

	public void Setup(string title, string body, Dictionary<string, int> items, string buttonText, string price, Action onBuy, Action onCancel = null)
	{
		Dictionary<string, string> icons = new Dictionary<string, string>();
		foreach (KeyValuePair<string, int> item in items)
		{
			ProtoInventoryItem proto = ItemManager.Instance.GetItem(item.Key);
			// Keyed by icon, so two items that share an icon fill one slot, and the later amount
			// replaces the earlier one. An unknown item uses its id as the icon.
			icons[proto != null ? proto.Icon : item.Key] = item.Value.ToString();
		}
		Fill(title, body, icons, buttonText, price, onBuy, onCancel);
	}

	private void Fill(string title, string body, Dictionary<string, string> iconAmounts, string buttonText, string price, Action onBuy, Action onCancel)
	{
		SetText(TitleLabel, title);
		SetText(BodyLabel, body);
		SetText(ButtonLabel, buttonText);
		SetText(PriceLabel, price);
		int slot = 0;
		foreach (KeyValuePair<string, string> item in iconAmounts)
		{
			if (slot < ItemIcons.Length)
			{
				// Icon slots are filled without a null check on the sprite, unlike the amount
				// labels.
				UIHelper.SetIcon(item.Key, ItemIcons[slot], true);
			}
			if (slot < AmountLabels.Length && AmountLabels[slot] != null)
			{
				AmountLabels[slot].gameObject.SetActive(true);
				AmountLabels[slot].text = item.Value;
			}
			slot++;
		}
		// The remaining slots up to the longer array are hidden. Example: with 2 items, 4 icons
		// and 3 labels, icons 2 and 3 and label 2 are hidden.
		for (; slot < Mathf.Max(ItemIcons.Length, AmountLabels.Length); slot++)
		{
			if (slot < ItemIcons.Length && ItemIcons[slot] != null)
			{
				ItemIcons[slot].gameObject.SetActive(false);
			}
			if (slot < AmountLabels.Length && AmountLabels[slot] != null)
			{
				AmountLabels[slot].gameObject.SetActive(false);
			}
		}
		_onBuy = onBuy;
		_onCancel = onCancel;
		if (BuyButton != null)
		{
			BuyButton.OnActivateMethod = OnBuy;
		}
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog != null)
		{
			dialog.CloseDelegate += OnClosed;
		}
	}

	private static void SetText(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text ?? string.Empty;
		}
	}

	private void OnBuy(SVButtonCallDelegate button)
	{
		// Set before the close, so OnClosed sees the buy and skips the cancel callback.
		_bought = true;
		if (_onBuy != null)
		{
			_onBuy();
		}
		SVUIManager.Instance.CloseDialog(gameObject);
	}

	private void OnClosed()
	{
		if (!_bought && _onCancel != null)
		{
			_onCancel();
		}
	}
}
