/*
 * MOTD card whose action closes the panel, sets the Bono_On_Board flag to 1 and asks the main
 * dialog to open the Bono collection card.
 */
using UnityEngine;

public class BonoOnBoardMOTD : MonoBehaviour, IMotdData
{
    public UILabel UnlockLabel;

    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    void OnActionClick()
    {
		ClosePanel();
		InventoryHelper.SetFlag("Bono_On_Board", 1);
		MotdMainDialog.OpenCustomMotd(MotdCardType.BonoCollection, false, false, false, null);
    }

    void OnCloseClick()
    {
        ClosePanel();
    }

    public void ClosePanel()
    {
		
        // Does nothing when the card has no main dialog reference.
        if (this.MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject, false);
        }
    }
}
