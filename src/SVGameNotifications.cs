/*
 * Static hub of game events that lets gameplay, UI and tracking code communicate without direct
 * references. Each Raise method checks for subscribers and then invokes the event synchronously
 * with the same arguments, in subscription order. Calling a Raise method with no subscribers does
 * nothing. Handlers are held in static fields, so they stay referenced until they are removed with
 * -=, even after their objects are destroyed. Collections passed to events are references, so
 * every handler sees, and can change, the same instance.
 */
using UnityEngine;
using System.Collections.Generic;

public static class SVGameNotifications
{
	#region Events
	public delegate void ClearDebrisHandler(string itemId, string usedId, bool hasCustomSound);
	public static event ClearDebrisHandler ClearDebris;
	/// <summary>
	/// Raised when debris clearing finishes; the second argument is forwarded unchanged as the
	/// handler's second parameter.
	/// </summary>
	public static void RaiseClearDebris(string itemId, string partId, bool hasCustomSound)
	{
		if (ClearDebris != null)
		{
			ClearDebris(itemId, partId, hasCustomSound);
		}
	}
	
	public static event ItemIdWithItemUsedHandler ClearingPartUsed;
	/// <summary>
	/// Reports which part was consumed while clearing the given item.
	/// </summary>
	public static void RaiseClearingPartUsed(string itemId, string partId)
	{
		if (ClearingPartUsed != null)
		{
			ClearingPartUsed(itemId, partId);
		}
	}

	public delegate void StartClearDebrisHandler(string itemId, bool hasCustomSound);
	public static event StartClearDebrisHandler StartClearDebris;
	/// <summary>
	/// Raised when debris clearing begins, before ClearDebris for the same item.
	/// </summary>
	public static void RaiseStartClearDebris(string itemId, bool hasCustomSound)
	{
		if (StartClearDebris != null)
		{
			StartClearDebris(itemId, hasCustomSound);
		}
	}

	public static event ItemIdHandler BuildingConstructionComplete;
	public static void RaiseBuildingConstructionComplete(string itemId)
	{
		if (BuildingConstructionComplete != null)
		{
			BuildingConstructionComplete(itemId);
		}
	}

	public delegate void MarketBuyHandler(string itemId, IProtoMarketItem buyableItem, string category);
	public static event MarketBuyHandler MarketBuy;
	/// <summary>
	/// category defaults to null, so handlers must accept a missing category.
	/// </summary>
	public static void RaiseMarketBuy(string itemId, IProtoMarketItem buyableItem, string category = null)
	{
		if (MarketBuy != null)
		{
			MarketBuy(itemId, buyableItem, category);
		}
	}
	
	public delegate void MarketBuyCompleteHandler(string itemId, IProtoMarketItem buyableItem, string category, bool isGranted, bool wasStored);
	public static event MarketBuyCompleteHandler MarketBuyComplete;
	/// <summary>
	/// Carries both isGranted and wasStored, so handlers can tell a granted item from one that was
	/// placed in storage.
	/// </summary>
	public static void RaiseMarketBuyComplete(string itemId, IProtoMarketItem buyableItem, string category, bool isGranted, bool wasStored)
	{
		if (MarketBuyComplete != null)
		{
			MarketBuyComplete(itemId, buyableItem, category, isGranted, wasStored);
		}
	}

	public delegate void MarketOpenHandler(string categoryId, int categoryItemCount);
	public static event MarketOpenHandler MarketOpen;
	/// <summary>
	/// categoryItemCount is passed as given; this class does not check it against the category.
	/// </summary>
	public static void RaiseMarketOpen(string categoryId, int categoryItemCount)
	{
		if (MarketOpen != null)
		{
			MarketOpen(categoryId, categoryItemCount);
		}
	}
	
	public delegate void MarketCloseHandler();
	public static event MarketCloseHandler MarketClose;
	public static void RaiseMarketClose()
	{
		if (MarketClose != null)
		{
			MarketClose();
		}
	}
	
	public delegate void MarketSellHandler(string itemId, int amount, string merchantId);
	public static event MarketSellHandler MarketSell;
	/// <summary>
	/// Passes the sold amount and the merchant id straight through without validation.
	/// </summary>
	public static void RaiseMarketSell(string itemId, int amount, string merchantId)
	{
		if (MarketSell != null)
		{
			MarketSell(itemId, amount, merchantId);
		}
	}

	public static event ItemIdHandler EntityTend;
	public static void RaiseEntityTend(string itemId)
	{
		if (EntityTend != null)
		{
			EntityTend(itemId);
		}
	}

