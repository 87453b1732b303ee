using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the particle effect prefabs of the game by name (Effects, else loaded from Effects/) and
/// plays an effect: a copy of the prefab placed on a parent at an offset, gone after Lifetime
/// seconds.
/// </summary>
public class SVParticleEffectManager : MonoBehaviour
{
	private const string EffectPath = "Effects/";

	public static SVParticleEffectManager Instance { get; private set; }

	public List<GameObject> Effects = new List<GameObject>();

	public float Lifetime = 3f;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public GameObject GetPrefab(string effectName)
	{
		foreach (GameObject effect in Effects)
		{
			if (effect != null && effect.name == effectName)
			{
				return effect;
			}
		}
		return SVAssetManager.Load<GameObject>(EffectPath + effectName);
	}

	/// <summary>A copy of prefab under parent at the offset, destroyed after Lifetime seconds.</summary>
	public GameObject Play(Transform parent, GameObject prefab, Vector3 offset)
	{
		if (prefab == null)
		{
			return null;
		}
		GameObject effect = Instantiate<GameObject>(prefab);
		effect.transform.parent = parent;
		effect.transform.localPosition = offset;
		Destroy(effect, Lifetime);
		return effect;
	}
}
