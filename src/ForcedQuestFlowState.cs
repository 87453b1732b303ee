using System;
using UnityEngine;

/// <summary>
/// The game state of a tutorial step that locks play down to one interaction: a phase ("tap" ...)
/// on one named world object. The step that activates it sets callback, to be run when that
/// interaction happens, and frees the state when it is done. While a phase is forced, a gesture on
/// any other object is taken from it (Handled), and a tap on the named object (or a part of it)
/// reaches the object and runs the callback.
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
		SVTouchManager.Gesture += OnGesture;
	}

	private void OnDestroy()
	{
		SVTouchManager.Gesture -= OnGesture;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void OnGesture(SVGestureEvent gesture)
	{
		if (_phase == null || Instance != this)
		{
			return;
		}
		bool onForcedObject = false;
		for (Transform t = gesture.Target != null ? gesture.Target.transform : null; t != null && !onForcedObject; t = t.parent)
		{
			onForcedObject = t.name == _objectName;
		}
		if (!onForcedObject)
		{
			gesture.Handled = true;
		}
		else if (_phase == "tap" && gesture is SVTapEvent && callback != null)
		{
			callback();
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
