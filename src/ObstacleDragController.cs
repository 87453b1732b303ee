using System;
using UnityEngine;

/// <summary>
/// Runs the drag mode in which the player drags a clearing tool from the obstacle's window onto an
/// obstacle. EnterInteractionMode opens the window for an obstacle (ending the mode still on);
/// EndInteractionMode closes it and raises OnEndInteractionMode, which the drag tools and obstacles
/// hear.
/// </summary>
public class ObstacleDragController : MonoBehaviour
{
	public static ObstacleDragController Instance { get; private set; }

	public static event Action OnEndInteractionMode;

	public GameObject SeedWindow;

	public GameObject CurrentTarget { get; private set; }

	public ProtoData CurrentObstacle { get; private set; }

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

	public void EnterInteractionMode(GameObject target, ProtoData obstacle)
	{
		// A mode still on (a tool dropped and refused) ends first, so its obstacle takes tools again.
		if (CurrentTarget != null)
		{
			EndInteractionMode();
		}
		CurrentTarget = target;
		CurrentObstacle = obstacle;
		if (SeedWindow != null)
		{
			// Shown afresh, so the window builds its cells for this obstacle.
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
		CurrentObstacle = null;
		if (OnEndInteractionMode != null)
		{
			OnEndInteractionMode();
		}
	}
}