	public static event ItemIdHandler EntityUpgrade;
	public static void RaiseEntityUpgrade(string itemId)
	{
		if (EntityUpgrade != null)
		{
			EntityUpgrade(itemId);
		}
	}

	/// <summary>
	/// A plain delegate field rather than an event, so other classes can also assign it with = or
	/// invoke it directly.
	/// </summary>
	public static ItemIdHandler InventorySell;
	public static void RaiseInventorySell(string itemId)
	{
		if (InventorySell != null)
		{
			InventorySell(itemId);
		}
	}

	public delegate void AdventureEventHandler(string id, string eventId, List<string> heroes, Dictionary<string, int> rewards, string soundID);
	public static event AdventureEventHandler AdventureEvent;
	/// <summary>
	/// heroes and rewards are passed by reference, so a handler that changes them affects every
	/// later handler and the caller.
	/// </summary>
	public static void RaiseAdventureEvent(string itemId, string eventId, List<string> heroes, Dictionary<string, int> rewards, string soundID)
	{
		if (AdventureEvent != null)
		{
			AdventureEvent(itemId, eventId, heroes, rewards, soundID);
		}
	}

	public static event System.Action<string, string> AdventureDialogEvent;
	public static void RaiseAdventureDialogEvent(string id, string eventId)
	{
		if (AdventureDialogEvent != null)
		{
			AdventureDialogEvent(id, eventId);
		}
	}
	
	public static event ItemIdEventHandler LandExpansion;
	/// <summary>
	/// Forwards both ids under the ItemIdEventHandler signature.
	/// </summary>
	public static void RaiseLandExpansion(string id, string eventId)
	{
		if (LandExpansion != null)
		{
			LandExpansion(id, eventId);
		}
	}
	
	public static event ItemIdsHandler LandExpansionHighlight;
	/// <summary>
	/// The same HashSet instance goes to every handler.
	/// </summary>
	public static void RaiseLandExpansionHighlight(HashSet<string> ids)
	{
		if (LandExpansionHighlight != null)
		{
			LandExpansionHighlight(ids);
		}
	}

	public static event ItemIdsHandler LandExpansionDegloom;
	/// <summary>
	/// Like the highlight event, handlers share the caller's set.
	/// </summary>
	public static void RaiseLandExpansionDegloom(HashSet<string> ids)
	{
		if (LandExpansionDegloom != null)
		{
			LandExpansionDegloom(ids);
		}
	}

	public delegate void GloomEdgeEffectHandler(GloomEdgeEffectMeshController controller, int edgeCount);
	public static event GloomEdgeEffectHandler GloomEdgeEffect;
	/// <summary>
	/// Passes the mesh controller itself along with its edge count.
	/// </summary>
	public static void RaiseGloomEdgeEffect(GloomEdgeEffectMeshController controller, int edgeCount)
	{
		if (GloomEdgeEffect != null)
		{
			GloomEdgeEffect(controller, edgeCount);
		}
	}

	public delegate void SeafarerBuyHandler(string id);
	public static event SeafarerBuyHandler SeafarerBuy;
	public static void RaiseSeafarerBuy(string id)
	{
		if (SeafarerBuy != null)
		{
			SeafarerBuy(id);
		}
	}
	
	public delegate void SeafarerDeleteHandler(string id);
	public static event SeafarerDeleteHandler SeafarerDelete;
	public static void RaiseSeafarerDelete(string id)
	{
		if (SeafarerDelete != null)
		{
			SeafarerDelete(id);
		}
	}
	
	public delegate void SeafarerRentHandler(string id);
	public static event SeafarerRentHandler SeafarerRent;
	public static void RaiseSeafarerRent(string id)
	{
		if (SeafarerRent != null)
		{
			SeafarerRent(id);
		}
	}

	public delegate void TradingBuyItemHandler(string tab, string itemId, bool allianceOnly);
	public static event TradingBuyItemHandler TradingBuyItem;
	public delegate void  TradingBuyItemWithAmountHandler(string tab, string itemId, int amount, bool allianceOnly);
	public static event TradingBuyItemWithAmountHandler TradingBuyItemWithAmount;
	/// <summary>
	/// Raises two events in order: TradingBuyItem first, without the amount, then
	/// TradingBuyItemWithAmount. Handlers on both get the same purchase, and a handler that throws
	/// stops the second event.
	/// </summary>
	public static void RaiseTradingBuyItemWithAmount(string tab, string itemId, int amount, bool allianceOnly)
	{
		if (TradingBuyItem != null)
		{
			TradingBuyItem(tab, itemId, allianceOnly);
		}
		if (TradingBuyItemWithAmount != null)
		{
			TradingBuyItemWithAmount(tab, itemId, amount, allianceOnly);
		}
	}
	
