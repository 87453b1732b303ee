using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Waits for a condition with a time limit: the callback gets true once the condition holds,
/// or false if the time runs out first.
/// </summary>
public static class SVCompletionTimeout
{
	public static void Wrap(float timeoutInSeconds, Func<bool> isDone, Action<bool> callback)
	{
		SVUnityThreadDispatcher.Runner.StartCoroutine(Wait(timeoutInSeconds, isDone, callback));
	}

	private static IEnumerator Wait(float timeoutInSeconds, Func<bool> isDone, Action<bool> callback)
	{
		float deadline = Time.realtimeSinceStartup + timeoutInSeconds;
		while (!isDone())
		{
			if (Time.realtimeSinceStartup >= deadline)
			{
				callback(false);
				yield break;
			}
			yield return null;
		}
		callback(true);
	}
}
