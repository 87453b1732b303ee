using System;
using System.Collections.Generic;

public class CruiseShipUpdateableOrderViewModel : ViewModelBase
{
    private CruiseShipManager _mgr;
    private CruiseShipOrderModel _selectedOrder;
    private bool _claimingOrder;

    public static event Action<bool> OnClaimingOrder;

    private static void RaiseOnClaimingOrder(bool isClaiming)
    {
        if (OnClaimingOrder != null)
        {
            OnClaimingOrder(isClaiming);
        }
    }
    
    public CruiseShipUpdateableOrderViewModel() : base()
    {
    }
    
    public void Start()
    {
        if (!IsInitialized)
        {
            Initialize(null, null);
        }
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        _mgr = CruiseShipManager.Instance;
        CruiseShipOrderModel.OnSelected += CruiseShipOrderModel_OnSelected;
    }

    private void CruiseShipOrderModel_OnSelected(CruiseShipOrderModel model)
    {
        _selectedOrder = model;
        NotifyAllPropertiesChanged();
    }

    #region Properties

    public bool IsInCoolDown 
    { 
        get 
        { 
            if (_selectedOrder == null)
            {
                return false;
            }
            return _selectedOrder.IsInCooldown;
        } 
    }
    
    public bool IsLocked
    {
        get
        {
            if (_selectedOrder == null)
            {
                return false;
            }
            
            return !_selectedOrder.CanClaimOrder();
        }
    }

    public bool IsAlreadyClaimed
    {
        get
        {
            if (_selectedOrder == null || _selectedOrder.GetMarketEntity() == null)
            {
                return false;
            }
            
            return !(_selectedOrder.GetMarketEntity().IsValid());
        }
    }
    
    public int UnlockLevel
    {
        get { return _selectedOrder == null ? _mgr.MaxLevel : _selectedOrder.OrderUnlockLevel; }
    }
    
    [Observe(ObserveFrequency.Second)]
    public long CooldownTimeRemaining
    {
        get { return _selectedOrder == null ? 0 : _selectedOrder.TimeRemainingInCooldown;}
    }

    [Observe(ObserveFrequency.Second)]
    public long ExcursionTimeRemaining
    {
        get
        {
            if (CruiseShipManager.Instance == null ||
                CruiseShipManager.Instance.MyContext == null ||
                CruiseShipManager.Instance.MyContext.CurrentCruise == null)
            {
                return -1;
            }
            
            return CruiseShipManager.Instance.MyContext.CurrentCruise.ExcursionTimeRemaining;
        }
    }

    public int SkipCost
    {
        get
        {
            CruiseShipContext context = _mgr.GetContext();
            if (context != null)
            {
                CruiseShip currentCruise = context.CurrentCruise;
                if (currentCruise != null)
                {
                    return currentCruise.Data.skipCoolDownCost;
                }
            }
            return 0;
        }
    }

    public List<OrderTask> GetTasks
    {
        get 
        { 
            if (_selectedOrder == null)
            {
                return null;
            }
            return _selectedOrder.Tasks;
        }
    }
    
    public List<ItemReward> GetRewards
    {
        get 
        { 
            if (_selectedOrder == null)
            {
                return null;
            }
            return _selectedOrder.Rewards;
        }
    }

    public string VisitorItemsStat
    {
        get
        {
            string statString = string.Empty;
            List<OrderTask> tasks = GetTasks;
            if (tasks != null)
            {
                for (int i = 0; i < tasks.Count; ++i)
                {
                    if (tasks[i] != null)
                    {
                        statString += tasks[i].ItemId;
                        if (i < tasks.Count - 1)
                        {
                            statString += ",";
                        }
                    }
                }
            }

            return statString;
        }
    } 
    
    public bool ClaimingOrder
    {
        get { return _claimingOrder; }
    }
    
    public void ClaimOrder()
    {
        if (_mgr.IsIntroFtueState())
        {
            _mgr.ClaimOrder_FTUE(_selectedOrder, () => { });
        }
        else
        {
            _claimingOrder = true;
            NotifyPropertyChanged("ClaimingOrder");
            RaiseOnClaimingOrder(_claimingOrder);
            _mgr.ClaimOrder(_selectedOrder, (bool success) =>
            {
                _claimingOrder = false;
                NotifyPropertyChanged("ClaimingOrder");
                RaiseOnClaimingOrder(_claimingOrder);
            });
        }
    }

    public void SkipOrder()
    {
        if (_selectedOrder.IsInCooldown)
        {
            _mgr.SkipOrder(_selectedOrder.OrderId, delegate(bool success)
            {
                if (success)
                {
                    StatManager.Instance.TrackCount("game_actions", "orderboards", "cruise_visitor", "skip_order_cooldown",
                        _selectedOrder.TimeRemainingInCooldown.ToString(), _mgr.MyContext.CurrentCruise.Id,
                        1);
                }
            });
        }
        else
        {
            SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.OpenLocalized("CruiseShip_Trash_Confirm_Generic_Title", "CruiseShip_Trash_Confirm_Generic_Description", "Yes");
            dialog.SetButtonCallbacks( () =>
            {
                _mgr.SkipOrder(_selectedOrder.OrderId, delegate(bool success)
                {
                    dialog.Close();
                    if (success)
                    {
                        StatManager.Instance.TrackCount("game_actions", "orderboards", "cruise_visitor", "skip_order",
                            VisitorItemsStat, _mgr.MyContext.CurrentCruise.Id,
                            1);
                    }
                });
                dialog.SwitchToWaiting();
            });
            dialog.ShowCloseButton = true;
        }
    }

    public int MaxVisitors
    {
        get { return _mgr.MaxVisitors; }
    }

    public int CurrentVisitorCount
    {
        get { return _mgr.GetContext().OrdersClaimedThisExcursion; }
    }

    public bool ReachedMaxVisitors
    {
        get { return CurrentVisitorCount >= MaxVisitors; }
    }
    
    #endregion
}