	public delegate void TradingSellItemHandler(string itemId, int amount, bool allianceOnly);
	public static event TradingSellItemHandler TradingSellItem;
	/// <summary>
	/// amount and allianceOnly are forwarded unchanged for listing a sale.
	/// </summary>
	public static void RaiseTradingSellItem(string itemId, int amount, bool allianceOnly)
	{
		if (TradingSellItem != null)
		{
			TradingSellItem(itemId, amount, allianceOnly);
		}
	}
	
	public delegate void TradingCollectSaleHandler(string itemId, int amount, bool allianceOnly);
	public static event TradingCollectSaleHandler TradingCollectSale;
	/// <summary>
	/// Raised when sale proceeds are collected, with the same argument shape as a sale.
	/// </summary>
	public static void RaiseTradingCollectSale(string itemId, int amount, bool allianceOnly)
	{
		if (TradingCollectSale != null)
		{
			TradingCollectSale(itemId, amount, allianceOnly);
		}
	}

	public delegate void TradingExtraSlotsSpendHandler(string klass, int numSlot, int amount);
	public static event TradingExtraSlotsSpendHandler TradingExtraSlotsSpend;
	/// <summary>
	/// The slot argument is forwarded as the handler's numSlot parameter.
	/// </summary>
	public static void RaiseTradingExtraSlotsSpend(string klass, int slot, int amount)
	{
		if (TradingExtraSlotsSpend != null)
		{
			TradingExtraSlotsSpend(klass, slot, amount);
		}
	}

	public delegate void TradingExtraSlotsMoreInfoHandler(string klass);
	public static event TradingExtraSlotsMoreInfoHandler TradingExtraSlotsMoreInfo;
	public static void RaiseTradingExtraSlotsMoreInfo(string klass)
	{
		if (TradingExtraSlotsMoreInfo != null)
		{
			TradingExtraSlotsMoreInfo(klass);
		}
	}

	public delegate void UnlockHeroHandler(ProtoHero hero, int totalUnLocked);
	public static event UnlockHeroHandler UnlockHero;
	/// <summary>
	/// totalUnlocked is the running count supplied by the caller, not computed here.
	/// </summary>
	public static void RaiseUnlockHero(ProtoHero hero, int totalUnlocked)
	{
		if (UnlockHero != null)
		{
			UnlockHero(hero, totalUnlocked);
		}
	}
	
	public delegate void HeroRosterUpdateHandler();
	public static event HeroRosterUpdateHandler HeroRosterUpdate;
	public static void RaiseHeroRosterUpdate()
	{
		if (HeroRosterUpdate != null)
		{
			HeroRosterUpdate();
		}
	}
	
	public delegate void HeroIntroShownHandler();
	public static event HeroIntroShownHandler HeroIntroShown;
	public static void RaiseHeroIntroShown()
	{
		if (HeroIntroShown != null)
		{
			HeroIntroShown();
		}
	}

	public delegate void StorageUpgradeHandler(FarmStorageType type);
	public static event StorageUpgradeHandler StorageUpgrade;
	/// <summary>
	/// Carries only the storage type; handlers must read new capacities from elsewhere.
	/// </summary>
	public static void RaiseStorageUpgrade(FarmStorageType type)
	{
		if (StorageUpgrade != null)
		{
			StorageUpgrade(type);
		}
	}

	public delegate void ItemAddedToStorageHandler();
	public static event ItemAddedToStorageHandler ItemAddedToStorage;
	public static void RaiseItemAddedToStorage()
	{
		if (ItemAddedToStorage != null)
		{
			ItemAddedToStorage();
		}
	}
	
	public static event System.Action IAPDialogClosed;

	public static void RaiseIAPDialogClosed()
	{
		if(IAPDialogClosed != null)	IAPDialogClosed();
	}

	public delegate void DragonMerchantCompleteHandler(string bonusPearl, int bonusXP, string merchantId);
	public static event DragonMerchantCompleteHandler DragonMerchantComplete;
	public static void RaiseDragonMerchantComplete(string bonusPearl, int bonusXP, string merchantId)
	{
		if (DragonMerchantComplete != null)
		{
			DragonMerchantComplete(bonusPearl, bonusXP, merchantId);
		}
	}

