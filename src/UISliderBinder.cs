using System;
using System.ComponentModel;
using UnityEngine;

/// <summary>
/// Moves the UISlider of its object to the value (0..1) of a property of its host view model over
/// tweenTime seconds, then raises OnSlideTweenComplete with the property and the value.
/// </summary>
public class UISliderBinder : UIBinderBase
{
	public static event Action<string, float> OnSlideTweenComplete;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty;

	public float tweenTime = 0.5f;

	private bool _tweening;
	private float _from;
	private float _to;
	private float _elapsed;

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
		UISlider slider = GetComponent<UISlider>();
		object value = GetObjectPropertyValue(bindProperty);
		if (slider == null || value == null)
		{
			return;
		}
		_from = slider.value;
		_to = Mathf.Clamp01(Convert.ToSingle(value));
		_elapsed = 0f;
		_tweening = true;
		if (tweenTime <= 0f)
		{
			Step(1f);
		}
	}

	private void Update()
	{
		if (_tweening)
		{
			_elapsed += Time.deltaTime;
			Step(Mathf.Clamp01(_elapsed / tweenTime));
		}
	}

	private void Step(float t)
	{
		UISlider slider = GetComponent<UISlider>();
		if (slider != null)
		{
			slider.value = Mathf.Lerp(_from, _to, t);
		}
		if (t >= 1f)
		{
			_tweening = false;
			if (OnSlideTweenComplete != null)
			{
				OnSlideTweenComplete(bindProperty, _to);
			}
		}
	}
}
