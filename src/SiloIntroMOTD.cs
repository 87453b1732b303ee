/*
 * Silo intro card whose close button closes the card. Its purchase button closes the card and then
 * opens the market on a fixed silo item id. Closing prefers the owning main dialog and falls back
 * to this object.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

public class SiloIntroMOTD : MonoBehaviour, IMotdData
{
	#region IMotdData implementation

	public ProtoMotd MotdData
	{
		get;
		set;
	}

	public MotdMainDialog MotdMainDialog { get; set; }

	#endregion

	#region UI Events
	
	private void OnPurchaseClick()
	{
		CloseAndOpenMarket();
	}

	private void OnCloseClick()
	{
		ClosePanel();
	}
	
	private void CloseAndOpenMarket()
	{
		ClosePanel();
		Market.OpenDialog("Silo_01");
	}
	
	public void ClosePanel()
	{
		if (this.MotdMainDialog != null)
		{
			SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
		}
		else
		{
			SVUIManager.Instance.CloseDialog(this.gameObject);
		}
	}
	
	#endregion
}
