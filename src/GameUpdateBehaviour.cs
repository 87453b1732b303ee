using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the registered update callbacks once a frame from one object, so that many objects need
/// no Update of their own. The object is made on first registration.
/// </summary>
public class GameUpdateBehaviour : MonoBehaviour
{
	private static GameUpdateBehaviour instance;
	private static readonly List<Action> callbacks = new List<Action>();

	public static void RegisterForUpdate(Action callback)
	{
		if (instance == null)
		{
			GameObject host = new GameObject("GameUpdateBehaviour");
			DontDestroyOnLoad(host);
			instance = host.AddComponent<GameUpdateBehaviour>();
		}
		callbacks.Add(callback);
	}

	public static void UnRegisterForUpdate(Action callback)
	{
		callbacks.Remove(callback);
	}

	private void Update()
	{
		// A callback may register or remove callbacks while the list runs.
		foreach (Action callback in callbacks.ToArray())
		{
			if (callbacks.Contains(callback))
			{
				callback();
			}
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
