using System;
using UnityEngine;

/// <summary>
/// Runs the drag mode in which the player drags items from the window of a mill's recipes onto the map.
/// EndInteractionMode closes the window and raises OnEndInteractionMode, which the drag tools hear.
/// </summary>
public class MillRecipeDragController : MonoBehaviour
{
	public static MillRecipeDragController Instance { get; private set; }

	public static event Action OnEndInteractionMode;

	public GameObject SeedWindow;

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
		if (OnEndInteractionMode != null)
		{
			OnEndInteractionMode();
		}
	}
}
