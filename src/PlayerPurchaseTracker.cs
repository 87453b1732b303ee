/*
 * Tracks a player's in-app purchase history and keeps it in the user blob: lifetime spend and
 * transaction count, average spend, last purchase times (overall, for sale items and per catalog
 * category), the latest item codes per purchase category, monthly and lifetime per-item counts,
 * and recently granted transaction ids. Awake registers the component for blob save and restore
 * and hooks purchase and load events. Callers report each purchase through UpdatePurchaseData,
 * which updates the spend, count, time, category and item records and then requests a save.
 * Purchase recency and average spend place the player in a pay category and tier, which
 * getTargetedIAPPackage matches against targeted offer data. Static wrappers read the shared
 * Instance for proto expressions and return zero or false when no tracker exists.
 */
#pragma warning disable 1591

using UnityEngine;
using System;
using Legacy.Wellezo.Zdk;
using System.Collections.Generic;
using Wellezo.Payments.IAP;

public sealed class PlayerPurchaseTracker : MonoBehaviour, IUserBlobCallbacks2
{
    /// <summary>
    /// Window lengths in seconds, compared against Unix-second differences: 14 days is 1,209,600,
    /// 30 days is 2,592,000 and 60 days is 5,184,000.
    /// </summary>
    public static readonly long FOURTEEN_DAYS_TO_SEC    =  14*24*60*60;
    public static readonly long THIRTY_DAYS_TO_SEC      =  30*24*60*60;
    public static readonly long SIXTY_DAYS_TO_SEC       =  60*24*60*60;

    /// <summary>
    /// Average-spend cutoffs used by getPlayerPayTier; an average exactly equal to a cutoff reaches
    /// that tier.
    /// </summary>
    private const double TIER_ONE_CUTOFF      = 20.00; //$20.00
    private const double TIER_TWO_CUTOFF      = 10.00; // $10.00

    /// <summary>
    /// Caps on the granted-transaction id list and on each category's recent item-code list; once a
    /// list exceeds its cap, the oldest entry is dropped.
    /// </summary>
    private const int SAVE_GRANTED_TRANSACTION_NUM = 10;
    private const int SAVE_BY_CATEGORY_NUM = 5;

    /// <summary>
    /// Setting names looked up in the proto database by IsMarkedAsCheater.
    /// </summary>
    public const string GEMS_CHEAT_THRESHOLD_SETTING       = "GemsCheatThreshold";
    public const string TOTALSPENT_CHEAT_THRESHOLD_SETTING = "TotalSpentCheatThreshold";

    /// <summary>
    /// Set in the constructor and cleared in OnDestroy; the static expression functions read it and
    /// treat null as "no data".
    /// </summary>
    public static PlayerPurchaseTracker Instance;


    private float      _totalSpent          = 0f;
    private uint       _totalTransactions   = 0;
    /// <summary>
    /// Derived as _totalSpent / _totalTransactions and never written to the blob;
    /// RestoreFromBlobData recomputes it.
    /// </summary>
    private float      _avgSpent            = 0f;

    private long       _lastTransactionTimestamp   = 0;             // timestamp of last purchase
    private long       _lastSalePurchaseTimestamp  = 0;

    /// <summary>
    /// Keyed by the catalog category string of the purchased item, not by the PurchaseCategory
    /// enum, and saved under "ltt".
    /// </summary>
    private Dictionary<string, long> _lastTransactionTimestampByCategory = new Dictionary<string, long>();

    /// <summary>
    /// Holds at most SAVE_BY_CATEGORY_NUM codes per category, oldest first, so the last element is
    /// the newest purchase.
    /// </summary>
    private Dictionary<PurchaseCategory, List<string>> _lastTransactionCodesByCategory = new Dictionary<PurchaseCategory, List<string>>();

    /// <summary>
    /// Outer key is year * 100 + month from GetYearMonthAsInt; the inner map counts purchases per
    /// item code in that month.
    /// </summary>
    private Dictionary<int, Dictionary<string, int>> _monthlyItemPurchaseHistory = new Dictionary<int, Dictionary<string, int>>();

