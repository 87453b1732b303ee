/*
 * Fills a cleanup dialog whose title and description keys are built from the art schedule id. It
 * picks coin or no-coin wording, and shows the coin group only when the cash-out value is
 * positive.
 */
using UnityEngine;

public class ArtScheduleCleanupDialog : SVDialog
{
    public UILabel TitleLabel;
    public UILabel DescriptionLabel;

    public UILabel AmountLabel;
    public GameObject CoinGroup;

    public void Setup(string artScheduleId, int itemCount, int cashOutValue)
    {
        bool showCoins = cashOutValue > 0;
        // For example, an id of "X" with a value of 50 gives the title key
        // "X_Cleanup_With_Coins_Title".
        string suffix = showCoins ? "_Cleanup_With_Coins_" : "_Cleanup_No_Coins_";
        SetLocLabel(TitleLabel, artScheduleId + suffix + "Title");
        SetLocLabel(DescriptionLabel, artScheduleId + suffix + "Description");

        if(CoinGroup != null)
        {
            CoinGroup.SetActive(showCoins);
        }
        if(AmountLabel != null)
        {
            // This is set even when the value is zero, for example "+0"; hiding it is left to
            // CoinGroup.
            AmountLabel.text = "+" + cashOutValue;
        }
    }

    private void SetLocLabel(UILabel label, string locKey)
    {
        if(label != null)
        {
            label.text = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", locKey);
        }
    }
}
