/*
 * Each event has a Raise method that invokes it only when it has subscribers, so raising an event
 * that has none does nothing. Handlers run synchronously on the raising thread, in the order they
 * subscribed, and an exception in one skips the rest and propagates to the raiser. The events are
 * static, so a handler stays subscribed until it is removed, even after its object is destroyed;
 * listeners should unsubscribe when they go away.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Zdk;

/// <summary>
/// The game's notification hub: systems raise events here and any listener subscribes, so that
/// neither side needs to know the other.
/// </summary>
public static class SVEngineNotifications
{
	/// <summary>
	/// updateHud is optional in the delegate itself, so a direct invocation may leave it out and
	/// gets true.
	/// </summary>
	public delegate void ResourceChangedHandler(string inventoryName, string itemName, int amount, int delta, bool updateHud = true);
	public delegate void QuestEventHandler(string questId, SVQuestEventType eventType);
	/// <summary>
	/// Handlers receive only this flag, passed through unchanged from RaiseFriendsDataUpdated.
	/// </summary>
	public delegate void FriendsDataUpdatedHandler(bool error);
	public delegate void PanelSnappedHandler(GameObject panel, GameObject snappedObject);

	public static event ResourceChangedHandler ResourceChanged;
	public static event QuestEventHandler QuestEvent;
	public static event FriendsDataUpdatedHandler FriendsDataUpdated;
	public static event PanelSnappedHandler PanelSnapped;
	public static event Action InvitableFriendsDataUpdated;
	public static event Action GameDidLoad;
	public static event Action PeriodicUpdate3sec;
	public static event Action<bool> FirstTimeIntroViewed;
	public static event Action<string, GameObject> Sound;
	/// <summary>
	/// The arguments, in order, are the stats class, the stats family, the amount and a cancel
	/// callback that may be null. SVFastFinish.Pay raises this event with no callback, so handlers
	/// must null-check it before calling it.
	/// </summary>
	public static event Action<string, string, int, Action> NeedMorePremiumCurrency;
	public static event Action<string, string, int, Action> NeedMoreSoftCurrency;
	/// <summary>
	/// The currency id comes first, then the amount, as RaisePremiumCurrencyPurchased takes them.
	/// </summary>
	public static event Action<string, int> PremiumCurrencyPurchased;
	public static event Action EnablePurchaseEvent;
	public static event Action DisablePurchaseEvent;
	public static event Action QuestsLoaded;
	public static event Action QuestHooks;
	public static event Action<string, bool> QuestVisible;
	public static event Action<string> QuestCompleteEvent;
	public static event Action<ProtoQuest, ProtoQuestTask> QuestTaskCompleteEvent;
	public static event Action<string> FTUEComplete;
	/// <summary>
	/// The arguments are the action path, the object type and the object path, in the order
	/// RaiseStoryPosted takes them.
	/// </summary>
	public static event Action<string, string, string> StoryPostedEvent;
	public static event Action<string> EntityStored;
	public static event Action<string> EntityUnstored;
	public static event Action<string> EntitySell;
	public static event Action<GameObject, bool> PlacementDone;
	public static event Action<string> AchievementCompleted;
	public static event Action<string, string> AlertAdd;
	public static event Action AlertManagerUpdate;
	public static event Action<string> UICloseDialog;
	public static event Action<bool> UIFrozen;
	/// <summary>
	/// The session comes first, then the flag that RaiseAuthenticate receives as autoFlag.
	/// </summary>
	public static event Action<WellezoUsersession, bool> Authenticate;
	/// <summary>
	/// The arguments are the reason, the currency, the amount and the item description, in
	/// RaiseInventoryCurrencyChanged's order.
	/// </summary>
	public static event Action<string, string, int, string> InventoryCurrencyChangedEvent;
	public static event Action<string, int> InventoryCurrencyClampedEvent;
	public static event Action CruiseShipStarted;
	public static event Action CruiseShipEnded;
	public static event Action ExperimentsPulled;
	public static event Action ExperimentsFirstPulled;
	public static event Action NewExperimentOverrides;
	public static event Action NeedToUpdateHeroHouses;

	/// <summary>
	/// updateHud is forwarded as given, and leaving it out sends true, so a caller that wants the
	/// change kept off the HUD must pass false.
	/// </summary>
	public static void RaiseResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (ResourceChanged != null) ResourceChanged(inventoryName, itemName, amount, delta, updateHud);
	}

	public static void RaiseInventoryCurrencyChanged(string reason, string currency, int amount, string itemDescription)
	{
		if (InventoryCurrencyChangedEvent != null) InventoryCurrencyChangedEvent(reason, currency, amount, itemDescription);
	}

	public static void RaiseInventoryCurrencyClamped(string currency, int amount)
	{
		if (InventoryCurrencyClampedEvent != null) InventoryCurrencyClampedEvent(currency, amount);
	}

	public static void RaiseAchievementCompleted(string achievementId)
	{
		if (AchievementCompleted != null) AchievementCompleted(achievementId);
	}

	public static void RaiseGameDidLoad()
	{
		if (GameDidLoad != null) GameDidLoad();
	}

	public static void RaisePeriodicUpdate3sec()
	{
		if (PeriodicUpdate3sec != null) PeriodicUpdate3sec();
	}

	public static void RaiseAuthenticate(WellezoUsersession session, bool autoFlag)
	{
		if (Authenticate != null) Authenticate(session, autoFlag);
	}

	/// <summary>Tells listeners that the first-time intro starts (or, with false, that it was seen to the end).</summary>
	public static void RaiseFirstTimeIntro(bool isStart = true)
	{
		if (FirstTimeIntroViewed != null) FirstTimeIntroViewed(isStart);
	}

	public static void RaisePanelSnapped(GameObject panel, GameObject snappedObject)
	{
		if (PanelSnapped != null) PanelSnapped(panel, snappedObject);
	}

	public static void RaiseAlertManagerUpdate()
	{
		if (AlertManagerUpdate != null) AlertManagerUpdate();
	}

	public static void RaiseSound(string soundName, GameObject source = null)
	{
		// source defaults to null and is passed on as it is, so Sound handlers must accept a sound
		// with no source object.
		if (Sound != null) Sound(soundName, source);
	}

	public static void RaiseNeedMorePremiumCurrency(string statsClass, string statsFamily, int amount, Action cancelCallback = null)
	{
		// cancelCallback is forwarded even when it is null, and if no handler calls it, the
		// caller's cancel path never runs.
		if (NeedMorePremiumCurrency != null) NeedMorePremiumCurrency(statsClass, statsFamily, amount, cancelCallback);
	}

	public static void RaiseNeedMoreSoftCurrency(string statsClass, string statsFamily, int amount, Action cancelCallback = null)
	{
		if (NeedMoreSoftCurrency != null) NeedMoreSoftCurrency(statsClass, statsFamily, amount, cancelCallback);
	}

	public static void RaisePremiumCurrencyPurchased(string currencyId, int amount)
	{
		if (PremiumCurrencyPurchased != null) PremiumCurrencyPurchased(currencyId, amount);
	}

	public static void RaiseEnablePurchase()
	{
		if (EnablePurchaseEvent != null) EnablePurchaseEvent();
	}

	/// <summary>
	/// This raises DisablePurchaseEvent, the counterpart of RaiseEnablePurchase. Nothing here
	/// records which of the two was raised last, so a late subscriber cannot learn the current
	/// state.
	/// </summary>
	public static void RaiseDiablePurchase()
	{
		if (DisablePurchaseEvent != null) DisablePurchaseEvent();
	}

	public static void RaiseQuestsLoaded()
	{
		// QuestsLoaded and QuestHooks are separate events, and this class sets no order between
		// them, so each caller decides the sequence.
		if (QuestsLoaded != null) QuestsLoaded();
	}

	public static void RaiseQuestHooks()
	{
		if (QuestHooks != null) QuestHooks();
	}

	public static void RaiseQuestEvent(string questId, SVQuestEventType eventType)
	{
		if (QuestEvent != null) QuestEvent(questId, eventType);
	}

	public static void RaiseQuestVisible(string questId, bool visible)
	{
		if (QuestVisible != null) QuestVisible(questId, visible);
	}

	public static void RaiseQuestCompleteEventHandler(string questId)
	{
		// Despite its name, this raises QuestCompleteEvent and not QuestEvent, so a caller whose
		// listeners need both must make both calls.
		if (QuestCompleteEvent != null) QuestCompleteEvent(questId);
	}

	public static void RaiseQuestTaskCompleteEvent(ProtoQuest quest, ProtoQuestTask task)
	{
		// The quest and task records themselves are passed, not their ids, so handlers can read
		// their data directly.
		if (QuestTaskCompleteEvent != null) QuestTaskCompleteEvent(quest, task);
	}

	public static void RaiseFTUEComplete(string questId)
	{
		// FTUEComplete handlers receive the quest id given here.
		if (FTUEComplete != null) FTUEComplete(questId);
	}

	public static void RaiseStoryPosted(string actionPath, string objectType, string objectPath)
	{
		if (StoryPostedEvent != null) StoryPostedEvent(actionPath, objectType, objectPath);
	}

	public static void RaiseEntityUnstored(string itemId)
	{
		if (EntityUnstored != null) EntityUnstored(itemId);
	}

	public static void RaiseEntityStored(string itemId)
	{
		// Storing and unstoring raise separate events, and each hands on only the item id.
		if (EntityStored != null) EntityStored(itemId);
	}

	public static void RaiseEntitySell(string itemId)
	{
		if (EntitySell != null) EntitySell(itemId);
	}

	/// <summary>An object held for placing was put down (true) or its placing was given up (false).</summary>
	public static void RaisePlacementDone(GameObject item, bool result)
	{
		if (PlacementDone != null) PlacementDone(item, result);
	}

	public static void RaiseFriendsDataUpdated(bool error)
	{
		if (FriendsDataUpdated != null) FriendsDataUpdated(error);
	}

	public static void RaiseAlertAdd(string id, string category)
	{
		if (AlertAdd != null) AlertAdd(id, category);
	}

	public static void RaiseUICloseDialog(string dialogId)
	{
		// Raising this closes nothing by itself; it only tells handlers the dialog id.
		if (UICloseDialog != null) UICloseDialog(dialogId);
	}

	public static void RaiseCruiseShipStarted()
	{
		if (CruiseShipStarted != null) CruiseShipStarted();
	}

	public static void RaiseCruiseShipEnded()
	{
		if (CruiseShipEnded != null) CruiseShipEnded();
	}

	public static void RaiseExperimentsPulled()
	{
		if (ExperimentsPulled != null) ExperimentsPulled();
	}

	public static void RaiseExperimentsFirstPulled()
	{
		// Raising this does not raise ExperimentsPulled, so a caller that wants both sets of
		// listeners told must call both methods.
		if (ExperimentsFirstPulled != null) ExperimentsFirstPulled();
	}

	public static void RaiseNewExperimentOverrides()
	{
		if (NewExperimentOverrides != null) NewExperimentOverrides();
	}

	public static void RaiseNeedToUpdateHeroHouses()
	{
		// The event carries no arguments, so handlers must read the hero-house state themselves.
		if (NeedToUpdateHeroHouses != null) NeedToUpdateHeroHouses();
	}
}
