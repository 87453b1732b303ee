/*
 * Presents a group of boosts identified by _boostGroupId. Initialize takes the id as the single
 * string model and subscribes to BoostManager activation and expiry events, which OnDestroy
 * removes. Group lists are fetched from BoostManager on every getter call, and the per-boost name,
 * icon and description arrays follow the index order of getBoosts. Active-boost getters read the
 * group's first active boost. Purchasing opens a follow-up dialog, initializes it with this view
 * model as parent and the same group id, then closes this dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoostViewModel : ViewModelBase
{
    private const int		REQUIRED_ARGUMENT_COUNT		= 1;
	
	protected string 		_boostGroupId				= null;
	
	
	public BoostViewModel() : base()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// Exactly one string model is required; otherwise the group id stays null and no events
		// are subscribed. Subclasses can set _boostGroupId directly, as BoostMOTDViewModel does,
		// which bypasses these subscriptions.
		if (models.Length != REQUIRED_ARGUMENT_COUNT || !(models[0] is string))
			return;

		_boostGroupId					= models[0] as string;
		
		BoostManager.OnBoostActivated	+= OnBoostsChanged;
		BoostManager.OnBoostExpired		+= OnBoostsChanged;
	}

	private void OnDestroy()
	{
		BoostManager.OnBoostActivated	-= OnBoostsChanged;
		BoostManager.OnBoostExpired		-= OnBoostsChanged;
	}
	
	/// <summary>
	/// Only these three active-boost properties are re-notified; getActiveBoostTimeLeftText is
	/// instead re-read each second through its Observe attribute.
	/// </summary>
	private void OnBoostsChanged(Boost boost)
	{
		NotifyPropertyChanged("hasActiveBoost");
		NotifyPropertyChanged("getActiveBoost");
		NotifyPropertyChanged("getActiveBoostIcon");
	}

	public ProtoBoost[]	getBoosts
	{
		get
		{
			// A new array is built on every read, so each dependent property queries BoostManager
			// again.
			List<ProtoBoost> list = BoostManager.GetAllBoostsByGroup(_boostGroupId);

			return list == null ? null : list.ToArray();
		}
	}
	
	public bool canShowPNPrompt
	{
		get
		{
			if (PushNotificationManager.Instance == null)
				return false;

			// The prompt shows only while no registration was attempted and push notifications are
			// not initialized; a missing manager instance hides it.
			return !PushNotificationManager.Instance.registerPNAttempted && !PushNotificationManager.IsPNInitialized;
		}
	}

	public string[] getBoostIcons
	{
		get
		{
			ProtoBoost[] boosts = getBoosts;
			if (boosts == null || boosts.Length <= 0)
				return null;

			return boosts.Select(b => b.icon).ToArray();
		}
	}
	
	public string[] getBoostNames
	{
		get
		{
			ProtoBoost[] boosts = getBoosts;
			if (boosts == null || boosts.Length <= 0)
				return null;

			// Entries stay null for boosts that lack a consumable item id or a matching inventory
			// item, so names[i] still lines up with getBoosts[i]. For example, three boosts where
			// the second has no item give [name, null, name].
			string[] names = new string[boosts.Length];
			for (int i = 0; i < boosts.Length; i++)
			{
				ProtoBoost boost = boosts[i];
				if (boost == null || string.IsNullOrEmpty(boost.consumableItemId))
					continue;

				ProtoInventoryItem itemData = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(boost.consumableItemId);
				if (itemData != null)
					names[i] = itemData.GetItemName();
			}
			return names;
		}
	}
	
	
	public bool hasBoostInInventory
	{
		get
		{
			ProtoBoost[] boosts = getBoosts;
			if(boosts != null)
			{
				foreach (ProtoBoost boost in boosts)
				{
					// Becomes true as soon as any boost in the group has enough consumables; free
					// use is not considered here.
					if (BoostManager.HasEnoughConsumablesToActivate(boost))
						return true;
				}
			}
			
			return false;
		}
	}
	
	
	public string[] getBoostDescriptions
	{
		get
		{
			ProtoBoost[] boosts = getBoosts;
			if (boosts == null || boosts.Length <= 0)
				return null;

			string[] descriptions = new string[boosts.Length];
			for (int i = 0; i < boosts.Length; i++)
			{
				ProtoBoost boost = boosts[i];
				if (boost == null || string.IsNullOrEmpty(boost.consumableItemId))
					continue;

				ProtoInventoryItem itemData = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(boost.consumableItemId);
				if (itemData != null)
					descriptions[i] = itemData.GetItemDescription();
			}
			return descriptions;
		}
	}

	public bool hasActiveBoost
	{
		get 
		{
			return BoostManager.GetActiveBoostsByGroupId(_boostGroupId).Count > 0;
		}
	}

	public Boost getActiveBoost
	{
		get
		{
			// When several boosts in the group are active, the icon, percent and time-left getters
			// show only the first one returned by BoostManager.
			return BoostManager.GetActiveBoostsByGroupId(_boostGroupId).FirstOrDefault();
		}
	}
	
	public string getActiveBoostIcon
	{
		get
		{
			Boost activeBoost = getActiveBoost;
			if (activeBoost == null)
				return null;
			
			return activeBoost.Data.icon;
		}
	}
	
	public int getActiveBoostPercent
	{
		get
		{
			Boost boost = getActiveBoost;
			if (boost == null)
				return 0;
			
			if (boost.Data != null && boost.Data.mods != null)
			{
				foreach (ProtoBoostModifier mod in boost.Data.mods)
				{
                    if (mod.type == BoostModifierType.EventPoints)
						return mod.amount;
				}
			}
			
			return 0;
		}
	}
	
	
	[Observe(ObserveFrequency.Second)]
	public string getActiveBoostTimeLeftText
	{
		get		
		{
			string boostTime = "0s";
			Boost boost = getActiveBoost;
			if (boost != null)
			{
				// The remaining duration is truncated to whole seconds, an empty formatted result
				// becomes "0s", and surrounding whitespace is trimmed.
				boostTime = SVTime.SecondsAsFormattedString((int)boost.GetRemainingDuration(), 2);
				if (string.IsNullOrEmpty(boostTime))
					boostTime = "0s";
				
				boostTime = boostTime.Trim();
			}

			return boostTime;
		}
	}

	public string getEventId
	{
		get
		{
			return _boostGroupId;
		}
	}
	
	public virtual void OnCloseClick()
	{
        SVUIManager.Instance.CloseDialog(this.gameObject);
	}
	
	public void OnPushNotifPromptClick()
	{
	}
	
	/// <summary>
	/// This method is overriden by BoostMOTDViewModel
	/// </summary>
	public virtual void OnPurchaseClick()
	{
		// The first boost in the group with a purchaseDialog name decides which dialog opens; if
		// none has one, the default BoostViewModel custom dialog opens.
		string purchaseDialog = null;
		ProtoBoost[] boosts = getBoosts;
		if (boosts != null && boosts.Length > 0)
		{
			ProtoBoost boost = boosts.FirstOrDefault(b => b != null && !string.IsNullOrEmpty(b.purchaseDialog));
			if (boost != null)
				purchaseDialog = boost.purchaseDialog;
		}

		ViewModelBase boostModelBase = null;
		if (String.IsNullOrEmpty(purchaseDialog))
		{
			BoostViewModel boostModel = SVUIManager.Instance.OpenCustomDialog<BoostViewModel>();

			if (boostModel != null)
				boostModelBase = boostModel.GetComponent<ViewModelBase>() as ViewModelBase;
		}
		else
		{
			GameObject boostModelObject = SVUIManager.Instance.OpenDialogByName(purchaseDialog);
			if (boostModelObject != null)
				boostModelBase = boostModelObject.GetComponent<ViewModelBase>() as ViewModelBase;
		}

		if (boostModelBase != null)
			boostModelBase.Initialize(this, _boostGroupId);

		// Runs after the new dialog is opened; the virtual call lets BoostMOTDViewModel decide
		// which object closes.
		OnCloseClick();
	}
}
