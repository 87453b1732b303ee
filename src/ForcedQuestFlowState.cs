using System;
using UnityEngine;

/// <summary>
/// The game state of a tutorial step that locks play down to one interaction: a phase ("tap" ...)
/// on one named world object. The step that activates it sets callback, to be run when that
/// interaction happens, and frees the state when it is done.
/// </summary>
public class ForcedQuestFlowState : SVGameState
{
	public static ForcedQuestFlowState Instance { get; private set; }

	public static Action callback;

	private string _phase;
	private string _objectName;
	private int _index;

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

	/// <summary>
	/// Makes the forced state current (creating it the first time) and returns it.
	/// </summary>
	public static ForcedQuestFlowState activateState()
	{
		if (Instance == null)
		{
			new GameObject("ForcedQuestFlowState").AddComponent<ForcedQuestFlowState>();
		}
		SVGameStateManager manager = SVGameStateManager.Instance;
		if (manager != null && manager.CurrentState() != Instance)
		{
			manager.PushGameState(Instance);
		}
		return Instance;
	}

	/// <summary>
	/// The one interaction allowed: the phase, the object's name and which of its parts.
	/// </summary>
	public void forcePhase(string phase, string objectName, int index)
	{
		_phase = phase;
		_objectName = objectName;
		_index = index;
	}

	/// <summary>
	/// Releases the lock: the callback is dropped and the state leaves the stack.
	/// </summary>
	public static void FreeState()
	{
		callback = null;
		if (Instance == null)
		{
			return;
		}
		Instance.forcePhase(null, null, 0);
		if (SVGameStateManager.Instance != null)
		{
			SVGameStateManager.Instance.RemoveStateFromStack(Instance);
		}
	}
}
