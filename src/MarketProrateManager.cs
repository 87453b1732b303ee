/*
 * Applies timed percentage discounts to market items from a JSON server setting. Once entities
 * have loaded, MarketProrateManager parses the setting into one MarketItemProrates per item id,
 * each holding a list of discount windows. MarketItemProrates.refresh finds the window active now,
 * writes discounted costs into the item's currentPurchaseCosts or clears them, and schedules a
 * callback for when that window ends. The last applied discount per item is kept in the user blob
 * and restored before refreshing, so an alert is raised only when a positive discount differs from
 * the saved one.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds every discount window for one market item and keeps that item's currentPurchaseCosts in
/// line with the window active now.
/// </summary>
public class MarketItemProrates
{
	public string itemId;
	public ProtoMarketItem item;
	public List<MarketItemProrate> prorates;

	/// <summary>
	/// Kept so a pending end-of-window callback can be killed when the end time changes.
	/// </summary>
	protected SchedulerProcess _currentProrateEndSchedulerProcess;
	/// <summary>
	/// Set to -1 by refresh when no window is active, so NeedsSave is then false.
	/// </summary>
	public int lastDiscount = 0;
	public long lastCurrentProrateEndTime = 0;
	/// <summary>
	/// A single discount window. Times are Unix values compared with SVTime.CurrentUnix, and a
	/// timeEnd of -1 means the window stays open.
	/// </summary>
	public class MarketItemProrate
	{
		public int discount;
		public long timeStart;
		public long timeEnd;
		/// <summary>
		/// Sorts by ascending start time with null entries placed last.
		/// </summary>
		public static int StartTimeCompare(MarketItemProrate a, MarketItemProrate b)
		{
			if (a == null)
			{
				if (b == null) return 0;
				return 1;
			}
			if (b == null) return -1;
			if (a.timeStart < b.timeStart) return -1;
			if (a.timeStart == b.timeStart) return 0;
			return 1;
		}
	}
	/// <summary>
	/// An unknown id is logged, and refresh then does nothing for this entry.
	/// </summary>
	public MarketItemProrates(string inItemId)
	{
		itemId = inItemId;
		item = SVProtoDatabase.GetDataByTypeAndId<ProtoMarketItem>(itemId);
		if (item == null)
		{
			SVDebugLog.SplunkLogError("MarketItemProrates item=" + itemId + " not found in protodb");
		}
		prorates = new List<MarketItemProrate>();
	}
	public void addProrate(MarketItemProrate prorate)
	{
		prorates.Add(prorate);
	}
	/// <summary>
	/// Picks the time at which the current state next changes. An ended window uses its own timeEnd
	/// when positive; otherwise the start of the next window, or -1 when there is none or the next
	/// window is this one.
	/// </summary>
	public long getEndTime(MarketItemProrate prorate, MarketItemProrate nextProrate)
	{
		if (prorate == null)
		{
			if (nextProrate != null)
			{
				return nextProrate.timeStart;
			}
			return -1;
		}
		if (prorate.timeEnd > 0)
		{
			return prorate.timeEnd;
		}
		if (nextProrate != null && nextProrate != prorate)
		{
			return nextProrate.timeStart;
		}
		return -1;
	}

	/// <summary>
	/// Recomputes the active discount, reschedules the end callback if the end time moved, raises
	/// an alert and requests a save if the discount changed, then rewrites the item's costs.
	/// </summary>
	public void refresh()
	{
		if (item == null)
		{
			return;
		}
		MarketItemProrate currentProrate, nextProrate;
		int currentDiscount = getCurrentDiscount(out currentProrate, out nextProrate);

		long currentProrateEndTime = getEndTime(currentProrate, nextProrate);
		if (lastCurrentProrateEndTime != currentProrateEndTime)
		{
			if (_currentProrateEndSchedulerProcess != null)
			{
				_currentProrateEndSchedulerProcess.Kill();
				_currentProrateEndSchedulerProcess = null;
			}
			if (currentProrateEndTime > 0)
			{
				Scheduler scheduler = SchedulerManager.Instance.Scheduler();
				// Converts seconds to milliseconds; for example, an end 120 seconds from now
				// schedules the callback 120000 ms ahead.
				_currentProrateEndSchedulerProcess = scheduler.CancellableOneTimeCallbackRelative((currentProrateEndTime - SVTime.CurrentUnix()) * 1000, OnCurrentProrateExpired);
			}
			lastCurrentProrateEndTime = currentProrateEndTime;
		}
		if (lastDiscount != currentDiscount)
		{
			// An alert fires only for a positive new discount, but a save is requested on every
			// change, including a drop to -1.
			if (currentDiscount > 0)
			{
				IProtoMarketItem newItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemId);
				SVAlertManager.AddAlert((newItem as ProtoData).id, ((MarketCategory)newItem.marketCategory).ToStringInvariant());
			}
			lastDiscount = currentDiscount;
			SVGameManager.RequestSaveUserBlob();
		}
		if (currentDiscount > 0)
		{
			KeyValuePair<string, int>[] discountedCosts = new KeyValuePair<string, int>[item.purchaseCosts.Length];
			for (int i=0;i<discountedCosts.Length;i++)
			{
				int costReal = item.purchaseCosts[i].Value;
				// The result is truncated toward zero. For example, 200 at 25% gives 150, and 99
				// at 33% gives 66.
				int costDiscounted = (int)(costReal * (1.0f - (currentDiscount / 100.0f)));
				discountedCosts[i] = new KeyValuePair<string, int>(item.purchaseCosts[i].Key, costDiscounted);
			}
			item.currentPurchaseCosts = discountedCosts;
		}
		else
		{
			// A null currentPurchaseCosts is how the item shows that no discount is applied.
			item.currentPurchaseCosts = null;
		}
	}

	private void OnCurrentProrateExpired(SchedulerProcess schedulerProcess)
	{
		refresh();
	}

	public int getCurrentDiscount()
	{
		MarketItemProrate currentProrate, nextProrate;
		return getCurrentDiscount(out currentProrate, out nextProrate);
	}

	//prorates must be sorted by start time
	public int getCurrentDiscount(out MarketItemProrate currentProrate, out MarketItemProrate nextProrate)
	{
		// Sorts the list in place, so callers need not keep it ordered. The latest-starting active
		// window wins, and nextProrate ends as the first future window, or the last window when
		// none lie ahead. For example, with [10,20) at 30% and [15,open) at 10% and now 17, the
		// result is 10. No active window returns -1.
		prorates.Sort(MarketItemProrate.StartTimeCompare);
		currentProrate = null;
		nextProrate = null;
		int currentDiscount = -1;
		long nowTime = SVTime.CurrentUnix();
		foreach (MarketItemProrate prorate in prorates)
		{
			nextProrate = prorate;
			if (nowTime < prorate.timeStart)
			{
				//too early, lets not bother
				break;
			}
			else if (nowTime >= prorate.timeStart)
			{
				if (prorate.timeEnd >= 0)
				{
					if (nowTime < prorate.timeEnd)
					{
						currentDiscount = prorate.discount;
						currentProrate = prorate;
					}
				}
				else
				{
						currentDiscount = prorate.discount;
						currentProrate = prorate;
				}
			}
		}

		return currentDiscount;
	}

	/// <summary>
	/// Only a positive last discount is worth saving; 0 and -1 are both treated as no discount.
	/// </summary>
	public bool NeedsSave()
	{
		if (lastDiscount > 0)
		{
			return true;
		}
		return false;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		return new BlobSaveDictionary
		{
			{"lastDiscount", lastDiscount}
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> blobData)
	{
		lastDiscount = blobData.GetOrDefault("lastDiscount", 0);
	}
}

/// <summary>
/// Reads the discount setting, rebuilds the per-item discount entries and stores their saved
/// discounts in the user blob.
/// </summary>
public class MarketProrateManager : MonoBehaviour, IUserBlobCallbacks2
{
	const string SETTINGS = "MarketProrateItems";
	const string JSON_ITEMS_KEY = "items";
	const string TIME_FORMAT = "yyyy-MM-dd HH:mm";

	/// <summary>
	/// Null before the first successful parse and after a parse exception.
	/// </summary>
	private Dictionary<string, MarketItemProrates> _prorates;
	/// <summary>
	/// The per-item saved data is held here until a Refresh hands it to the matching entries.
	/// </summary>
	private Dictionary<string, object> _itemProratesData;
	
	public void Awake()
	{
		SVExperimentManagerBase.OnNewExperimentOverrides += EosManager_OnNewExperimentOverrides;
		SVEntityChunkManager.LoadAddedEntitiesComplete += SVEntityChunkManager_OnLoadAddedEntitiesComplete;
		// Registering makes GetBlobDataToSave and RestoreFromBlobData part of the user blob save
		// and load.
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	private void EosManager_OnNewExperimentOverrides()
	{
		Refresh(false);
	}
	
	/// <summary>
	/// Refresh does nothing until this is set. The load-complete event sets it and forces a first
	/// refresh.
	/// </summary>
	private bool entitiesLoaded = false;
	private void SVEntityChunkManager_OnLoadAddedEntitiesComplete()
	{
		entitiesLoaded = true;
		Refresh(true);
	}
	
	/// <summary>
	/// Lets a non-forced Refresh return early when the setting string has not changed.
	/// </summary>
	private string lastSettingsValue = null;

	/// <summary>
	/// Eligible means exactly one cost, in the premium currency, above zero, on an item that is not
	/// granted.
	/// </summary>
	public bool IsItemEligibleForProrate(IProtoMarketItem item)
	{
		//Only items in the market with HardCostCurrency can have prorates, for now.
		if (item.currentPurchaseCosts != null 
			&& item.currentPurchaseCosts.Length == 1 
			&& item.currentPurchaseCosts[0].Key == (string)SVProtoDatabase.GetSetting("HardCostCurrency")
			&& item.currentPurchaseCosts[0].Value > 0
			&& !item.isGranted)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The gates run in order: a non-forced call is skipped while the market is active, any call is
	/// skipped before entities load, and a non-forced call is skipped when the setting is
	/// unchanged.
	/// </summary>
	public void Refresh(bool force = false)
	{
		if (!force && Market.IsMarketActive)
		{
			return;
		}
		if (!entitiesLoaded)
		{
			return;
		}
		string newSettingsValue = (string)SVProtoDatabase.GetSetting(SETTINGS);
		if (!force && newSettingsValue == lastSettingsValue)
		{
			return;
		}

		try
		{
			// Emptying and refreshing the old entries first clears their items' discounted costs
			// and kills their callbacks before the new entries are built.
			if (_prorates != null)
			{
				foreach (MarketItemProrates oldProrates in _prorates.Values)
				{
					oldProrates.prorates.Clear();
					oldProrates.refresh();
				}
			}
			_prorates = new Dictionary<string, MarketItemProrates>();

			lastSettingsValue = newSettingsValue;
			// A setting that is not a JSON object makes the cast throw, and the catch below then
			// discards all entries.
			Dictionary<string, object> parsedJson = (Dictionary<string, object>)Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(newSettingsValue);
			if (parsedJson != null && parsedJson.ContainsKey(JSON_ITEMS_KEY))
			{
				List<object> parsedItems = (List<object>)parsedJson[JSON_ITEMS_KEY];
				if (parsedItems != null && parsedItems.Count > 0)
				{
					//Parse item protorate strings
					//item strings are in the form of "itemId|discount|timeStart|timeEnd"
					List<string> validationErrors = new List<string>(0);
					int index = 0;
					foreach (object parsedItem in parsedItems)
					{
						// Entries with fewer than three parts are skipped without a logged error.
						// A missing fourth part leaves the window open-ended.
						string[] parts = ((string)parsedItem).Split('|');

						if (parts.Length >= 3)
						{
							for (int i=0;i<parts.Length;i++)
							{
								parts[i] = parts[i].Trim();
							}
							string charityIapId = parts[0];
							
							IProtoMarketItem item = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(charityIapId);

							// An id not found in the proto data is not rejected here;
							// MarketItemProrates logs it instead.
							if (item != null)
							{
								if (!IsItemEligibleForProrate(item))
								{
									validationErrors.Add("not eligible: index=" + index + " item=" + charityIapId);
									continue;
								}
							}
							
							
							int discount = 0;
							// Accepts only whole discounts from 1 to 99.
							if (!int.TryParse(parts[1], out discount) || discount <= 0 || discount >= 100)
							{
								validationErrors.Add("invalid discount: index=" + index + " item=" + charityIapId + " discount=" + parts[1]);
								continue;
							}
							long timeStart = -1;
							try
							{
								// A failed parse is logged, and timeStart stays -1 while the
								// window is still added.
								timeStart = SVTime.getTimestamp(parts[2]);
							}
							catch (System.Exception ex)
							{
								validationErrors.Add("invalid timeStart: index=" + index + " item=" + charityIapId + " timeStart=" + parts[2] + " exception=" + ex);
							}
							long timeEnd = -1;
							if (parts.Length >= 4)
							{
								try
								{
									timeEnd = SVTime.getTimestamp(parts[3]);
								}
								catch (System.Exception ex)
								{
									validationErrors.Add("invalid timeStart: index=" + index + " item=" + charityIapId + " timeEnd=" + parts[3] + " exception=" + ex);
								}
							}

							MarketItemProrates.MarketItemProrate proratedItem = new MarketItemProrates.MarketItemProrate();
							proratedItem.discount = discount;
							proratedItem.timeStart = timeStart;
							proratedItem.timeEnd = timeEnd;

							// Several entries for one id collect in the same MarketItemProrates.
							if (!_prorates.ContainsKey(charityIapId))
							{
								_prorates[charityIapId] = new MarketItemProrates(charityIapId);
							}
							_prorates[charityIapId].addProrate(proratedItem);
						}
					}

					foreach (string validationError in validationErrors)
					{
						SVDebugLog.SplunkLogError("MarketProrateManager.Refresh: " + validationError);
					}
				}
			}

			foreach (var proratesItem in _prorates)
			{
				MarketItemProrates prorates = proratesItem.Value;
				// Restoring the saved discount before refresh stops an already-seen discount from
				// raising its alert again.
				if (_itemProratesData != null && _itemProratesData.ContainsKey(prorates.itemId))
				{
					var data = _itemProratesData.GetDictionary(prorates.itemId);
					prorates.RestoreFromBlobData(data);
				}
				prorates.refresh();
			}
		}
		catch (System.Exception ex)
		{
			//if something goes wrong in parsing, just ignore all
			_prorates = null;
			SVDebugLog.SplunkLogError("MarketProrateManager.Refresh  - Caught exception: " + ex.Message + " Stacktrace: " + ex.StackTrace);
		}
	}

	/// <summary>
	/// Writes only items whose last discount is positive. When nothing has been parsed, the
	/// itemsProratesData key is left out.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary saveDict = new BlobSaveDictionary();
		if (_prorates != null)
		{
			BlobSaveDictionary proratesDict = new BlobSaveDictionary();
			foreach (var prorates in _prorates)
			{
				if (prorates.Value.NeedsSave())
				{
					proratesDict.Add(prorates.Key, prorates.Value.GetBlobDataToSave());
				}
			}
			saveDict.Add("itemsProratesData", proratesDict);
		}

		return saveDict;
	}

	public void RestoreFromBlobData(Dictionary<string, object> blobData)
	{
		// Only stores the data; it takes effect at the next Refresh that builds entries.
		_itemProratesData = blobData.GetDictionary("itemsProratesData");
	}
}
