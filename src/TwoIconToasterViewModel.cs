/*
 * Setup keeps the three texts as properties, writes them and the two icon names onto whichever
 * widgets are assigned (unassigned ones are skipped), then raises change notices so bindings to
 * Message, LeftLabel and RightLabel refresh.
 */
using UnityEngine;

/// <summary>
/// The view of an icon toaster: a message with an icon and a label on each side. Empty icons and
/// labels are hidden.
/// </summary>
public class TwoIconToasterViewModel : ViewModelBase
{
	public UILabel messageLabel;
	public UISprite leftIconObject;
	public UISprite rightIconObject;
	public UILabel leftLabelObject;
	public UILabel rightLabelObject;

	public string Message { get; private set; }
	public string LeftLabel { get; private set; }
	public string RightLabel { get; private set; }

	public void Setup(string message, string leftIcon, string rightIcon, string leftLabel, string rightLabel)
	{
		// Nulls become empty strings here, which SetLabel relies on: it reads text.Length without
		// a null check.
		Message = message ?? string.Empty;
		LeftLabel = leftLabel ?? string.Empty;
		RightLabel = rightLabel ?? string.Empty;
		SetLabel(messageLabel, Message);
		SetLabel(leftLabelObject, LeftLabel);
		SetLabel(rightLabelObject, RightLabel);
		SetIcon(leftIconObject, leftIcon);
		SetIcon(rightIconObject, rightIcon);
		// Raised last, after every widget is set, so bound views read the new property values.
		NotifyAllPropertiesChanged();
	}

	private static void SetLabel(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text;
			label.gameObject.SetActive(text.Length > 0);
		}
	}

	private static void SetIcon(UISprite sprite, string icon)
	{
		if (sprite == null)
		{
			return;
		}
		bool show = !string.IsNullOrEmpty(icon);
		sprite.gameObject.SetActive(show);
		if (show)
		{
			sprite.SetSprite(icon, true);
		}
	}
}
