// A small replacement of the NGUI widget library's UIInput, written from its callers: a text field
// that holds what is typed and shows it on its label, or the default text while it is empty. A press
// selects it (UICamera's OnSelect); while it is selected, the keys typed (the engine's
// Input.inputString) go to it, a backspace taking the last character away.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;

	string mValue = "";
	string mDefaultText = "";

	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			UpdateLabel();
		}
	}

	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	static UIInput selection;

	void OnSelect(bool isSelected)
	{
		if (isSelected) selection = this;
		else if (selection == this) selection = null;
	}

	void Update()
	{
		if (selection != this) return;
		foreach (char c in Input.inputString)
		{
			if (c != '\b') value = mValue + c;
			else if (mValue.Length > 0) value = mValue.Substring(0, mValue.Length - 1);
		}
	}

	void UpdateLabel()
	{
		if (label != null) label.text = mValue.Length > 0 ? mValue : mDefaultText;
	}
}
