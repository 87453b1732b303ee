using System.ComponentModel;
using UnityEngine;

/// <summary>
/// Shows the object of the state that a property of its host view model names: objects[i] is
/// shown while the property's value is sprites[i].state, and hidden otherwise.
/// </summary>
public class UIStateSwitchBinder : UIBinderBase
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string stateProperty;

	public StateObjectPair[] sprites = new StateObjectPair[0];

	public GameObject[] objects = new GameObject[0];

	protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e != null && e.PropertyName == stateProperty)
		{
			CheckAndBind();
		}
	}

	protected override void OnBind()
	{
		base.OnBind();
		object value = GetObjectPropertyValue(stateProperty);
		string state = value != null ? value.ToString() : null;
		for (int i = 0; i < sprites.Length && i < objects.Length; i++)
		{
			if (objects[i] != null && sprites[i] != null)
			{
				objects[i].SetActive(sprites[i].state == state);
			}
		}
	}
}
