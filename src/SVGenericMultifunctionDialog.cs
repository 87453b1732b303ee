using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// The general message dialog: a title, a body and up to Buttons.Length buttons (an OK button
/// when none is given), each with its callback. Texts are given as text keys (localized, with replacements) or as raw text. It can
/// show a waiting state instead of its buttons, close on any button or on a tap outside, and maps
/// the hardware back button to one of its buttons.
/// </summary>
public class SVGenericMultifunctionDialog : MonoBehaviour, IHardwareBackButtonHandler
{
	private const string LocPackage = "Dialogs";
	private const int FrontDepthOffset = 1000;
	private const string DefaultButtonKey = "OK";

	public UILabel TitleLabel;
	public UILabel BodyLabel;
	public SVButtonCallDelegate[] Buttons = new SVButtonCallDelegate[0];
	public UILabel[] ButtonLabels = new UILabel[0];
	public UISprite[] ButtonBackgrounds = new UISprite[0];
	public string RedButtonSprite;
	public GameObject CloseButton;
	public GameObject WaitingGroup;
	public GameObject ButtonGroup;

	/// <summary>Closes the dialog after any button's callback.</summary>
	public bool DismissOnAnyButton;

	/// <summary>The button the hardware back button presses; out of range, back only closes.</summary>
	public int HardwareBackButtonIndex = -1;

	/// <summary>When set, the hardware back button runs this and leaves the dialog open.</summary>
	public Action HardwareBackButtonMessage;

	private string _title = string.Empty;
	private string _body = string.Empty;
	private string[] _buttons = new string[0];
	private bool _localized;
	private Dictionary<string, object> _replacements;
	private Action[] _callbacks = new Action[0];
	private bool _forcedToFront;
	private float _sinceCountdown;

	/// <summary>
	/// The replacement that shows the time left until tomorrow; while set, it is written anew
	/// each second.
	/// </summary>
	public string SecondsUntilTomorrowReplacement;

	public bool ShowCloseButton
	{
		get { return CloseButton != null && CloseButton.activeSelf; }
		set
		{
			if (CloseButton != null)
			{
				CloseButton.SetActive(value);
			}
		}
	}

	/// <summary>Whether a tap on the scrim, outside the dialog, closes it.</summary>
	public bool DismissOnFocusOutside
	{
		get
		{
			SVDismissDialogOnTap tap = ScrimTap(false);
			return tap != null && tap.enabled && tap.Dialog != null;
		}
		set
		{
			SVDismissDialogOnTap tap = ScrimTap(value);
			if (tap != null)
			{
				tap.enabled = value;
				tap.Dialog = value ? gameObject : null;
			}
		}
	}

	/// <summary>Puts the dialog's panels in front of every other dialog's.</summary>
	public bool ForcedToFront
	{
		get { return _forcedToFront; }
		set
		{
			if (value == _forcedToFront)
			{
				return;
			}
			_forcedToFront = value;
			foreach (UIPanel panel in GetComponentsInChildren<UIPanel>(true))
			{
				panel.depth += value ? FrontDepthOffset : -FrontDepthOffset;
			}
		}
	}

