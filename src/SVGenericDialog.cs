/*
 * Opens the one-button message dialog through SVUIManager and fills its labels; the localized
 * openers look each text up in the "Dialogs" package, with any replacements, and pass the results
 * to Open. Setup points the button at OnButton and hooks OnClosed to the SVDialog's close. The
 * _buttonPressed flag lets OnClosed tell a button close from any other, so onClose runs only for
 * the latter.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// The simple message dialog: a title, a body and one button. onButton runs when the button is
/// tapped (the dialog then closes); onClose runs when the dialog closes any other way.
/// </summary>
public class SVGenericDialog : MonoBehaviour
{
	private const string LocPackage = "Dialogs";
	private const string DefaultButtonKey = "OK";

	public UILabel TitleLabel;
	public UILabel BodyLabel;
	public UILabel ButtonLabel;
	public SVButtonCallDelegate Button;

	private Action _onButton;
	private Action _onClose;
	private bool _buttonPressed;

	public static SVGenericDialog Open(string title, string body, string button = null, Action onButton = null, Action onClose = null)
	{
		// When no dialog could be opened, Setup is skipped and null is returned.
		SVGenericDialog dialog = SVUIManager.Instance.OpenCustomDialog<SVGenericDialog>();
		if (dialog != null)
		{
			// A null button text falls back to the localized "OK"; title and body go in as given.
			dialog.Setup(title, body, button ?? ZLoc.T(LocPackage, DefaultButtonKey), onButton, onClose);
		}
		return dialog;
	}

	public static SVGenericDialog OpenLocalized(string titleKey, string bodyKey, string buttonKey = DefaultButtonKey, Action onButton = null, Action onClose = null)
	{
		return OpenLocalizedWithReplacements(titleKey, bodyKey, buttonKey, null, onButton, onClose);
	}

	public static SVGenericDialog OpenLocalizedWithReplacements(string titleKey, string bodyKey, string buttonKey, Dictionary<string, object> replacements, Action onButton = null, Action onClose = null)
	{
		return Open(ZLoc.T(LocPackage, titleKey, replacements), ZLoc.T(LocPackage, bodyKey, replacements), ZLoc.T(LocPackage, buttonKey ?? DefaultButtonKey, replacements), onButton, onClose);
	}

	private void Setup(string title, string body, string button, Action onButton, Action onClose)
	{
		if (TitleLabel != null)
		{
			TitleLabel.text = title ?? string.Empty;
		}
		if (BodyLabel != null)
		{
			BodyLabel.text = body ?? string.Empty;
		}
		if (ButtonLabel != null)
		{
			ButtonLabel.text = button;
		}
		_onButton = onButton;
		_onClose = onClose;
		if (Button != null)
		{
			Button.OnActivateMethod = OnButton;
		}
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog != null)
		{
			// Without an SVDialog, OnClosed is never hooked up, so onClose never runs.
			dialog.CloseDelegate += OnClosed;
		}
	}

	private void OnButton(SVButtonCallDelegate button)
	{
		// Set before CloseDialog so that OnClosed, when the close reaches it, skips onClose.
		_buttonPressed = true;
		if (_onButton != null)
		{
			_onButton();
		}
		SVUIManager.Instance.CloseDialog(gameObject);
	}

	private void OnClosed()
	{
		if (!_buttonPressed && _onClose != null)
		{
			_onClose();
		}
	}
}
