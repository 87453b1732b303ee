using System;
using UnityEngine;

/// <summary>
/// Ends the tool interaction of board objects (mills, crops, habitats, obstacles): it hides the
/// tool window and raises OnEndInteractionMode.
/// </summary>
public class ToolInteractController : MonoBehaviour
{
	public static ToolInteractController Instance { get; private set; }

	public static event Action OnEndInteractionMode;

	public GameObject ToolWindow;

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

	public void EndInteractionMode()
	{
		if (ToolWindow != null)
		{
			ToolWindow.SetActive(false);
		}
		if (OnEndInteractionMode != null)
		{
			OnEndInteractionMode();
		}
	}
}
