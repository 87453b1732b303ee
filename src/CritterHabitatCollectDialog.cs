using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows what a critter habitat's run gave. Collecting runs the habitat's callback, which grants
/// the loot, once, and closes the dialog.
/// </summary>
public class CritterHabitatCollectDialog : MonoBehaviour
{
	public UILabel TitleLabel;
	public UILabel SubtitleLabel;

	private Action _onCollect;

	public void Setup(Dictionary<string, int> lootItems, CritterHabitat habitat, string title, string subtitle, Action onCollect)
	{
		_onCollect = onCollect;

		if (TitleLabel != null && title != null)
		{
			TitleLabel.text = title;
		}
		if (SubtitleLabel != null && subtitle != null)
		{
			SubtitleLabel.text = subtitle;
		}
	}

	/// <summary>
	/// The collect button's action.
	/// </summary>
	public void OnCollectClicked()
	{
		Action onCollect = _onCollect;
		_onCollect = null;
		if (onCollect != null)
		{
			onCollect();
		}
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}
