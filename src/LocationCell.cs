/*
 * Shows a workshop's name and icon with a button. Tapping the button closes the location dialog
 * and opens the crafting dialog at this cell's item. Setup must run first; it hides the button
 * when the player's "items" inventory holds fewer than one of the workshop id.
 */
using UnityEngine;

public class LocationCell : MonoBehaviour
{
	public UISprite Icon;
	public UILabel LocationLabel;
	public SVButtonCallDelegate Button;

	public GameObject LocationDialog;

	private string _locationId;
	private string _itemId;
	private string _location;

	private string Location
	{
		get { return _location;}
		set 
		{
			_location = value;
			if (LocationLabel != null) 
			{
				LocationLabel.text = _location;
			}
		}
	}

	private void OnAction(SVButtonCallDelegate dispatchingComponent)
	{
		var workshop = WorkshopCollect.GetInstanceById(_locationId);
		// If no workshop instance has this id, the method returns before closing anything, so the
		// location dialog stays open.
		if (workshop == null) {
			return;
		}

		// Close location dialog
		SVUIManager.Instance.CloseDialog(LocationDialog, false);

		var dialog = SVUIManager.Instance.OpenCustomDialog<CraftingDialog>();
		dialog.Setup(workshop);
		dialog.GotoItem(_itemId);
	}

	public void Setup(ProtoWorkshop workshop, string item)
	{
		_locationId = workshop.id;
		_itemId = item;

		Location = workshop.name;
		UIHelper.SetIcon(workshop.icon, Icon);
		if (Button != null)
		{
			Button.OnActivateMethod = OnAction;
			var player = SVPlayer.Instance;
			var inventory = player == null ? null : player.GetInventory("items");
			var count = inventory == null ? 0 : inventory.GetCount(workshop.id);

			if( count < 1)
			{
				Button.gameObject.SetActive(false);
			}
		}
	}
}
