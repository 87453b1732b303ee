/*
 * Checks whether the currency inventory holds the items in a bound Dictionary<string, int> and, if
 * it does not, tells the player about the first missing item. With a buythrough function set and a
 * positive cost, it opens an OutOfResourceDialog. That dialog's buy action charges hard currency
 * and then calls the function. Otherwise it shows an info toaster. The stats class and family used
 * for tracking are read from the view model when the buy button is pressed, not at bind time.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;

public class MVCheckCostsBinder : UIBinderBase
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string _requiredItemsProperty;
	[BindableProperty(BindableProperty.PropertyType.Function),
	Tooltip("If set to a function, will offer a buythrough toaster with this as the callback. Otherwise regular info toaster.")]
	public string _optionalBuythroughFunction;
	
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string _statsClass;
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string _statsFamily;
	
	private static Action fuf;
	
	public float _toasterTimeoutSeconds = 5.0f;

	protected override void OnBind()
	{
		object resourcesObj = Invoke(hostViewModel, _requiredItemsProperty);
		Dictionary<string, int> resources = resourcesObj as Dictionary<string, int>;
		
		SVInventory inventory = InventoryHelper.Currency;
		if (InventoryHelper.CheckItems(resources, inventory) == false)
		{
			Dictionary<string, int> remainingItems = InventoryHelper.GetRemainingItems(resources, inventory);
			// Only the first key of the remaining items is reported, while the cost is computed
			// from the whole requirement set.
			if (remainingItems.Count > 0)
			{
				int cost = InventoryHelper.GetRemainingItemsCost(resources, inventory);
				string firstKey = remainingItems.Keys.First();
				ProtoInventoryItem protoItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(firstKey);
				
				AttemptShowToaster(protoItem, cost, resources, inventory);
			}
		}
	}
	
	private void AttemptShowToaster(ProtoInventoryItem missingItem, int buythroughAmount, Dictionary<string, int> requiredItems, SVInventory inventoryToUse)
	{
		string displayText = ZLoc.T2("Dialogs", "NeedMoreItems", "itemName", missingItem.GetItemNameToken(2))
			+ "\n" + missingItem.GetHintText();
	
		string iconName = missingItem.icon;
		
		if (string.IsNullOrEmpty(_optionalBuythroughFunction) == false && buythroughAmount > 0)
		{
			// While an OutOfResourceDialog is already open, nothing is shown at all, not even the
			// toaster.
			if (SVUIManager.isDialogOpen("OutOfResourceDialog"))
				return;
	
			string titleToken = OutOfResourceDialog.GetTitleText(missingItem.GetItemNameToken(2));
			// In the dialog the hint text stands alone, because the item name moves into the
			// title.
			displayText = missingItem.GetHintText();
			
			// The remaining counts are computed again against the currency inventory at this
			// moment, and the entry for the missing item supplies the count shown in the dialog.
			Dictionary<string, int> remaining = InventoryHelper.GetRemainingItems(requiredItems, InventoryHelper.Currency);
			OutOfResourceDialog.Open(titleToken, displayText, missingItem.icon, 
					WellezoConvert.ToStringInvariant(remaining[missingItem.id]), 
					ZLoc.T("App", "BuyEm"),
					WellezoConvert.ToStringInvariant(buythroughAmount),
					GetBuythroughAction(missingItem, buythroughAmount, requiredItems, inventoryToUse),
					delegate(){});
		}
		else
		{
			ToasterHelper.ShowInfoToaster(displayText, _toasterTimeoutSeconds, iconName);
		}
	}
	
	private Action GetBuythroughAction(ProtoInventoryItem missingItem, int buythroughAmount, Dictionary<string, int> requiredItems, SVInventory inventoryToUse)
	{
		return delegate() 
		{
			string statsClass = string.Empty;
			string statsFamily = string.Empty;

			if (!string.IsNullOrEmpty(_statsClass))
			{
				object classObj = Invoke(hostViewModel, _statsClass);
				if (classObj != null)
				{
					statsClass = classObj.ToString();
				}
			}

			if (!string.IsNullOrEmpty(_statsFamily))
			{
				object familyObj = Invoke(hostViewModel, _statsFamily);
				if (familyObj != null)
				{
					statsFamily = familyObj.ToString();
				}
			}

			string hardCurrency = GameProtoDatabase.GetHardCostCurrencyName();
			
			// The charge is deferred so that ConfirmCurrencyDeduction can ask for confirmation
			// first. When it runs it checks the balance again and raises the
			// need-more-premium-currency notification instead of charging if the balance is short.
			// For example, with 3 hard currency and a cost of 5, nothing is removed and the
			// function isn't called.
			Action deferredCost = delegate() {
				if (inventoryToUse.GetCount(hardCurrency) < buythroughAmount)
				{
					SVEngineNotifications.RaiseNeedMorePremiumCurrency(statsClass, statsFamily, buythroughAmount);
				}
				else
				{
					inventoryToUse.Remove(hardCurrency, buythroughAmount, statsClass, statsFamily);
					
					// Economy tracking records the spend as a negative amount, e.g. -5 for a cost
					// of 5.
					StatManager.Instance.TrackEconomy(-buythroughAmount, "key", "outflow", "buythrough_resources", statsClass, statsFamily, missingItem.id);

					//Do the callback
					InvokeFunction(hostViewModel, _optionalBuythroughFunction);
				}
			};

			// add a confirm dialog if it is above the threshold.
			InventoryHelper.ConfirmCurrencyDeduction(hardCurrency, buythroughAmount, inventoryToUse, statsClass, deferredCost);
		};
	}
}
