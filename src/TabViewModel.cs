using UnityEngine;

/// <summary>
/// Tab view for one event tab; expects the tab data and a second model.
/// </summary>
public class TabViewModel : ViewModelBase
{
	protected ProtoEventV2GemTab _tabData;
	
	public TabViewModel():base()
	{
		//do nothing
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Exactly two models are required, although only the first is stored.
		if(models.Length != 2 || !(models[0] is ProtoEventV2GemTab))
			return;

        _tabData     = models[0] as ProtoEventV2GemTab;
	}
	
	public string tabImage
	{
		get { return _tabData != null ? _tabData.icon : string.Empty; }
	}

	public string tabName
	{
		get { return _tabData != null ? _tabData.name : string.Empty; }
	}
	
	public GameObject tabPanelRuntimeGameObject
	{
		get { return _tabData != null ? _tabData.RuntimePrefab : null; }
	}
	
	/// <summary>
	/// Polled every frame, since selection is read from the tab data and no change event is raised.
	/// </summary>
	[Observe(ObserveFrequency.Frame)]
	public bool tabStatus
	{
		get { return _tabData != null ? _tabData.tabSelected : false; }
	}
	
	//the model controller on the game object will respond to a click from the parent dialog
	private void OnClick()
	{
		//pass the click to the tab holder
		if (_parent is ITabController)
			((_parent as ITabController)).OnTabSelected(_tabData);
	}
}
