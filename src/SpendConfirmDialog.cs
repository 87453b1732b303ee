using System;
using UnityEngine;

/// <summary>
/// Asks the player to confirm spending a currency. The confirm and cancel buttons each close the
/// dialog and run their callback.
/// </summary>
public class SpendConfirmDialog : MonoBehaviour
{
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel ConfirmLabel;

	private Action _confirmCallback;
	private Action _cancelCallback;

	public void Setup(string title, string description, string confirmText)
	{
		if (TitleLabel != null)
		{
			TitleLabel.text = title;
		}
		if (DescriptionLabel != null)
		{
			DescriptionLabel.text = description;
		}
		if (ConfirmLabel != null)
		{
			ConfirmLabel.text = confirmText;
		}
	}

	public void SetConfirmCallback(Action callback)
	{
		_confirmCallback = callback;
	}

	public void SetCancelCallback(Action callback)
	{
		_cancelCallback = callback;
	}

	public void OnConfirm()
	{
		Close(_confirmCallback);
	}

	public void OnCancel()
	{
		Close(_cancelCallback);
	}

	private void Close(Action callback)
	{
		_confirmCallback = null;
		_cancelCallback = null;
		SVUIManager.Instance.CloseDialog(gameObject);
		if (callback != null)
		{
			callback();
		}
	}
}
