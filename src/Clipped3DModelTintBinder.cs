/*
 * Reads a color from the host view model member named by bindColorTint and applies it as the tint
 * of the sibling Clipped3DModel. A change notification for that member name calls CheckAndBind,
 * which leads to OnBind. When the value is a sequence, bindIndex picks one element of it. A value
 * that isn't a Color leaves the tint as it was.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

[RequireComponent(typeof(Clipped3DModel))]
public class Clipped3DModelTintBinder: UIBinderBase
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindColorTint;

	public int bindIndex;

	private Clipped3DModel _target;


	protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e != null && e.PropertyName == bindColorTint)
		{
			CheckAndBind();
		}
	}

	protected override void OnBind()
	{
		if (_target == null)
		{
			_target = GetComponent<Clipped3DModel>();
		}

		object val = null;
		if (!string.IsNullOrEmpty(bindColorTint))
		{
			val = Invoke(hostViewModel, bindColorTint);
		}

		// A negative bindIndex skips the selection; an index past the end yields null, so the tint
		// is not set.
		if (val is IEnumerable<object> && bindIndex >= 0)
		{
			val = (val as IEnumerable<object>).ElementAtOrDefault(bindIndex);
		}

		if (val != null && val is Color)
		{
			_target.tint = (Color)val;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