	private SVDismissDialogOnTap ScrimTap(bool create)
	{
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog == null || dialog.dialogScrim == null)
		{
			return null;
		}
		SVDismissDialogOnTap tap = dialog.dialogScrim.GetComponent<SVDismissDialogOnTap>();
		if (tap == null && create)
		{
			tap = dialog.dialogScrim.AddComponent<SVDismissDialogOnTap>();
		}
		return tap;
	}

	#region Opening

	public static SVGenericMultifunctionDialog Open(string title, string body, params string[] buttons)
	{
		SVGenericMultifunctionDialog dialog = SVUIManager.Instance.OpenCustomDialog<SVGenericMultifunctionDialog>();
		if (dialog != null)
		{
			dialog.SetRawText(title, body, buttons);
		}
		return dialog;
	}

	public static SVGenericMultifunctionDialog OpenLocalized(string titleKey, string bodyKey, params string[] buttonKeys)
	{
		SVGenericMultifunctionDialog dialog = SVUIManager.Instance.OpenCustomDialog<SVGenericMultifunctionDialog>();
		if (dialog != null)
		{
			dialog.SetLocKeys(titleKey, bodyKey, buttonKeys);
		}
		return dialog;
	}

	/// <summary>Like OpenLocalized, with the first button shown red.</summary>
	public static SVGenericMultifunctionDialog OpenLocalizedWithRedButton(string titleKey, string bodyKey, params string[] buttonKeys)
	{
		return OpenLocalizedWithRedButton(titleKey, bodyKey, false, buttonKeys);
	}

	/// <summary>Like OpenLocalized, with the last button (redIsLast) or the first shown red.</summary>
	public static SVGenericMultifunctionDialog OpenLocalizedWithRedButton(string titleKey, string bodyKey, bool redIsLast, params string[] buttonKeys)
	{
		SVGenericMultifunctionDialog dialog = OpenLocalized(titleKey, bodyKey, buttonKeys);
		if (dialog != null && buttonKeys.Length > 0)
		{
			dialog.SetRedButton(redIsLast ? buttonKeys.Length - 1 : 0);
		}
		return dialog;
	}

	/// <summary>Queues the dialog with these text keys; configure runs on it once it opens.</summary>
	public static void QueueLocalized(Action<SVGenericMultifunctionDialog> configure, string titleKey, string bodyKey, params string[] buttonKeys)
	{
		SVUIManager.Instance.QueueCustomDialog<SVGenericMultifunctionDialog>(delegate(GameObject go, object data)
		{
			SVGenericMultifunctionDialog dialog = go.GetComponent<SVGenericMultifunctionDialog>();
			dialog.SetLocKeys(titleKey, bodyKey, buttonKeys);
			if (configure != null)
			{
				configure(dialog);
			}
		});
	}

	#endregion

	#region Texts and buttons

	public void SetLocKeys(string titleKey, string bodyKey, params string[] buttonKeys)
	{
		_localized = true;
		SetTexts(titleKey, bodyKey, buttonKeys);
	}

	public void SetRawText(string title, string body, params string[] buttons)
	{
		_localized = false;
		SetTexts(title, body, buttons);
	}

	public void SetLocReplacements(Dictionary<string, object> replacements)
	{
		_replacements = replacements;
		Refresh();
	}

	private void SetTexts(string title, string body, string[] buttons)
	{
		_title = title ?? string.Empty;
		_body = body ?? string.Empty;
		_buttons = buttons != null && buttons.Length > 0 ? buttons : new string[] { _localized ? DefaultButtonKey : ZLoc.T(LocPackage, DefaultButtonKey) };
		Refresh();
	}

	private string Text(string value)
	{
		return _localized && value.Length > 0 ? ZLoc.T(LocPackage, value, _replacements) : value;
	}

	private void Refresh()
	{
		if (TitleLabel != null)
		{
			TitleLabel.text = Text(_title);
		}
		if (BodyLabel != null)
		{
			BodyLabel.text = Text(_body);
		}
		for (int i = 0; i < Buttons.Length; i++)
		{
			bool used = i < _buttons.Length;
			if (Buttons[i] != null)
			{
				Buttons[i].gameObject.SetActive(used);
				int index = i;
				Buttons[i].OnActivateMethod = delegate { PressButton(index); };
			}
			if (used && i < ButtonLabels.Length && ButtonLabels[i] != null)
			{
				ButtonLabels[i].text = Text(_buttons[i]);
			}
		}
	}

	private void SetRedButton(int index)
	{
		if (index < ButtonBackgrounds.Length && ButtonBackgrounds[index] != null && !string.IsNullOrEmpty(RedButtonSprite))
		{
			ButtonBackgrounds[index].spriteName = RedButtonSprite;
		}
	}

	/// <summary>The callbacks of the buttons, in button order; a button without one (a plain OK) closes the dialog.</summary>
	public void SetButtonCallbacks(params Action[] callbacks)
	{
		_callbacks = callbacks ?? new Action[0];
	}

	private void PressButton(int index)
	{
		bool dismisses = Dismisses(index);
		if (index < _callbacks.Length && _callbacks[index] != null)
		{
			_callbacks[index]();
		}
		if (dismisses)
		{
			Close();
		}
	}

	private bool Dismisses(int index)
	{
		return DismissOnAnyButton || index >= _callbacks.Length || _callbacks[index] == null;
	}

	#endregion

	private void Update()
	{
		if (string.IsNullOrEmpty(SecondsUntilTomorrowReplacement))
		{
			return;
		}
		_sinceCountdown += Time.deltaTime;
		if (_sinceCountdown < 1f)
		{
			return;
		}
		_sinceCountdown = 0f;
		if (_replacements == null)
		{
			_replacements = new Dictionary<string, object>();
		}
		_replacements[SecondsUntilTomorrowReplacement] = SVTime.SecondsAsFormattedString(Convert.ToInt32(SVTime.SecondsUntilTomorrow(null)), 3, "dhms%");
		Refresh();
	}

	/// <summary>Hides the buttons and shows the waiting state.</summary>
	public void SwitchToWaiting()
	{
		SetWaiting(true);
	}

	public void SwitchToReady()
	{
		SetWaiting(false);
	}

	private void SetWaiting(bool waiting)
	{
		if (WaitingGroup != null)
		{
			WaitingGroup.SetActive(waiting);
		}
		if (ButtonGroup != null)
		{
			ButtonGroup.SetActive(!waiting);
		}
		foreach (SVButtonCallDelegate button in Buttons)
		{
			if (button != null)
			{
				button.enabled = !waiting;
			}
		}
	}

	public void Close()
	{
		if (this != null)
		{
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}

	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{
		flags.BackButtonEnabled = false;
		flags.CloseDialogInEngine = false;
		if (HardwareBackButtonMessage != null)
		{
			HardwareBackButtonMessage();
			return;
		}
		bool dismissed = false;
		if (HardwareBackButtonIndex >= 0 && HardwareBackButtonIndex < _buttons.Length)
		{
			dismissed = Dismisses(HardwareBackButtonIndex);
			PressButton(HardwareBackButtonIndex);
		}
		if (!dismissed)
		{
			Close();
		}
	}
}
