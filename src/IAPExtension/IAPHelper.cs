using System;
using Wellezo.Payments.IAP;
using System.Collections.Generic;

namespace IAPExtension
{
	public static class IAPHelper
	{
		public static bool IsOnSale(this PurchasableItem purchasableItem)
		{
			object value = null;
			// A missing key leaves value null, and Convert.ToBoolean(null) is false.
			purchasableItem.Metadata.TryGetValue("on_sale", out value);
			return Convert.ToBoolean(value);
		}

		public static string DisplayPrice(this PurchasableItem purchasableItem, decimal amount, string currencyCode)
		{
			// No currency formatting is applied. For example, amount 4.99 with code "USD" gives
			// "USD 4.99".
			return currencyCode +" "+ amount;
		}

		public static bool IsDiscounted(this PurchasableItem purchasableItem)
		{
			return purchasableItem.GetDiscountPercent() > 0;
		}

		public static int GetDiscountPercent(this PurchasableItem purchasableItem)
		{
			object value = null;
			purchasableItem.Metadata.TryGetValue("discount_percent", out value);
			// A missing key gives 0, so IsDiscounted is false.
			return Convert.ToInt32(value);
		}

		/// <summary>
		/// Returns 0 when the metadata entry is missing, is not a string-keyed dictionary, or lacks
		/// the key.
		/// </summary>
		public static long GetOriginalAdjustmentAmount(this PurchasableItem purchasableItem, string key)
		{
			object value = null;
			object originalAdj = null;
			if (purchasableItem.Metadata.TryGetValue("original_adjustments", out originalAdj))
			{
				var originalAdjustments = originalAdj as Dictionary<string, object>;
				if (originalAdjustments != null)
				{
					if (originalAdjustments.TryGetValue(key, out value))
					{
						return Convert.ToInt64(value);
					}
				}
			}

			return 0;
		}

		public static long GetAdjustmentAmount(this PurchasableItem purchasableItem, string key)
		{
			long amount = 0;
			// TryGetValue sets amount to 0 on a miss, so absent adjustments read as 0.
			purchasableItem.Adjustments.TryGetValue(key, out amount);
			return amount;
		}

		/// <summary>
		/// this method is to return the original unpurchased item for an ProtoInAppPurchase object.  This is primarlily used
		/// to provide accurate item names in the IAP_START, IAP_SUCCESS, IAP_FAILED and IAP_CANCEL Zap events which require
		/// that the name be in the format of {buy | sale}.{permanent}.{item code}.{item name}.{promo name} so we need to strip
		/// off the informaion about percent off or save amounts.  Fortunately this information is encoded into the protoPurchase
		/// ID in a well known manner, the top tier items that have the {sale} component are suffixed with the discount amount 
		/// (see GetIAPcodeString) so we need to strip that off and look that up in the db to get the base item.
		/// </summary>
		/// <param name="protoPurchase">
		/// A <see cref="ProtoInAppPurchase"/>
		/// </param>
		public static ProtoInAppPurchase GetOriginalItem(this ProtoInAppPurchase protoPurchase)
		{
			string id = string.Empty;
			string percentAsString = WellezoConvert.ToStringInvariant(protoPurchase.percentOff);
			// Returns null when the id does not end with the percent text. For example, id
			// "X_sale25" with percentOff 25 strips to "X_sale" and then removes SALE_ID_SUFFIX
			// before the lookup.
			if (protoPurchase.id.EndsWith(percentAsString))
			{
				id = protoPurchase.id.Substring(0, protoPurchase.id.Length - percentAsString.Length).Replace(IAPManager.SALE_ID_SUFFIX, string.Empty);
				return SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(id);
			}

			return null;
		}
	}
}
