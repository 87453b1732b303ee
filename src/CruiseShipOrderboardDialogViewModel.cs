/*
 * Backs the order board dialog: it exposes the orders as a sorted list for binding, keeps track of
 * which order row is selected, and closes itself when an order is claimed or the excursion ends.
 * Initialize caches the CruiseShipManager singleton and subscribes to static manager and
 * active-state events. OnDestroy must remove those same handlers, because static events would
 * otherwise keep calling into a destroyed dialog. New and skipped order events record state and
 * then raise a change on GetOrders. Its getter re-sorts the orders and publishes the selected one
 * through CruiseShipOrderModel.RaiseSelected, using the static
 * CruiseShipOrderCellViewModel.SelectedIndex that the cell view models share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;

public class CruiseShipOrderboardDialogViewModel : ViewModelBase
{
    /// <summary>
    /// Set in Initialize. While it is null, the getters below return false, null or an empty
    /// string.
    /// </summary>
    private CruiseShipManager _mgr;
    /// <summary>
    /// Id from the latest NewOrder event. GetOrders looks it up only when _shouldSelectNewOrder is
    /// set.
    /// </summary>
    private string _lastNewOrder;
    /// <summary>
    /// Set by a skipped order and cleared by a new order. When it is true, GetOrders moves the
    /// shared selection to the row whose id equals _lastNewOrder.
    /// </summary>
    private bool _shouldSelectNewOrder;
    
    public CruiseShipOrderboardDialogViewModel() : base()
    {
    }
    
    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        _mgr = CruiseShipManager.Instance;
        // During the tutorial the excursion start is marked as viewed at once, so IsNewExcursion
        // stays false after the tutorial ends as well.
        if (FTUEManager.IsFTUEActive())
        {
            MarkNewExcursionSeen();
        }

        // Both claim events use CloseDialog, which ignores its string argument.
        CruiseShipManager.ClaimedOrder += CloseDialog;
        CruiseShipManager.FtueClaimedOrder += CloseDialog;
        CruiseShipManager.NewOrder += CruiseShipManager_NewOrder;
        CruiseShipManager.SkippedOrder += CruiseShipManager_SkippedOrder;
        CruiseShipActiveState.ExcursionEnded += CruiseShipActiveState_ExcursionEnded;
        CruiseShipActiveState.ActiveSubStateTransition += CruiseShipActiveState_ActiveSubStateTransition;
        
    }
    
    /// <summary>
    /// Removes every handler that Initialize added. These are static events, so any handler left
    /// attached keeps this instance reachable.
    /// </summary>
    protected override void OnDestroy()
    {
        CruiseShipManager.ClaimedOrder -= CloseDialog;
        CruiseShipManager.FtueClaimedOrder -= CloseDialog;
        CruiseShipManager.SkippedOrder -= CruiseShipManager_SkippedOrder;
        CruiseShipManager.NewOrder -= CruiseShipManager_NewOrder;
        CruiseShipActiveState.ExcursionEnded -= CruiseShipActiveState_ExcursionEnded;
        CruiseShipActiveState.ActiveSubStateTransition -= CruiseShipActiveState_ActiveSubStateTransition;
    }

    /// <summary>
    /// Records the id, turns off reselection, and makes bindings re-read GetOrders.
    /// </summary>
    private void CruiseShipManager_NewOrder(string orderId)
    {
        _lastNewOrder = orderId;
        _shouldSelectNewOrder = false;
        NotifyPropertyChanged("GetOrders");
    }

    /// <summary>
    /// Turns on reselection so the next read of GetOrders moves the selection to the row of the
    /// last new order.
    /// </summary>
    private void CruiseShipManager_SkippedOrder(string orderId)
    {
        _shouldSelectNewOrder = true;
        NotifyPropertyChanged("GetOrders");
    }

    private void CruiseShipActiveState_ExcursionEnded()
    {
        CloseDialog(null);
    }

    /// <summary>
    /// Any change of sub-state can flip IsInActivePlayState, so bindings re-read it.
    /// </summary>
    private void CruiseShipActiveState_ActiveSubStateTransition(Solid.State.ISolidState newState)
    {
        NotifyPropertyChanged("IsInActivePlayState");
    }
    
    private void CloseDialog(string obj)
    {
        SVUIManager.Instance.CloseDialog(gameObject, false);
    }

    #region Properties

    /// <summary>
    /// True only when a manager and a context exist, the excursion start has not been viewed, and
    /// no tutorial is running.
    /// </summary>
    public bool IsNewExcursion
    {
        get
        {
            if (_mgr == null || _mgr.MyContext == null)
            {
                return false;
            }

            return !_mgr.MyContext.ExcursionStartViewed && !FTUEManager.IsFTUEActive();
        }
    }

    public bool Hide
    {
        get { return true; }
    }

    /// <summary>
    /// Builds a fresh list on every read. In the intro tutorial it returns the manager's tutorial
    /// orders as they are. It returns null when there is no manager or the order dictionary is null
    /// or empty, and in those cases the selection is left alone.
    /// </summary>
    public List<CruiseShipOrderModel> GetOrders
    {
        get
        {
            if (_mgr == null)
            {
                return null;
            }
        
            if (_mgr.IsIntroFtueState())
            {
                return _mgr.FtueOrders;
            }

            Dictionary<string, CruiseShipOrderModel> ordersDict = _mgr.CruiseShipOrders;
            if (ordersDict != null && ordersDict.Count > 0)
            {
                var ordersList = new List<CruiseShipOrderModel>(ordersDict.Count);
                ordersList.AddRange(ordersDict.Values);
                
                // Sorts by State ascending. Cooldown orders are then ordered by remaining
                // cooldown, smallest first. Orders in other states are ordered by unlock level,
                // highest first, then by happiness, highest first. Example: for two orders in the
                // same non-cooldown state, a at level 5 and b at level 3, the comparison is 3 - 5
                // = -2, so the level 5 order comes first. A null entry compares as equal.
                ordersList.Sort((a, b) =>
                {
                    if (a == null || b == null)
                    {
                        return 0;
                    }
                    
                    int stateComparison = a.State - b.State;
                    if (stateComparison == 0)
                    {
                        if (a.State == CruiseShipOrderModel.CruiseShipOrderModelState.COOLDOWN) return (int)(a.TimeRemainingInCooldown - b.TimeRemainingInCooldown);
                        
                        int unlockComparison = b.OrderUnlockLevel - a.OrderUnlockLevel;
                        if (unlockComparison == 0) return b.HappinessAmount - a.HappinessAmount;
                        
                        return unlockComparison;
                    }

                    return stateComparison;
                });

                // Scans the whole list. If no row matches _lastNewOrder, the current index is
                // kept.
                if (_shouldSelectNewOrder)
                {
                    for (int i = 0; i < ordersList.Count; ++i)
                    {
                        if (ordersList[i].OrderId == _lastNewOrder)
                        {
                            CruiseShipOrderCellViewModel.SelectedIndex = i;
                        }
                    }
                }
                
                // Resets a stale index to the first row. Example: the list shrinks to 3 orders
                // while the index is 4, so the index becomes 0. The list is non-empty here, so
                // index 0 is valid.
                if (CruiseShipOrderCellViewModel.SelectedIndex >= ordersList.Count)
                {
                    CruiseShipOrderCellViewModel.SelectedIndex = 0;
                }
                
                // As a side effect, every read of GetOrders raises the selection event for the
                // selected row.
                CruiseShipOrderModel.RaiseSelected(ordersList[CruiseShipOrderCellViewModel.SelectedIndex]);

                return ordersList;
            }

            return null;
        }
    }

    /// <summary>
    /// Reads the shared static index, which GetOrders may have just changed.
    /// </summary>
    public int NewOrderIndex
    {
        get { return CruiseShipOrderCellViewModel.SelectedIndex; }
    }

    public bool IsFtueState
    {
        get { return CruiseShipManager.Instance.IsIntroFtueState(); }
    }
    
    /// <summary>
    /// Empty until there is a current cruise; after that it returns the item name of the cruise's
    /// theme.
    /// </summary>
    public string Title
    {
        get
        {
            if (_mgr == null || _mgr.MyContext == null || _mgr.MyContext.CurrentCruise == null)
            {
                return string.Empty;
            }

            ProtoCruiseShipTheme themeData = _mgr.MyContext.CurrentCruise.ThemeData;
            return themeData.GetItemName();
        }
    }

    public string GetActiveSubStateName
    {
        get
        {
            return CruiseShipManager.Instance.GetActiveSubStateName();
        }
    }

    /// <summary>
    /// True when the active sub-state is named PlayState, or whenever the manager's top state is
    /// named anything other than CruiseShipActiveState. Both checks compare state names as strings.
    /// </summary>
    public bool IsInActivePlayState
    {
        get
        {
            return GetActiveSubStateName == "PlayState" || CruiseShipManager.Instance.GetStateName() != "CruiseShipActiveState" ;
        }
    }

    #endregion

    /// <summary>
    /// Needs Initialize to have set _mgr and a context to exist.
    /// </summary>
    public void MarkNewExcursionSeen()
    {
        _mgr.MyContext.SetExcursionStartViewedFlag();
    }
}
