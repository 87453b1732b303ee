/*
 * Call-to-action queues the game settings dialog, then closes the main card dialog.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;
using Wellezo.Zdk;

public class GemSpendConfirmMOTD : GenericMOTDViewModel
{
    public void OnCallToActionClick()
    {
        SVUIManager.Instance.QueueCustomDialog<GameSettingsDialog>((dialog, info) => { }, null);
        CloseMainDialog();
    }
}
