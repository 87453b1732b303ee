/*
 * Opens the alliance dialog when this object is tapped, and offers static open and close events
 * for other code. Taps are swallowed while the feature is hidden, and are reported unhandled on a
 * construction stage once alliances are unlocked. Start removes the construction components unless
 * the feature is complete.
 */
using System.Linq;
using Wellezo.Zdk;


public class OpenAllianceDialogOnTap : SVTouchBehavior
{
    public string onTapSoundId;

    public delegate void OpenAllianceDialogHandler(OpenAllianceDialogOnTap openAllianceDialogOnTapComponent);
    public static event OpenAllianceDialogHandler OpenAllianceDialog;
    public static void RaiseOpenAllianceDialog(OpenAllianceDialogOnTap openAllianceDialogOnTapComponent)
    {
        if (OpenAllianceDialog != null)
            OpenAllianceDialog(openAllianceDialogOnTapComponent);
    }

    public delegate void CloseAllianceDialogHandler();
    public static event CloseAllianceDialogHandler CloseAllianceDialog;
    public static void RaiseCloseAllianceDialog()
    {
        if (CloseAllianceDialog != null)
            CloseAllianceDialog();
    }

    public override bool OnTouch(SVGestureEvent gesture)
    {
        if (gesture is SVTapEvent)
        {
            // Returning true reports the tap as handled without opening anything.
            if (AllianceManager.LaunchStatus == AllianceLaunchStatus.Hidden)
            {          
                return true;
            }

            TapConstructionStage tapCon = GetComponent<TapConstructionStage>();
            if (tapCon != null)
            {
                // Once alliances are unlocked, a tap on a construction stage is reported as not
                // handled here.
                if (AllianceManager.IsUnlocked)
                {
                    return false;
                }
            }

            RaiseOpenAllianceDialog(this);
            // The dialog opens on the Join view.
            AllianceManager.OpenManagerOrLockedDialog(true, null, BeachClubDialog.ViewState.Join);
            return true;
        }

        return false;
    }

    void Start()
    {
        if (AllianceManager.LaunchStatus != AllianceLaunchStatus.FeatureComplete)
        {
            //Dont show construction.
            MultiStageConstructionSite multiStage = GetComponent<MultiStageConstructionSite>();
            if (multiStage != null)
            {
                Destroy(multiStage);
            }

            SwipeConstructionStage swipeStage = GetComponent<SwipeConstructionStage>();
            if (swipeStage != null)
            {
                Destroy(swipeStage);
            }
        }
    }
}
