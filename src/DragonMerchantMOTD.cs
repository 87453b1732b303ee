/*
 * MOTD card whose unlock button, wired in Start, closes the main dialog and opens the market
 * dialog for HouseDragon_01. Start also sets the crown label text.
 */
using UnityEngine;

public class DragonMerchantMOTD : MonoBehaviour, IMotdData
{
    public SVButtonCallDelegate UnlockButton;
    public UILabel CrownAmount;

    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    void Start()
    {
        UnlockButton.Clicked += OnUnlockButtonClicked;
        CrownAmount.text = "999";
    }

    /// <summary>
    /// Closing is skipped without a main dialog, but the market still opens.
    /// </summary>
    private void OnUnlockButtonClicked(SVButtonCallDelegate dispatchingComponent)
    {
        if (this.MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject, false);
        }

        Market.OpenDialog("HouseDragon_01");
    }

    void OnCloseClick()
    {
        if (this.MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject, false);
        }
    }
}
