/*
 * Extends TTTooltip with a title label, whose setter refreshes the tooltip size after changing the
 * text.
 */
using UnityEngine;

public class TitledTooltip : TTTooltip
{
	public UILabel TitleLabel;

	public string Title
	{
		get { return TitleLabel.text; }
		set { TitleLabel.text = value; refreshSize(); }
	}

	public bool Equals(GameObject target, string title, string text)
	{
		return Equals(target, text) && Title == title;
	}

	public static SVTooltip AddTooltip(GameObject target, GameObject prefab, string title, string text)
	{
		SVTooltip tooltip = SVTooltip.AddTooltip(target, prefab, text);

		// The tooltip comes from SVTooltip.AddTooltip, and the title is set only if the prefab
		// produced a TitledTooltip. Otherwise null is returned.
		if (tooltip != null && tooltip is TitledTooltip)
		{
			(tooltip as TitledTooltip).Title = title;
			return tooltip;
		}
		else
		{
			return null;
		}
	}

    public TTTooltip test;
}