    /// <summary>
    /// Lifetime per-item purchase counts, saved under "tic" and never trimmed, unlike the capped
    /// category lists.
    /// </summary>
    private Dictionary<string, int> _numberTransactionsByItemCode = new Dictionary<string, int>();

    private long _lastSocialBuyOfferTimestamp;

    public PlayerPurchaseTracker()
    {
        Instance = this;
    }

    public long LastSalePurchaseTimestamp
    {
        get { return _lastSalePurchaseTimestamp; }
    }

    public long LastSocialBuyOfferTimestamp
    {
        get { return _lastSocialBuyOfferTimestamp; }
        set { _lastSocialBuyOfferTimestamp = value; }
    }

    /// <summary>
    /// Rolling list of the last SAVE_GRANTED_TRANSACTION_NUM granted transaction ids, oldest at
    /// index 0.
    /// </summary>
    private List<string> _grantedTransactions = new List<string>();
    public void SaveGrantedTransaction(string id)
    {
        // A repeated id is logged and ignored, so it does not push an older id out of the list.
        if (_grantedTransactions.Contains(id))
        {
            SVDebugLog.SplunkLog("Transaction: " + id + " already saved as granted");
            return;
        }

        _grantedTransactions.Add(id);
        // With a cap of 10, adding an 11th distinct id evicts the first one added.
        if (_grantedTransactions.Count > SAVE_GRANTED_TRANSACTION_NUM)
            _grantedTransactions.RemoveAt(0);
    }

    public bool HasGrantedTransaction(string id)
    {
        return _grantedTransactions.Contains(id);
    }

    /// <summary>
    /// Resets only the lifetime totals and the last purchase time; the dictionaries and lists keep
    /// their contents.
    /// </summary>
    public void Setup()
    {
        _totalSpent = 0;
        _totalTransactions = 0;
        _lastTransactionTimestamp = 0;
        _avgSpent = 0;

        // Sale purchases are recorded through this event; the general totals are updated only when
        // UpdatePurchaseData is called.
        GameMECOManager.PurchaseSuccessful += OnPurchaseSuccessful;
    }

    /// <summary>
    /// Key names written here must match the keys read in RestoreFromBlobData, including the short
    /// "ltt" and "tic" keys.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary data = new BlobSaveDictionary();
        data.Add("totalSpent", _totalSpent);
        data.Add("totalTransactions", _totalTransactions);
        data.Add("lastTransactionTimestamp", _lastTransactionTimestamp);
        data.Add("lastSalePurchaseTimestamp", _lastSalePurchaseTimestamp);
        data.Add("lastSocialBuyOfferTimestamp", _lastSocialBuyOfferTimestamp);
        data.Add("grantedTransactions", new BlobSaveList(_grantedTransactions.GetEnumerator()));

        BlobSaveDictionary monthTransactions = new BlobSaveDictionary();
        foreach (KeyValuePair<int, Dictionary<string, int>> kv in _monthlyItemPurchaseHistory)
        {
            BlobSaveDictionary itemTransactions = new BlobSaveDictionary();
            foreach (KeyValuePair<string, int> kv2 in kv.Value)
                itemTransactions.Add(kv2.Key, kv2.Value);
            // Month keys are stored as strings and turned back into ints with Convert.ToInt32 on
            // restore.
            monthTransactions.Add(kv.Key.ToString(), itemTransactions);
        }
        data.Add("monthTransactions", monthTransactions);

        BlobSaveDictionary purchaseTimes = new BlobSaveDictionary();
        foreach (KeyValuePair<string, long> kv in _lastTransactionTimestampByCategory)
            purchaseTimes.Add(kv.Key.ToStringInvariant(), kv.Value);
        data.Add("ltt", purchaseTimes);

        BlobSaveDictionary transactions = new BlobSaveDictionary();
        foreach (KeyValuePair<PurchaseCategory, List<string>> kv in _lastTransactionCodesByCategory)
            transactions.Add(kv.Key.ToStringInvariant(), new BlobSaveList(kv.Value.GetEnumerator()));
        data.Add("lastTransactions", transactions);

        BlobSaveDictionary purchaseCodes = new BlobSaveDictionary();
        foreach (KeyValuePair<string, int> kv in _numberTransactionsByItemCode)
            purchaseCodes.Add(kv.Key, kv.Value);
        data.Add("tic", purchaseCodes);

