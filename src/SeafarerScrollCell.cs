using UnityEngine;

/// <summary>
/// A number picker with increase and decrease buttons, used for amounts and prices. Each new value
/// passes CheckValue (which may change it, e.g. clamp it to a range), then CommitValue is told the
/// asked-for and the kept value. The label shows the value times Scale (a per-unit price shown for
/// the whole amount). IncreaseButton and DecreaseButton (their onClick) call Increase and Decrease,
/// which change the value by one.
/// </summary>
public class SeafarerScrollCell : MonoBehaviour
{
	public delegate void CheckValueDelegate(int oldValue, out int newValue);
	public delegate void CommitValueDelegate(int oldValue, int newValue);

	public UILabel ValueLabel;
	public UIButton IncreaseButton;
	public UIButton DecreaseButton;

	public CheckValueDelegate CheckValue;
	public CommitValueDelegate CommitValue;

	private int _value;
	private int _scale = 1;

	public int Value
	{
		get { return _value; }
		set
		{
			int newValue = value;
			if (CheckValue != null)
			{
				CheckValue(value, out newValue);
			}
			_value = newValue;
			if (CommitValue != null)
			{
				CommitValue(value, newValue);
			}
			UpdateLabel();
		}
	}

	public int Scale
	{
		get { return _scale; }
		set
		{
			_scale = value;
			UpdateLabel();
		}
	}

	public void Increase()
	{
		Value = _value + 1;
	}

	public void Decrease()
	{
		Value = _value - 1;
	}

	public void EnableUIButtons(bool enable)
	{
		if (IncreaseButton != null)
		{
			IncreaseButton.isEnabled = enable;
		}
		if (DecreaseButton != null)
		{
			DecreaseButton.isEnabled = enable;
		}
	}

	private void UpdateLabel()
	{
		if (ValueLabel != null)
		{
			ValueLabel.text = (_value * _scale).ToStringInvariant();
		}
	}
}
