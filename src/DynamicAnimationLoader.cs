/*
 * Loads a prefab by path and copies every animation clip from its Animation component into this
 * object's Animation, adding that component if it is missing. The clip named originalClip becomes
 * the default. Nothing changes when the prefab does not load or has no Animation.
 */
using UnityEngine;

public class DynamicAnimationLoader : MonoBehaviour
{
	public string prefabPath;
	public string originalClip;

	void Awake()
	{
		GameObject prefab = SVAssetManager.Load<GameObject>(prefabPath);
		if (prefab != null)
		{
			Animation prefabAnim = prefab.GetComponent<Animation>();
			Animation animationComponent = GetComponent<Animation>();
			if (animationComponent == null)
			{
				animationComponent = gameObject.AddComponent<Animation>();
			}

			if (prefabAnim != null
				&& animationComponent != null)
			{
				animationComponent.clip = prefabAnim.GetClip(originalClip);
				foreach (AnimationState state in prefabAnim)
				{
					animationComponent.AddClip(state.clip, state.clip.name);
				}
			}
		}
	}
}
