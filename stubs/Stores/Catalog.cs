// Stands in for the maker's in-app purchase SDK catalog types (Wellezo.Payments.IAP): a catalog
// product (what the game sells, priced in USD), a store product (the store's local price) and the
// purchasable item joining them.
using System.Collections.Generic;
using System.Globalization;

namespace Wellezo.Payments.IAP
{
	public class CatalogProduct
	{
		public CatalogProduct(string id, string productId, string category, decimal usdAmount,
			Dictionary<string, object> metadata, Dictionary<string, long> adjustments)
		{
			Id = id;
			ProductId = productId;
			Category = category;
			UsdAmount = usdAmount;
			Metadata = metadata ?? new Dictionary<string, object>();
			Adjustments = adjustments ?? new Dictionary<string, long>();
		}

		public string Id { get; private set; }
		public string ProductId { get; private set; }
		public string Category { get; private set; }
		public decimal UsdAmount { get; private set; }
		public Dictionary<string, object> Metadata { get; private set; }
		public Dictionary<string, long> Adjustments { get; private set; }
	}

	public class StoreProduct
	{
		public StoreProduct(string productId, string displayPrice, decimal priceAmount, string currency)
		{
			ProductId = productId;
			DisplayPrice = displayPrice;
			PriceAmount = priceAmount;
			Currency = currency;
		}

		public string ProductId { get; private set; }
		public string DisplayPrice { get; private set; }
		public decimal PriceAmount { get; private set; }
		public string Currency { get; private set; }
	}

	// Priced by the store where it gave a price (StoreInfo), else by the catalog's USD amount.
	public class PurchasableItem
	{
		public PurchasableItem(CatalogProduct catalogInfo, StoreProduct storeInfo)
		{
			CatalogInfo = catalogInfo;
			StoreInfo = storeInfo;
		}

		public CatalogProduct CatalogInfo { get; private set; }
		public StoreProduct StoreInfo { get; private set; }

		public string Id { get { return CatalogInfo.Id; } }
		public string ProductId { get { return CatalogInfo.ProductId; } }
		public string Category { get { return CatalogInfo.Category; } }
		public Dictionary<string, object> Metadata { get { return CatalogInfo.Metadata; } }
		public Dictionary<string, long> Adjustments { get { return CatalogInfo.Adjustments; } }

		public decimal PriceAmount { get { return StoreInfo != null ? StoreInfo.PriceAmount : CatalogInfo.UsdAmount; } }
		public string Currency { get { return StoreInfo != null ? StoreInfo.Currency : "USD"; } }

		public string DisplayPrice
		{
			get { return StoreInfo != null ? StoreInfo.DisplayPrice : "$" + CatalogInfo.UsdAmount.ToString("0.00", CultureInfo.InvariantCulture); }
		}
	}
}
