using UnityEngine;

/// <summary>
/// Variant of UIButtonMessage that requires 2 press before performing the action.
/// </summary>
public class GemSpendButtonMessage : UIButtonMessage
{
  [SerializeField]
  protected GemSpendAnimationHelper animObject;

  [SerializeField]
  protected bool resetAfterSend; // if true, call reset after performing action which can be useful if you want to force the next button tap to trigger animation.

  private bool _hasConfirmed;

  /// <summary>
  /// Same two-tap rule as the delegate variant. The first send only confirms and animates.
  /// </summary>
  protected override void Send()
  {
    if (!InventoryHelper.GemSpend_ShouldUseConfirmation ||
        _hasConfirmed) // no confirmation needed or already confirmed
    {
      // The confirmed-flow flag wraps the base send only and is cleared right after it.
      InventoryHelper.GemSpend_ConfirmedFlow = true;
      base.Send();
      InventoryHelper.GemSpend_ConfirmedFlow = false;

      if (resetAfterSend)
      {
        this.Reset();
      }
    }
    else // didn't confirm it yet, show the animation/toast
    {
      _hasConfirmed = true;
      animObject.SpawnFlyOffText(this.transform.position);
      animObject.AnimateTarget();
    }
  }

  public void Reset()
  {
    _hasConfirmed = false;
    animObject.ResetAnim();
  }
}
