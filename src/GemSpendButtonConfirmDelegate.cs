using UnityEngine;

/// <summary>
/// Variant of SVButtonCallDelegate that requires 2 button presses before performing the action.
/// </summary>
public class GemSpendButtonConfirmDelegate : SVButtonCallDelegate
{
  [SerializeField]
  protected GemSpendAnimationHelper animObject;

  [SerializeField]
  protected bool resetAfterAction; // if true, call reset after performing action which can be useful if you want to force the next button tap to trigger animation.

  private bool _hasConfirmed;

  /// <summary>
  /// The first tap only marks the button as confirmed and plays the feedback. The next tap performs
  /// the action, unless confirmation is turned off globally.
  /// </summary>
  protected override void PerformAction()
  {
    if (!InventoryHelper.GemSpend_ShouldUseConfirmation ||
        _hasConfirmed) // no confirmation needed or already confirmed
    {
      // The flag is set only for the duration of the base action, so code it triggers can tell a
      // confirmed spend apart. It is not restored if the base action throws.
      InventoryHelper.GemSpend_ConfirmedFlow = true;
      base.PerformAction();
      InventoryHelper.GemSpend_ConfirmedFlow = false;

      if (resetAfterAction)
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

  /// <summary>
  /// Clears the confirmed state, so the next tap shows the feedback again instead of acting.
  /// </summary>
  public void Reset()
  {
    _hasConfirmed = false;
    animObject.ResetAnim();
  }

  /// <summary>
  /// Runs PerformAction from outside a button press.
  /// </summary>
  public void ForcePerformAction()
  {
    this.PerformAction();
  }
}
