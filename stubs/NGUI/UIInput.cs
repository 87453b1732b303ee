// A small replacement of the NGUI widget library's UIInput, written from its callers: a text field
// that holds what is typed and shows it on its label, or the default text while it is empty.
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

	void UpdateLabel()
	{
		if (label != null) label.text = mValue.Length > 0 ? mValue : mDefaultText;
	}
}
