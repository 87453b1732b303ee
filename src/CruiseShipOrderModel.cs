/*
 * Wraps a cruise ship market order entity together with a local fulfilled flag. A model is built
 * in one of three ways: from a saved blob, from an order id looked up in the alliance market
 * manager, or directly from an entity. GetBlobDataToSave and RestoreFromBlobData round-trip the
 * entity's parent item JSON plus a "fulfilled" entry. Most getters forward to the entity or its
 * implicit order and return an empty default when no entity is bound. State, CanClaimOrder and
 * OrderUnlockLevel combine the entity's cooldown and claim flags with the player's level, checked
 * against the unlock levels of the task items. A static OnSelected event lets listeners hear about
 * a selected model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Wellezo.Core.Util;

using Legacy.Wellezo.Zdk.MarketV2Entity;
using Legacy.Wellezo.Zdk.MarketV2Model;

/// <summary>
/// Model for a cruise ship order backed by a market entity.
/// </summary>
public class CruiseShipOrderModel : IUserBlobCallbacksSimple
{
	// Member Variables
    private MarketV2EntityCruiseShipOrder _cruiseshipOrder = null;
    /// <summary>
    /// Local completion flag, kept apart from the entity. It is saved under the "fulfilled" key and
    /// is only assigned in the constructors and in RestoreFromBlobData.
    /// </summary>
    private bool _fulfilled;

    /// <summary>
    /// Static, so one subscriber list is shared across every order model; RaiseSelected is the only
    /// place in this class that fires it.
    /// </summary>
    public static event Action<CruiseShipOrderModel> OnSelected;

	// Methods
    public CruiseShipOrderModel(Dictionary<string, object> membersAndValues)
    {
        // Blob restore path: the entity is rebuilt from the saved members rather than looked up,
        // and _fulfilled stays false unless the saved data carries the key.
        RestoreFromBlobData(membersAndValues);
    }

	public CruiseShipOrderModel(string orderId, bool fulfilled)
	{
        // Looks the order up by id in the alliance market manager. When nothing is found,
        // _cruiseshipOrder stays null and the null-guarded getters fall back to their defaults
        // (empty id, 0 or false).
        MarketV2EntityCruiseShipOrder ourOrderEntity = AllianceMarketV2Manager.Instance.GetEntity<MarketV2EntityCruiseShipOrder>(MarketV2EntityType.CruiseShipOrder, orderId);
        if (ourOrderEntity != null)
        {
            _cruiseshipOrder = ourOrderEntity;
        }
        _fulfilled = fulfilled;
	}

	public CruiseShipOrderModel(MarketV2EntityCruiseShipOrder order, bool fulfilled = false)
    {
        _cruiseshipOrder = order;
        _fulfilled = fulfilled;
    }

	public static void RaiseSelected(CruiseShipOrderModel model)
	{
        // The null check makes raising with no subscribers a no-op instead of a
        // NullReferenceException.
        if(OnSelected != null)
		{
			OnSelected(model);
		}
	}

    public MarketV2EntityCruiseShipOrder GetMarketEntity()
    {
        return _cruiseshipOrder;
    }

    public string OrderId
    {
        get
        {
            // Like the other forwarding getters, this returns a neutral default when no entity is
            // bound.
            if (_cruiseshipOrder == null)
            {
                return string.Empty;
            }
            return _cruiseshipOrder.GetOrderId();
        }
    }

	public int VisitorId
	{
		get
		{
            if (_cruiseshipOrder == null)
            {
                return 0;
            }
            return _cruiseshipOrder.GetVisitorId();
		}
	}

    public bool HasCooldown
    {
        get
        {
			if(_cruiseshipOrder == null)
			{
				return false;
			}
            return _cruiseshipOrder.HasCooldown();
        }
    }

    public bool IsInCooldown
    {
        get
        {
			if(_cruiseshipOrder == null)
			{
				return false;
			}
            return _cruiseshipOrder.IsInCooldown();
        }
    }

    public long GetStartTime
    {
        get
        {
            if (_cruiseshipOrder == null)
            {
                return 0;
            }
            return _cruiseshipOrder.GetStartTimestamp();
        }
    }
    
    /// <summary>
    /// Remaining cooldown as the entity reports it; 0 doubles as the no-entity value.
    /// </summary>
    public long TimeRemainingInCooldown
    {
        get
        {
			if(_cruiseshipOrder == null)
			{
				return 0;
			}
            return _cruiseshipOrder.GetTimeTillCooldownEnds();
        }
    }

    public enum CruiseShipOrderModelState
    {
        LOCKED,
        COOLDOWN,
        CLAIMED,
        ACTIVE
    }

    /// <summary>
    /// Checks run in priority order: cooldown wins over claimed, and claimed wins over the level
    /// check, so a claimed order that is still cooling down reports COOLDOWN. LOCKED is returned
    /// when IsLevelLocked is true, and ACTIVE is the fall-through.
    /// </summary>
    public CruiseShipOrderModelState State
    {
        get
        {
            if (IsInCooldown)
            {
                return CruiseShipOrderModelState.COOLDOWN;
            }
            if (_cruiseshipOrder.IsClaimed())
            {
                return CruiseShipOrderModelState.CLAIMED;
            }
            if (IsLevelLocked())
            {
                return CruiseShipOrderModelState.LOCKED;
            }
            return CruiseShipOrderModelState.ACTIVE;
        }
    }

    public bool Fulfilled
    {
        get
        {
            return _fulfilled;
        }
    }

    // Returns false if the order is missing, claimed or in cooldown; otherwise the level check decides
    public bool CanClaimOrder()
    {
        if (_cruiseshipOrder == null || _cruiseshipOrder.IsClaimed() || _cruiseshipOrder.IsInCooldown())
        {
            return false;
        }

        // After the guards, the result is exactly IsLevelLocked, which is true when no task item
        // needs a higher level than the player has.
        return IsLevelLocked();
    }

    /// <summary>
    /// Starts at true and flips to false at the first task item whose levelUnlock exceeds the
    /// player's level; items missing from the proto database are ignored. Example: at player level
    /// 10, items unlocking at 5 and 12 give false once the 12 item is reached, while items at 5 and
    /// 8 leave it true. Null tasks also give true.
    /// </summary>
    public bool IsLevelLocked()
    {
        bool lockStatus = true;
        int currentPlayerLevel = SVLevelManager.Instance.Level;
        List<OrderTask> tasks = Tasks;
        // Tasks is null when there is no order or implicit order.
        if (tasks == null)
        {
            return lockStatus;
        }
        foreach (OrderTask task in tasks)
        {
            ProtoInventoryItem inventoryItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(task.ItemId);
            if (inventoryItem != null)
            {
                if (currentPlayerLevel < inventoryItem.levelUnlock)
                {
                    lockStatus = false;
                    break;
                }
            }
        }

        return lockStatus;
    }

    public int OrderUnlockLevel
    {
        get
        {
            // Takes the highest levelUnlock among task items found in the proto database, and the
            // unlockLevel == 0 clause lets the first found item seed the value. Example: items at
            // 3, 7 and 5 give 7; no tasks or no known items give 0.
            int unlockLevel = 0;
            List<OrderTask> tasks = Tasks;
            if (tasks == null)
            {
                return unlockLevel;
            }
            foreach (OrderTask task in tasks)
            {
                ProtoInventoryItem inventoryItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(task.ItemId);
                if(inventoryItem != null)
                {
                    if(inventoryItem.levelUnlock > unlockLevel || unlockLevel == 0)
                    {
                        unlockLevel = inventoryItem.levelUnlock;
                    }
                }
            }
            return unlockLevel;
        }
    }
    

    /// <summary>
    /// False when there is no entity or no implicit order; otherwise the implicit order decides.
    /// </summary>
    public bool CanCompleteOrder()
    {
        if (_cruiseshipOrder == null || _cruiseshipOrder.ImplicitOrder == null)
        {
            return false;
        }

        return _cruiseshipOrder.ImplicitOrder.CanComplete();
    }

    /// <summary>
    /// Null when either the entity or its implicit order is missing; IsLevelLocked and
    /// OrderUnlockLevel test for that null before iterating.
    /// </summary>
    public List<OrderTask> Tasks
    {
        get
        {
			if(_cruiseshipOrder == null || _cruiseshipOrder.ImplicitOrder == null)
			{
            	return null;
			}
            return _cruiseshipOrder.ImplicitOrder.Tasks;
        }
    }

    public List<ItemReward> Rewards
    {
        get
        {
			if(_cruiseshipOrder == null || _cruiseshipOrder.ImplicitOrder == null)
			{
				return null;
			}
            return _cruiseshipOrder.ImplicitOrder.Rewards;
        }
    }

    public int HappinessAmount
    {
        get
        {
            if (_cruiseshipOrder == null)
            {
                return 0;
            }
            return _cruiseshipOrder.HappinessAmount;
        }
    }

    public int XpAmount
    {
        get
        {
            if (_cruiseshipOrder == null)
            {
                return 0;
            }
            return _cruiseshipOrder.XpAmount;
        }
    }

    /// <summary>
    /// Builds a comma-terminated id list; for example, tasks for items a and b give "a,b,".
    /// </summary>
    public string GetTasksAsString()
    {
        string tasksStr = "";
        List<OrderTask> tasks = Tasks;
        foreach (OrderTask task in tasks)
        {
            tasksStr += task.ItemId + ",";
        }
        return tasksStr;
    }

    /// <summary>
    /// Saves the parent market item's JSON members plus a "fulfilled" entry, which is the shape
    /// RestoreFromBlobData reads back. With no entity or no parent, an empty dictionary is written.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        if (_cruiseshipOrder == null || _cruiseshipOrder.ParentItem == null)
        {
            return new BlobSaveDictionary();
        }

        Dictionary<string, object> memberValues = _cruiseshipOrder.ParentItem.SaveJson();
        BlobSaveDictionary blob = new BlobSaveDictionary(memberValues.GetEnumerator(), true)
        {
            {"fulfilled", _fulfilled}
        };
        return blob;
    }

    /// <summary>
    /// A fresh MarketDataModel and entity are linked to each other in both directions before
    /// LoadJson, and the entity is then read back from the data model and kept.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        MarketDataModel theObj = new MarketDataModel();
        MarketV2EntityCruiseShipOrder entity = new MarketV2EntityCruiseShipOrder();
        entity.SetParentItem(theObj);
        theObj.SetEntity(entity);
        theObj.LoadJson(membersAndValues);

        _cruiseshipOrder = theObj.GetEntity<MarketV2EntityCruiseShipOrder>();
        // Only overwritten when the key is present, so data saved without it keeps the current
        // flag.
        if(membersAndValues.ContainsKey("fulfilled"))
        {
            _fulfilled = membersAndValues.GetOrDefault<bool>("fulfilled", false);
        }
    }
}
