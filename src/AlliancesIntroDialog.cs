using UnityEngine;

public class AlliancesIntroDialog : MonoBehaviour
{
    void Awake()
    {
        // Moves the HUD out of the way over half a second while the intro is shown.
        HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);
    }

    void OnDestroy()
    {
        // super annoying that we need this component just to popup a dialog but we don't have a choice.
        BeachClubDialog dialog = SVUIManager.Instance.OpenCustomDialog<BeachClubDialog>();
        if (dialog != null)
        {
            // Opens with no alliance and no extra model.
            dialog.Initialize(null, null);
        }
    }
}
