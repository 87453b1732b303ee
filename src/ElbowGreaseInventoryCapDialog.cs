/*
 * Shows the player's elbow grease count against its cap when the dialog starts and logs a view
 * stat. The OK and close buttons each log their own stat, then close this dialog and, if one is
 * open, the community dialog through its static Instance.
 */
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// Simple dialog to show to a player if they try to gain more elbow grease than they can carry
/// </summary>
public class ElbowGreaseInventoryCapDialog : MonoBehaviour
{
    /// <summary>
    /// Inspector assigned count label
    /// </summary>
    public UILabel CountLabel;

	void Start ()
    {
        // default count text
        if (CountLabel != null)
        {
            SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
            // The count is used as its own minimum, so the clamp only caps it: a count of 120 with
            // a max of 100 is shown as 100, and 80 stays 80.
            string current = LocaleFormatter.formatNumber(Mathf.Clamp(inventory.GetCount("elbowgrease"), inventory.GetCount("elbowgrease"), inventory.GetMaxValue("elbowgrease")), "number");
            CountLabel.text = ZLoc.T2("Dialogs", "ElbowGreaseInventoryMax_count", new object[] {"current", current, "max", inventory.GetMaxValue("elbowgrease")});
        }

        StatManager.Instance.TrackCount("hud_clicks", "golden_glove", "golden_glove_limit_reached", "view");
    }

    void OnOkClicked(GameObject target)
    {
        StatManager.Instance.TrackCount("hud_clicks", "golden_glove", "golden_glove_limit_reached", "okay");
        Close();
    }

    private void Close()
    {
        SVUIManager.Instance.CloseDialog(gameObject);
        // Closes the community dialog too, so the player doesn't return to it after hitting the
        // cap.
        if (CommunityDialog.Instance != null && CommunityDialog.Instance.gameObject != null)
        {
            SVUIManager.Instance.CloseDialog(CommunityDialog.Instance.gameObject);
        }
    }


    void OnCloseClicked(GameObject target)
    {
        StatManager.Instance.TrackCount("hud_clicks", "golden_glove", "golden_glove_limit_reached", "close");
        Close();
    }
}
