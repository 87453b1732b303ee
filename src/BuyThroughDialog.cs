/*
 * Opens a custom confirmation dialog with four caller-supplied texts and two callbacks. The buy
 * button runs callback and closes, the close button runs cancelCallback and closes, and a
 * tap-dismiss on the SVDialog runs cancelCallback directly.
 */
using System;
using UnityEngine;

public class BuyThroughDialog : MonoBehaviour
{
	public UILabel titleLabel;

	public UILabel descriptionLabel;

	public UILabel buttonLabel;

	public UILabel amountLabel;

	public Action callback;

	public Action cancelCallback;

	public static void Open(string title, string description, string buttonText, string amountText, Action callback, Action cancelCallback)
	{
		BuyThroughDialog buyThroughDialog = SVUIManager.Instance.OpenCustomDialog<BuyThroughDialog>();
		buyThroughDialog.titleLabel.text = title;
		buyThroughDialog.descriptionLabel.text = description;
		buyThroughDialog.buttonLabel.text = buttonText;
		buyThroughDialog.amountLabel.text = amountText;
		// Subscribing with += leaves the field null when null is passed, which the null checks in
		// the click handlers cover.
		buyThroughDialog.callback += callback;
		buyThroughDialog.cancelCallback += cancelCallback;
		SVDialog component = buyThroughDialog.GetComponent<SVDialog>();
		if (component != null)
		{
			// Tap-dismiss does not go through OnCloseButtonClick, so Close is not called on that
			// path.
			buyThroughDialog.GetComponent<SVDialog>().DismissedOnTap += cancelCallback;
		}
	}

	private void OnCloseButtonClick()
	{
		if (cancelCallback != null)
		{
			cancelCallback();
		}
		Close();
	}

	private void OnBuyThroughButtonClick()
	{
		if (callback != null)
		{
			callback();
		}
		Close();
	}

	private void Close()
	{
		SVUIManager.Instance.CloseDialog(base.gameObject);
	}
}
