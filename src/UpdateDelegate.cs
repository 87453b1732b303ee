using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls the functions registered on a game object once a frame, for as long as they stay
/// registered and the object is active.
/// </summary>
public class UpdateDelegate : MonoBehaviour
{
	private readonly List<Action> _callbacks = new List<Action>();

	public static void RegisterForUpdate(GameObject target, Action callback)
	{
		UpdateDelegate updater = target.GetComponent<UpdateDelegate>();
		if (updater == null)
		{
			updater = target.AddComponent<UpdateDelegate>();
		}
		if (!updater._callbacks.Contains(callback))
		{
			updater._callbacks.Add(callback);
		}
	}

	public static void DeregisterForUpdate(GameObject target, Action callback)
	{
		UpdateDelegate updater = target.GetComponent<UpdateDelegate>();
		if (updater != null)
		{
			updater._callbacks.Remove(callback);
		}
	}

	private void Update()
	{
		// A copy, so a callback may deregister itself or another while the frame runs.
		Action[] callbacks = _callbacks.ToArray();
		for (int i = 0; i < callbacks.Length; i++)
		{
			callbacks[i]();
		}
	}
}
