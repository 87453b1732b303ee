using System;
using UnityEngine;

/// <summary>
/// An object of a respawning group; OnDespawned and OnRespawned tell the object's other components
/// when it is taken out of the world and put back.
/// </summary>
public class GroupRespawner : MonoBehaviour
{
	public event Action OnRespawned;
	public event Action OnDespawned;
}
