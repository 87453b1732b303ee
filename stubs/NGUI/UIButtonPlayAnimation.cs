// A small replacement of the NGUI widget library's UIButtonPlayAnimation, written from its callers:
// while switched on, a click on its object plays a clip of an Animation (its own object's when none
// is set).
using UnityEngine;

public class UIButtonPlayAnimation : MonoBehaviour
{
	public Animation target;
	public string clipName;

	void OnClick()
	{
		if (!enabled) return;
		Animation anim = target != null ? target : GetComponentInChildren<Animation>();
		if (anim == null) return;
		if (string.IsNullOrEmpty(clipName)) anim.Play();
		else anim.Play(clipName);
	}
}
