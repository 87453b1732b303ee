/*
 * Plays states on the object's legacy Animation component by key, mapping the key through the
 * serialized StateName list to a clip name and falling back to the key itself. A coroutine can
 * watch the started state and run a callback once its time reaches its length.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/* AnimationInfo
 * Sub item of AnimationDelegate pretty much
 */
[Serializable]
public class AnimationInfo
{
	public string StateName;
	public AnimationClip Animation;
}


/* AnimationDelegate
 * Added to game objects whose animations are exported as independant controllers rather than built into the Animation Controller,
 * i.e. Character Wardrobe or Billboard
 */
[RequireComponent(typeof(Animation))]
public class AnimationDelegate : MonoBehaviour
{
	public List<AnimationInfo> Animations;
	
	/// <summary>
	/// First matching entry wins; null when the list is null or has no match.
	/// </summary>
	AnimationClip GetAnimationClip(string name)
	{
		var animations = Animations;
		if (animations != null)
		{
			foreach (AnimationInfo info in animations)
			{
				if (info.StateName == name)
				{
					return info.Animation;
				}
			}
		}
		return null;
	}
	
	public bool PlayAnimation(string animationKey, bool skipToEnd = false, bool isQueued = false, Action callback = null)
	{
		var clip = GetAnimationClip(animationKey);
		var animName = clip == null ? animationKey : clip.name;
		
		var anim = GetComponent<Animation>();

		// Returns false without playing when no state of that name exists on the component.
		if (anim != null && !string.IsNullOrEmpty(animName) && anim[animName] != null)
		{
			if (isQueued)
			{
				anim.CrossFadeQueued(animName);
			}
			else
			{
				anim.Play(animName);
			}
			
			if (skipToEnd)
			{
				var animState = anim[animName];
				if (animState != null)
				{
					// Normalized time 1 puts the state at its last frame.
					animState.normalizedTime = 1f;
				}
			}
			
			if (callback != null)
			{
				var animState = anim[animName];
				if (animState != null)
				{
					StartCoroutine(Callback(animState, callback));
				}
			}
			
			return true;
		}

		return false;
	}

	IEnumerator Callback(AnimationState animState, Action callback)
	{	
		while (animState.time < animState.length) 
		{
			yield return null;
		}
			
		callback();
	}
}
