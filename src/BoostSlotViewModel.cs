/*
 * Exposes one ProtoBoost to UI bindings. Initialize stores the first model when it is a
 * ProtoBoost, and while none is stored the getters fall back to zero, empty, null or false.
 * Prices, counts and free-use checks come from the ProtoBoost and BoostManager, while names and
 * icons come from inventory items in SVProtoDatabase. Purchasing forwards the boost to
 * EventV2PurchaseManager and then asks the parent BoostViewModel to close its dialog.
 */
using System;

public class BoostSlotViewModel : ViewModelBase
{
	private const int			REQUIRED_ARGUMENT_COUNT			= 1;
	private const String		HARD_CURRENCY_SETTING_KEY		= "HardCostCurrency";
	
	private ProtoBoost			_protoBoost						= null;
	
	public BoostSlotViewModel() : base()
	{
	}
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// With no models, or a first model that is not a ProtoBoost, _protoBoost stays null and
		// the slot shows defaults instead of failing; extra models are ignored.
		if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is ProtoBoost))
			return;
		
		_protoBoost			= models[0] as ProtoBoost;
	}
	
	private bool IsBoostValid()
	{
		if (_protoBoost == null)
			return false;
		return true;
	}
	
	public int getBoostPercent
	{
		get
		{
			// Returns the amount of the first EventPoints modifier; for example, mods [other type,
			// EventPoints 25] give 25, and a list with no such modifier gives 0.
			if (!IsBoostValid() || _protoBoost.mods == null)
				return 0;
			
			foreach (ProtoBoostModifier mod in _protoBoost.mods)
			{
                if (mod.type == BoostModifierType.EventPoints)
					return mod.amount;
			}
			
			return 0;
		}
	}

	public int getBoostCost
	{
		get
		{
			if (!IsBoostValid())
				return 0;
			
			return _protoBoost.GetPrice();
		}
	}
	
	public string getBoostCostCurrency
	{
		get
		{
			if (!IsBoostValid())
				return String.Empty;
			
			return _protoBoost.currency;
		}
	}	
	
	public string getBoostCostCurrencyIcon
	{
		get
		{
			// Without a valid boost the currency is empty, so this returns null; an unknown
			// currency id also yields null.
			string currencyId = getBoostCostCurrency;
			if(!string.IsNullOrEmpty(currencyId))
			{
				ProtoInventoryItem itemData = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(currencyId);
				if (itemData != null)
				{
					return itemData.Icon;
				}
			}
			return null;
		}
	}
	
	public string getBoostIcon
	{
		get
		{
			if (!IsBoostValid())
				return String.Empty;

			return _protoBoost.icon;
		}
	}

	public int getBoostDurationSeconds
	{
		get
		{
			if (!IsBoostValid())
				return 0;

			return _protoBoost.duration;
		}
	}

	public string getBoostDurationText
	{
		get
		{
			// With no boost the seconds are 0, so this still formats a duration rather than
			// returning null.
			return SVTime.SecondsAsFormattedString(getBoostDurationSeconds, 2);
		}
	}

	public int getOwnedBoosts
	{
		get
		{		
			if (!IsBoostValid())
				return 0;
			
			return BoostManager.GetConsumableCount(this._protoBoost);	
		}
	}
	
	/** Maximum number of this consummable that can be purchased. */
	public int getMaxOwnedBoosts
	{
		get
		{		
			if (!IsBoostValid())
				return 0;
			
			return BoostManager.GetConsumableMaxCount(this._protoBoost);	
		}
	}

	public bool canUseForFree
	{
		get
		{
			if (!IsBoostValid())
				return false;

			return BoostManager.CanUseForFree(_protoBoost);
		}
	}

	public bool canActivateBoost
	{
		get
		{
			if (!IsBoostValid())
				return false;

			// A boost usable for free counts as activatable even when the owned consumables would
			// not be enough.
			return canUseForFree || BoostManager.HasEnoughConsumablesToActivate(this._protoBoost);
		}
	}

	public string getBoostName
	{
		get 
		{
			if (!IsBoostValid())
				return null;

			// The name and description come from the inventory item named by consumableItemId, not
			// from the boost; a missing id or item gives null.
			if (string.IsNullOrEmpty(_protoBoost.consumableItemId))
				return null;

			ProtoInventoryItem itemData = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_protoBoost.consumableItemId);
			return itemData == null ? null : itemData.GetItemName();
		}
	}

	public string getBoostDescription
	{
		get 
		{
			if (!IsBoostValid())
				return null;

			if (string.IsNullOrEmpty(_protoBoost.consumableItemId))
				return null;

			ProtoInventoryItem itemData = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_protoBoost.consumableItemId);
			return itemData == null ? null : itemData.GetItemDescription();
		}
	}

	public void OnPurchaseClick()
	{
		// Close runs even when there is no boost to buy, so a click still dismisses the host
		// dialog.
		if (IsBoostValid())
			EventV2PurchaseManager.PurchaseBoost(_protoBoost);

		Close();
	}
	
    public void Close()
    {
        // Only a parent that is a BoostViewModel can close; any other parent, or none, makes Close
        // do nothing. OnCloseClick is virtual, so a BoostMOTDViewModel host closes through its own
        // override.
        BoostViewModel viewModel = GetHostViewModel();
        if (viewModel == null)
            return;

        viewModel.OnCloseClick();
    }

	private BoostViewModel GetHostViewModel()
	{
		if (_parent == null)
			return null;

		BoostViewModel vm = _parent as BoostViewModel;
		if (vm == null)
			return null;

		return vm;
	}
}
