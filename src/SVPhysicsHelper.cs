using UnityEngine;

/// <summary>Helpers for the physics components of game objects.</summary>
public static class SVPhysicsHelper
{
	/// <summary>Adds a collider of type T; with reuseExisting, one already on the object is returned instead.</summary>
	public static T AddCollider<T>(GameObject target, bool reuseExisting) where T : Collider
	{
		if (reuseExisting)
		{
			T existing = target.GetComponent<T>();
			if (existing != null)
			{
				return existing;
			}
		}
		return target.AddComponent<T>();
	}
}
