using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a title and subtitle for rewards to collect, and a warning when collecting removes
/// temporary animals. Collecting runs the caller's callback, which grants the loot, once and
/// closes the dialog.
/// </summary>
public class FarmSceneCollectDialog : MonoBehaviour
{
	public UILabel TitleLabel;
	public UILabel SubtitleLabel;
	public GameObject DeleteWarning;

	private Action _onCollect;
	private float _collectDelay;

	public void Setup(string lootTableId, string title, string subtitle, string icon, string prefab, bool withDeleteWarning, Action onCollect)
	{
		Setup(null, title, subtitle, withDeleteWarning, onCollect);
	}

	/// <summary>collectDelay: seconds the reward presentation runs after the collect button before the callback.</summary>
	public void Setup(Dictionary<string, int> items, string title, string subtitle, bool withDeleteWarning, Action onCollect, float collectDelay = 0f)
	{
		_onCollect = onCollect;

		_collectDelay = collectDelay;
		if (TitleLabel != null && title != null)
		{
			TitleLabel.text = title;
		}
		if (SubtitleLabel != null && subtitle != null)
		{
			SubtitleLabel.text = subtitle;
		}
		if (DeleteWarning != null)
		{
			DeleteWarning.SetActive(withDeleteWarning);
		}
	}

	/// <summary>
	/// The collect button's action.
	/// </summary>
	public void OnCollectClicked()
	{
		if (_collectDelay > 0f)
		{
			StartCoroutine(CollectAfterDelay());
			return;
		}
		Collect();
	}

	private IEnumerator CollectAfterDelay()
	{
		yield return new WaitForSeconds(_collectDelay);
		Collect();
	}

	private void Collect()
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
