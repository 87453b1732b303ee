using UnityEngine;

/// <summary>
/// A hero's picture in the UI; Setup plays the named animation on it.
/// </summary>
public class HeroUIBehavior : MonoBehaviour
{
	public string CurrentAnimation { get; private set; }

	public void Setup(string animationName)
	{
		CurrentAnimation = animationName;
		Animation animation = GetComponentInChildren<Animation>();
		if (animation != null)
		{
			animation.Play(animationName);
		}
	}
}
