using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The HUD root: it keeps the resource displays registered with it and finds the one that shows a
/// resource, so doobers and resource changes reach the right counter.
/// </summary>
public class SVHud : MonoBehaviour
{
	public List<SVHudResourceDisplay> ResourceDisplays = new List<SVHudResourceDisplay>();

	private readonly List<ISVHudResourceDisplay> _otherDisplays = new List<ISVHudResourceDisplay>();

	private void Awake()
	{
		foreach (SVHudResourceDisplay display in GetComponentsInChildren<SVHudResourceDisplay>(true))
		{
			if (!ResourceDisplays.Contains(display))
			{
				ResourceDisplays.Add(display);
			}
		}
	}

	public void AddHudResourceDisplay(ISVHudResourceDisplay display)
	{
		if (!_otherDisplays.Contains(display))
		{
			_otherDisplays.Add(display);
		}
	}

	public void RemoveHudResourceDisplay(ISVHudResourceDisplay display)
	{
		_otherDisplays.Remove(display);
	}

	/// <summary>The registered resource display that shows resourceName, or null.</summary>
	public SVHudResourceDisplay GetHudDisplayForResourceName(string resourceName)
	{
		foreach (SVHudResourceDisplay display in ResourceDisplays)
		{
			if (display != null && display.DisplaysResource(resourceName))
			{
				return display;
			}
		}
		return null;
	}

	/// <summary>Like GetHudDisplayForResourceName, then among the other displays added to the HUD.</summary>
	public ISVHudResourceDisplay GetIHudDisplayForResourceName(string resourceName)
	{
		SVHudResourceDisplay display = GetHudDisplayForResourceName(resourceName);
		if (display != null)
		{
			return display;
		}
		foreach (ISVHudResourceDisplay other in _otherDisplays)
		{
			if (other != null && other.DisplaysResource(resourceName))
			{
				return other;
			}
		}
		return null;
	}
}
