using System;
using UnityEngine;

/// <summary>
/// Base for a controller of a drag mode in which the player drags tools from a window onto the map:
/// each controller type T has its own Instance and its own OnEndInteractionMode, which the drag tools
/// hear. EndInteractionMode closes the window and raises it.
/// </summary>
public abstract class DragInteractionController<T> : MonoBehaviour where T : DragInteractionController<T>
{
	public static T Instance { get; private set; }

	public static event Action OnEndInteractionMode;

	public GameObject SeedWindow;

	public GameObject CurrentTarget { get; protected set; }

	private void Awake()
	{
		Instance = (T)this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Opens the window for the target, shown afresh so that the window builds its cells for it.
	/// </summary>
	protected void ShowSeedWindowFor(GameObject target)
	{
		CurrentTarget = target;
		if (SeedWindow != null)
		{
			SeedWindow.SetActive(false);
			SeedWindow.SetActive(true);
		}
	}

	public virtual void HideSeedWindow()
	{
		if (SeedWindow != null)
		{
			SeedWindow.SetActive(false);
		}
	}

	public virtual void EndInteractionMode()
	{
		HideSeedWindow();
		CurrentTarget = null;
		if (OnEndInteractionMode != null)
		{
			OnEndInteractionMode();
		}
	}
}
