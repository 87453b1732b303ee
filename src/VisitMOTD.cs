/*
 * Card whose button closes the host dialog and simulates a click on the neighbor bar button;
 * ClosePanel closes MotdMainDialog when set, and otherwise this GameObject's dialog.
 */
using UnityEngine;

public class VisitMOTD : MonoBehaviour, IMotdData
{
	public ProtoMotd MotdData { get; set; }
	public MotdMainDialog MotdMainDialog { get; set; }
	
	private void OnButtonClick()
	{
		CloseAndOpenNeighborBar();
	}

	private void OnCloseClick()
	{
		ClosePanel();
	}

	private void CloseAndOpenNeighborBar()
	{
		ClosePanel();
		// Open the neighbor bar.
		ButtonOpenNeighborBar neighborBarButton = ButtonOpenNeighborBar.Instance;
		if (neighborBarButton != null)
		{
			neighborBarButton.SimulateClick();
		}
	}

	public void ClosePanel()
	{
		if (MotdMainDialog != null)
		{
			SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
		} else
		{
			SVUIManager.Instance.CloseDialog(this.gameObject);
		}
	}
}
