using UnityEngine;
using System;

/// <summary>
/// Variant of UIFunctionBinder that requires 2 press before performing the action.
/// </summary>
public class GemSpendFunctionBinder : UIFunctionBinder
{
  [SerializeField]
  protected GemSpendAnimationHelper animObject;

  [SerializeField]
  protected bool resetAfterBind; // if true, call reset after performing action which can be useful if you want to force the next button tap to trigger animation.

  [SerializeField]
  protected bool resetAfterEnable; // if true, reset when the component gets enabled (for reuse).

  [BindableProperty(BindableProperty.PropertyType.Property)]
  public string confirmBindProperty;  // property that decides whether to use the pre-confirmation flow; when empty, confirmation is used
  public int bindIndex;

  private bool _hasConfirmed;

  protected override void OnBind()
  {
    // Confirmation defaults to on. A bound property can turn it off for each bound item, using
    // bindIndex.
    bool shouldConfirm = true;
    if (!String.IsNullOrEmpty(confirmBindProperty))
    {
      shouldConfirm = this.GetPropertyValue<bool>(confirmBindProperty, bindIndex);
    }

    if (!shouldConfirm ||
        !InventoryHelper.GemSpend_ShouldUseConfirmation ||
        _hasConfirmed) // no confirmation needed or already confirmed
    {
      // The confirmed-flow flag is scoped to the base bind call only.
      InventoryHelper.GemSpend_ConfirmedFlow = true;
      base.OnBind();
      InventoryHelper.GemSpend_ConfirmedFlow = false;

      if (resetAfterBind)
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

  /// <summary>
  /// This override does not call the base OnEnable, so any enable logic in the base class is
  /// skipped.
  /// </summary>
  protected override void OnEnable()
  {
    if (resetAfterEnable)
    {
      this.Reset();
    }
  }
}
