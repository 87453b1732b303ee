/*
 * Drives the gameboard marker for one spawned visitor, initialized with a spawn node and that
 * visitor's slot model. It exposes the visitor's order, slot index and visual only while the slot
 * is ACTIVE. A pick icon is computed up front for visitors on FINAL spawn nodes and recomputed on
 * each resource change: it cycles through icons of items the order still needs, or shows a
 * checkmark when nothing is missing. Completed or trashed orders that match this visitor hide the
 * pick. Selecting the marker opens the visitor dialog when the connectivity check passes or the
 * intro FTUE state is active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Legacy.Wellezo.Zdk.MarketV2Entity;
using Legacy.Wellezo.Zdk.MarketV2Model;

public class VisitorGameboardViewModel : ViewModelBase 
{
    /// <summary>
    /// Icon name used when the order can be completed or when no incomplete task items remain.
    /// </summary>
    private const string COMPLETE_PICK_ICON = "icn-checkmark-001";
    private VisitorSlotModel _visitor;

    /// <summary>
    /// Rotating counter for the pick icon. It grows on each CalculatePickIcon call that has
    /// incomplete items and is reduced modulo the item count when used.
    /// </summary>
    private int _pickIconIndex = 0;

    private bool _showPick = false;
    /// <summary>
    /// Property names passed to NotifyPropertyChanged; they match the ShowPick and GetPickIcon
    /// properties below.
    /// </summary>
    private const string SHOW_PICK_ICON_PROPERTY = "ShowPick";
    private const string PICK_ICON_PROPERTY = "GetPickIcon";

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // Callers pass the spawn node first and the slot model second; if the second entry is not
        // a VisitorSlotModel, _visitor stays null.
        if (models.Length > 0 && models[0] is VisitorSpawnNode)
        {
            VisitorSpawnNode spawnNode = models[0] as VisitorSpawnNode;

            _visitor = models[1] as VisitorSlotModel;
        }

        // Only visitors on a FINAL node get an icon at initialization; the others first get one
        // when a resource changes.
        if(_visitor != null && _visitor.SpawnNode.GetNodeType() == VisitorSpawnNode.NodeType.FINAL)
        {
            CalculatePickIcon();
        }

        NotifyAllPropertiesChanged();
    }

    private void Awake()
    {
        // Subscriptions are made once per component in Awake, not on each Initialize.
        SVEngineNotifications.ResourceChanged += SVEngineNotifications_ResourceChanged;
        CruiseShipManager.DebugUpdateTheme += CruiseShipManager_DebugUpdateTheme;

        CruiseShipManager.CompletedOrder += OnOrderFinished;
        CruiseShipManager.TrashedOrder += OnOrderFinished;
    }

    // If the visitor that finished the order is this visitor, then we should reset the pick icon and hide it.
    private void OnOrderFinished(string obj)
    {
        // A null visitor or entity also counts as a match, so the pick is hidden whenever this
        // marker cannot tell which order it shows.
        if(_visitor == null || _visitor.MarketEntity == null || _visitor.MarketEntity.GetOrderId() == obj)
        {
            _showPick = false;
            NotifyAllPropertiesChanged();
        }
    }

    private void CruiseShipManager_DebugUpdateTheme()
    {
        NotifyAllPropertiesChanged();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        SVEngineNotifications.ResourceChanged -= SVEngineNotifications_ResourceChanged;

        CruiseShipManager.CompletedOrder -= OnOrderFinished;
        CruiseShipManager.TrashedOrder -= OnOrderFinished;
    }

    private void SVEngineNotifications_ResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        // Recalculated on every resource change so the icon tracks which task items are still
        // missing.
        CalculatePickIcon();
    }

    public Order Order
    {
        get
        {
            if (Model != null)
            {
                return Model.Order;
            }

            return null;
        }
    }

    public int SlotIndex
    {
        get
        {
            if (Model != null)
            {
                return Model.Index;
            }

            return 0;
        }
    }

    public VisitorSlotModel Model
    {
        get
        {
            // Gate for Order, SlotIndex and Visual: any non-ACTIVE slot makes them return null or
            // 0, while ShowPick only checks that a visitor is set.
            if(_visitor != null && _visitor.State == VisitorSlotModel.VisitorSlotState.ACTIVE)
            {
                return _visitor;
            }
            return null;
        }
    }

    public GameObject Visual
    {
        get
        {
            if(Model != null)
            {
                return Model.VisitorVisual;
            }

            return null;
        }
    }

    public bool ShowPick
    {
        get
        {
            if (_visitor == null) return false;

            return _showPick;
        }
    }

    public string GetPickIcon
    {
        get;
        private set;
    }

    public void OnSelect()
    {
        // Opens the dialog when the fast connectivity check passes or the cruise ship is in its
        // intro FTUE state; otherwise a toaster is shown instead.
        if (SocialManager.FastConnectivityCheck() || CruiseShipManager.Instance.GetState() is CruiseShipIntroFTUEState)
        {
            _visitor.OpenVisitorDialog();
            _visitor.PanToVisitor(false);

            // Advances the rotating icon without raising property notifications.
            CalculatePickIcon(false);
        }
        else
        {
            ToasterHelper.ShowMDSToaster(5f);
        }
    }

    private void CalculatePickIcon(bool notifyProperties = true)
    {
        if (_visitor == null)
        {
            GetPickIcon = null;
            _showPick = false;
            return;
        }

        // Both branches set the pick visible; only the icon differs.
        if (_visitor.CanCompleteOrder())
        {
            _showPick = true;
            GetPickIcon = COMPLETE_PICK_ICON;
        }
        else
        {
            _showPick = true;
            List<ProtoInventoryItem> inCompleteTaskItems = _visitor.GetInCompleteTaskItems();
            if (inCompleteTaskItems.Count == 0)
            {
                GetPickIcon = COMPLETE_PICK_ICON;
            }
            else
            {
                // Cycles through the missing items on successive calls. Example: with 3 items and
                // _pickIconIndex at 4, item 4 % 3 = 1 is shown and the counter moves to 5.
                int pickIndex = _pickIconIndex % inCompleteTaskItems.Count;
                _pickIconIndex += 1;

                GetPickIcon = inCompleteTaskItems[pickIndex].icon;
            }
        }

        if (notifyProperties)
        {
            NotifyPropertyChanged(PICK_ICON_PROPERTY);
            NotifyPropertyChanged(SHOW_PICK_ICON_PROPERTY);
        }
    }
}
