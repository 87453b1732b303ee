/*
 * Links a button to a panel of the enclosing AllianceV2ManagerDialog: Awake walks up the hierarchy
 * to find the manager, and each click asks it to show TargetPanel.
 */
using UnityEngine;

public class AllianceV2ManagerDialogNavButton : MonoBehaviour
{
	public SVButtonCallDelegate Button;
	public AllianceV2BasePanel TargetPanel;

	private AllianceV2ManagerDialog Manager;

	private void Awake()
	{
		// Starts with this object, so a manager on the same object is found.
		for (GameObject gameObject = base.gameObject; gameObject != null; gameObject = gameObject.transform.parent.gameObject)
		{

			if (null != (Manager = gameObject.GetComponent<AllianceV2ManagerDialog>()))
			{
				break;
			}
		}
		
		Button.Clicked += Button_Clicked;
	}

	private void Button_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (Manager != null)
		{
			Manager.OnNavButtonClicked(this, TargetPanel);
		}
	}
}
