using System;
using System.ComponentModel;
using UnityEngine;

/// <summary>
/// Plays clipName on anim while a bool property of its host view model turns true, and raises
/// AnimationComplete (the property, the animation and index) when the clip has finished.
/// </summary>
public class UIAnimationBinder : UIBinderBase
{
	public static event Action<string, Animation, int> AnimationComplete;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty;

	public Animation anim;

	public string clipName;

	public int index;

	private bool _playing;

	protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e != null && e.PropertyName == bindProperty)
		{
			CheckAndBind();
		}
	}

	protected override void OnBind()
	{
		base.OnBind();
		if (anim == null || !GetPropertyValue<bool>(bindProperty))
		{
			return;
		}
		_playing = string.IsNullOrEmpty(clipName) ? anim.Play() : anim.Play(clipName);
		if (!_playing)
		{
			Finish();
		}
	}

	private void Update()
	{
		if (_playing && !anim.isPlaying)
		{
			_playing = false;
			Finish();
		}
	}

	private void Finish()
	{
		if (AnimationComplete != null)
		{
			AnimationComplete(bindProperty, anim, index);
		}
	}
}
