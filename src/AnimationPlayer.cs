using UnityEngine;

/// <summary>
/// Plays the named animations of a character's Animation, and tells whether an animation started
/// with waiting asked for is still running.
/// </summary>
public class AnimationPlayer : MonoBehaviour
{
	public Animation targetAnimation;

	private string _waitingFor;

	private Animation Target
	{
		get
		{
			if (targetAnimation == null)
			{
				targetAnimation = GetComponentInChildren<Animation>();
			}
			return targetAnimation;
		}
	}

	public void CrossFade(string animationName, bool waitForFinish = false, float fadeLength = 0.3f)
	{
		Animation target = Target;
		if (target == null || string.IsNullOrEmpty(animationName))
		{
			return;
		}
		if (fadeLength <= 0f)
		{
			target.Play(animationName);
		}
		else
		{
			target.CrossFade(animationName);
		}
		_waitingFor = waitForFinish ? animationName : null;
	}

	public bool IsWaitingForFinish()
	{
		if (_waitingFor == null)
		{
			return false;
		}
		Animation target = Target;
		AnimationState state = target != null ? target[_waitingFor] : null;
		if (state == null || !state.enabled)
		{
			_waitingFor = null;
			return false;
		}
		return true;
	}
}
