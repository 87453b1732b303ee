using System.Collections.Generic;

/// <summary>
/// A binder that hands values of its host view model (bindProperties) to another view model as
/// that one's models. Spawning binders create the other view (OnSpawn) when they first bind and
/// set _viewModel; a view placed in the prefab is set there. Each bind (and each change of a bound
/// property) then initializes _viewModel with the present values.
/// </summary>
public class ViewModelBinder : UIBinderBase
{
	public BindPropertyIndexPair[] bindProperties = new BindPropertyIndexPair[0];

	[UnityEngine.SerializeField]
	protected ViewModelBase _viewModel;

	/// <summary>
	/// A host property naming a dialog (an event's getGEMDialogName, getOrderBoardDialogName ...):
	/// binding opens that dialog and binds its view model, opening it again once it has closed.
	/// </summary>
	public string dialogNameProperty;

	private bool _spawning;

	/// <summary>A change of one of the bound properties binds again.</summary>
	protected override void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e != null && _viewModel != null && System.Array.Exists(bindProperties, pair => pair.property == e.PropertyName))
		{
			CheckAndBind();
		}
	}

	protected override void OnBind()
	{
		base.OnBind();
		if (_viewModel == null)
		{
			if (_spawning)
			{
				return;
			}
			_spawning = true;
			try
			{
				OnSpawn();
			}
			finally
			{
				_spawning = false;
			}
			return;
		}
		List<object> models = new List<object>();
		if (bindProperties != null)
		{
			foreach (BindPropertyIndexPair pair in bindProperties)
			{
				models.Add(GetPropertyValue<object>(pair.property, pair.bindIndex));
			}
		}
		_viewModel.Initialize(hostViewModel, models.ToArray());
	}

	/// <summary>Creates the bound view and sets _viewModel; binders that spawn a view override it.</summary>
	protected virtual void OnSpawn()
	{
		string dialogName = string.IsNullOrEmpty(dialogNameProperty) ? null : GetPropertyValue<string>(dialogNameProperty);
		UnityEngine.GameObject dialog = string.IsNullOrEmpty(dialogName) ? null : SVUIManager.Instance.OpenDialogByName(dialogName);
		if (dialog != null)
		{
			_viewModel = dialog.GetComponent<ViewModelBase>();
			OnBind();
		}
	}
}
