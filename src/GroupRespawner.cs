using System;
using UnityEngine;

/// <summary>
/// Takes an object of a respawning group out of the world and puts it back, telling the object's
/// other components through OnDespawned and OnRespawned.
/// </summary>
public class GroupRespawner : MonoBehaviour
{
	public event Action OnRespawned;
	public event Action OnDespawned;

	public void Despawn()
	{
		if (OnDespawned != null)
		{
			OnDespawned();
		}
		gameObject.SetActive(false);
	}

	public void Respawn()
	{
		gameObject.SetActive(true);
		if (OnRespawned != null)
		{
			OnRespawned();
		}
	}
}
