/*
 * Forwards one play request to every AnimationDelegate found on this object and its children when
 * Awake runs, so several separately exported animations start together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/* AnimationDelegateController
 * The gameobject that has this on it will in turn control the set of AnimationDelegates on the local hierarchy
 */
public class AnimationDelegateController : MonoBehaviour
{
	List<AnimationDelegate> _animationDelegates;
	
	public bool PlayAnimation(string animationKey, bool skipToEnd = false, bool isQueued = false, Action callback = null)
	{		
		bool played = false;
		if (_animationDelegates != null && _animationDelegates.Count > 0) 
		{
			foreach (AnimationDelegate animationDelegate in _animationDelegates)
			{
				// Calling first and or-ing after keeps the short-circuit from skipping later
				// delegates once one has played; the callback is handed to each, so it can run
				// once per delegate that plays.
				played = animationDelegate.PlayAnimation(animationKey, skipToEnd, isQueued, callback) || played;
			}
		}
		return played;
	}
	
	void Awake()
	{
		GetAnimationHelpers();
	}
	
	void GetAnimationHelpers()
	{
		_animationDelegates = new List<AnimationDelegate>();
		AnimationDelegate[] animationDelegates = GetComponentsInChildren<AnimationDelegate>();
		if (animationDelegates != null && animationDelegates.Length > 0)
		{
			foreach (AnimationDelegate animationDelegate in animationDelegates)
			{
				_animationDelegates.Add(animationDelegate);
			}
		}
	}
}
