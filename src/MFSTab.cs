/*
 * Tab that activates on click only when inactive, then reports itself through OnActive.
 */
using System;

[UnityEngine.RequireComponent(typeof(UIButton))]
public class MFSTab : SVTab
{
  public Action<MFSTab> OnActive = null; 

  private void OnClick()
  {
    if (IsActive == false)
    {
      IsActive = true;

      if (OnActive != null)
      {
        OnActive(this);
      }
    }
  }
}
