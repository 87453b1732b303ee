/*
 * Allows one visible widget per corner group, picking by Priority with the lower number winning,
 * and deactivates the losers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUDWidgetPriorityHandler : MonoBehaviour
{
	public enum HUDWidgetGroup
	{
		TOPLEFT = 0,
		BOTTOMLEFT,
		TOPRIGHT,
		BOTTOMRIGHT
	};

	public List<HUDWidgetPriority> prioritizedHudElements = new List<HUDWidgetPriority>(0);
	Dictionary<HUDWidgetGroup, HUDWidgetPriority> _activeElements = new Dictionary<HUDWidgetGroup, HUDWidgetPriority>();

	public static event Action HudWidgetDisabled;

	void Awake()
	{
		HUDWidgetPriority.VisibilityChanged += HandleWidgetVisibilityChanged;

		// Seeding all four groups with null lets the indexer reads below find every key.
		_activeElements[HUDWidgetGroup.TOPLEFT] = null;
		_activeElements[HUDWidgetGroup.BOTTOMLEFT] = null;
		_activeElements[HUDWidgetGroup.TOPRIGHT] = null;
		_activeElements[HUDWidgetGroup.BOTTOMRIGHT] = null;
	}

	void OnDestroy()
	{
		HUDWidgetPriority.VisibilityChanged -= HandleWidgetVisibilityChanged;
	}

	void HandleWidgetVisibilityChanged(HUDWidgetPriority hbp, bool visible)
	{
		if(hbp == null)
		{
			return;
		}

		if (visible)
		{
			if (_activeElements[hbp.Group] == null)
			{
				_activeElements[hbp.Group] = hbp;
			}
			else if (_activeElements[hbp.Group].Priority > hbp.Priority)
			{
				// E.g. active priority 3, newcomer 1: deactivating the old widget runs its
				// OnDisable, which clears the slot and raises HudWidgetDisabled before the
				// newcomer takes it.
				_activeElements[hbp.Group].gameObject.SetActive(false);
				_activeElements[hbp.Group] = hbp;
			}
			else
			{
				// Equal priority keeps the holder; the newcomer's OnDisable finds it isn't the
				// holder and broadcasts nothing.
				hbp.gameObject.SetActive(false);
			}
		}
		else
		{
			if (_activeElements[hbp.Group] == hbp)
			{
				_activeElements[hbp.Group] = null;

				//Broadcast Widget is disabled
				if (HudWidgetDisabled != null)
					HudWidgetDisabled();
			}
		}

		return;
	}
}