	public delegate void FriendGiftAcceptedHandler();
	public static event FriendGiftAcceptedHandler FriendGiftAccepted;
	public static void RaiseFriendGiftAccepted()
	{
		if (FriendGiftAccepted != null)
		{
			FriendGiftAccepted();
		}
	}

	public delegate void OpenStorageUIHandler(FarmStorageType type);
	public static event OpenStorageUIHandler OpenStorageUI;
	public static void RaiseOpenStorageUI(FarmStorageType type)
	{
		if (OpenStorageUI != null)
		{
			OpenStorageUI(type);
		}
	}

	public static event System.Action<string, int> SellSiloItem;
	public static void RaiseSellSiloItem(string itemId, int amount)
	{
		if (SellSiloItem != null)
		{
			SellSiloItem(itemId, amount);
		}
	}

	public delegate void StorageDeleteResourceHandler(FarmStorageType type, string itemId, int amountDeleted);
	public static event StorageDeleteResourceHandler OnStorageDeleteResource;
	/// <summary>
	/// amountDeleted is passed as given; this class does not check that the item was present.
	/// </summary>
	public static void RaiseStorageDeleteResource(FarmStorageType type, string itemId, int amountDeleted)
	{
		if (OnStorageDeleteResource != null)
		{
			OnStorageDeleteResource(type, itemId, amountDeleted);
		}
	}

	public delegate void StorageUpgradeItemRequirementBuyoutHandler(string currency, int amount, int newCap, string buildingName, string resourceName);
	public static event StorageUpgradeItemRequirementBuyoutHandler OnStorageUpgradeItemBuyout;
	/// <summary>
	/// Forwards currency, amount, new capacity and names in the same order as the handler's
	/// parameters.
	/// </summary>
	public static void RaiseStorageUpgradeRequirementBuyout(string currency, int amount, int newCap, string buildingName, string resourceName )
	{
		if (OnStorageUpgradeItemBuyout != null)
		{
			OnStorageUpgradeItemBuyout(currency, amount, newCap,buildingName, resourceName);
		}
	} 
	
	public static event System.Action UITimerUpdate;
	/// <summary>
	/// Has no timing of its own; the caller decides how often UI timers refresh.
	/// </summary>
	public static void RaiseUITimerUpdate()
	{
		if(UITimerUpdate != null)
		{
			UITimerUpdate();
		}
	}
	 
	public static event System.Action PeriodicUpdate3Sec;

	/// <summary>
	/// The three-second interval is the caller's schedule; this method only raises the event once
	/// per call.
	/// </summary>
	public static void RaisePeriodicUpdate3Sec()
	{
		if(PeriodicUpdate3Sec != null)		PeriodicUpdate3Sec();
	}
	 
	public static event System.Action PeriodicUpdate9Sec;

	/// <summary>
	/// Like the three-second event, the interval depends entirely on when the caller raises it.
	/// </summary>
	public static void RaisePeriodicUpdate9Sec()
	{
		if(PeriodicUpdate9Sec != null)		PeriodicUpdate9Sec();
	}
	
	public static event System.Action<string, TreasureHuntingManager.Sector> TreasureHuntingSearch;
	/// <summary>
	/// Passes the selected sector value along with the event id.
	/// </summary>
	public static void RaiseTreasureHuntingSearch(string eventId, TreasureHuntingManager.Sector sector)
	{
		if (TreasureHuntingSearch != null)
		{
			TreasureHuntingSearch(eventId, sector);
		}
	}

	public static event System.Action<string> StartTreasureHunting;
	public static void RaiseStartTreasureHunting(string toolName)
	{
		if (StartTreasureHunting != null)
		{
			StartTreasureHunting(toolName);
		}
	}

	public static event System.Action<bool> TreasureHuntingChestReady;
	/// <summary>
	/// state is forwarded so handlers can show or hide the ready chest.
	/// </summary>
	public static void RaiseTreasureHuntingChestReady(bool state)
	{
		if (TreasureHuntingChestReady != null)
		{
			TreasureHuntingChestReady(state);
		}
	}

	public delegate void CheckMarkedAsCheaterHandler();
	public static event CheckMarkedAsCheaterHandler CheckMarkedAsCheater;
	public static void RaiseCheckMarkedAsCheater()
	{
		if (CheckMarkedAsCheater != null)
		{
			CheckMarkedAsCheater();
		}
	}
	#endregion
}
