using System;
using UnityEngine;

/// <summary>
/// Runs the drag mode in which the player drags items from the window of a critter habitat's feed onto the map.
/// EnterInteractionMode opens the window (CritterHabitatFeedWindow) for a habitat; EndInteractionMode
/// closes it and raises OnEndInteractionMode, which the drag tools hear.
/// </summary>
public class CritterHabitatDragController : MonoBehaviour
{
	public static CritterHabitatDragController Instance { get; private set; }

	public static event Action OnEndInteractionMode;

	public GameObject SeedWindow;

	public GameObject CurrentTarget { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void EnterInteractionMode(GameObject target)
	{
		CurrentTarget = target;
		if (SeedWindow != null)
		{
			// Shown afresh, so the window builds its cells for this habitat.
			SeedWindow.SetActive(false);
			SeedWindow.SetActive(true);
		}
	}

	public void HideSeedWindow()
	{
		if (SeedWindow != null)
		{
			SeedWindow.SetActive(false);
		}
	}

	public void EndInteractionMode()
	{
		HideSeedWindow();
		CurrentTarget = null;
		if (OnEndInteractionMode != null)
		{
			OnEndInteractionMode();
		}
	}
}
