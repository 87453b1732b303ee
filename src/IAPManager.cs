/*
 * Chooses which in-app purchase packages the buy pages offer, orders them for display, and raises
 * tab alerts when offers change or a currency runs out. Most static helpers read settings and
 * experiment variants, filter the package table through MeetsRequirements and the purchaser's item
 * list, and may swap in repeat-buyer or flash-sale versions. SelectPackages then pads and arranges
 * the result. The instance subscribes to game events in Start and unsubscribes in OnDestroy. Its
 * "last seen" lists and the wallet check time go through GetBlobDataToSave and
 * RestoreFromBlobData, so alerts are only raised for offers the player has not seen yet.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using Wellezo.Core.Tasks;
using Wellezo.Payments.IAP;
using Wellezo.Zdk;

public class IAPManager : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{	
	private const string kLogGroup = "IAPManager";
	public const string RECOMMENDED_PACKAGES_SETTING_ID = "recommended_iap_packages";
	public static IAPManager Instance;

	/// <summary>
	/// Item code to visible package cache, built on the first GetPackageByItemCode call and not
	/// rebuilt after that.
	/// </summary>
	private SODictionary<ProtoInAppPurchase> _itemCodeToPackageMap = null;
	private string _lastSeenThemePack = null;
	/// <summary>
	/// Stays -1 until set or restored from the blob; only stored, returned and saved here.
	/// </summary>
	private long _lastSeenThemePeriodTs = -1;
	/// <summary>
	/// Unix time in seconds of the next wallet-empty check. It starts at 0, so the first
	/// BadgeWhenPackagesChange runs the check at once.
	/// </summary>
	private long _walletCheckTime;
	private List<string> _lastSeenDynamicThemePacks = new List<string>();
	private List<string> _lastSeenConsumables= new List<string>();

	/// <summary>
	/// Per page type, whether the last GetAllPackagesOfType call found a complete optimized package
	/// list in settings; IsUsingOptimizedPackage reads it.
	/// </summary>
	private static Dictionary<IAPPageCurrencyType, bool> useOptimizedPackages = new Dictionary<IAPPageCurrencyType, bool>();

	public static event Action<ProtoInAppPurchase> ViewPackage = null;

	/// <summary>
	/// The singleton is set in the constructor, so static helpers can reach Instance before Awake
	/// runs. Awake sets it again for the live instance, and OnDestroy clears it only if it still
	/// points to the destroyed instance.
	/// </summary>
	public IAPManager()
	{
		Instance = this;
	}

	/// <summary>
	/// Gives listeners a single place to hear that a package was viewed; when no one has
	/// subscribed, the call does nothing.
	/// </summary>
	public static void RaiseViewPackage(ProtoInAppPurchase iap)
	{
		if(IAPManager.ViewPackage != null)
		{
			IAPManager.ViewPackage(iap);
		}
	}

	/// <summary>
	/// With Conditional, calls to Trace are dropped at compile time outside the editor, and the
	/// body is empty in any case.
	/// </summary>
	[Conditional("UNITY_EDITOR")]		
	public static void Trace(string format, params object[] args) {}

	public static bool UseNewDialog()
	{
		return SVProtoDatabase.GetSetting("BuyPage_NewDialog").expressionValue.EvaluateOrDefault(false);
	}
	public static bool UseNewLayout()
	{
		return SVProtoDatabase.GetSetting("BuyPage_NewLayout").expressionValue.EvaluateOrDefault(false);
	}

	public static bool AreConsumablesAvailable()
	{
		return SVProtoDatabase.GetSetting("ConsumablesAvailable").expressionValue.EvaluateOrDefault(false);
	}

	public static bool ShowThemePack()
	{
		return SVProtoDatabase.GetSetting("BuyPage_ShowThemePack").expressionValue.EvaluateOrDefault(false);
	}

	public static string GetIconURL(ProtoInAppPurchase iap)
	{
		// The root setting is joined to the folder with no separator, so any trailing slash has to
		// come from the setting.
		string rootPath = (string)SVProtoDatabase.GetSetting("BuyPage_S3Root");
		string folderPath = rootPath + "AdditionalAssets/BuyPage";
		string url = SVAssetManager.ToUri(string.Format("{0}/{1}.png", folderPath, iap.icon));
		
		return url;
	}

	public static int GetSandDollarUnlockLevel()
	{
		// Zero means "not set yet", so the first item that is found always replaces it.
		int lowestLevel = 0;
		
		string[] CurrencyNames = GameProtoDatabase.GetSpecialCostCurrencyNames();
		for(int i=0;i < CurrencyNames.Length; i++)
		{
			ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(CurrencyNames[i]);
			
			if(item != null)
			{
				// The test keeps the larger value, so the loop ends with the highest levelUnlock
				// among the items found. For levels 3 and 5 in either order the result is 5. If
				// none are found it returns 0.
				if(lowestLevel == 0 || item.levelUnlock > lowestLevel)
				{
					lowestLevel = item.levelUnlock;
				}
			}
		}
		
		return lowestLevel;
	}

	public static bool AreSandDollarsAvailable()
	{
		// When no special currency item is found, the unlock level is 0 and this is true at any
		// level.
		return (SVLevelManager.Instance.Level >= GetSandDollarUnlockLevel());
	}

	private static Wellezo.Payments.IAP.InAppPurchaserBase InAppPurchaser
	{
		get { return Wellezo.Payments.IAP.InAppPurchasePackage.instance.InAppPurchaser; }
	}
	
	public static string IAPPageCurrencyTypeToString(IAPPageCurrencyType type)
	{
		switch(type)
		{
		case IAPPageCurrencyType.SoftCurrency:
			return GameProtoDatabase.GetSoftCostCurrencyName();
		case IAPPageCurrencyType.HardCurrency:
			return GameProtoDatabase.GetHardCostCurrencyName();
		case IAPPageCurrencyType.SpecialCurrency:
			return GameProtoDatabase.GetSpecialCostCurrencyName();
		case IAPPageCurrencyType.Consumables:
			return GameProtoDatabase.GetConsumablesCurrencyName();
		default:
			return null;
		}
	}
	
	/// <summary>
	/// Any page type not listed falls back to Coins.
	/// </summary>
	public static IAPCardType IAPPageCurrencyTypeToCardType(IAPPageCurrencyType type)
	{
		switch(type)
		{
		case IAPPageCurrencyType.SoftCurrency:
			return IAPCardType.Coins;
		case IAPPageCurrencyType.HardCurrency:
			return IAPCardType.Keys;
		case IAPPageCurrencyType.SpecialCurrency:
			return IAPCardType.SpecialCurrency;
		case IAPPageCurrencyType.Consumables:
			return IAPCardType.Consumables;
		default:
			return IAPCardType.Coins;
		}
	}

	public static void LoadBuyPageAtlas()
	{
	}

	public static void UnloadBuyPageAtlas()
	{
	}

	public static string GetPackageIcon(ProtoInAppPurchase iap, int cardIndex = -1, bool superCard = false, bool specialOffers = false)
	{
		string icon = null;
		
		if(iap != null)
		{
			icon = iap.icon;
			
			// Only coin and key cards take their icon from the ordered icon settings; every other
			// card keeps iap.icon.
			if(iap.cardType == IAPCardType.Coins || iap.cardType == IAPCardType.Keys)
			{
				// With no index given, the card's position is worked out from the page's packages
				// sorted by first currency amount. If the package is not among them, IndexOf gives
				// -1 and the default icon stays.
				if(cardIndex < 0)
				{
					List<ProtoInAppPurchase> allPackages = null;
					if(iap.cardType == IAPCardType.Coins)
					{
						allPackages = GetPackages(IAPPageCurrencyType.SoftCurrency, false);
					}
					else
					{
						allPackages = GetPackages(IAPPageCurrencyType.HardCurrency, false);
					}
				
					if(allPackages != null)
					{
						List<ProtoInAppPurchase> sortedPackages = allPackages.ToList();
						sortedPackages.Sort((ProtoInAppPurchase a, ProtoInAppPurchase b) => {
							return a.currencyAmounts[0].Value.CompareTo(b.currencyAmounts[0].Value);
						});
						
						cardIndex = sortedPackages.IndexOf(iap);
					}
				}
				
				if(cardIndex >= 0)
				{
					string[] iconSetting = null;
					
					if(iap.cardType == IAPCardType.Coins)
					{
						iconSetting = GetSettingsList("BuyPage_CoinIcons");
					}
					else
					{
						iconSetting = GetSettingsList("BuyPage_KeyIcons");
					}
					
					if(iconSetting != null)
					{
						// For special offers, positions 0, 1 and 2 map to icons 0, 4 and 2. For
						// example, cardIndex 1 becomes 4, and with only three icons the clamp
						// below reduces it to 2.
						int[] indexOverride = {0,4,2};
						if(specialOffers) {
							cardIndex = indexOverride[Mathf.Clamp(cardIndex, 0, 2)];
						} else if(superCard) {
							cardIndex = iconSetting.Length - 1;
						}
						
						// The clamp keeps any index inside the icon list. A super card always gets
						// the last icon.
						cardIndex = Mathf.Clamp(cardIndex, 0, iconSetting.Length-1);
						icon = iconSetting[cardIndex];
					}
				}
			}
		}
		
		return icon;
	}

	private static string[] GetSettingsList(string settingsName)
	{
		string[] settingsList = null;
		
		string setting = (string)SVProtoDatabase.GetSetting(settingsName);
		if(!string.IsNullOrEmpty(setting))
		{
			// Split on commas with no trimming, so spaces in the setting stay in the entries.
			settingsList = setting.Split(',');
		}
		
		return settingsList;
	}
	
	/// <summary>
	/// Builds the six-package list for the gem or coin page from the settings
	/// Buypage_Package_Gems_1..6 or Buypage_Package_Coins_1..6. Any other page type gives null.
	/// </summary>
	public static HashSet<string> GetBuypagePackagesToShowFromSettings(IAPPageCurrencyType type) {
		string buypackagePrefix = "Buypage_Package_";
		if (type == IAPPageCurrencyType.HardCurrency) {
			buypackagePrefix += "Gems_";
		} else if (type == IAPPageCurrencyType.SoftCurrency) {
			buypackagePrefix += "Coins_";
		} else {
			return null;
		}
		
		HashSet<string> packagesToShow = new HashSet<string>();
		for(int i = 0; i < 6; i++)
		{
			string setting = buypackagePrefix + (i + 1).ToString();
			
			ProtoSetting protoSetting = SVProtoDatabase.GetSetting(setting);
			// If any of the six settings is missing, or names an unknown item, the whole result is
			// null and callers fall back to showing all packages.
			if(protoSetting == null)
			{
				// missing setting
				packagesToShow = null;
				break;
			}
			
			int expVariant = EosManager.Instance.GetExperimentVariantAsInt("tt_buypage_onoff");
			// Experiment variants 0 and 3 read the setting's original string value; the other
			// variants read its current string value.
			string itemCode = (expVariant == 0 || expVariant == 3) ? protoSetting.originalStringValue : protoSetting.stringValue;
			if(string.IsNullOrEmpty(itemCode) || !InAppPurchaser.PurchasableItemsById.ContainsKey(itemCode))
			{
				// missing package
				packagesToShow = null;
				break;
			}
			
			packagesToShow.Add(itemCode);
		}
		
		return packagesToShow;
	}
	
	public static List<ProtoInAppPurchase> GetAllPackagesOfType(IAPPageCurrencyType type) {
		List<ProtoInAppPurchase> packages = new List<ProtoInAppPurchase>();
		
		// As a side effect, records for IsUsingOptimizedPackage whether the optimized list was
		// complete. That flag reflects only the most recent call for this type.
		HashSet<string> optimizedItemCodeList = GetBuypagePackagesToShowFromSettings(type);
		
		// mark the ones that are optimized for the dialog
		useOptimizedPackages[type] = optimizedItemCodeList != null ? true : false;	
		
		IAPCardType cardType = IAPPageCurrencyTypeToCardType(type);
		foreach(ProtoInAppPurchase protoIap in SVProtoDatabase.GetDataByType<ProtoInAppPurchase>(true).Values)
		{
			// MeetsRequirements also checks that the purchaser knows the item code, so
			// unpurchasable packages are dropped here.
			if(protoIap.cardType == cardType &&
			   protoIap.showToUser &&
			   Instance.MeetsRequirements(protoIap))
			{
				if(optimizedItemCodeList == null || optimizedItemCodeList.Contains(protoIap.itemCode))
				{
					packages.Add(protoIap);
				}
			}
		}

		// Repeat-buyer swaps happen after filtering, so a replacement is not checked against the
		// optimized list or the level requirement.
		ReplaceRepeatBuyerPackages(packages);
		return packages;
	}
	
	public static bool IsUsingOptimizedPackage(IAPPageCurrencyType type) {
		bool usingOptimized;
		int expVariant = EosManager.Instance.GetExperimentVariantAsInt("tt_buypage_onoff");
		
		// Variants 0 and 3 never report optimized packages, whatever the last build recorded. If
		// this type has not been built yet, the result is false.
		if (expVariant == 0 || expVariant == 3) {
			usingOptimized = false;
		} else {
			usingOptimized = useOptimizedPackages.ContainsKey(type) ? useOptimizedPackages[type] : false;
		}
		
		return usingOptimized; 
	}
	
	/// <summary>
	/// Swaps each package in place for its flash-sale version when the sale is running and the
	/// tt_flash_sale variant is non-zero. It returns whether anything was swapped.
	/// </summary>
	public static bool ReplaceSalePackages(List<ProtoInAppPurchase> packages) {
		bool isFlashSaleTimeExpired = IsFlashSaleTimeExpired();
		if (isFlashSaleTimeExpired || EosManager.Instance.GetExperimentVariantAsInt("tt_flash_sale") == 0) {
			return false;
		}
		
		Wellezo.Payments.IAP.InAppPurchaserBase purchaser = Wellezo.Payments.IAP.InAppPurchasePackage.instance.InAppPurchaser;
		
		bool packagesChanged = false;
		for(int i = 0; i < packages.Count; ++i) {						
			ProtoInAppPurchase protoIap = packages[i];
			// The sale package id is the base id plus SALE_ID_SUFFIX plus the discount; for
			// example, "gems_1" with discount 30 looks up "gems_1Sale30".
			ProtoInAppPurchase saleProtoIap = SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(protoIap.id + SALE_ID_SUFFIX + GetFlashSaleDiscount().ToString());
			if (saleProtoIap != null && purchaser.PurchasableItemsById.ContainsKey(saleProtoIap.itemCode) && saleProtoIap.showToUser) {
				//Apple: Sale package should be offered only to the same level as the core underlying non-sale IAP
				if (SVLevelManager.Instance.Level < saleProtoIap.levelUnlock) {
					// This break ends the whole loop, so the current package and all later ones
					// keep their non-sale versions.
					break;
				}
				PurchasableItem saleItem = null;
				if (purchaser.PurchasableItemsById.TryGetValue(saleProtoIap.itemCode, out saleItem)) {
					// The sale version is used only while the store reports the purchasable item
					// as on sale.
					if (IAPExtension.IAPHelper.IsOnSale(saleItem)) {
						packages[i] = saleProtoIap;
						packagesChanged = true;
					}
				}
			}
		}
		
		return packagesChanged;
	}

	/// <summary>
	/// Returns at most six packages for a page. The recommended path lets
	/// GetRecommendPackagesOfType do sale swapping only while the flash sale is running. The full
	/// path either swaps sale packages in or, after the sale ends, removes sale items.
	/// </summary>
	public static List<ProtoInAppPurchase> GetPackages(IAPPageCurrencyType currencyType, bool recommended)
	{
		List<ProtoInAppPurchase> iaps;
		//Apple: Do not show sale package before/after the time range specified
		bool isFlashSaleTimeExpired = IsFlashSaleTimeExpired();
		
		if (recommended) {
			iaps = GetRecommendPackagesOfType(currencyType,0,false, !isFlashSaleTimeExpired);
		}
		else {
			iaps = GetAllPackagesOfType(currencyType);

			if (!isFlashSaleTimeExpired) {
				ReplaceSalePackages(iaps);
			} else {
				List<ProtoInAppPurchase> updatedIaps = new List<ProtoInAppPurchase>();
				foreach(ProtoInAppPurchase iap in iaps) {
					if(!iap.isSaleItem) {
						updatedIaps.Add(iap);
					}
				}
				iaps = updatedIaps;
			}
		}
		
		Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem> itemsById =
				Wellezo.Payments.IAP.InAppPurchasePackage.instance.InAppPurchaser.PurchasableItemsById;
		// A last filter keeps only packages whose item code the purchaser knows, before the list
		// is cut to six.
		iaps = iaps.Where(iap => itemsById.ContainsKey(iap.itemCode))
				   .ToList();
		
		iaps = iaps.Take (6).ToList ();
		return iaps;
	}
	
	public static int GetFlashSaleDiscount() {
		return (int)SVProtoDatabase.GetSetting("FlashSaleDiscount");
	}
	
	/// <summary>
	/// Without the setting or its expression this returns false, so the sale counts as running. An
	/// end time of 0 counts as expired. Otherwise it expires once the current Unix time passes the
	/// end time; for example, now 1000 and end 999 gives expired.
	/// </summary>
	public static bool IsFlashSaleTimeExpired() {
		bool timeExpired = false;
		ProtoSetting setting = SVProtoDatabase.GetSetting("FlashSaleRuntimeEndtime");
		if (setting != null) {
			ProtoExpression exp = setting.expressionValue;
			if(exp != null) {
				long flashSaleEndTime = exp.EvaluateOrDefault<long>(0);
				if (flashSaleEndTime == 0) {
					return true;
				}
				if((SVTime.CurrentUnix() - flashSaleEndTime) > 0) {
					// Flash sale time expired
					timeExpired = true;
				}
			}
		}
		
		return timeExpired;
	}

	/// <summary>
	/// Swaps, in place, each package that names a repeat-buyer replacement, but only when the
	/// replacement exists, is purchasable and is shown to users.
	/// </summary>
	private static void ReplaceRepeatBuyerPackages(List<ProtoInAppPurchase> packages) {
		for(var i = 0; i < packages.Count; ++i) {
			ProtoInAppPurchase protoIap = packages[i];
			if(!string.IsNullOrEmpty(protoIap.repeatBuyerReplacement)) {

				ProtoInAppPurchase replacementProtoIap = SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(protoIap.repeatBuyerReplacement);

				if(replacementProtoIap != null && 
				   InAppPurchaser.PurchasableItemsById.ContainsKey(replacementProtoIap.itemCode) && 
				   replacementProtoIap.showToUser) {
					packages[i] = replacementProtoIap;
				}
			}
		}
	}
	
	/// <summary>
	/// Collects sale packages of the page's card type that the player qualifies for. It sorts them
	/// by first currency amount and arranges them with SelectPackages from index 0; consumables
	/// keep plain ascending order.
	/// </summary>
	public static List<ProtoInAppPurchase> GetSalePackagesOfType(IAPPageCurrencyType type) {
		List<ProtoInAppPurchase> packages = new List<ProtoInAppPurchase>();
		IAPCardType cardType = IAPPageCurrencyTypeToCardType(type);
		
		Dictionary<string, ProtoInAppPurchase> packageDic = SVProtoDatabase.GetDataByType<ProtoInAppPurchase>(true);
		if (packageDic == null) {
			return packages;
		}
		
		foreach(ProtoInAppPurchase protoIap in packageDic.Values)
		{
			if(protoIap != null && protoIap.cardType == cardType &&
			   Instance.MeetsRequirements(protoIap) &&
			   protoIap.showToUser && protoIap.isSaleItem)
			{
				packages.Add(protoIap);
			}

		}
		
		if(packages.Count == 0) {
			return packages;
		}
		
		packages.Sort((ProtoInAppPurchase a, ProtoInAppPurchase b) => {
			// A package with no currency amounts sorts last, by using Int32.MaxValue as its key.
			int aLowCurrencyAmount = a.currencyAmounts.Length > 0 ? a.currencyAmounts[0].Value : Int32.MaxValue;
			int bLowCurrencyAmount = b.currencyAmounts.Length > 0 ? b.currencyAmounts[0].Value : Int32.MaxValue;
			return aLowCurrencyAmount.CompareTo(bLowCurrencyAmount);
		});

		ReplaceRepeatBuyerPackages(packages);
		
		List<ProtoInAppPurchase> salePackages = SelectPackages(0, packages, (type != IAPPageCurrencyType.Consumables));
		return salePackages;
	}

	/// <summary>
	/// Averages the price of up to numTransactions recent purchases of the category that the
	/// purchaser still knows. Unknown codes are skipped and not counted. For example, prices 2.99
	/// and 4.99 give 3.99. With none found the result is 0.
	/// </summary>
	public static decimal GetAvgSpentOnLastTransactions(PurchaseCategory cat, int numTransactions = 5)
	{
		int totalKeys = 0;
		decimal totalSpend = new decimal(0) ;
		List<string> lastTransactions = null;

		if(PlayerPurchaseTracker.Instance != null)
		{
            lastTransactions = PlayerPurchaseTracker.Instance.getLastTransactionItemCodes(cat);
		}

		if(InAppPurchaser != null && InAppPurchaser.PurchasableItemsById != null)
		{
			if(lastTransactions != null && lastTransactions.Count > 0)
			{
				// The tracker's list is walked in reverse order, so the count stops after the
				// first numTransactions matches in that order.
				lastTransactions.Reverse();
				foreach(string itemCode in lastTransactions)
				{
					if (!itemCode.IsNullOrEmpty())
					{
						if (InAppPurchaser.PurchasableItemsById.ContainsKey(itemCode))
						{
							totalSpend = totalSpend + InAppPurchaser.PurchasableItemsById[itemCode].PriceAmount;
							totalKeys += 1;
						}
						if (totalKeys >= numTransactions)
						{
							break;
						}
					}
				}
			}
		}

		return (totalKeys != 0) ? totalSpend / totalKeys : new decimal(0);
	}

	/// <summary>
	/// Returns the item code of the highest-priced past purchase in the category. Because
	/// maxTransaction starts empty and not null, only prices above 0 replace it, and the first of
	/// equal prices is kept. With no priced purchases the result is empty.
	/// </summary>
	public static string GetMaxOfLastTransactionItemCodes(PurchaseCategory cat)
	{
		List<string> lastTransactions = PlayerPurchaseTracker.Instance.getLastTransactionItemCodes(cat);
		
		if(lastTransactions != null && lastTransactions.Count > 0)
		{
			string maxTransaction = string.Empty;
			decimal maxSpend = new decimal(0) ;
			
			foreach(string itemCode in lastTransactions)
			{
				if(InAppPurchaser.PurchasableItemsById.ContainsKey(itemCode))
				{
					if(maxTransaction == null)
					{
						maxTransaction = itemCode;
						maxSpend = InAppPurchaser.PurchasableItemsById[itemCode].PriceAmount;
					}
					else
					{
						decimal currentSpend = InAppPurchaser.PurchasableItemsById[itemCode].PriceAmount;
						if(maxSpend < currentSpend)
						{
							maxTransaction = itemCode;
							maxSpend = currentSpend;
						}
					}
				}
			}
			return maxTransaction;
		}
		return string.Empty;
	}

	/// <summary>
	/// Recommends packages one step above the player's most expensive past purchase of gems or
	/// coins. It returns null for other page types, when there is no such purchase, or when that
	/// purchase is not among the qualifying recommended packages, so the caller can fall back.
	/// </summary>
	public static List<ProtoInAppPurchase> GetOptimizedRecommendedPackagesOfType(IAPPageCurrencyType type, int numToGet = 3)
	{
		PurchaseCategory category;

		if(type == IAPPageCurrencyType.HardCurrency)
		{
			category = PurchaseCategory.HardCurrency;
		}
		else if(type == IAPPageCurrencyType.SoftCurrency)
		{
			category = PurchaseCategory.SoftCurrency;
		}
		else
		{
			return null;
		}

		string maxTransaction = GetMaxOfLastTransactionItemCodes(category);
		if(string.IsNullOrEmpty(maxTransaction))
		{
			return null;
		}

		List<ProtoInAppPurchase> packages = new List<ProtoInAppPurchase>();
		IAPCardType cardType = IAPPageCurrencyTypeToCardType(type);
		foreach(ProtoInAppPurchase protoIap in SVProtoDatabase.GetDataByType<ProtoInAppPurchase>(true).Values)
		{
			if(protoIap.cardType == cardType &&
			   Instance.MeetsRequirements(protoIap) &&
			   protoIap.IsRecommended())
			{
				packages.Add(protoIap);
			}
		}

		packages.Sort((ProtoInAppPurchase a, ProtoInAppPurchase b) => {
			return a.currencyAmounts[0].Value.CompareTo(b.currencyAmounts[0].Value);
		});

		for(int i = 0; i < packages.Count; i++)
		{
			if(packages[i].itemCode == maxTransaction)
			{
				// Centers the selection on the next larger package. For example, with sorted
				// packages [A,B,C,D] and B as the top purchase, index 2 gives [B,D,C].
				return SelectPackages(i + 1, packages);
			}
		}

		return null;
	}

	public ProtoInAppPurchase GetPackageByItemCode(string itemCode) {
		if(_itemCodeToPackageMap == null) {
			_itemCodeToPackageMap = new SODictionary<ProtoInAppPurchase>();
			Dictionary<string, ProtoInAppPurchase> allIAPs = SVProtoDatabase.GetDataByType<ProtoInAppPurchase>(true);

			foreach (ProtoInAppPurchase iap in allIAPs.Values) {
				if (iap.showToUser) {
					// Only packages shown to users are cached. If two share an item code, the one
					// enumerated last wins.
					_itemCodeToPackageMap[iap.itemCode] = iap;
				}
			}
		}

		ProtoInAppPurchase itemPack;
		if(_itemCodeToPackageMap.TryGetValue(itemCode, out itemPack))
		{
			return itemPack;
		}

		return null;
	}

	/// <summary>
	/// Builds the recommended packages for a page. Experiment variants 1 and 3 first try the
	/// optimized selection. Otherwise the qualifying recommended packages are sorted by first
	/// currency amount and centered near the next package above the last purchase. They are then
	/// adjusted to cover hardCurrencyCost, and a starter pack may go in front.
	/// </summary>
	public static List<ProtoInAppPurchase> GetRecommendPackagesOfType(IAPPageCurrencyType type, int hardCurrencyCost = 0, bool includeStarterPack = false, bool replaceSalePackages = true)
	{
		List<ProtoInAppPurchase> packages;
		int expVariant = EosManager.Instance.GetExperimentVariantAsInt("tt_buypage_onoff");
		if(expVariant == 1 || expVariant == 3)
		{
			packages = GetOptimizedRecommendedPackagesOfType(type, 3); 
			if (packages != null) 
			{
				if (replaceSalePackages) {
					ReplaceSalePackages(packages);
				}
				return packages;
			}
		}
			
		PlayerPurchaseTracker tracker = PlayerPurchaseTracker.Instance;
		string lastTransaction = string.Empty;
		if(type == IAPPageCurrencyType.HardCurrency)
		{
			lastTransaction = tracker.getLastTransactionItemCode(PurchaseCategory.HardCurrency);
		}
		else if(type == IAPPageCurrencyType.SoftCurrency)
		{
			lastTransaction = tracker.getLastTransactionItemCode(PurchaseCategory.SoftCurrency);
		}
		
		// With no gem or coin purchase, the last bundle purchase is used as the reference instead.
		if(lastTransaction == string.Empty)
		{
			lastTransaction = tracker.getLastTransactionItemCode(PurchaseCategory.Package);
		}
		
		List<ProtoInAppPurchase> packages2 = new List<ProtoInAppPurchase>();
		IAPCardType cardType = IAPPageCurrencyTypeToCardType(type);
		
		// Read list of packages to show
		string settingStr = (string)SVProtoDatabase.GetSetting(RECOMMENDED_PACKAGES_SETTING_ID);
		string[] packagesList = null;
		if(!string.IsNullOrEmpty(settingStr))
		{
			packagesList = settingStr.Split(',');
		}
		
		foreach(ProtoInAppPurchase protoIap in SVProtoDatabase.GetDataByType<ProtoInAppPurchase>(true).Values)
		{
			// If packages is empty, show all; if it isn't, skip packages that aren't on it
			if(protoIap.cardType == cardType &&
			   Instance.MeetsRequirements(protoIap) &&
			   protoIap.IsRecommended() &&
				(packagesList == null || packagesList.Length == 0 || packagesList.Contains(protoIap.id)))
			{
				packages2.Add(protoIap);
			}
		}
		
		if(packages2.Count == 0)
		{
			// If there are no packages, return early, nothing else to do
			return packages2;
		}
		
		// Sort by amount of first currency
		packages2.Sort((ProtoInAppPurchase a, ProtoInAppPurchase b) => {
			return a.currencyAmounts[0].Value.CompareTo(b.currencyAmounts[0].Value);
		});

		ReplaceRepeatBuyerPackages(packages2);
		// This default selection centers on the cheapest package. SelectPackages also pads
		// packages2 to at least three entries. For consumables it returns packages2 itself, so the
		// in-place sale swap below shows up in this list too.
		packages = SelectPackages(0, packages2, (type != IAPPageCurrencyType.Consumables));
		
		// Check and replace the package with sale package
		if (replaceSalePackages && ReplaceSalePackages(packages2)) {
			List<ProtoInAppPurchase> salePackages = packages2.Where(x => x.isSaleItem).ToList();
			if (salePackages.Count > 0) {
				// Once any sale package is swapped in, the later index searches run over only the
				// sale packages.
				packages2 = salePackages;
			}
		}

		if(!string.IsNullOrEmpty(lastTransaction) && Instance != null)
		{
			ProtoInAppPurchase protoIap = Instance.GetPackageByItemCode(lastTransaction);
			if(protoIap != null)
			{
				int lastAmount = protoIap.currencyAmounts[0].Value;
				int delta = Int32.MaxValue;
				// If no package holds more than the last purchase, the index stays on the largest.
				// For example, amounts [100,500,1200] with a last purchase of 500 give index 2,
				// and the selection is [100,1200,500].
				int index = packages2.Count - 1;
				
				for(int i=0;i < packages2.Count; i++)
				{
					int test = packages2[i].currencyAmounts[0].Value - lastAmount;
					
					// Only can move up in sort order
					if(test > 0 && test < delta)
					{
						delta = test;
						index = i;
					}
				}

				packages = SelectPackages(index, packages2, (type != IAPPageCurrencyType.Consumables));
			}
		}

		// Temp fix to ensure player is always shown cost of hard currency (if specified)
		if(hardCurrencyCost > 0)
		{
			int currentCurrency = 0;
			foreach(ProtoInAppPurchase iap in packages)
			{
				currentCurrency = Mathf.Max(currentCurrency, GetHardCurrency(iap));
			}
			
			// If none of the selected packages grants enough hard currency, the selection
			// recenters on the smallest package granting at least the cost, or on the largest if
			// none does. For example, a cost of 300 against gem amounts [100,250,600] picks index
			// 2.
			if(currentCurrency < hardCurrencyCost)
			{
				int delta = Int32.MaxValue;
				int index = packages2.Count - 1;
				
				for(int i=0;i < packages2.Count; i++)
				{
					int test = GetHardCurrency(packages2[i]) - hardCurrencyCost;
					if(test >= 0 && test < delta)
					{
						delta = test;
						index = i;
					}
				}
				
				packages = SelectPackages(index, packages2, (type != IAPPageCurrencyType.Consumables));
			}
		}

		if(includeStarterPack)
		{
			ProtoInAppPurchase starterPack = GetStarterPack();
			if(starterPack != null)
			{
				// The starter pack goes in front of the selection, so the list can reach four
				// entries.
				packages.Insert(0, starterPack);
			}
		}

		return packages;
	}
	
	/// <summary>
	/// Lists with fewer than three packages are padded in place by repeating the first one, which
	/// is why the index arithmetic below stays in range. With centerSort, three packages around the
	/// clamped index are returned. Otherwise the padded list itself is sorted by first currency
	/// amount and returned whole.
	/// </summary>
	private static List<ProtoInAppPurchase> SelectPackages(int index, List<ProtoInAppPurchase> packages, bool centerSort = true)
	{
		List<ProtoInAppPurchase> result = new List<ProtoInAppPurchase>();
		
		if(packages.Count > 0)
		{
			while(packages.Count < 3)
			{
				packages.Add(packages[0]);
			}

			if(centerSort)
			{
				index = Mathf.Clamp(index, 0, packages.Count - 1);
				
				// At the low end this gives [p0,p2,p1]. At the high end, with index n-1, it gives
				// [p(n-3),p(n-1),p(n-2)]. In between it gives [p(i-1),p(i+1),p(i)].
				if(index == 0)
				{
					result.Add(packages[index]);
					result.Add(packages[index+2]);
					result.Add(packages[index+1]);
				}
				else if(index == (packages.Count - 1))
				{
					result.Add(packages[index-2]);
					result.Add(packages[index]);
					result.Add(packages[index-1]);
				}
				else
				{
					result.Add(packages[index-1]);
					result.Add(packages[index+1]);
					result.Add(packages[index]);
				}
			}
			else
			{
				result = packages;
				result.Sort((ProtoInAppPurchase a, ProtoInAppPurchase b) => {
					return a.currencyAmounts[0].Value.CompareTo(b.currencyAmounts[0].Value);
				});
			}
		}
				
		return result;
	}
	
	public static ProtoInAppPurchase GetStarterPack()
	{
		return IAPDynamicStarterPack.Instance.GetCurrentStarterPack();
	}

	public static int GetHardCurrency(ProtoInAppPurchase protoIap)
	{
		// Sums every currency entry that matches the hard currency name; a package with no such
		// entry counts as 0.
		string hardCurrencyName = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
		
		int total = 0;		
		foreach(KeyValuePair<string, int> pair in protoIap.currencyAmounts)
		{
			if(pair.Key == hardCurrencyName)
			{
				total += pair.Value;
			}
		}

		return total;
	}

	/// <summary>
	/// A playerLevel of 0 means "use the current level". The package must be unlocked, known to the
	/// purchaser, and pass its custom requirement, which counts as met when it cannot be evaluated.
	/// </summary>
	public bool MeetsRequirements(ProtoInAppPurchase iap, int playerLevel = 0)
	{
		if(playerLevel == 0)
		{
			playerLevel = SVLevelManager.Instance.Level;
		}
		
		if(playerLevel < iap.levelUnlock)
		{
			return false;
		}
		
		if(!InAppPurchaser.PurchasableItemsById.ContainsKey(iap.itemCode)) {
			return false;
		}
		
		return iap.customRequirement.EvaluateOrDefault(true, 
		                                               new ProtoExpressionAutoEvalContext(iap));
	}

	public static PurchasableItem GetPurchasableItem(Wellezo.Payments.IAP.Transaction transaction)
	{
		PurchasableItem item = null;
		
		if(transaction != null)
		{
			item = transaction.PurchasableItem;
			
			// When the transaction has no item attached, the item is looked up by the
			// transaction's product id; it stays null if the lookup fails.
			if(item == null && transaction.InAppPurchaser != null && transaction.InAppPurchaser.PurchasableItemsByProductId != null)
			{
				transaction.InAppPurchaser.PurchasableItemsByProductId.TryGetValue(transaction.ProductId, out item);
			}
		}
		
		return item;
	}

	public static void OpenBuyPage(IAPPageCurrencyType pageName)
	{
		if(UseNewDialog())
		{
			BuyPageDialog dialog = SVUIManager.Instance.OpenCustomDialog<BuyPageDialog>();
			if(dialog != null)
			{
				BuyPageDialog buyPage = dialog.GetComponent<BuyPageDialog>();
				if(buyPage != null)
				{
					buyPage.Initialize(null, new object[0]);
					
					string page = IAPPageCurrencyTypeToString(pageName);
					if(page != null)
					{
						buyPage.SetPage(page);
					}
				}
			}
		}
		else
		{
			// Read before the dialog opens, so it shows whether other dialogs were already open.
			bool noDialogsOpen = !SVUIManager.Instance.AnyOpenDialogs();
			IAPv2Dialog dialog = SVUIManager.Instance.OpenCustomDialog<IAPv2Dialog>();
			if(dialog != null)
			{
				dialog.Setup(pageName, true, true, noDialogsOpen, Legacy.Wellezo.Zdk.GameMECOManager.Singleton.IsPurchaseAllowed);
			}
		}
	}

	public void Awake()
	{
		Instance = this;
		// Registers for user blob saving so that GetBlobDataToSave and RestoreFromBlobData get
		// called.
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}
	
	private void Start()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
		SVEngineNotifications.ResourceChanged += HandleResourceChanged;
		SVLevelManager.LevelUp += OnLevelUp;
		EosManager.Instance.ExperimentsInitialized += OnExperimentsChanged;
		SVExperimentManagerBase.OnNewExperimentOverrides += OnExperimentsChanged;
	}
	
	private void OnDestroy()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		SVEngineNotifications.ResourceChanged -= HandleResourceChanged;
		SVLevelManager.LevelUp -= OnLevelUp;
		// The experiment manager may already be gone during teardown, so its event is only
		// unsubscribed when it still exists.
		if (EosManager.Instance != null) {
			EosManager.Instance.ExperimentsInitialized -= OnExperimentsChanged;
		}
		SVExperimentManagerBase.OnNewExperimentOverrides -= OnExperimentsChanged;

		// Clears the singleton only when it still points to this object, so a newer instance is
		// not lost.
		if (ReferenceEquals(Instance, this))
		{
			Instance = null;
		}
	}

	private void OnExperimentsChanged()
	{
		// Clears the alerts on all five legacy tabs, and only once all entities have loaded and
		// the legacy dialog is in use.
		if(SVEntityChunkManager.AllEntitiesLoaded && !UseNewDialog()) 
		{
			BuyPageTab.RemoveAlerts(BuyPageTab.PageType.SpecialOffers);
			BuyPageTab.RemoveAlerts(BuyPageTab.PageType.GemPackages);
			BuyPageTab.RemoveAlerts(BuyPageTab.PageType.CoinPackages);
			BuyPageTab.RemoveAlerts(BuyPageTab.PageType.ConsumablePackages);
			BuyPageTab.RemoveAlerts(BuyPageTab.PageType.SandDollarPackages);
		}
	}

	private void OnEntitiesLoaded()
	{
		// Runs the badge checks first, then the same alert handling that an experiment change
		// triggers.
		BadgeWhenPackagesChange();

		OnExperimentsChanged();
	}
	
	private void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
	{	
		BadgeWhenPackagesChange();
		
		int level = SVLevelManager.Instance.Level;
		// At the special currency unlock level, only the first special currency gets an alert,
		// because of the break below.
		if(level == GetSandDollarUnlockLevel())
		{
			string[] CurrencyNames = GameProtoDatabase.GetSpecialCostCurrencyNames();
			foreach(string name in CurrencyNames)
			{
				BuyPageTab.AddAlert(name, BuyPageTab.PageType.SandDollarPackages);
				break;//currently we have one special cost currency
			}
		}
		
		if(level == 2)
		{
			string currency = GameProtoDatabase.GetHardCostCurrencyName();
			BuyPageTab.AddAlert(currency, BuyPageTab.PageType.GemPackages);

			currency = GameProtoDatabase.GetSoftCostCurrencyName();
			BuyPageTab.AddAlert(currency, BuyPageTab.PageType.CoinPackages);
		}
	}
	
	public void SetLastSeenThemePeriodTs(long ts)
	{
		_lastSeenThemePeriodTs = ts;
	}
	
	public long GetLastSeenThemePeriodTs()
	{
		return _lastSeenThemePeriodTs;
	}
	
	public List<string> GetLastSeenDynamicThemePacks()
	{
		return _lastSeenDynamicThemePacks;
	}
	
	public string GetLastSeenThemePack()
	{
		return _lastSeenThemePack;
	}

	/// <summary>
	/// Returns the ids of active dynamic theme packs that are not in the seen list. When there are
	/// any, the seen list becomes exactly the active list, dropping packs no longer active, and a
	/// save is requested. If nothing is new, the list is left as it is.
	/// </summary>
	public List<string> UpdateLastSeenDynamicThemePacks(List<ProtoInAppPurchase> dtp)
	{
		List<string> result = new List<string>(0);	// Return list of packs to alert

		List<string> currentList = dtp.Select(x => x.id).ToList();

		if (currentList.Count > 0) {
			// Check for all dynamic theme packs
			foreach (string id in currentList) {
				// Not seen if not in current _lastSeenDynamicThemePacks list
				if (!_lastSeenDynamicThemePacks.Contains(id)) {
					// Not seen the theme pack
					result.Add(id);
				}
			}
		}

		if (result.Count > 0) {
			// Seen all theme pack, update lastSeenDynamicThemePacks list
			_lastSeenDynamicThemePacks = currentList;
			SVGameManager.RequestSaveUserBlob();
		}

		return result;
	}

	private void BadgeWhenPackagesChange()
	{
		// Check for the static theme pack
		if(PlayerPurchaseTracker.Instance.getLastTransactionTimestamp() != 0) {
			ProtoInAppPurchase themePack = IAPStaticThemePack.GetCurrentThemePack();
			// Each new current theme pack is alerted once; its id is stored and saved so the same
			// pack is not alerted again.
			if(themePack != null && themePack.id != _lastSeenThemePack) {
				_lastSeenThemePack = themePack.id;
				SVGameManager.RequestSaveUserBlob();
				BuyPageTab.AddAlert(themePack.id, BuyPageTab.PageType.SpecialOffers);
			}
		}
		
		// Check for all dynamic theme packs
		List<ProtoInAppPurchase> dynamicThemePacks = IAPDynamicThemePacks.Instance.GetActiveThemePacks(false);

		List<string> notSeenPacks = UpdateLastSeenDynamicThemePacks(dynamicThemePacks);
		if (notSeenPacks.Count > 0)
		{
			foreach (string idStr in notSeenPacks)
			{
				BuyPageTab.AddAlert(idStr, BuyPageTab.PageType.SpecialOffers);
			}
		}
		
		if(AreConsumablesAvailable())
		{
			// Consumables follow the same rule as dynamic packs: new ids raise alerts, and the
			// seen list is replaced with the current recommended list.
			List<string> consumablesList = GetPackages(IAPPageCurrencyType.Consumables, true).Select(x => x.id).ToList();
			if(consumablesList.Count > 0)
			{
				List<string> results = new List<string>(0);
				foreach(string id in consumablesList)
				{
					if(!_lastSeenConsumables.Contains(id))
					{
						results.Add(id);
					}
				}
				
				if(results.Count > 0)
				{
					foreach(string id in results)
					{
						BuyPageTab.AddAlert(id, BuyPageTab.PageType.ConsumablePackages);
					}
					
					_lastSeenConsumables = consumablesList;
					SVGameManager.RequestSaveUserBlob();
				}
			}
		}
		
		// The wallet check runs at most once per stored interval, because BadgeWhenWalletHitsZero
		// pushes _walletCheckTime forward.
		if (SVTime.CurrentUnix() >= _walletCheckTime)
		{
			BadgeWhenWalletHitsZero();
		}
	}

	private void HandleResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// Changes to any named inventory other than "currency" are ignored; a null inventory name
		// is still handled.
		if(inventoryName != "currency" && inventoryName != null)
		{
			return;
		}
		
		// Alerts only when a spend brings a currency to exactly zero; gains and non-zero balances
		// do nothing.
		if(delta < 0 && amount == 0)
		{
			if(itemName == GameProtoDatabase.GetHardCostCurrencyName())
			{
				if (amount == 0)
				{
					BuyPageTab.AddAlert(itemName, BuyPageTab.PageType.GemPackages);
				}
			}
			else if(itemName == GameProtoDatabase.GetSoftCostCurrencyName())
			{
				if (amount == 0)
				{
					BuyPageTab.AddAlert(itemName, BuyPageTab.PageType.CoinPackages);
				}
			}
			else
			{
				string[] CurrencyNames = GameProtoDatabase.GetSpecialCostCurrencyNames();
				foreach(string name in CurrencyNames)
				{
					if(itemName == name)
					{
						if (amount == 0)
						{
							BuyPageTab.AddAlert(itemName, BuyPageTab.PageType.SandDollarPackages);
						}
						break;
					}
				}
			}
		}
	}
	
	private void BadgeWhenWalletHitsZero()
	{
		long currentTime = SVTime.CurrentUnix();
		// Schedules the next check 86400 seconds (one day) ahead before counting balances.
		_walletCheckTime = currentTime + 86400L;
		
		string currency = GameProtoDatabase.GetHardCostCurrencyName();
		int count = InventoryHelper.Currency.GetCount(currency);
		if(count == 0)
		{
			BuyPageTab.AddAlert(currency, BuyPageTab.PageType.GemPackages);
		}
		
		currency = GameProtoDatabase.GetSoftCostCurrencyName();
		count = InventoryHelper.Currency.GetCount(currency);
		if(count == 0)
		{
			BuyPageTab.AddAlert(currency, BuyPageTab.PageType.CoinPackages);
		}
		
		string[] CurrencyNames = GameProtoDatabase.GetSpecialCostCurrencyNames();
		foreach(string name in CurrencyNames)
		{
			count = InventoryHelper.Currency.GetCount(name);
			if(count == 0)
			{
				BuyPageTab.AddAlert(name, BuyPageTab.PageType.SandDollarPackages);
			}
		}
	}
	
	/// <summary>
	/// Saves the fields under short keys that RestoreFromBlobData reads back, so a key changed in
	/// one method must be changed in the other.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary membersAndValues = new BlobSaveDictionary();
		
		// Used to check against for one-time packages
		membersAndValues.Add("lspn", _lastSeenThemePeriodTs);
		
		// Used to check that we can show the user this package
		membersAndValues.Add("lstp", _lastSeenThemePack);
		
		//save the previously seen dynamic theme pack_v2
		membersAndValues.Add("lsdtp", new BlobSaveList(_lastSeenDynamicThemePacks.GetEnumerator(), true));
		
		//save the previously seen consumables
		membersAndValues.Add("lsc", new BlobSaveList(_lastSeenConsumables.GetEnumerator(), true));
		
		membersAndValues.Add("wct", _walletCheckTime);
		
		//save the purchased theme packs
		List<string> themePacksPurchased = IAPStaticThemePack.ThemePacksPurchased;
		membersAndValues.Add("tpp", new BlobSaveList(themePacksPurchased.GetEnumerator(), true));
		
		return membersAndValues;
	}
	
	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// Missing keys keep the current field values, and missing lists become empty lists, so
		// older saves still load.
		_lastSeenThemePeriodTs = membersAndValues.GetOrDefault("lspn", _lastSeenThemePeriodTs);
		_lastSeenThemePack = membersAndValues.GetOrDefault("lstp", _lastSeenThemePack);
		_lastSeenDynamicThemePacks = membersAndValues.GetList<string>("lsdtp") ?? new List<string>();
		_lastSeenConsumables = membersAndValues.GetList<string>("lsc") ?? new List<string>();
		_walletCheckTime = membersAndValues.GetOrDefault("wct", _walletCheckTime);

		// Version 1.0: Read themepacks purchased from the blob
		List<string> themePacks = membersAndValues.GetList<string>("tpp") ?? new List<string>();
		IAPStaticThemePack.ThemePacksPurchased = themePacks;
	}

	/// <summary>
	/// A static theme pack is active only when the theme pack setting is on, a current pack exists,
	/// none has been bought, and iap is that same object. A dynamic pack defers to
	/// IAPDynamicThemePacks. Any other package gives false.
	/// </summary>
	public static bool IsThemePackActive(ProtoInAppPurchase iap)
	{
		if(IAPStaticThemePack.IsStaticThemePack(iap))
		{
			if(IAPManager.ShowThemePack())
			{
				ProtoInAppPurchase currentThemePack = IAPStaticThemePack.GetCurrentThemePack();
				if(currentThemePack != null)
				{
					if(IAPStaticThemePack.HasAlreadyPurchasedThemePack() == false)
					{
						return (iap == currentThemePack);
					}
				}
			}
		}
		else
		if(IAPDynamicThemePacks.IsDynamicThemePack(iap))
		{
			return IAPDynamicThemePacks.Instance.IsThemePackActive(iap);
		}

		return false;
	}

	/// <summary>
	/// Expression function taking one package id argument. An unknown id gives false; otherwise it
	/// returns the boxed result of IsThemePackActive.
	/// </summary>
	public static object isThemePackActive(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isThemePackActive", args, "id");
		ProtoInAppPurchase iap = SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>((string)args[0]);

		if (iap == null)
			return false;

		return IsThemePackActive(iap);
	}

	public static string PERF_TRACK_READY = "IAP_Ready";
	
	/// <summary>
	/// Joined to a base package id and the flash-sale discount to form the sale package id that
	/// ReplaceSalePackages looks up.
	/// </summary>
	public static string SALE_ID_SUFFIX = "Sale";
}
