/*
 * Plays a particle effect when the configured trigger event reaches this object: hover in, hover
 * out, press, release or click. Nothing plays while the component is disabled.
 */
using UnityEngine;

public class ButtonEffect : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
	}
	
	public ParticleSystem effect;
	public Trigger trigger;

	void OnHover (bool isOver)
	{
		if (enabled)
		{
			if ((isOver && trigger == Trigger.OnMouseOver) ||
			    (!isOver && trigger == Trigger.OnMouseOut))
			{
				PlayEffect();
			}
		}
	}
	
	void OnPress (bool isPressed)
	{
		if (enabled)
		{
			if ((isPressed && trigger == Trigger.OnPress) ||
			    (!isPressed && trigger == Trigger.OnRelease))
			{
				PlayEffect();
			}
		}
	}
	
	void OnClick ()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			PlayEffect();
		}
	}

	void PlayEffect()
	{
		if (effect != null)
		{
			effect.Play ();
		}
	}
}
