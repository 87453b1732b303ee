// A small replacement of the NGUI widget library's UIPlayAnimation, written from its callers: plays a
// clip of an Animation (its own object's when none is set) when asked.
using UnityEngine;

public class UIPlayAnimation : MonoBehaviour
{
	public Animation target;
	public string clipName;

	public void PlayForward()
	{
		Animation anim = target != null ? target : GetComponentInChildren<Animation>();
		if (anim == null) return;
		if (string.IsNullOrEmpty(clipName)) anim.Play();
		else anim.Play(clipName);
	}
}
