/*
 * Card that shows the crown reward for connecting a social account, and shows the incentive label
 * only when the player is eligible for it. Pressing the connect button here just closes the main
 * card dialog.
 */
using Wellezo.Core.Util;
using UnityEngine;

public class FBConnectMOTD : MonoBehaviour, IMotdData
{
    public SVButtonCallDelegate ConnectButton;
    public UILabel CrownAmount;
    public GameObject WebConnectIncentive;

    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    private void Start()
    {
        ConnectButton.Clicked += this.OnConnectButtonClicked;
        // Invariant formatting keeps the crown amount free of locale-specific digit grouping.
        CrownAmount.text = WellezoConvert.ToStringInvariant(SocialManager.GetFBIncentiveCrownAmount());

        if (WebConnectIncentive != null)
        {
            // Disable incentive label if we are not eligible for incentive
            WebConnectIncentive.SetActive(SocialManager.IsEligibleForFBIncentive());
        }
    }

    private void OnConnectButtonClicked(SVButtonCallDelegate dispatchingComponent)
    {
        OnCloseClick();
    }

    private void OnCloseClick()
    {
        if (MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
        }
    }
}
