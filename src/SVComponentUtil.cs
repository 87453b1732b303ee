using UnityEngine;

/// <summary>
/// Switches all the scripts of an object and its children off and on, leaving renderers and
/// colliders as they are.
/// </summary>
public static class SVComponentUtil
{
	public static void DisableAllComponents(GameObject target)
	{
		SetEnabled(target, false);
	}

	public static void EnableAllComponents(GameObject target)
	{
		SetEnabled(target, true);
	}

	private static void SetEnabled(GameObject target, bool enabled)
	{
		foreach (MonoBehaviour script in target.GetComponentsInChildren<MonoBehaviour>(true))
		{
			script.enabled = enabled;
		}
	}
}