        return data;
    }

    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        // Each scalar keeps its current value when its key is absent from the saved data.
        _totalSpent = membersAndValues.GetOrDefault("totalSpent", _totalSpent);
        _totalTransactions = membersAndValues.GetOrDefault("totalTransactions", _totalTransactions);
        _lastTransactionTimestamp = membersAndValues.GetOrDefault("lastTransactionTimestamp", _lastTransactionTimestamp);
        _lastSalePurchaseTimestamp = membersAndValues.GetOrDefault("lastSalePurchaseTimestamp", _lastSalePurchaseTimestamp);
        _lastSocialBuyOfferTimestamp = membersAndValues.GetOrDefault("lastSocialBuyOfferTimestamp", _lastSocialBuyOfferTimestamp);

        List<string> transactions = membersAndValues.GetList<string>("grantedTransactions");
        // The saved list replaces the in-memory list outright rather than being merged into it.
        if (transactions != null)
            _grantedTransactions = transactions;

        Dictionary<string, object> monthTransactions = membersAndValues.GetDictionary<string, object>("monthTransactions");
        if (monthTransactions != null)
        {
            foreach (KeyValuePair<string, object> kv in monthTransactions)
            {
                // Month entries whose value is not a dictionary are skipped, and each count is
                // converted to int since saved values come back as objects.
                Dictionary<string, object> itemTransactions = kv.Value as Dictionary<string, object>;
                Dictionary<string, int> itemTransactionsAsInts = new Dictionary<string, int>(0);
                if (itemTransactions != null)
                {
                    foreach (KeyValuePair<string, object> kv2 in itemTransactions)
                    {
                        itemTransactionsAsInts.Add(kv2.Key, Convert.ToInt32(kv2.Value));
                    }
                    _monthlyItemPurchaseHistory.Add(Convert.ToInt32(kv.Key), itemTransactionsAsInts);
                }
            }
        }
        Dictionary<string, object> transactionsByCat = membersAndValues.GetDictionary<string, object>("lastTransactions");
        // When "lastTransactions" is absent, the category lists are rebuilt by classifying each
        // remembered granted transaction id as an item code.
        if (transactionsByCat == null)
        {
            for (int i = 0; i < _grantedTransactions.Count; ++i)
                AddTransactionToCategoryTrackingList(_grantedTransactions[i]);
        }
        // With saved category lists, each enum value takes its list if one exists. Without them, a
        // category still empty after the rebuild above falls back to a single code under the
        // "lastTransactionItemCode_" key.
        foreach (PurchaseCategory a in System.Enum.GetValues(typeof(PurchaseCategory)))
        {
            if (transactionsByCat != null)
            {
                List<string> cat = transactionsByCat.GetList<string>(a.ToStringInvariant());
                if (cat != null)
                    this._lastTransactionCodesByCategory.Add(a, cat);
            }
            else if (!_lastTransactionCodesByCategory.ContainsKey(a))
            {
                List<string> cat = new List<string>();
                string transaction = membersAndValues.GetOrDefault("lastTransactionItemCode_" + a.ToStringInvariant(), (string)null);
                if (transaction != null)
                {
                    cat.Add(transaction);
                    this._lastTransactionCodesByCategory.Add(a, cat);
                }
                
            }
        }

        Dictionary<string, long> cats = membersAndValues.GetDictionary<string, long>("ltt");
        if (cats != null)
        {
            foreach (KeyValuePair<string, long> kv in cats)
                _lastTransactionTimestampByCategory.Add(kv.Key, kv.Value);
        }

        Dictionary<string, int> codes = membersAndValues.GetDictionary<string, int>("tic");
        if (codes != null)
        {
            foreach (KeyValuePair<string, int> kv in codes)
                _numberTransactionsByItemCode.Add(kv.Key, kv.Value);
        }

        // Run last so the average reflects the restored totals.
        CalculateAvg();
    }

    /// <summary>
    /// Registration makes this component take part in user blob save and restore; Setup then clears
    /// the totals and subscribes to purchase events.
    /// </summary>
    public void Awake()
    {
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
        SVEngineNotifications.GameDidLoad += HandleGameDidLoad;
        Setup();
    }

    private void HandleGameDidLoad()
    {
        // The currency-change handler is hooked only after the game has loaded, so currency
        // changes during loading do not trigger the cheater check.
        SVEngineNotifications.InventoryCurrencyChangedEvent += InventoryCurrencyChangedHandler;
    }

    void OnDestroy()
    {
        // Clearing Instance makes the static helpers return their zero or false defaults once the
        // component is gone.
        Instance = null;
        SVEngineNotifications.GameDidLoad -= HandleGameDidLoad;
        GameMECOManager.PurchaseSuccessful -= OnPurchaseSuccessful;
        SVEngineNotifications.InventoryCurrencyChangedEvent -= InventoryCurrencyChangedHandler;
    }

    public void InventoryCurrencyChangedHandler(string reason, string currency, int amount,
        string itemDescription = null)
    {
        // Any currency change, whatever its reason or amount, raises the cheater check
        // notification.
        SVGameNotifications.RaiseCheckMarkedAsCheater();
    }

    void OnPurchaseSuccessful(string itemCode, ProtoInAppPurchase protoInAppPurchase)
    {
        // Only sale items update the sale timestamp; other purchases leave it unchanged.
        if (protoInAppPurchase != null && protoInAppPurchase.isSaleItem)
        {
            _lastSalePurchaseTimestamp = SVTime.CurrentUnix();
        }
    }
    
    private void AddToSpent(float spent)
    {
        // A negative amount adds nothing, but UpdatePurchaseData still counts the transaction,
        // which lowers the average.
        if (spent >= 0.0)
        {
            _totalSpent += spent;
            CalculateAvg();
        }
    }

    private void CalculateAvg()
    {
        // Zero transactions give an average of 0 rather than a division by zero; for example, 50
        // spent over 4 transactions gives 12.5.
        if (_totalTransactions != 0)
        {
            _avgSpent = _totalSpent / _totalTransactions;
        }
        else
        {
            _avgSpent = 0.0f;
        }
    }

    private void AddToTransactions(uint numTrans = 1)
    {
        _totalTransactions += numTrans;

        CalculateAvg();
    }
    
    private void SetLastTransactionTimestamp(long newTimestamp)
    {
        _lastTransactionTimestamp = newTimestamp;
    }

    /// <summary>
    /// Spend is added before the count, so the first CalculateAvg uses the old count and the one in
    /// AddToTransactions gives the final average. The save request comes after every record is
    /// updated, so the blob gets the complete state.
    /// </summary>
    public void UpdatePurchaseData(string itemCode, float spent, long newTimestamp, uint numTrans=1)
    {
        AddTransactionToCategoryTrackingList(itemCode);

        AddToSpent(spent);
        SetLastTransactionTimestamp(newTimestamp);

        AddToTransactions(numTrans);

        UpdateMonthlyItemPurchaseHistory(itemCode);
        UpdateItemPurchaseCountByProtoId(itemCode);
        UpdateLastTransactionTimestampByCategory(itemCode, newTimestamp);

        SVGameManager.RequestSaveUserBlob();
    }

    private void AddTransactionToCategoryTrackingList(string itemCode)
    {
        // The checks run in order (soft, hard, special), so a code that contains more than one
        // currency name goes to the first match; a code with none of them counts as a Package.
        if (itemCode.Contains(GameProtoDatabase.GetSoftCostCurrencyName()))
        {
            AddTransactionToCategoryTrackingList(PurchaseCategory.SoftCurrency, itemCode);
        }
        else if (itemCode.Contains(GameProtoDatabase.GetHardCostCurrencyName()))
        {
            AddTransactionToCategoryTrackingList(PurchaseCategory.HardCurrency, itemCode);
        }
        else if (itemCode.Contains(GameProtoDatabase.GetSpecialCostCurrencyName()))
        {
            AddTransactionToCategoryTrackingList(PurchaseCategory.SpecialCurrency, itemCode);
        }
        else
        {
            AddTransactionToCategoryTrackingList(PurchaseCategory.Package, itemCode);
        }
    }
    
    private void AddTransactionToCategoryTrackingList(PurchaseCategory category, string itemCode)
    {
        List<string> transactionsLst = null;
        // The list for a category is created on first use and stored in the dictionary, so later
        // adds go to the same list.
        if (!_lastTransactionCodesByCategory.TryGetValue(category, out transactionsLst))
        {
            transactionsLst = new List<string>();
            _lastTransactionCodesByCategory.Add(category, transactionsLst);
        }
        transactionsLst.Add(itemCode);
        // With a cap of 5, the sixth code in a category drops the oldest one.
        if (transactionsLst.Count > SAVE_BY_CATEGORY_NUM)
        {
            transactionsLst.RemoveAt(0);
        }
    }

    private void UpdateLastTransactionTimestampByCategory(string itemCode, long timestamp)
    {
        // The timestamp is stored only when the code is non-empty, the time is positive, the
        // purchaser and item are found, and the item has a category; otherwise nothing changes.
        if (!string.IsNullOrEmpty(itemCode) && timestamp > 0)
        {
            InAppPurchasePackage purchasePackage = InAppPurchasePackage.instance;
            if (purchasePackage != null)
            {
                InAppPurchaserBase purchaser = purchasePackage.InAppPurchaser;
                if (purchaser != null)
                {
                    PurchasableItem thisItem = null;
                    if (purchaser.PurchasableItemsById.TryGetValue(itemCode, out thisItem))
                    {
                        if (thisItem != null)
                        {
                            string itemCategory = thisItem.Category;
                            if (!string.IsNullOrEmpty(itemCategory))
                            {
                                // The indexer overwrites the previous time for the category, so
                                // only the latest purchase is kept.
                                _lastTransactionTimestampByCategory[itemCategory] = timestamp;
                            }
                        }
                    }
                }
            }
        }
    }

    private void UpdateItemPurchaseCountByProtoId (string itemCode)
    {
        if (_numberTransactionsByItemCode != null)
        {
            // The first purchase of an item creates its count at 1, and later purchases add 1.
            if (_numberTransactionsByItemCode.ContainsKey(itemCode))
            {
                _numberTransactionsByItemCode[itemCode] += 1;
            }
            else
            {
                _numberTransactionsByItemCode.Add(itemCode, 1);
            }        
        }
    }
    
    private void UpdateMonthlyItemPurchaseHistory(string code)
    {
        // The month comes from local time at the moment of the call, not from the purchase
        // timestamp passed to UpdatePurchaseData.
        int yearMonthAsInt = GetYearMonthAsInt();
        if (_monthlyItemPurchaseHistory.ContainsKey(yearMonthAsInt))
        {
            // A month key that maps to null is replaced by a new map holding this code with a
            // count of 1.
            if (_monthlyItemPurchaseHistory[yearMonthAsInt] == null)
            {
                _monthlyItemPurchaseHistory[yearMonthAsInt] = new Dictionary<string, int>(1);
                _monthlyItemPurchaseHistory[yearMonthAsInt].Add(code, 1);
            }            
            else if(!_monthlyItemPurchaseHistory[yearMonthAsInt].ContainsKey(code))
            {
                _monthlyItemPurchaseHistory[yearMonthAsInt].Add(code, 1);
            }
            else
            {
                _monthlyItemPurchaseHistory[yearMonthAsInt][code] += 1;
            }
        }
        else
        {
            Dictionary<string, int> newDictionary = new Dictionary<string, int>(1);
            newDictionary.Add(code, 1);
            _monthlyItemPurchaseHistory.Add(yearMonthAsInt, newDictionary);
        }
    }

    private int GetYearMonthAsInt()
    {
        DateTime now = SVTime.ToLocalDateTime(SVTime.CurrentUnix());
        
        int month = now.Month;  // Month is an int: 1 - 12
        int year = now.Year;
        
        // A year Y and month M give Y * 100 + M, so months sort in order and the last two digits
        // are the month number, 01 to 12.
        int monthYear = year * 100 + month;  // 201412

        return monthYear;
    }

    /// <summary>
    /// Looks only at the current local month; an item bought only in earlier months returns 0.
    /// </summary>
    public int GetNumTransactionsForItemInMonth(string itemCode)
    {
        int curMonthYearInt = GetYearMonthAsInt();
        if (_monthlyItemPurchaseHistory != null)
        {
            if (_monthlyItemPurchaseHistory.ContainsKey(curMonthYearInt))
            {
                Dictionary<string, int> month = _monthlyItemPurchaseHistory[curMonthYearInt];
                if (month != null && month.ContainsKey(itemCode))
                {
                    return month[itemCode];
                }
            }
        }
        
        return 0;
    }

    /// <summary>Will set the total spent, last purchased timestamp, and total number of transactions to arbitrary values. This is only for cheating purposes and will not grant items.</summary>
    public void CHEAT_SET_PURCHASE_DATA(float spent, long newTimestamp, string itemCode, uint numTrans)
    {
        CheatSetPurchaseData(spent, newTimestamp, itemCode, numTrans);
    }

    /// <summary>
    /// Overwrites the totals and last purchase time but leaves the category, monthly and per-item
    /// records as they are. It then raises the cheater check and requests a save.
    /// </summary>
    private void CheatSetPurchaseData(float spent, long newTimestamp, string itemCode, uint numTrans)
    {
        _totalSpent = spent;
        _lastTransactionTimestamp = newTimestamp;
        _totalTransactions = numTrans;

        CalculateAvg();

        SVGameNotifications.RaiseCheckMarkedAsCheater();
        SVGameManager.RequestSaveUserBlob();
    }

    public float getTotalSpent()
    {
        return _totalSpent;
    }

    public uint getTotalTransactions()
    {
        return _totalTransactions;
    }

    public long getLastTransactionTimestamp()
    {
        return _lastTransactionTimestamp;
    }

    //if the player has at least one purchase return true
    public bool IsAPayer()
    {
        // Relies on the last purchase time being positive rather than on the transaction count, so
        // a set timestamp alone is enough.
        long transTime = this.getLastTransactionTimestamp();
        if (transTime <= 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public long GetLastTransactionTimestampByCategory(string category)
    {
        long result = 0;
        if (_lastTransactionTimestampByCategory != null)
        {
            // TryGetValue leaves result at 0 when the category has no recorded purchase.
            _lastTransactionTimestampByCategory.TryGetValue(category, out result);
        }
        return result;
    }

    /// <summary>
    /// Returns true if the given item code is in Player purchase history per category.
    /// </summary>
    public bool IsItemCodeInPurchaseHistory(string itemcode)
    {
        // check arguments
        if (_lastTransactionCodesByCategory == null
              || _lastTransactionCodesByCategory.Count <= 0
              || _lastTransactionCodesByCategory.Values.Count <= 0)
            return false;
        
        // check previous purchases
        foreach (List<string> lst in _lastTransactionCodesByCategory.Values)
        {
            // Searches only the capped recent codes per category, so an item bought long enough
            // ago can be missing here while IsIAPPurchased, which uses the untrimmed counts, still
            // reports it.
            if (lst.Contains(itemcode))
                return true;
        }
        return false;
    }

    public float getAvgSpent()
    {
        return _avgSpent;
    }

    public string getLastTransactionItemCode(PurchaseCategory cat)
    {
        if (_lastTransactionCodesByCategory.ContainsKey(cat))
        {
            List<string> curCatPurchases = _lastTransactionCodesByCategory[cat];
            if (curCatPurchases.Count > 0)
            {
                // Codes are appended at the end, so the last element is the newest purchase in the
                // category; an empty string means none.
                return curCatPurchases[curCatPurchases.Count - 1];
            }
        }
        return string.Empty;
    }

    public List<string> getLastTransactionItemCodes(PurchaseCategory cat)
    {
        if (_lastTransactionCodesByCategory.ContainsKey(cat))
        {
            // Returns the stored list itself, so changes a caller makes to it change the tracked
            // history; null means the category has no list.
            return _lastTransactionCodesByCategory[cat];
        }
        return null;
    }

    public PlayerPurchaseCategory getPlayerPayCategory(bool useSimpleCategorization = false)
    {
        // A player who never paid has a timestamp of 0, so the difference is the whole current
        // Unix time and falls through to NON_ACTIVE_PAYER.
        long timeSinceLastPurchase = SVTime.CurrentUnix() - _lastTransactionTimestamp;

        if (timeSinceLastPurchase <= FOURTEEN_DAYS_TO_SEC)
            return PlayerPurchaseCategory.ACTIVE_PAYER;

        // For example, a purchase 20 days ago gives 1,728,000 seconds, above the 14-day limit but
        // within 30 days, so the result is MONTHLY_ACTIVE_PAYER.
        if (timeSinceLastPurchase <= THIRTY_DAYS_TO_SEC)
            return PlayerPurchaseCategory.MONTHLY_ACTIVE_PAYER;

        // Simple categorization skips the lapsed band, so a purchase 45 days ago gives
        // NON_ACTIVE_PAYER in that mode.
        if (timeSinceLastPurchase <= SIXTY_DAYS_TO_SEC && !useSimpleCategorization)
            return PlayerPurchaseCategory.LAPSED_MONTHLY_ACTIVE_PAYER;

        return PlayerPurchaseCategory.NON_ACTIVE_PAYER;
    }

    public PlayerPurchaseTier getPlayerPayTier(bool useSimpleCategorization = false)
    {
        if (_avgSpent >= TIER_ONE_CUTOFF)
            return PlayerPurchaseTier.PAYER_TIER_ONE;

        // An average of 15 gives tier two normally, but tier three under simple categorization,
        // which keeps only tiers one and three.
        if (_avgSpent >= TIER_TWO_CUTOFF && !useSimpleCategorization)
            return PlayerPurchaseTier.PAYER_TIER_TWO;

        return PlayerPurchaseTier.PAYER_TIER_THREE;
    }

    private bool shouldUseSimpleCategorization(TargetedIAPType type)
    {
        switch (type)
        {
            // Coin, crown and pearl offers use the simplified category and tier split.
            case TargetedIAPType.InAppPurchaseCoins:
            case TargetedIAPType.InAppPurchaseCrowns:
            case TargetedIAPType.InAppPurchasePearls:
                return true;
            default:
                return false;
        }
    }

    public ProtoTargetedIAP getTargetedIAPPackage(TargetedIAPType type, string defaultPackage = "")
    {
        Dictionary<string, ProtoTargetedIAP> targetedIAPLookup = SVProtoDatabase.GetDataByType<ProtoTargetedIAP>(true);
        // Both lookups use the same simple-or-not flag taken from the offer type.
        PlayerPurchaseCategory category = getPlayerPayCategory(shouldUseSimpleCategorization(type));
        PlayerPurchaseTier tier = getPlayerPayTier(shouldUseSimpleCategorization(type));

        ProtoTargetedIAP selectedPackage = null;

        // Iterate over each targeted offer Data
        foreach (ProtoTargetedIAP targetedIAPData in targetedIAPLookup.Values)
        {
            // An entry must match the type, pass its requirements (EvaluateOrDefault with true as
            // the default) and match the player's category and tier, where ANY and PAYER_TIER_ANY
            // match every value.
            if (targetedIAPData.IAPType == type)
            {
                // Make sure the requirements are met
                if (targetedIAPData.requirements.EvaluateOrDefault(true))
                {
                    // Do we have a match for player attributes?
                    if ((targetedIAPData.category == category || targetedIAPData.category == PlayerPurchaseCategory.ANY)
                           && (targetedIAPData.tier == tier || targetedIAPData.tier == PlayerPurchaseTier.PAYER_TIER_ANY))
                    {
                        // Cache the first, it's the most important data set
                        if (selectedPackage == null)
                            selectedPackage = targetedIAPData;
                    }
                }
            }
        }

        // Return default when we didnt find any matching targeted package
        if (selectedPackage == null && !string.IsNullOrEmpty(defaultPackage) && targetedIAPLookup != null && targetedIAPLookup.ContainsKey(defaultPackage))
            selectedPackage = targetedIAPLookup[defaultPackage];

        // Null when nothing matches and the default key is empty or not found in the lookup.
        return selectedPackage;
    }

	public static bool IsMarkedAsCheater()
	{
        bool ret = false;
	    if (Instance == null)
	    {
            return false;
	    }
        // Both thresholds come from proto settings: the player is flagged only when hard currency
        // is above the gem threshold and total spent is below the spending threshold.
        int gemsCheatThreshold = (int)SVProtoDatabase.GetSetting(GEMS_CHEAT_THRESHOLD_SETTING);
        if (InventoryHelper.Currency.GetCount(GameProtoDatabase.GetHardCostCurrencyName()) > gemsCheatThreshold)
        {
            //they have more than than the threshold of gems, check to see they arent a cheater
            float threshold = (float)SVProtoDatabase.GetSetting(TOTALSPENT_CHEAT_THRESHOLD_SETTING);
            if (Instance._totalSpent < threshold)
            {
                // The player id is logged whenever the check flags a player.
                SVDebugLog.SplunkLog("PlayerPurchaseTracker.IsMarkedAsCheater() : " + SVGameManager.PlayerID.ToStringInvariant() + " was marked as a cheater.");
                ret = true;
            }
        }
        return ret;
    }

    public static object IsGemCheater(ProtoExpressionEvalContext evalContext, object[] args)
    {
        // Registered as a proto expression function; the argument check passes no argument names.
        ProtoExpression.CheckArgCount("IsGemCheater", args);

        if (Instance == null)
        {
            return false;
        }
        return IsMarkedAsCheater();
    }

	public static bool IsIAPPurchased(string itemCode)
	{
		if (Instance == null)
		{
			return false;
		}

		int purchaseCount = 0;

		// A missing code counts as never purchased.
		if (!Instance._numberTransactionsByItemCode.TryGetValue(itemCode, out purchaseCount))
		{
			return false;
		}

		return purchaseCount > 0;
	}

    public static object getTotalSpent(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("getTotalSpent", args);
        PlayerPurchaseTracker payTracker = PlayerPurchaseTracker.Instance;

        if (payTracker == null)
        {
            // The zero defaults are boxed with the same types as the real values (float, uint,
            // long) so expression results keep one type.
            return (float)0;
        }

        return payTracker._totalSpent;
    }

    public static object getTotalTransactions(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("getTotalTransactions", args);
        PlayerPurchaseTracker payTracker = PlayerPurchaseTracker.Instance;

        if (payTracker == null)
        {
            return (uint)0;
        }

        return payTracker._totalTransactions;
    }

    public static object getLastTransactionTimestamp(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("getLastTransactionTimestamp", args);
        PlayerPurchaseTracker payTracker = PlayerPurchaseTracker.Instance;

        if (payTracker == null)
        {
            return (long)0;
        }

        return payTracker._lastTransactionTimestamp;
    }

    public static object hasPaidWithinXDays(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("hasPaidWithinXDays", args, "days");
        long days = Convert.ToInt64(args[0]);
        // For example, 7 days gives 604,800 seconds, and the result is true only while now is
        // before the last purchase time plus that span.
        long unixTimeDays = days * 86400;// how many seconds in a day
        PlayerPurchaseTracker payTracker = PlayerPurchaseTracker.Instance;

        if (payTracker == null)
        {
            return false;
        }

        return SVTime.CurrentUnix() < (payTracker._lastTransactionTimestamp + unixTimeDays);
    }

    public static object getAverageSpent(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("getAverageSpent", args);
        PlayerPurchaseTracker payTracker = PlayerPurchaseTracker.Instance;

        if (payTracker == null)
        {
            return (float)0;
        }

        return payTracker._avgSpent;
    }

    public static object isItemCodeInPurchaseHistory(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("isItemCodeInPurchaseHistory", args, "itemCode");
        // The single argument is converted with ToString, so non-string values are matched by
        // their text form.
        string itemCode = args[0].ToString();

        if (PlayerPurchaseTracker.Instance == null)
        {
            return false;
        }

        return PlayerPurchaseTracker.Instance.IsItemCodeInPurchaseHistory(itemCode);
    }

	/// <summary>
	/// ProtoDB function to check if IAP has been purchased
	/// </summary>
	public static object isIAPPurchased(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isIAPPurchased", args, "itemCode");
		string itemCode = args[0].ToString();

		// Works from the untrimmed per-item counts, so any purchase recorded through
		// UpdatePurchaseData counts, however old.
		return IsIAPPurchased(itemCode);
	}
}
