/*
 * Configures the Back Forty locked panel once, in Start, from two checks. If either social account
 * is authenticated, the connect buttons and both connect labels are hidden; otherwise the connect
 * label shows the web farm name. The level label hides once the player's level reaches the
 * BackFortyLevelLock setting; otherwise it shows the required level.
 */
using UnityEngine;

public class BackFortyLockedPanel : MonoBehaviour
{
    public UIButton WFNButton;
    public UIButton FBButton;
    public UILabel LevelLockedLabel;
    public UILabel ConnectToFacebookLabel;
    public UILabel PostPermissionsFacebookLabel;

    void Start()
    {

        if (SocialManager.IsFacebookAuthenticated || SocialManager.IsWFNAuthenticated)
        {
            WFNButton.gameObject.SetActive(false);
            FBButton.gameObject.SetActive(false);
            ConnectToFacebookLabel.gameObject.SetActive(false);
            PostPermissionsFacebookLabel.gameObject.SetActive(false);
        }
        else
        {
            ConnectToFacebookLabel.text = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "backforty_locked_msg1", "playerName", BackFortyManager.Instance.webFarmName);
        }

        var levelMgr = SVLevelManager.Instance;
        int levelLock = (int)SVProtoDatabase.GetSetting("BackFortyLevelLock");

        // A missing level manager is treated as still locked.
        if (levelMgr != null && levelMgr.Level >= levelLock)
        {
            LevelLockedLabel.gameObject.SetActive(false);
        }
        else
        {
            LevelLockedLabel.text = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "backforty_locked_unlockLevel", "level", levelLock, "playerName", BackFortyManager.Instance.webFarmName);
        }
    }
}
