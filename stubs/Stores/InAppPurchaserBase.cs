// Stands in for the maker's in-app purchase SDK purchaser (Wellezo.Payments.IAP): the catalog views,
// purchase calls and purchase events a purchaser provides, and the package that holds the game's
// purchaser. Until one is given, the package holds a purchaser with no store: its catalog lists the
// products of the initial catalog that the game ships (Resources "IAP/catalog"), none priced by a
// store, and every purchase fails unpaid.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Wellezo.Payments.IAP
{
	public class CatalogEventArgs : EventArgs
	{
		readonly ReadOnlyCollection<PurchasableItem> oldItems;
		readonly ReadOnlyCollection<PurchasableItem> newItems;

		public CatalogEventArgs(ReadOnlyCollection<PurchasableItem> oldItems, ReadOnlyCollection<PurchasableItem> newItems)
		{
			this.oldItems = oldItems;
			this.newItems = newItems;
		}
	}

	public class FetchProductsResult
	{
		readonly IList<PurchasableItem> purchasableItems;
		readonly string errorMessage;

		public FetchProductsResult(IList<PurchasableItem> purchasableItems, string errorMessage)
		{
			this.purchasableItems = purchasableItems;
			this.errorMessage = errorMessage;
		}
	}

	public class InitializationResult
	{
		readonly FetchProductsResult fetchProductsResult;

		public InitializationResult(FetchProductsResult fetchProductsResult)
		{
			this.fetchProductsResult = fetchProductsResult;
		}
	}

	public abstract class InAppPurchaserBase
	{
		public abstract event EventHandler<TransactionEventArgs> PurchaseWarningOccurred;
		public abstract event EventHandler<TransactionEventArgs> PurchaseCompleted;
		public abstract event EventHandler<TransactionEventArgs> PurchaseFailed;
		public abstract event EventHandler<TransactionEventArgs> PurchaseCancelled;
		public abstract event EventHandler<PurchaseRestoredEventArgs> PurchaseRestored;
		public abstract event EventHandler<TransactionEventArgs> PurchasePendingApprovalOccurred;
		public abstract event EventHandler Initialized;

		public event EventHandler<CatalogEventArgs> CatalogUpdated;

		public abstract ReadOnlyCollection<PurchasableItem> PurchasableItems { get; protected set; }
		public abstract Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsById { get; protected set; }
		public abstract Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsByProductId { get; protected set; }
		public abstract bool IsInitialized { get; protected set; }

		/// <summary>When the catalog in use was made.</summary>
		public DateTime CatalogTimestamp { get; protected set; }

		public abstract Task<InitializationResult> Initialize();
		public abstract void Dispose();
		public abstract void OnResume();
		public abstract Task<FetchProductsResult> FetchProducts();
		public abstract Task Purchase(PurchasableItem item);
		public abstract Task Purchase(PurchaseRequest purchaseRequest);

		/// <summary>Buys the item with the game's data attached.</summary>
		public Task Purchase(PurchasableItem item, Dictionary<string, object> metadata)
		{
			PurchaseRequest request = PurchaseRequest.CreateRequest(item.ProductId, metadata);
			request.PurchasableItem = item;
			return Purchase(request);
		}
		public abstract void RestorePurchases();
		public abstract Task<FetchTransactionHistoryResult> FetchTransactionHistory(TransactionHistoryRequest transactionHistoryRequest);
		public abstract void FinishTransaction(Transaction transaction);

		protected void RaiseCatalogUpdated(CatalogEventArgs args)
		{
			EventHandler<CatalogEventArgs> handler = CatalogUpdated;
			if (handler != null)
			{
				handler(this, args);
			}
		}
	}

	public class InAppPurchasePackage
	{
		public static InAppPurchasePackage instance = new InAppPurchasePackage();

		public static InAppPurchasePackage Instance
		{
			get { return instance; }
		}

		InAppPurchaserBase inAppPurchaser = new StorelessPurchaser();

		public InAppPurchaserBase InAppPurchaser
		{
			get { return inAppPurchaser; }
			set { inAppPurchaser = value; }
		}
	}

	// No store is reachable: the catalog holds the game's initial catalog (as the SDK's purchaser
	// reads it from the Resources folder) and a purchase fails without charging.
	sealed class StorelessPurchaser : InAppPurchaserBase
	{
		public override event EventHandler<TransactionEventArgs> PurchaseWarningOccurred;
		public override event EventHandler<TransactionEventArgs> PurchaseCompleted;
		public override event EventHandler<TransactionEventArgs> PurchaseFailed;
		public override event EventHandler<TransactionEventArgs> PurchaseCancelled;
		public override event EventHandler<PurchaseRestoredEventArgs> PurchaseRestored;
		public override event EventHandler<TransactionEventArgs> PurchasePendingApprovalOccurred;
		public override event EventHandler Initialized;

		public StorelessPurchaser()
		{
			List<PurchasableItem> items = new List<PurchasableItem>();
			Dictionary<string, PurchasableItem> byId = new Dictionary<string, PurchasableItem>();
			Dictionary<string, PurchasableItem> byProductId = new Dictionary<string, PurchasableItem>();
			UnityEngine.TextAsset catalog = UnityEngine.Resources.Load<UnityEngine.TextAsset>("IAP/catalog");
			FetchCatalogProductsResult read = catalog == null ? null : new CatalogServiceBase().ParseProducts(catalog.text);
			if (read != null && read.IsSuccessful)
			{
				foreach (CatalogProduct product in read.CatalogProducts)
				{
					// The first of the same id or product id wins, as the SDK's purchaser keeps it.
					if (byId.ContainsKey(product.Id) || byProductId.ContainsKey(product.ProductId))
					{
						continue;
					}
					PurchasableItem item = new PurchasableItem(product, null);
					items.Add(item);
					byId[item.Id] = item;
					byProductId[item.ProductId] = item;
				}
				CatalogTimestamp = read.CatalogTimestamp;
			}
			PurchasableItems = new ReadOnlyCollection<PurchasableItem>(items);
			PurchasableItemsById = new Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem>(byId);
			PurchasableItemsByProductId = new Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem>(byProductId);
		}

		public override ReadOnlyCollection<PurchasableItem> PurchasableItems { get; protected set; }
		public override Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsById { get; protected set; }
		public override Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsByProductId { get; protected set; }
		public override bool IsInitialized { get; protected set; }

		public override Task<InitializationResult> Initialize()
		{
			IsInitialized = true;
			return Task.FromResult(new InitializationResult(new FetchProductsResult(PurchasableItems, null)));
		}

		public override void Dispose()
		{
		}

		public override void OnResume()
		{
		}

		public override Task<FetchProductsResult> FetchProducts()
		{
			return Task.FromResult(new FetchProductsResult(PurchasableItems, null));
		}

		public override Task Purchase(PurchasableItem item)
		{
			return Purchase(item, null);
		}

		public override Task Purchase(PurchaseRequest purchaseRequest)
		{
			PurchasableItem item = purchaseRequest.PurchasableItem;
			if (item == null)
			{
				PurchasableItemsByProductId.TryGetValue(purchaseRequest.ProductId, out item);
			}
			return Fail(new Transaction(this, purchaseRequest.ProductId, item, purchaseRequest.RequestId) { Metadata = purchaseRequest.Metadata });
		}

		Task Fail(Transaction transaction)
		{
			transaction.State = Transaction.TransactionState.Failed;
			transaction.Error = Transaction.TransactionError.StoreUnavailable;
			transaction.Status = InAppPurchaseStatus.InitializationError;
			transaction.ErrorMessage = "No store is available";
			EventHandler<TransactionEventArgs> handler = PurchaseFailed;
			if (handler != null)
			{
				handler(this, new TransactionEventArgs(transaction));
			}
			return Task.CompletedTask;
		}

		public override void RestorePurchases()
		{
			EventHandler<PurchaseRestoredEventArgs> handler = PurchaseRestored;
			if (handler != null)
			{
				handler(this, new PurchaseRestoredEventArgs(false));
			}
		}

		public override void FinishTransaction(Transaction transaction)
		{
		}

		public override Task<FetchTransactionHistoryResult> FetchTransactionHistory(TransactionHistoryRequest transactionHistoryRequest)
		{
			return Task.FromResult(new FetchTransactionHistoryResult(new Wellezo.Core.Net.ErrorInfo(null, "No store is available")));
		}
	}
}
