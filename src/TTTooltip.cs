using UnityEngine;

/// <summary>A tooltip whose background is sized to its text.</summary>
public class TTTooltip : SVTooltip
{
	public UISprite Background;

	public int Padding = 10;

	/// <summary>Whether this tooltip shows text over target.</summary>
	public bool Equals(GameObject target, string text)
	{
		return _target == target && Text == text;
	}

	/// <summary>Sizes the background to the text label plus padding on every side.</summary>
	protected void refreshSize()
	{
		if (Background != null && TextLabel != null)
		{
			Background.width = TextLabel.width + Padding * 2;
			Background.height = TextLabel.height + Padding * 2;
		}
	}
}
