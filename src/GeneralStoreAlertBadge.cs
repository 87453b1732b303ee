using System;
using UnityEngine;
using Wellezo.Core.Util;

// The GeneralStoreAlertBadge class updates the alert badge for the root menu using information
// from SVAlertManager.  It uses the SVAlertBadge class to actually draw the alert badge.

[RequireComponent(typeof(SVAlertBadge))]
public class GeneralStoreAlertBadge : MonoBehaviour
{
  #region Private Members
  private SVAlertBadge _alertBadge;
  #endregion

  #region MonoBehaviour Methods
  void Start()
  {
    // If the component is missing, the badge is simply never updated.
    _alertBadge = (SVAlertBadge)GetComponent("SVAlertBadge");
    SVEngineNotifications.AlertManagerUpdate += OnAlertManagerUpdate;
    // Refreshes once at start, because alert updates raised before this subscription were missed.
    AutoUpdate();
  }

  void OnDestroy()
  {
    SVEngineNotifications.AlertManagerUpdate -= OnAlertManagerUpdate;
  }
  #endregion

  #region Event Handlers
  private void OnAlertManagerUpdate()
  {
    AutoUpdate();
  }
  #endregion

  #region Public Methods
  /// <summary>
  /// Sums alert counts across every MarketCategory value, using each enum name in its invariant
  /// string form as the category key.
  /// </summary>
  public static int TotalNewItemAlerts()
  {
    int total = 0;
    
    MarketCategory[] allCategories = (MarketCategory[])Enum.GetValues(typeof(MarketCategory));
    foreach(MarketCategory category in allCategories)
    {
      total += SVAlertManager.NumAlertsForCategory(WellezoConvert.ToStringInvariant(category));
    }

    return total;
  }
  #endregion

  #region Private Methods
  private void AutoUpdate()
  {
    if (_alertBadge != null)
    {
      _alertBadge.UpdateNumAlerts(TotalNewItemAlerts());
    }
  }
  #endregion
}
