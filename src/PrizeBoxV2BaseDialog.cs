using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dialog that opens a prize box: the box's icon, its prizes (an icon and amount a slot) and
/// how many boxes are stacked; prizes stacked onto the box while it is open are shown at once.
/// The close callback given at setup runs when the dialog closes.
/// </summary>
public class PrizeBoxV2BaseDialog : MonoBehaviour
{
	public UISprite BoxIcon;
	public UISprite[] PrizeIcons = new UISprite[0];
	public UILabel[] PrizeAmountLabels = new UILabel[0];
	public UILabel StackCountLabel;

	private PrizeBoxV2Info _prizeBox;
	private Action _onClose;

	public void Setup(PrizeBoxV2Info prizeBox, Action onClose)
	{
		if (_prizeBox != null)
		{
			_prizeBox.OnPrizeBoxV2Stacked -= Refresh;
		}
		_prizeBox = prizeBox;
		_onClose = onClose;
		_prizeBox.OnPrizeBoxV2Stacked += Refresh;
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog != null)
		{
			dialog.CloseDelegate += OnClosed;
		}
		Refresh();
	}

	private void Refresh()
	{
		if (this == null || _prizeBox == null)
		{
			return;
		}
		if (BoxIcon != null && _prizeBox.PrizeBox != null)
		{
			UIHelper.SetIcon(_prizeBox.PrizeBox.icon, BoxIcon);
		}
		List<KeyValuePair<string, int>> prizes = _prizeBox.Prizes ?? new List<KeyValuePair<string, int>>();
		for (int i = 0; i < Mathf.Max(PrizeIcons.Length, PrizeAmountLabels.Length); i++)
		{
			bool used = i < prizes.Count;
			if (i < PrizeIcons.Length && PrizeIcons[i] != null)
			{
				PrizeIcons[i].gameObject.SetActive(used);
				if (used)
				{
					ProtoInventoryItem item = ItemManager.Instance.GetItem(prizes[i].Key);
					UIHelper.SetIcon(item != null ? item.Icon : prizes[i].Key, PrizeIcons[i]);
				}
			}
			if (i < PrizeAmountLabels.Length && PrizeAmountLabels[i] != null)
			{
				PrizeAmountLabels[i].gameObject.SetActive(used);
				if (used)
				{
					PrizeAmountLabels[i].text = "x" + prizes[i].Value;
				}
			}
		}
		if (StackCountLabel != null)
		{
			StackCountLabel.text = _prizeBox.StackCount > 1 ? "x" + _prizeBox.StackCount : string.Empty;
		}
	}

	private void OnClosed()
	{
		if (_prizeBox != null)
		{
			_prizeBox.OnPrizeBoxV2Stacked -= Refresh;
		}
		Action onClose = _onClose;
		_onClose = null;
		if (onClose != null)
		{
			onClose();
		}
	}
}
