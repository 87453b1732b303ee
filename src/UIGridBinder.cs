using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

/// <summary>
/// A binder that shows a list property of its host view model (bindProperty) in the UIGrid on its
/// object: one copy of CellPrefab an element, whose view model is initialized with the element
/// and its index in the list (and the host as parent). Cells are reused when the property
/// changes; extra ones go.
/// </summary>
public class UIGridBinder : UIBinderBase
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty;

	public GameObject CellPrefab;

	private readonly List<GameObject> _cells = new List<GameObject>();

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
		List<object> items = new List<object>();
		IEnumerable list = GetPropertyValue<IEnumerable>(bindProperty);
		if (list != null)
		{
			foreach (object item in list)
			{
				items.Add(item);
			}
		}
		for (int i = 0; i < items.Count; i++)
		{
			if (i == _cells.Count)
			{
				_cells.Add(NGUITools.AddChild(gameObject, CellPrefab));
			}
			ViewModelBase cell = _cells[i].GetComponent<ViewModelBase>();
			if (cell != null)
			{
				cell.Initialize(hostViewModel, items[i], i);
			}
		}
		while (_cells.Count > items.Count)
		{
			NGUITools.Destroy(_cells[_cells.Count - 1]);
			_cells.RemoveAt(_cells.Count - 1);
		}
		UIGrid grid = GetComponent<UIGrid>();
		if (grid != null)
		{
			grid.Reposition();
		}
	}
}
