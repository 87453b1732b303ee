/*
 * Shows an intro for a hero house, with its icon, name and description, then pans the main camera
 * to the house. Setup stores the prototype id, which FocusCamera and OnTapButton read later. If no
 * ProtoHeroHouse has that id, Setup returns early, leaving the labels as they were and the camera
 * unmoved. The HUD disperse tween starts in Start and is reset in OnDestroy. Tapping the button
 * closes this dialog and opens the market for the same id.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

[RequireComponent(typeof(SVDialog))]
public class HeroHouseIntroDialog : MonoBehaviour
{
    public UISprite Icon;
    public UILabel NameLabel;
    public UILabel DescriptionLabel;

    private string _protoId;

    void Start()
    {
        HUDTween.RaiseTween(HUDTweenType.disperse);
    }

    void OnDestroy()
    {
        HUDTween.RaiseReset(HUDTweenType.disperse);
    }

    public void Setup(string protoId)
    {
        _protoId = protoId;

        ProtoHeroHouse protoHouse = SVProtoDatabase.GetDataByTypeAndId<ProtoHeroHouse>(protoId);
        if (protoHouse == null)
        {
            return;
        }

        UIHelper.SetIcon(protoHouse.icon, Icon);

        // Some heroes with the same proto get confused about which proto hero they really are in order to get the correct 
        // localized strings, so here we're offering the option to give them unique localized strings based on proto hero id.
        if (ZLoc.Exists("Dialogs", "HeroHouseIntro_Title_" + protoId))
        {
            // ZLoc.T2 is called with an empty argument array because these keys take no format
            // arguments.
            NameLabel.text = ZLoc.T2("Dialogs", "HeroHouseIntro_Title_" + protoId, new object[0]);
        }
        else
        {
            NameLabel.text = protoHouse.GetItemName();
        }

        // Title and description are checked separately, so an id can override one and fall back to
        // the proto for the other.
        if (ZLoc.Exists("Dialogs", "HeroHouseIntro_Description_" + protoId))
        {
            DescriptionLabel.text = ZLoc.T2("Dialogs", "HeroHouseIntro_Description_" + protoId, new object[0]);
        }
        else
        {
            DescriptionLabel.text = protoHouse.GetItemDescription();
        }

        FocusCamera();
    }

    private void FocusCamera()
    {
        SVRtsCameraController cameraController = Camera.main.GetComponent<SVRtsCameraController>();
        if (cameraController != null)
        {
            // The house is looked up by the same id Setup stored. If no house exists in the scene
            // the camera stays put.
            HeroHouse heroHouse = HeroManager.Instance.GetHouse(_protoId);
            if (heroHouse != null)
            {
                // The target is the house position shifted by the x and y of its CameraOffset,
                // with z left as it is.
                Vector3 location = heroHouse.transform.position + new Vector3(heroHouse.CameraOffset.x, heroHouse.CameraOffset.y, 0f);
                cameraController.FocusAtLocation(location, heroHouse.CameraDistance, 1f, true, null, false, false);
            }
        }
    }

    void OnTapButton()
    {
        // The dialog closes first, then the market opens with the stored id.
        SVUIManager.Instance.CloseDialog(gameObject);
        Market.OpenDialog(_protoId);
    }
}
