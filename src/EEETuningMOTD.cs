/*
 * Card inside the main card dialog with action and close buttons. Both buttons close the dialog.
 * The action button also checks whether the dragon merchant is open, and if so it sends the player
 * to the merchant.
 */
using UnityEngine;
using Wellezo.Core.Util;
using Wellezo.Zdk;

public class EEETuningMOTD : MonoBehaviour, IMotdData
{
    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    private void OnActionClick()
    {
        ClosePanel();

        if (DragonMerchantBehavior.Instance != null && DragonMerchantBehavior.Instance.IsDragonMerchantOpen())
        {
            if (MotdData != null)
            {
                // Setting the viewed count to the maximum uses up the card's automatic showings.
                // The blob save persists that.
                MotdData.runtimeAutopopViewedCount = MotdData.autopopMaxViews;
                SVGameManager.RequestSaveUserBlob();
            }

            DragonMerchantBehavior.Instance.FocusCamera();
            DragonMerchantBehavior.Instance.OpenMerchantDialog();
        }
    }

    private void OnCloseClick()
    {
        ClosePanel();
    }

    public void ClosePanel()
    {
        if (MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
        }
    }
}
