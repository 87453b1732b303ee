using UnityEngine;

/// <summary>
/// The one component of type T: the one in the scene, or a new object with it when there is none.
/// </summary>
public static class SVSingleton<T> where T : Component
{
	private static T instance;

	public static T Get()
	{
		if (instance == null)
		{
			instance = Object.FindObjectOfType<T>();
			if (instance == null)
			{
				instance = new GameObject(typeof(T).Name).AddComponent<T>();
			}
		}
		return instance;
	}
}
