// Stands in for the maker's in-app purchase SDK parts that a purchaser is built from
// (Wellezo.Payments.IAP): the settings, the cached catalog and its serializer, the catalog and
// purchase services, the platform stores, the transaction queue and factory and the saved purchase
// requests. No store, catalog service or purchase service is reachable here: a store never
// initializes (so nothing can be bought: billing answers unpaid), and the services answer failures.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Zdk.Services.Common;
using Wellezo.Zdk.Services.Track;

namespace Wellezo.Payments.IAP
{
	public enum Store
	{
		GooglePlay,
		Amazon
	}

	public class InAppPurchaseSettings
	{
		public string GameVersion;
		public string CatalogFile = "catalog";
		public Store Store = Store.GooglePlay;
		public TimeSpan StoreInitTimeout = TimeSpan.FromSeconds(30);
		public TimeSpan StoreInitRetryInitialDelay = TimeSpan.FromSeconds(1);
		public double StoreInitRetryIntervalMultiplier = 2;
		public TimeSpan StoreInitMaxRetryDelay = TimeSpan.FromMinutes(5);
		public int StoreCatalogMaxRetries = 3;
		public TimeSpan StoreCatalogRetryInitialDelay = TimeSpan.FromSeconds(1);
		public double StoreCatalogRetryIntervalMultiplier = 2;
		public TimeSpan StoreCatalogMaxRetryDelay = TimeSpan.FromMinutes(1);
		public TimeSpan RefreshCatalogDelay = TimeSpan.FromHours(1);
		public ThreadDispatcher ThreadDispatcher = new ThreadDispatcher();
	}

	public class CachedCatalog
	{
		public CachedCatalog(IList<PurchasableItem> items, DateTime catalogTimestamp)
		{
			Items = items;
			CatalogTimestamp = catalogTimestamp;
		}

		public IList<PurchasableItem> Items { get; private set; }
		public DateTime CatalogTimestamp { get; private set; }
	}

	public enum CatalogSerializerError
	{
		NoCacheFound
	}

	// Keeps the last catalog saved, for the next load.
	public class CatalogSerializerBase
	{
		CachedCatalog saved;

		public Result<CachedCatalog, CatalogSerializerError> Load()
		{
			return saved != null ? new Result<CachedCatalog, CatalogSerializerError>(saved)
				: new Result<CachedCatalog, CatalogSerializerError>(new ErrorInfo<CatalogSerializerError>(CatalogSerializerError.NoCacheFound, "no catalog saved"));
		}

		public Result<CachedCatalog, CatalogSerializerError> Save(CachedCatalog catalog)
		{
			saved = catalog;
			return new Result<CachedCatalog, CatalogSerializerError>(catalog);
		}
	}

	public enum CatalogServiceError
	{
		Unreachable,
		Unreadable
	}

	public class FetchCatalogProductsResult : Result
	{
		public FetchCatalogProductsResult(List<CatalogProduct> catalogProducts, DateTime catalogTimestamp) : base(true)
		{
			CatalogProducts = catalogProducts;
			CatalogTimestamp = catalogTimestamp;
		}

		public FetchCatalogProductsResult(CatalogServiceError error, string message) : base(new ErrorInfo(error, message))
		{
		}

		public List<CatalogProduct> CatalogProducts { get; private set; }
		public DateTime CatalogTimestamp { get; private set; }
	}

	// The catalog service answers no catalog (it is not reachable); a catalog text given in is read
	// as {"timestamp": seconds, "products": [{"id", "product_id", "category", "usd_amount",
	// "metadata", "adjustments"}]}.
	public class CatalogServiceBase
	{
		public Task<FetchCatalogProductsResult> FetchProducts()
		{
			return Task.FromResult(new FetchCatalogProductsResult(CatalogServiceError.Unreachable, "catalog service unreachable"));
		}

		public FetchCatalogProductsResult ParseProducts(string catalogJson)
		{
			Dictionary<string, object> json = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(catalogJson) as Dictionary<string, object>;
			List<Dictionary<string, object>> products = json == null ? null : json.GetList("products");
			if (products == null)
			{
				return new FetchCatalogProductsResult(CatalogServiceError.Unreadable, "no products in the catalog");
			}
			List<CatalogProduct> catalog = products.Where(p => p != null).Select(p => new CatalogProduct(
				p.GetOrDefault("id", (string)null), p.GetOrDefault("product_id", (string)null), p.GetOrDefault("category", (string)null),
				p.GetOrDefault("usd_amount", 0m), p.GetDictionary("metadata"), p.GetDictionary<string, long>("adjustments"))).ToList();
			return new FetchCatalogProductsResult(catalog, DateTimeOffset.FromUnixTimeSeconds(json.GetOrDefault("timestamp", 0L)).UtcDateTime);
		}
	}

	public class InAppPurchaseServiceResult : Result
	{
		public InAppPurchaseServiceResult(ErrorInfo errorInfo) : base(errorInfo)
		{
		}

		public Dictionary<string, object> Response { get; private set; }
	}

