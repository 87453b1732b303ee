using System;

/// <summary>
/// View model of a workshop's crafting dialog. It is opened for a workshop (Initialize with the
/// workshop as parent, or Setup with it) and raises CraftingViewDialog when it shows one;
/// GotoItem picks the recipe it shows.
/// </summary>
public class CraftingDialog : ViewModelBase
{
	public static event Action<string> CraftingViewDialog;

	private string _workshopId;
	private string _selectedItemId;

	public string SelectedItemId
	{
		get { return _selectedItemId; }
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		WorkshopCollect workshop = parent as WorkshopCollect;
		if (workshop != null && workshop.ProtoData != null)
		{
			ShowWorkshop(workshop.ProtoData.id);
		}
	}

	public void Setup(WorkshopCollect workshop)
	{
		Initialize(workshop);
	}

	public void GotoItem(string itemId)
	{
		_selectedItemId = itemId;
		NotifyPropertyChanged("SelectedItemId");
	}

	private void ShowWorkshop(string workshopId)
	{
		_workshopId = workshopId;
		if (CraftingViewDialog != null)
		{
			CraftingViewDialog(_workshopId);
		}
	}
}
