/*
 * Plays a sound event on bind. The string from the optional property replaces the fixed
 * _soundToPlay when it is not null, and an empty result plays nothing.
 */
using System;
using UnityEngine;

public class MVPlaySoundBinder : UIBinderBase
{
	public String _soundToPlay;
	public float _soundDelay;
	public float _soundFadeIn;
	public bool _canMove;
	
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string _optionalSoundProperty;

	protected override void OnBind()
	{
		String eventToPlay = _soundToPlay;

		// Better sound assignment if a property is provided
		if (string.IsNullOrEmpty(_optionalSoundProperty) == false)
		{
			object propObj = Invoke(hostViewModel, _optionalSoundProperty);
			if (propObj != null)
			{
				eventToPlay = propObj.ToString();
			}
		}

		// no sound, so leave
		if (string.IsNullOrEmpty(eventToPlay))
		{
			return;
		}

		// A positive delay queues the sound together with its fade-in; otherwise the sound is
		// raised at once and the fade-in is not used. _canMove decides whether this GameObject or
		// null is passed to either call.
		if (_soundDelay > 0f)
		{
			SVSoundManager.Instance.QueueSoundEvent(eventToPlay, _soundDelay, _canMove ? this.gameObject : null, _soundFadeIn);
		}
		else
		{
			SVEngineNotifications.RaiseSound(eventToPlay, _canMove ? this.gameObject : null);
		}
	}
}
