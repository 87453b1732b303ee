using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Event merchant: builds delivery orders scaled to the player's event points, barn size and craft
/// times, and pays event points, experience and coins when they are filled.
/// </summary>
public class EventV2MerchantComponent : MerchantManagerComponent
{
	public const int SECONDS_PER_MINUTE = 60;
	public const string EVENT_MERCHANT_KEY = "EventMerchant";
	public const string EVENT_MERCHANT_ID_PREFIX = "Merchant_";

	public delegate void EventPointsAddedHandler(string eventID, int totalPoints, int addedPoints);
	public static event EventPointsAddedHandler OnEventPointsAdded;

	protected string _eventID;
	protected List<MerchantOffer> _jackpotOffers;
	
	private string trackTokenBase = "EventV2.";

	protected static void RaiseOnEventPointsAdded(string eventID, int totalPoints, int addedPoints)
	{
		if (OnEventPointsAdded != null)
		{
			OnEventPointsAdded(eventID, totalPoints, addedPoints);
		}
	}
	
	public string TrackTokenBase { get; protected set; }

	public string EventPointsKey { get; protected set; }

	public string ContextId { get; protected set; }

	public override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		if(!string.IsNullOrEmpty(merchantId))
			GetMerchant(string.Empty);
	}

	protected override void Init()
	{
		base.Init();
	}

	public virtual void Initialize(EventTypeV2Context context)
	{
		_eventID = context.ID;
		merchantId = GetMerchantId();
		_merchantData = SVProtoDatabase.GetDataByTypeAndId<ProtoMerchant>(merchantId);
	}
		
	public virtual string GetMerchantId()
	{
		return string.Empty;
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// variant of sell that has the same results - this should only be called if they have enough coins
	/// </summary>
	/// <param name="offer"></param> The merchant offer being sold.
	/// <param name="dooberStartPosition"></param> The location for doobers to originate from.
	public void PayToComplete(MerchantOffer offer, Vector3 dooberStartPosition, int payToCompleteCost, Action<MerchantOffer> callback = null)
	{
		string TRACK_TOKEN = trackTokenBase + "Complete";
		string costCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
		
		SVInventory inventory = InventoryHelper.Currency;
		// Stops early and opens the premium currency prompt when the player cannot afford the
		// completion.
		if (inventory.GetCount(costCurrency) < payToCompleteCost)
		{
			//If you don't have more than enough to complete the offer, show the gem store!
			SVEngineNotifications.RaiseNeedMorePremiumCurrency("merchant", TRACK_TOKEN, payToCompleteCost);
			return;
		}
		
		if (inventory.GetCount(costCurrency) >= payToCompleteCost)
		{
			// Currency is removed and the offer sold only after the player confirms; the callback
			// fires only then.
			InventoryHelper.ConfirmCurrencyDeduction(costCurrency, payToCompleteCost, inventory, TRACK_TOKEN, () =>
			{
				inventory.Remove(costCurrency, payToCompleteCost, TRACK_TOKEN, "merchant- " + offer.merchantId + ", offer- " + offer.itemId);
				
				if (_merchantData != null)		//track gem spent event
				{
					StatManager.Instance.TrackEconomy(-payToCompleteCost, costCurrency, "outflow", "buythrough_resources", "merchants", _merchantData.id, offer.itemId + "," + WellezoConvert.ToStringInvariant(offer.amount));
				}
				
				MerchantOffer resultOffer = Sell(offer, dooberStartPosition, true);
				if (callback != null)
				{
					callback(resultOffer);
				}
			});
		}
		else
		{
			if (callback != null)
			{
				callback(null);
			}
		}
	}

	/// <summary>
	/// Sells the items for the specified offer, and closes the offer. returns the new offer for that index
	/// </summary>
	/// <param name="offer"></param> The merchant offer being sold.
	/// <param name="dooberStartPosition"></param> The location for doobers to originate from.
	public override MerchantOffer Sell(MerchantOffer offer, Vector3 dooberStartPosition, bool isPayToComplete)
	{
		// A paid completion skips taking the requested items from the player.
		string TRACK_TOKEN = (isPayToComplete ? "PayToComplete" : "Sell");

		// always need to remove the item 
		if (!isPayToComplete)
			InventoryHelper.Currency.Remove(offer.itemId, offer.amount, TRACK_TOKEN, "player sold items to finish offer for merchant-" + offer.merchantId);

		// spray out the event points
		int boost = 0;
		string eventPointsKey = EventPointsKey;
		// Without an event points key nothing is paid or replaced and null is returned, though the
		// items have already been removed.
		if (string.IsNullOrEmpty(eventPointsKey))
			return null;
		UIHelper.DooberReward(eventPointsKey, BoostManager.ApplyBoost(offer.points, BoostModifierType.EventPoints), dooberStartPosition, boost++);

		// spray out the experience, doesn't matter if we are paying to complete or not
		int xp = offer.xp + offer.xpBonus;	//master offer bonus is flat, not bounded by multipliers
		UIHelper.DooberReward("xp", xp, dooberStartPosition, boost++);
		StatManager.Instance.TrackCount("game_actions", "xp", "events", offer.merchantId, offer.itemId + "," + offer.amount, WellezoConvert.ToStringInvariant(xp), 1);

		int productionBonusXP = xp;
		int productionBonusXPOnly = productionBonusXP - xp;
		if(productionBonusXPOnly > 0)
		{
			UIHelper.DooberReward("xp", productionBonusXPOnly, dooberStartPosition, boost++);
		}

		// spray out the base coins
		UIHelper.DooberReward((string)SVProtoDatabase.GetSetting("SoftCostCurrency"), offer.coinPrice, dooberStartPosition, boost++);

		//This total bonus coins - and should spray them out as a reward like the other currency
		int totalBonus = MasteryManager.CalculateBonusCoins(offer);
		if (totalBonus > 0)
			UIHelper.DooberReward((string)SVProtoDatabase.GetSetting("SoftCostCurrencyBonus"), totalBonus, dooberStartPosition, boost++);

		//Calculate the BERP bonus
		int totalCoins = offer.coinPrice + totalBonus;
		int berpBonus = totalCoins - (offer.coinPrice + totalBonus);
		if(berpBonus > 0)
		{
			UIHelper.DooberReward((string)SVProtoDatabase.GetSetting("SoftCostCurrencyBonus"), berpBonus, dooberStartPosition, boost++);
		}

		// Call base merchant manager to close offer and add coins, and any other framework things
		base.Sell(offer, dooberStartPosition, isPayToComplete);
		
		// The sold slot is refilled at once with an active offer at the same index.
		return GetNewOfferAtIndex(offer.index, TRACK_TOKEN, true);
	}

	// Sell above takes the goods and pays for the offer itself.
	protected override void PayForOffer(MerchantOffer offer, Vector3 dooberStartPosition, bool isPayToComplete)
	{
	}

	public void SkipOffer(MerchantOffer offer)
	{
		// A skipped slot is refilled in the wait state and stays closed until its wait time runs
		// out.
		GetNewOfferAtIndex(offer.index, "SkipOffer", false);
	}

	/// <summary>
	/// This is for paying to skip the wait timer - this will close the offer and replace it with a new one.
	/// </summary>
	/// <param name="offer"></param> The merchant offer being skipped.
	public void PayToSkipCooldown(MerchantOffer offer, int cooldownSecondsLeft, int cooldownSkipCost)
	{
		string TRACK_TOKEN = trackTokenBase + "PayToSkipCooldown";

		SVInventory inventory = InventoryHelper.Currency;
		string costCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
		if (inventory.GetCount(costCurrency) < cooldownSkipCost)
		{
			SVEngineNotifications.RaiseNeedMorePremiumCurrency("merchant", "speedup_offer_timer", cooldownSkipCost);
			return;
		}

		InventoryHelper.ConfirmCurrencyDeduction(costCurrency, cooldownSkipCost, inventory, "MerchantOfferWaitBuyThrough", () => 
		{
			StatManager.Instance.TrackEconomy(-cooldownSkipCost, costCurrency, "outflow", TRACK_TOKEN, "merchants", offer.merchantId, WellezoConvert.ToStringInvariant(cooldownSecondsLeft));
			StatManager.Instance.TrackCount("game_actions", offer.merchantId, TRACK_TOKEN, WellezoConvert.ToStringInvariant(cooldownSecondsLeft), 1);

			inventory.Remove(costCurrency, cooldownSkipCost, TRACK_TOKEN, " paid to skip cooldown for merchant- " + offer.merchantId + ", order- " + offer.orderId);
			GetNewOfferAtIndex(offer.index, TRACK_TOKEN, true);
		});
	}


	private void Update()
	{
		if (_merchantData == null || _merchantOffers == null)
		{
			return;
		}
		for (int i = 0; i < _merchantOffers.Count; i++)
		{
			MerchantOffer offer = _merchantOffers[i];
			// refresh the timer if it has expired
			if (offer.dismissTime - SVTime.CurrentUnix() <= 0)
			{
				string TRACK_TOKEN = (offer.state == WAIT_STATE ? "NewOffer" : "Expired"); //if wait_state, name it NewOffer, else its expired
				GetNewOfferAtIndex(offer.index, TRACK_TOKEN, true);
			}
		}
	}
	
	public int TotalPoints
	{
		get 
		{
			SVInventory inv = InventoryHelper.Currency;
			if (inv == null || string.IsNullOrEmpty(EventPointsKey))
				return 0;
			return inv.GetCount(EventPointsKey);
		}
	}

	/// <summary>
	/// Determines whether an offer is completable, that is, you have the resources for it and it's not in a wait state.
	/// </summary>
	/// <returns><c>true</c> if this instance is offer completable the specified offerIndex; otherwise, <c>false</c>.</returns>
	/// <param name="offerIndex">Offer index.</param>
	public bool IsOfferCompletable(int offerIndex)
	{
		SVInventory inv = InventoryHelper.Currency;
		if(inv == null)
			return false;

		// A negative index is not guarded and would throw.
		if (offerIndex >= _merchantOffers.Count)
			return false;

		MerchantOffer offer = _merchantOffers[offerIndex];
		int currentCount = inv.GetCount(offer.itemId);
		int maxCount = offer.amount;

		return offer.state != WAIT_STATE && currentCount >= maxCount;
	}

	public override void RefreshOffers()
	{
		bool isDirty = false;
		if (_merchantOffers == null || _merchantData == null)
		{
			return;
		}
		// Adds offers up to maxOffers, or removes random ones down to it; null offers from an
		// empty pool are dropped.
		if (_merchantOffers.Count < _merchantData.maxOffers)
		{
			int offersToAdd = _merchantData.maxOffers - _merchantOffers.Count;
			for (int i = 0; i < offersToAdd; i++)
			{
				MerchantOffer offer = GetNewOffer();
				if (offer != null)
				{
					_merchantOffers.Add(offer);
					isDirty = true;
				}
			}
		}
		else if (_merchantOffers.Count > _merchantData.maxOffers)
		{
			int offersToRemove = _merchantOffers.Count - _merchantData.maxOffers;
			for (int i = 0; i < offersToRemove; i++)
			{
				// Random.Range with ints excludes the upper bound, so the last offer is never
				// picked for removal.
				_merchantOffers.RemoveAt(UnityEngine.Random.Range(0, _merchantOffers.Count - 1));
				isDirty = true;
			}
		}


		SortOffers();
		
		// Set the index for current sorted _merchantOffers (slot number stored in model value for display)
		for (int i = 0; i < _merchantOffers.Count; ++i)
		{
			_merchantOffers[i].index = i;
		}

		if(isDirty)
			UpdateOfferData();

	}

	protected override bool ValidateOffer(MerchantOffer offer)
	{
		//This method checks to ensure there isn't a merchant offer already in progress for the offer being validated.
		if (_merchantOffers.Count(n => n.id == offer.id) > 0)
			return false;

		return true;
	}

	/// <summary>
	/// Replaces the offer in a slot; an index outside the list still builds and returns an offer
	/// but stores none.
	/// </summary>
	public MerchantOffer GetNewOfferAtIndex(int oldOfferIndex, string trackClass, bool isActiveImmediately)
	{
		bool oldOfferValid = _merchantOffers != null && oldOfferIndex >= 0 && oldOfferIndex < _merchantOffers.Count;
		MerchantOffer oldOffer = null;

		if(oldOfferValid)
			oldOffer = _merchantOffers[oldOfferIndex];

		if(oldOffer != null)
		{
			TrackOffer(oldOffer, trackClass);
		}

		MerchantOffer offer = GetNewOffer(oldOfferIndex);
		// When GetNewOffer finds no offer the slot is left as it is.
		if (offer == null)
			return null;
		offer.index = oldOfferIndex;

		offer.state = isActiveImmediately ? string.Empty : WAIT_STATE;

		if(!isActiveImmediately)
			offer.dismissTime = SVTime.CurrentUnix() + GetWaitSeconds();

		if(oldOfferValid)
			_merchantOffers[oldOfferIndex] = offer;

		UpdateOfferData();
		return offer;
	}

	public override MerchantOffer GetNewOffer(int oldOfferIndex = -1, bool isDismiss = false)
	{
		// Base picks from the pool BuildOfferPool made, which also refills _jackpotOffers before
		// this check.
		MerchantOffer offer = base.GetNewOffer(oldOfferIndex, isDismiss);

		// do jackpot check
		if (_jackpotOffers.Count > 0)
		{
			// Jackpot_Chance is a percent; 25 gives a 0.25 chance per new offer, and 0 while a
			// jackpot is already on the board.
			float chance = (GetEventTuningValue("Jackpot_Chance") / 100f);
			foreach (MerchantOffer existingOffer in _merchantOffers)
			{
				if (existingOffer.isJackpot)
				{
					// If one has already been granted, don't override
					chance = 0;
					break;
				}
			}

			if (UnityEngine.Random.value < chance)
			{
				int randomJackpotIndex = UnityEngine.Random.Range(0, _jackpotOffers.Count);
				offer = _jackpotOffers[randomJackpotIndex];
			}
		}

		if(offer == null)
			return null;

		offer.merchantId = merchantId;
		SetDismissTime(offer);
		TrackOffer(offer, "NewOffer");

		return offer;
	}

	protected void SetDismissTime(MerchantOffer offer)
	{
		if (offer != null)
		{
			// Uses the feature-offset clock so merchant time can be shifted apart from the rest of
			// the game.
			offer.dismissTime = SVTime.CurrentUnixWithFeatureOffset(EVENT_MERCHANT_KEY) + offer.duration;
		}
	}

	public void TrackOffer(MerchantOffer offer, string trackClass)
	{
		if(offer != null)
			StatManager.Instance.TrackCount("game_actions", offer.merchantId, trackTokenBase + trackClass, offer.itemId, WellezoConvert.ToStringInvariant(offer.amount), WellezoConvert.ToStringInvariant(offer.points), 1);
	}

	public int GetEventTuningValue(string protoID)
	{
		// Tuning ids are the event id, an underscore and the name, so one merchant class serves
		// every event.
		ProtoExpression exp = (ProtoExpression)TuningManager.Instance.GetProtoTuning(_eventID + "_" + protoID);
		return TuningManager.Instance.EvaluateTuningValue(exp);
	}

	public ProtoTuning GetEventProtoTuning(string protoID)
	{
		return TuningManager.Instance.GetProtoTuning(_eventID + "_" + protoID);
	}

	/// <summary>
	/// Builds one round of offers sized to a random event point target and lowers that target until
	/// at least one source fits.
	/// </summary>
	protected override List<MerchantOffer> BuildOfferPool(bool shuffle = true)
	{
		List<MerchantOffer> pool = new List<MerchantOffer>(0);
		_jackpotOffers = new List<MerchantOffer>(0);

		if(_merchantData == null || _merchantData.sources == null)
		{
			return pool;
		}

		// base TOR, in seconds
		int maxTimeToComplete = GetEventTuningValue("EventOffer_MaxStackTimeToComplete") * SECONDS_PER_MINUTE;

		// base SOS, in order to ignore decay
		int maxStackSize = GetEventTuningValue("EventOffer_MaxStackCap");

		// Set up the target event point calculations
		// Uses EventPointsBase as a target for the highest value before throttling it, then determines other offer event points from MedianLimit and ToVMedianRatio
		int targetEventPointsBase = (int)GetEventProtoTuning("EventOffer_MedianLimit");
		int smallestOrderEPMin = GetEventTuningValue("EventOffer_SmallestOrderEPMin");
		int smallestOrderEPMax = GetEventTuningValue("EventOffer_SmallestOrderEPMax");
		int ePToVMedianRatio = GetEventTuningValue("EventOffer_EventPointsToVMedianRatio");
		int vRangeToVMedianRatio = GetEventTuningValue("EventOffer_VRangeToVMedianRatio");

		// Finish Barn In % 
		// Wishes.MEDIAN_BARN_CAP 
		// base EventOffer_BarnCapPercent, in the case a storage upgrade is processed mid event
		float barnCapPercent = GetEventTuningValue("EventOffer_BarnCapPercent") / 100f;

		// WISHBOAT_VALUE_LIMIT
		// In case of progression being over event point target, throws the smallest value offer so there is a possibility the player gets what they want
		// base TargetRetryPercent for finding a good offer if median triple value is unobtainable (cost % may be over target)
		float targetRetryPercent = GetEventTuningValue("EventOffer_TargetRetryPercent") / 100f;
		
		int playerLevel = SVLevelManager.Instance.Level;
		int barnLimit = FarmStorageManager.Instance.CurrentItemLimit(FarmStorageType.Barn);
		int totalPoints = TotalPoints;
		// With 1200 points and a ratio of 10, this gives 120, capped by the median limit; a ratio
		// of 0 throws.
		int eventPointsForBase = totalPoints / ePToVMedianRatio;
		int maxEventPoints = Math.Min(eventPointsForBase, targetEventPointsBase);
		int maxItemAmount = Math.Min(maxStackSize, Mathf.RoundToInt(barnLimit * barnCapPercent));
		
		// determine a tuned min and max target from the base max and vrange to median ratio
		float targetMedianEventPointsMin = Mathf.Max(smallestOrderEPMin, maxEventPoints - ((float)maxEventPoints / vRangeToVMedianRatio / 2));
		float targetMedianEventPointsMax = Mathf.Max(smallestOrderEPMax, maxEventPoints + ((float)maxEventPoints / vRangeToVMedianRatio / 2));			
		// Keeps min no greater than max so Random.Range gets a valid span.
		targetMedianEventPointsMin = Mathf.Min(targetMedianEventPointsMin, targetMedianEventPointsMax);

		// now we determine an actual target event points
		float targetEventPoints = UnityEngine.Random.Range(targetMedianEventPointsMin, targetMedianEventPointsMax);

		// Get all possible offers
		// While loop ensures at least one offer is calculated per request, then reduces the event points target if it can't find one (throttling down the event points)
		while (targetEventPoints > 1 && pool.Count < 1)
		{
			foreach (ProtoMerchantSource source in _merchantData.sources)
			{
				// Get Inventory Item Info
				if(!source.customRequirement.EvaluateOrDefault(true))
					continue;

				ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(source.itemId);
				
				if (item == null)
				{
					continue;
				}

				// Cull by Constraints
				if (!item.showInStorage || item.levelUnlock > playerLevel)
				{					
					continue;
				}
				if (totalPoints < source.minPoints)
				{
					continue;
				}
				if (source.maxPoints > 0 && totalPoints > source.maxPoints)
				{
					continue;
				}
				if (_merchantData.checkCraftingAbility && !item.CanCraft())
				{
					continue;
				}
				// Throw an offer out if the item amount is greater than what the player can safely store in their barn before expansions, proper way to check for safety
				int itemAmount = Mathf.RoundToInt(Mathf.Ceil(targetEventPoints / source.points));
				if (itemAmount > maxItemAmount)
				{
					continue;
				}
				// Throws the offer out if it's time to Craft is greater than the TuningValue SO . 
				int itemTimeToComplete = Mathf.RoundToInt(targetEventPoints / source.points) * item.creationTimeSeconds;
				if (itemTimeToComplete > maxTimeToComplete)
				{
					continue;
				}

				// Special pre-conditions met above this
				// All if conditions true, add corresponding offers to pool
				// Create Offer
				if(source.isJackpot)
				{
					_jackpotOffers.Add(BuildSingleOffer(item, source, targetEventPoints));
				}
				else
				{
					//Skip the offer if it already exists in the _merchantOffers, it can otherwise occur since the pool is rebuilt each time one ends.
					bool bSkipOffer = false;
					
					// Items already on the board are kept out of the normal pool; jackpot offers
					// do not get this check.
					for (int i = 0; i < _merchantOffers.Count; i++)
					{
						if (item.id == _merchantOffers[i].itemId)
						{
							bSkipOffer = true;
						}
					}
					
					if(bSkipOffer)
					{
						continue;
					}

					pool.Add(BuildSingleOffer(item, source, targetEventPoints));
				}
			}

			targetEventPoints *= targetRetryPercent;	// throttle down the fixed desired points, for next loop
		}		

		if (shuffle)
		{
			pool = SortOfferPool(pool);
		}

		return pool;
	}
	
	protected override List<MerchantOffer> SortOfferPool(List<MerchantOffer> offerPool)
	{
		foreach (MerchantOffer offer in offerPool)
		{
			// Weighting each chance by a random factor draws offers randomly, still favouring high
			// chances.
			offer.chances *= UnityEngine.Random.Range(0f, 1f);
		}
		offerPool = offerPool.OrderByDescending(o => o.chances).ToList();
		return offerPool;
	}

	protected virtual float GetOfferPoints(float inputPoints)
	{
		return inputPoints;
	}

	protected virtual MerchantOffer BuildSingleOffer(ProtoInventoryItem item, ProtoMerchantSource source, float targetEventPoints)
	{
		int minTimeToComplete = GetEventTuningValue("EventOffer_MinStackTimeToComplete") * SECONDS_PER_MINUTE;
		int maxTimeToComplete = GetEventTuningValue("EventOffer_FinalTimeCap") * SECONDS_PER_MINUTE;
		float timeExtraPercentage = 1.0f + (GetEventTuningValue("EventOffer_ExtraTimePercentage") / 100f);
		// Percent values: 150 gives 1.5x points.
		float jackpotMultiplier = (TuningManager.GetDynamicTuningValue("JackpotMultiplier") / 100f);
		float offerPointMultiplier = source.pointMultiplier / 100f;

		offerPointMultiplier = GetOfferPoints(offerPointMultiplier);

		if(source.isJackpot && jackpotMultiplier > 0)
		{
			offerPointMultiplier *= jackpotMultiplier;
		}

		// A zero or negative multiplier falls back to 1 so an offer never pays no points.
		if(offerPointMultiplier <= 0)
			offerPointMultiplier = 1;

		MerchantOffer offer = base.BuildSingleOffer(item, source);
		offer.amount = Mathf.RoundToInt(Mathf.Ceil(targetEventPoints / source.points));
		// 3 items at 100 points with a 1.5 multiplier gives 450 points.
		offer.points = Mathf.RoundToInt( offer.amount * source.points * offerPointMultiplier);
		// Duration is craft time from scratch plus the extra percent, held between the min and
		// final caps.
		offer.duration = Mathf.Clamp(Mathf.RoundToInt(offer.amount * item.creationTimeFromScratchSeconds * timeExtraPercentage), minTimeToComplete, maxTimeToComplete);
		offer.coinPrice = item.value() * offer.amount;
		// A goldBonusMultiplier of 1.2 on a 500 coin price gives a bonus of 100.
		offer.bonus = Mathf.RoundToInt(( _merchantData.goldBonusMultiplier - 1) * offer.coinPrice);
		offer.isJackpot = source.isJackpot;
		offer.merchantId = source.merchantId;
		
		return offer;
	}

	public override BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary bSuperDic = base.GetBlobDataToSave ();

		return bSuperDic;
	}

	public override void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		base.RestoreFromBlobData(membersAndValues);
	}
}
