/*
 * Hides the HUD while its dialog is open by claiming the UI_HUD lock at the lowest possible
 * priority. The claim callback turns the HUD off, and the release callback turns it back on.
 */
using UnityEngine;

public class HideHud : MonoBehaviour
{
    private LockManager.PriorityLock _hudLock = null;

    void Start()
    {
        //close any toasts
        SVToaster.DismissAllToasters();

        // claim lock on the hud being enabled
        _hudLock = LockManager.Instance.Claim(
            "UI_HUD", int.MinValue, OnHudClaimed, OnHudReleased);
    }

    void OnDialogClosing()
    {
        // release hud lock
        LockManager.Instance.Release(_hudLock);
    }

    private void OnHudClaimed(LockManager.PriorityLock claimedLock)
    {
        GameProtoActions.ToggleHUD(false);
    }

    /// <summary>
    /// The HUD is re-enabled whatever lock takes over next; newClaimedLock is not checked.
    /// </summary>
    private void OnHudReleased(LockManager.PriorityLock releasedLock, LockManager.PriorityLock newClaimedLock)
    {
        GameProtoActions.ToggleHUD(true);
    }
}
