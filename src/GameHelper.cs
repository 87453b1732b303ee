using System.Collections;
using UnityEngine;

/// <summary>Small helpers for game objects.</summary>
public static class GameHelper
{
	/// <summary>The object's place in the hierarchy, as "Root/Parent/Object", for messages.</summary>
	public static string TraceSource(Transform source)
	{
		if (source == null)
		{
			return string.Empty;
		}
		string path = source.name;
		for (Transform parent = source.parent; parent != null; parent = parent.parent)
		{
			path = parent.name + "/" + path;
		}
		return path;
	}

	/// <summary>A coroutine that waits the delay in seconds, then shows or hides the object.</summary>
	public static IEnumerator DelayedSetActive(GameObject target, bool active, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (target != null)
		{
			target.SetActive(active);
		}
	}
}