	// The purchase service (risk screening, failure reports, purchase history) is not reachable.
	public class InAppPurchaseServiceBase
	{
		static Task<InAppPurchaseServiceResult> Unreachable()
		{
			return Task.FromResult(new InAppPurchaseServiceResult(new ErrorInfo(TransportError.InternalError, "purchase service unreachable")));
		}

		public Task<InAppPurchaseServiceResult> Screen(PurchasableItem item)
		{
			return Unreachable();
		}

		public Task<InAppPurchaseServiceResult> Failed(Transaction transaction)
		{
			return Unreachable();
		}

		public Task<InAppPurchaseServiceResult> FetchTransactionHistory(int page, int perPage)
		{
			return Unreachable();
		}
	}

	public class TransactionHistoryRequest
	{
		public int Page;
		public int PerPage;
	}

	public class TransactionHistory
	{
		public string TransactionId;
		public string os;
		public string ProductId;
		public DateTime TransactionDate;
	}

	public class FetchTransactionHistoryResult
	{
		readonly ErrorInfo errorInfo;
		readonly ReadOnlyCollection<TransactionHistory> history;

		public FetchTransactionHistoryResult(ErrorInfo errorInfo)
		{
			this.errorInfo = errorInfo;
		}

		public FetchTransactionHistoryResult(ReadOnlyCollection<TransactionHistory> history)
		{
			this.history = history;
		}
	}

	// Where the SDK logs purchase events for the maker's log service; written to the console here.
	public interface ILogService
	{
		Task Log(string level, Dictionary<string, string> fields);
	}

	public class FetchStoreProductsResult : Result
	{
		public FetchStoreProductsResult(ErrorInfo errorInfo) : base(errorInfo)
		{
			StoreProducts = new List<StoreProduct>();
		}

		public IEnumerable<StoreProduct> StoreProducts { get; private set; }
	}

	// A platform store. None is reachable, so initializing fails and nothing is fetched or bought.
	public abstract class StoreBase
	{
		protected StoreBase(InAppPurchaserBase purchaser, InAppPurchaseSettings settings, TransactionFactory transactionFactory,
			PurchaseRequests purchaseRequests, ILogService logService, ITrackService trackService)
		{
		}

		public Task<Result> Initialize()
		{
			return Task.FromResult(new Result(new ErrorInfo(TransportError.InternalError, GetType().Name + " is not reachable")));
		}

		public void PostInitialize()
		{
		}

		public Task<FetchStoreProductsResult> FetchProducts(ReadOnlyCollection<string> productIds)
		{
			return Task.FromResult(new FetchStoreProductsResult(new ErrorInfo(TransportError.InternalError, GetType().Name + " is not reachable")));
		}

		public void Purchase(PurchaseRequest request)
		{
		}

		public void RestorePurchases()
		{
		}

		public void FinishPurchase(Transaction transaction)
		{
		}

		public void OnResume()
		{
		}

		public void Dispose()
		{
		}
	}

	public class GooglePlayStore : StoreBase
	{
		public GooglePlayStore(InAppPurchaserBase purchaser, InAppPurchaseSettings settings, TransactionFactory transactionFactory,
			PurchaseRequests purchaseRequests, ILogService logService, ITrackService trackService)
			: base(purchaser, settings, transactionFactory, purchaseRequests, logService, trackService)
		{
		}
	}

	public class AmazonStore : StoreBase
	{
		public AmazonStore(InAppPurchaserBase purchaser, InAppPurchaseSettings settings, TransactionFactory transactionFactory,
			PurchaseRequests purchaseRequests, ILogService logService, ITrackService trackService)
			: base(purchaser, settings, transactionFactory, purchaseRequests, logService, trackService)
		{
		}
	}

	// The queue that hands store transactions to the purchaser while it runs.
	public class TransactionQueueBase
	{
		bool running;

		public void Start()
		{
			running = true;
		}

		public void Stop()
		{
			running = false;
		}
	}

	public class TransactionFactory
	{
		readonly InAppPurchaserBase purchaser;

		public TransactionFactory(InAppPurchaserBase purchaser, TransactionQueueBase queue, InAppPurchaseServiceBase service,
			PurchaseRequests purchaseRequests, ILogService logService, ITrackService trackService, InAppPurchaseSettings settings)
		{
			this.purchaser = purchaser;
		}

		public Transaction CreateTransaction()
		{
			return new Transaction(purchaser, null, null, null);
		}
	}

	// The purchases asked for and not yet finished.
	public class PurchaseRequests
	{
		readonly List<PurchaseRequest> requests = new List<PurchaseRequest>();

		public PurchaseRequests(InAppPurchaserBase purchaser, ILogService logService)
		{
		}

		// Saved requests come back from the device's storage; none are saved here.
		public void Load()
		{
		}

		public void Add(PurchaseRequest request)
		{
			requests.Add(request);
		}

		public PurchaseRequest FindByProductId(string productId)
		{
			return requests.FindLast(r => r.ProductId == productId);
		}

		public void Delete(Func<PurchaseRequest, bool> match)
		{
			requests.RemoveAll(r => match(r));
		}
	}
}
