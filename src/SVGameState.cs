using UnityEngine;

/// <summary>
/// A mode the game can be in (playing, editing, visiting ...), kept on SVGameStateManager's
/// stack; HudPrefab is the HUD shown in it (a state without one shows the default state's HUD).
/// Subclasses hear when they become the current state and when they stop being it.
/// </summary>
public abstract class SVGameState : MonoBehaviour
{
	public GameObject HudPrefab;

	protected internal virtual void OnEnterState()
	{
		if (SVUIManager.Instance != null)
		{
			SVUIManager.Instance.SwitchHUD(HudPrefab);
		}
	}

	protected internal virtual void OnExitState()
	{
	}
}
