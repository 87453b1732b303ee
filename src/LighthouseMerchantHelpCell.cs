using System;
using UnityEngine;

/// <summary>
/// One power pin of the lighthouse merchant's help dialog: the pin's icon, which stands out when
/// the cell is selected and dims otherwise, and a Click raised when the cell is tapped.
/// </summary>
public class LighthouseMerchantHelpCell : MonoBehaviour
{
	public UISprite Icon;

	/// <summary>The alpha of the icon while the cell is not selected.</summary>
	public float UnselectedAlpha = 0.5f;

	public event Action<LighthouseMerchantHelpCell> Click;

	public string PinName { get; private set; }

	public void SetIcon(string pinName, string spriteName)
	{
		PinName = pinName;
		UIHelper.SetIcon(spriteName, Icon);
	}

	/// <summary>Fades the icon to full (selected) or to UnselectedAlpha over duration seconds.</summary>
	public void SetSelectedEffects(bool selected, float duration)
	{
		if (Icon != null)
		{
			TweenAlpha.Begin(Icon.gameObject, duration, selected ? 1f : UnselectedAlpha);
		}
	}

	private void OnClick()
	{
		if (Click != null)
		{
			Click(this);
		}
	}
}
