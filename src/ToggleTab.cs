using System;
using UnityEngine;

/// <summary>
/// One tab of a row of tabs (the ToggleTabs under the same parent). A tap selects it: the other
/// tabs of the row go inactive and hide their target content, this one shows its target and
/// raises Selected. A disabled tab is not selected; it shows its locked text instead.
/// </summary>
public class ToggleTab : MonoBehaviour
{
	/// <summary>The content this tab shows.</summary>
	public GameObject target;

	public bool Disabled;

	public event Action<ToggleTab> Selected;

	public bool IsActive { get; private set; }

	private void OnClick()
	{
		Select();
	}

	public void Select()
	{
		if (Disabled)
		{
			string locked = getLockedFlyOffText();
			if (!string.IsNullOrEmpty(locked) && SVFlyOffTextManager.Instance != null)
			{
				SVFlyOffTextManager.Instance.SpawnText(locked, transform.position, 1.5f);
			}
			return;
		}
		if (transform.parent != null)
		{
			foreach (ToggleTab other in transform.parent.GetComponentsInChildren<ToggleTab>(true))
			{
				if (other != this && other.transform.parent == transform.parent)
				{
					other.SetStatus(false);
				}
			}
		}
		SetStatus(true);
		if (Selected != null)
		{
			Selected(this);
		}
	}

	/// <summary>Makes the tab active or inactive, showing or hiding its target, without raising Selected.</summary>
	public void SetStatus(bool active)
	{
		IsActive = active;
		if (target != null)
		{
			target.SetActive(active);
		}
		SVTab look = GetComponent<SVTab>();
		if (look != null)
		{
			look.IsActive = active;
		}
	}

	/// <summary>Brings the target content in line with the tab's state.</summary>
	public virtual void SetupContent()
	{
		if (target != null)
		{
			target.SetActive(IsActive);
		}
	}

	/// <summary>The text shown when a disabled tab is tapped; none by default.</summary>
	protected virtual string getLockedFlyOffText()
	{
		return string.Empty;
	}
}
