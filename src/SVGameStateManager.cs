using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stack of game states: the top one is current, and the default state is current when the
/// stack is empty; the default state is entered once the game has loaded.
/// </summary>
public class SVGameStateManager : MonoBehaviour
{
	public static SVGameStateManager Instance { get; private set; }

	public SVGameState defaultGameState;

	private readonly List<SVGameState> stack = new List<SVGameState>();

	private void Awake()
	{
		Instance = this;
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void OnGameDidLoad()
	{
		if (stack.Count == 0 && defaultGameState != null)
		{
			defaultGameState.OnEnterState();
		}
	}

	public SVGameState CurrentState()
	{
		return stack.Count > 0 ? stack[stack.Count - 1] : defaultGameState;
	}

	public void PushGameState(SVGameState state)
	{
		SVGameState previous = CurrentState();
		stack.Add(state);
		if (previous != null && previous != state)
		{
			previous.OnExitState();
		}
		state.OnEnterState();
	}

	/// <summary>Leaves the current state for the one below it.</summary>
	public void PopGameState()
	{
		if (stack.Count == 0)
		{
			return;
		}
		Leave(stack.Count - 1);
	}

	/// <summary>Leaves the state if it is the current one.</summary>
	public void PopGameState(SVGameState state)
	{
		if (stack.Count > 0 && stack[stack.Count - 1] == state)
		{
			Leave(stack.Count - 1);
		}
	}

	/// <summary>Takes the state off the stack wherever it is.</summary>
	public void RemoveStateFromStack(SVGameState state)
	{
		int index = stack.LastIndexOf(state);
		if (index >= 0)
		{
			Leave(index);
		}
	}

	private void Leave(int index)
	{
		SVGameState state = stack[index];
		bool wasCurrent = index == stack.Count - 1;
		stack.RemoveAt(index);
		if (wasCurrent)
		{
			state.OnExitState();
			SVGameState next = CurrentState();
			if (next != null && next != state)
			{
				next.OnEnterState();
			}
		}
	}
}
