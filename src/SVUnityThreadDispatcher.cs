using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions on the main thread: any thread may call Invoke, and the queued actions run in
/// the next Update. The object also hosts the coroutines of the startup helpers.
/// </summary>
public class SVUnityThreadDispatcher : MonoBehaviour
{
	private static SVUnityThreadDispatcher instance;
	private static readonly Queue<Action> pending = new Queue<Action>();

	/// <summary>Creates the dispatcher object once; it lives across scene loads.</summary>
	public static void Initialize()
	{
		if (instance != null)
		{
			return;
		}
		GameObject go = new GameObject("SVUnityThreadDispatcher");
		DontDestroyOnLoad(go);
		instance = go.AddComponent<SVUnityThreadDispatcher>();
	}

	/// <summary>The dispatcher, created on first use, for helpers that need to run coroutines.</summary>
	internal static SVUnityThreadDispatcher Runner
	{
		get
		{
			Initialize();
			return instance;
		}
	}

	public static void Invoke(Action action)
	{
		lock (pending)
		{
			pending.Enqueue(action);
		}
	}

	private void Update()
	{
		while (true)
		{
			Action action;
			lock (pending)
			{
				if (pending.Count == 0)
				{
					break;
				}
				action = pending.Dequeue();
			}
			action();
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
