using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animation script that animates a series of gameObjects in sequence
/// used in new intro UI
/// </summary>
public class AnimateObjectsInSequence : MonoBehaviour
{
	[SerializeField]
	private List<UnityEngine.Animation> Animations;

	[SerializeField]
	private float interval;

	[SerializeField]
	private bool randomize;

	[SerializeField]
	private Vector2 randomIntervalRange = new Vector2(2f, 5f); // Time in seconds

	public bool startImmediately = true; 

	// Use this for initialization
	void Start()
	{
		if (startImmediately) 
		{ 
			StartCoroutine(PlayAnimationsInSequence());
		}
	}

	public void StartAnimationSequence()
	{
		StartCoroutine(PlayAnimationsInSequence());
	}

	/// <summary>
	/// plays the animations in sequence, pause in between each with function provided with interval
	/// </summary>
	private System.Collections.IEnumerator PlayAnimationsInSequence()
	{
		if (randomize == true)
		{
			Shuffle.InPlaceShuffle(Animations);
		}
		
		Animation currentAnimation = null;

		// Wraps around forever, so the coroutine never ends on its own and stops only when the
		// object is disabled or destroyed.
		for (int i = 0; i < Animations.Count; i = (i + 1) % Animations.Count)
		{
			if (Animations[i] != null)
			{
				if (currentAnimation == null || currentAnimation != Animations[i])
				{
					if (currentAnimation != null)
					{
						currentAnimation.Stop();
					}

					Animations[i].CrossFade(Animations[i].clip.name);
					// With a single animation it stays null, so that clip is cross-faded again
					// each cycle instead of being skipped.
					currentAnimation = (Animations.Count == 1) ? null : Animations[i];
				}
			}
			
			// An interval of exactly 0 switches to a random wait in randomIntervalRange, by
			// default 2 to 5 seconds.
			float waitTime = interval == 0.0f ? UnityEngine.Random.Range(randomIntervalRange.x, randomIntervalRange.y) : interval; 
			yield return new WaitForSeconds(waitTime);
		}
	}
}
