/*----------------------------------------------------------------
* FileName: JoinCoopMOTD.cs
* Description: Controller class for JoinCoopMotd asset
*-------------------------------------------------------------*/

using UnityEngine;

/// <summary>
/// Card controller for joining a co-op; each call-to-action starts its flow and then closes the
/// card.
/// </summary>
public class JoinCoopMOTD : MonoBehaviour, IMotdData
{
    // === Accessors ===
    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    // === Functions ===
    private void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }
    }

    public void OnCallToActionClick()
    {
        // Opens the alliance manager, or its locked dialog, in the Join view.
        AllianceManager.OpenManagerOrLockedDialog(false, null, BeachClubDialog.ViewState.Join);

        Close();
    }

    public void OnEventCallToActionClick()
    {
        AllianceManager.JoinCoopForEventFlow();
        Close();
    }
    
    public void OnCloseClick()
    {
        Close();
    }

    public void Close()
    {
        SVDialog dialog = GetComponent<SVDialog>();
        // With no SVDialog on this object, the card is hosted inside MotdMainDialog, so the host
        // is closed. Otherwise the card is its own dialog and closes itself.
        if (dialog == null)
        {
            if (MotdMainDialog != null)
            {
                SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
            }
        }
        else
        {
            SVUIManager.Instance.CloseDialog(gameObject);
        }
    }       
}
