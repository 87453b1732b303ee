using UnityEngine;

/// <summary>
/// A hero's picture in the UI; Setup plays the named animation on it.
/// </summary>
public class HeroUIBehavior : MonoBehaviour
{
	public void Setup(string animationName)
	{
		Animation animation = GetComponentInChildren<Animation>();
		if (animation != null)
		{
			animation.Play(animationName);
		}
	}
}
