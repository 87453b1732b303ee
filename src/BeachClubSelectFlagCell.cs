/// <summary>
/// Backs one icon in the flag picker: a click stores this cell's index as the dialog's selection
/// and asks the dialog to refresh its cells.
/// </summary>
public class BeachClubSelectFlagCell : ViewModelBase 
{
	private BeachClubSelectFlagDialog _parentViewModel;
	private int _index = -1; 
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		if (models != null && models.Length > 0 && models[0] is int)
		{
			_index = (int)models[0];										
		}
		
		_parentViewModel = parent as BeachClubSelectFlagDialog; 
	}
	
	public void OnIconClicked()
	{
		if (_parentViewModel != null)
		{
			_parentViewModel.SelectedIndex = _index;
			_parentViewModel.NotifyChildrenSelectedFlagChanged();			
		}
	}
	
	public string GetFlagIcon
	{
		// Zero-pads the index, so index 7 gives "alliancesFlag_07_maxi".
		get { return string.Format("alliancesFlag_{0:00}_maxi", _index); }	
	}
	
	public bool IsSelected
	{
		get { return _parentViewModel != null && _parentViewModel.SelectedIndex == _index; }
	}

}
