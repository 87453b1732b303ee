/*
 * Feeds a rewards dictionary from the view model into the sibling GenericCollectDialog and sets
 * the dialog up. It rebinds when the property named by bindProperty changes. Setup runs only when
 * that value is a Dictionary<string, int>. The dialog to close is passed as null unless
 * dialogToClose resolves to a GameObject.
 */
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

[RequireComponent(typeof(GenericCollectDialog))]
public class GenericCollectDialogBinder: UIBinderBase
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string dialogToClose;

	public bool grantReward = true;

	private GenericCollectDialog _dialog;

	protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e != null && e.PropertyName == bindProperty)
		{
			CheckAndBind();
		}
	}

	protected override void OnBind()
	{
		_dialog = GetComponent<GenericCollectDialog>();
		if (bindProperty.IsNotNullOrEmpty())
		{
			object val = GetPropertyValue<object>(bindProperty, -1);
			if (val is Dictionary<string, int>)
			{
				_dialog.Rewards = val as Dictionary<string, int>;

				GameObject dialog = null;
				if (dialogToClose.IsNotNullOrEmpty())
				{
					object dial = GetPropertyValue<object>(dialogToClose, -1);
					if (dial is GameObject)
					{
						dialog = dial as GameObject;
					}
				}

				_dialog.Setup(null, dialog, grantReward);
			}
		}
	}
}
