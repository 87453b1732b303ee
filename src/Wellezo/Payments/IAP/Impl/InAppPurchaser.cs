/*
 * Implements the in-app purchase front end: it keeps a catalog of purchasable items, runs a store
 * through initialization, product fetch, purchase, restore and finish, and reports each step to
 * the tracking and logging services. The constructor chooses a starting catalog from the
 * serialized cache or a supplied initial catalog, builds the store, starts store initialization
 * and issues a first product fetch. Every store-facing call waits on one shared store-init task,
 * bounded by StoreInitTimeout, and takes a logged failure path when that wait times out. Each
 * product fetch merges catalog-service products with store products, replaces the catalog through
 * PopulateCatalog and schedules the next refresh. Purchase outcomes return through the protected
 * On...Event methods, which catch exceptions thrown by subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

using Wellezo.Core.Util;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Core.ZLogger;
using Wellezo.Payments.IAP;
using Wellezo.Payments.IAP.Impl;
using Wellezo.Zdk.Services.Common;
using Wellezo.Zdk.Services.Track;
using UnityEngine;

namespace Wellezo.Payments.IAP.Impl
{
    /// <summary>
    /// Two pieces of state drive the class. The catalog lives in the three catalog properties,
    /// which PopulateCatalog replaces together. Store readiness lives in storeInitTask, which every
    /// store call waits on before touching Store.
    /// </summary>
    public class InAppPurchaser : InAppPurchaserBase
    {
        /// <summary>
        /// Resources subfolder that CreateWithCatalogFromFile uses when its directory argument is
        /// omitted or passed as null.
        /// </summary>
        private const string DefaultCatalogDirectory = "IAP";

        /// <summary>
        /// Custom pattern in which the quoted 'T' and 'Z' are emitted and matched as literal
        /// characters. FetchTransactionHistory parses occurred_at with this same pattern, so
        /// changing it changes both formatting and parsing.
        /// </summary>
        public const string ISO8601_DATE_FORMAT = "yyyy-MM-dd'T'HH:mm:ss'Z'";

        /// <summary>
        /// Formats the current UTC time with ISO8601_DATE_FORMAT. If formatting throws, the
        /// exception is logged and the property returns an empty string, so callers must be ready
        /// for an empty value.
        /// </summary>
        public static string DateTimeNowInISO8601 {
            get {
                string result = string.Empty;
                try
                {
                    //https://msdn.microsoft.com/en-us/library/az4se3k1(v=vs.110).aspx#Round
                    result = System.DateTime.UtcNow.ToString(ISO8601_DATE_FORMAT); //Des not include time offset
                }
                catch(Exception e)
                {
                    ZLogger.Log<InAppPurchaser>.Error(e, "Could not convert current time to ISO8601 format");
                }
                return result;
            }
        }// End DateTimeNowInISO8601 function.
        
        /// <summary>
        /// Assigned once in the constructor by CreateStore, after the transaction factory and
        /// purchase requests exist, because the store receives both.
        /// </summary>
        private readonly StoreBase store;
        
        public StoreBase Store { get { return store; } }

		/// <summary>
		/// Receives a LogCount entry, under the "inAppPurchase" key, for nearly every step in this
		/// class: initialization, catalog load and save, product fetch, purchase, restore and
		/// finish.
		/// </summary>
		private readonly ITrackService trackService;
        /// <summary>
        /// Used to screen a purchase before it reaches the store, to fetch transaction history and
        /// to report failed transactions from OnPurchaseFailedEvent.
        /// </summary>
        private readonly InAppPurchaseServiceBase inAppPurchaseService;
        /// <summary>
        /// Source of fresh catalog products in FetchProducts, and the JSON parser used by
        /// CreateWithCatalogJSON.
        /// </summary>
        private readonly CatalogServiceBase catalogService;
        private readonly TransactionFactory transactionFactory;
        /// <summary>
        /// Public and shared: the transaction factory and the store both receive this object. It
        /// holds saved purchase requests that Purchase adds and FinishTransaction deletes, and the
        /// constructor loads them at the end.
        /// </summary>
        public readonly PurchaseRequests purchaseRequests;

        /// <summary>
        /// Provides the store type, game version, catalog file, retry and timeout values, and the
        /// thread dispatcher used for delays and timeouts.
        /// </summary>
        private readonly InAppPurchaseSettings settings;
        /// <summary>
        /// Started only after a successful store initialization in InitializeStore, and stopped in
        /// Dispose.
        /// </summary>
        private readonly TransactionQueueBase transactionQueue;
        private readonly ILogService logService;
        /// <summary>
        /// Loaded once in the constructor and written on every PopulateCatalog call, so the newest
        /// catalog is the one read back on the next launch.
        /// </summary>
        private readonly CatalogSerializerBase catalogSerializer;

        // Stuff for handling store initialization
        private Task<Result> storeInitTask;
        /// <summary>
        /// Completed only by BeginStoreInitialization, and always with Result.Success, even when
        /// initialization gave up. A completed storeInitTask therefore means "no more attempts will
        /// be made", not "the store is ready". IsInitialized tells those two cases apart.
        /// </summary>
        private TaskCompletionSource<Result> storeInitTaskCompletionSource;
        /// <summary>
        /// Runs InitializeStore with int.MaxValue as its retry count and the settings' delay
        /// values. Purchase can trigger an immediate attempt through ForceRetryNow.
        /// </summary>
        private readonly RetryHelper<Result> storeInitRetryer;
        /// <summary>
        /// Optional. When it is set, store initialization waits until the client is ready and has
        /// user auth, and Purchase forces an init retry only when HasUserAuth is true.
        /// </summary>
        IServiceClient serviceClient;
        
        /// <summary>
        /// Constructor for InAppPurchaser. Loads the catalog, creates the store and starts store initialization.
        /// </summary>
        /// <param name="catalogService">Catalog service object</param>
        /// <param name="inAppPurchaseService">In-app purchase service object</param>
        /// <param name="trackService">Track service object</param>
        /// <param name="settings">In-app purchase settings</param>
        /// <param name="transactionQueue">Transaction queue</param>
        /// <param name="logService">Log service object</param>
        /// <param name="catalogSerializer">Serializer for the cached catalog</param>
        /// <param name="initialCatalog">Optional initial catalog</param>
        /// <param name="serviceClient">Optional service client to wait for before initializing the store</param>
        public InAppPurchaser(CatalogServiceBase catalogService, InAppPurchaseServiceBase inAppPurchaseService, ITrackService trackService, InAppPurchaseSettings settings, TransactionQueueBase transactionQueue, ILogService logService, CatalogSerializerBase catalogSerializer, CachedCatalog initialCatalog = null, IServiceClient serviceClient = null)
        {
            this.catalogService = catalogService;
            this.inAppPurchaseService = inAppPurchaseService;
            this.trackService = trackService;
            this.settings = settings;
            this.transactionQueue = transactionQueue;
            this.logService = logService;
            this.catalogSerializer = catalogSerializer;
            this.serviceClient = serviceClient;

            // Records the start of initialization with the game version. A matching "succeed" or
            // "failed" entry is logged from InitializeStore or BeginStoreInitialization.
            trackService.LogCount("inAppPurchase", 1, new Taxonomy("initialize", "started", "1.13.1", settings.GameVersion, null));

            // Load the catalog from serialized data.
            Result<CachedCatalog, CatalogSerializerError> loadCatalogResult = catalogSerializer.Load();
            // The choice of starting catalog depends on whether a cached catalog could be read and
            // whether an initial catalog was passed in. Every branch ends in PopulateCatalog, so
            // the catalog properties are never null once the constructor moves on.
            if (loadCatalogResult.IsSuccessful)
            {
                // The initial catalog wins only when its timestamp is strictly later than the
                // cached one. For example, an initial catalog stamped one day after the cache is
                // used, while equal timestamps keep the cached catalog, since it may already hold
                // store data from an earlier fetch.
                if (initialCatalog != null && initialCatalog.CatalogTimestamp > loadCatalogResult.SuccessValue.CatalogTimestamp)
                {
                    // Use the initial catalog, since it's newer.
                    trackService.LogCount("inAppPurchase", 1, new Taxonomy("initial_catalog", "load", "default_selected", initialCatalog.CatalogTimestamp.ToString(), loadCatalogResult.SuccessValue.CatalogTimestamp.ToString()));
                    PopulateCatalog(initialCatalog);
                }
                else
                {
                    // Use the cached catalog. Either there was no initial catalog, the timestamps are the same, or the cached catalog is newer
                    trackService.LogCount("inAppPurchase", 1, new Taxonomy("initial_catalog", "load", "cached_selected", initialCatalog == null ? "<none>" : initialCatalog.CatalogTimestamp.ToString(), loadCatalogResult.SuccessValue.CatalogTimestamp.ToString()));
                    PopulateCatalog(loadCatalogResult.SuccessValue);
                }
            }
            else {
                // A missing cache is normal on a first run, so NoCacheFound is logged at Debug.
                // Any other serializer error is logged at Warn.
                ZLogger.Log<InAppPurchaser>.Instance.Log(loadCatalogResult.ErrorInfo.Error == CatalogSerializerError.NoCacheFound ? LogLevel.Debug : LogLevel.Warn, "Could not load catalog from the cache, using the initial catalog instead.  Error: {0}", loadCatalogResult.ErrorInfo);                
                if (initialCatalog == null)
                {
                    // No initial catalog. Start with an empty catalog.
                    trackService.LogCount("inAppPurchase", 1, new Taxonomy("initial_catalog", "load", "no_catalog", null, null));
                    PopulateCatalog(new CachedCatalog(new List<PurchasableItem>(0), DateTime.MinValue));
                }
                else
                {
                    // Use the default catalog.
                    trackService.LogCount("inAppPurchase", 1, new Taxonomy("initial_catalog", "load", "default_only", initialCatalog.CatalogTimestamp.ToString(), null));
                    PopulateCatalog(initialCatalog);
                }
            }

            // Order matters here. The transaction factory takes purchaseRequests, and CreateStore
            // hands both the factory and purchaseRequests to the store, so these two objects must
            // exist before CreateStore runs.
            this.purchaseRequests = new PurchaseRequests(this, logService);
            this.transactionFactory = new TransactionFactory(this, transactionQueue, inAppPurchaseService, purchaseRequests, logService, trackService, settings);
            this.store = CreateStore();

            // Set up a retryer for store initialization.
            this.storeInitRetryer = new RetryHelper<Result>(InitializeStore, int.MaxValue, settings.StoreInitRetryInitialDelay, settings.StoreInitRetryIntervalMultiplier,
                settings.StoreInitMaxRetryDelay, ZLogger.Log<InAppPurchaser>.Instance, settings.ThreadDispatcher);

            // The completion source must exist before BeginStoreInitialization and the first
            // FetchProducts, because both depend on storeInitTask. Until it completes, every wait
            // on it ends either with the store ready or with StoreInitTimeout.
            this.storeInitTaskCompletionSource = new TaskCompletionSource<Result>();
            this.storeInitTask = this.storeInitTaskCompletionSource.Task;

            // With a service client, initialization is deferred to the WaitForReady callback.
            // Without one, it starts at once.
            if (serviceClient != null)
            {
                // Wait for the services to become available before beginning store initialization.
                this.serviceClient.WaitForReady().Callback(readyTask =>
                {
                    // If waiting faults, initialization is not started from here and storeInitTask
                    // stays pending. Store calls then time out, and Dispose and OnResume leave the
                    // store alone.
                    if (readyTask.IsFaulted)
                    {
                        // Well, this should certainly never happen...
                        ZLogger.Log<InAppPurchaser>.Error("Faulted while waiting for services to become available.", readyTask.Exception);
                        return;
                    }
                    // Without user auth, BeginStoreInitialization is not called here either. The
                    // effect is the same as the faulted case: storeInitTask stays pending until
                    // something else completes it.
                    if (!this.serviceClient.HasUserAuth)
                    {
                        // Don't try to initialize the store until we have user auth.
                        ZLogger.Log<InAppPurchaser>.Error("Services became available but the user has not been authenticated.");
                        return;
                    }
                    // Fresh start.  Do all the initialization steps.
                    BeginStoreInitialization();                    
                });
            }
            else {
                // No service client to worry about - just kick off store init now.
                BeginStoreInitialization();    
            }

            // Request to fetch products
            FetchProducts().LogIfAnyErrors(ZLogger.Log<InAppPurchaser>.Instance, "FetchProducts");

            // Load any saved purchase requests.
            this.purchaseRequests.Load();
        }

        /// <summary>
        /// Runs the retrying InitializeStore once the retryer finishes, successfully or not.
        /// Success sets IsInitialized and raises the Initialized event; failure is tracked and
        /// logged. Either way storeInitTask is then completed, which releases every caller waiting
        /// on it.
        /// </summary>
        private void BeginStoreInitialization()
        {
            // Use the store init retryer to init the store.
            this.storeInitRetryer.RunTask().Callback(task => {
                // This branch runs only after the retryer stops. It covers a faulted or cancelled
                // retry task, or a final Result that is not successful. Individual failed attempts
                // were already tracked inside InitializeStore.
                if (task.IsFaulted || task.IsCanceled || !task.Result.IsSuccessful) {
                    trackService.LogCount("inAppPurchase", 1, new Taxonomy("initialize", "failed", "1.13.1", settings.GameVersion, "Max retries"));

                    // The error text is chosen in priority order: the exception text for a faulted
                    // task, "Canceled" for a cancelled one, otherwise the failed Result's own
                    // string.
                    string errorString = task.IsFaulted ? task.Exception.ToString() : task.IsCanceled ? "Canceled" : task.Result.ToString();
                    // Initialization golden path: maximum retries exceeded
                    logService.Log("error", new Dictionary<string, string>() {
                        { "code", "initialization_failed" },
                        { "message", "native_plugin_failed" },
                        { "result", errorString }
                    }).IgnoreErrors();
                } else {                    
					// set this flag here. if init is not successful don't 
					// mark framework as intialized, allowing user to retry.
					this.IsInitialized = true;

					// Handlers are invoked inside a try block, so an exception thrown by a
					// subscriber is logged and does not stop storeInitTask from being completed on
					// the next step.
					if(this.Initialized != null)
					{
						try
						{
							this.Initialized(this, EventArgs.Empty);
						}
						catch(Exception ex)
						{
							ZLogger.Log<InAppPurchaser>.Error(ex, "Exception in listener for Initialized event.");
						}
					}
				}
				
                // Whether it worked or not, declare the init task complete since we're not going to keep trying anymore.
                this.storeInitTaskCompletionSource.SetResult(Result.Success());
            });
        }

        /// <summary>
        /// Rebuilds the catalog from cachedCatalog, keeping the first item for each Id and for each
        /// ProductId. The three catalog properties and CatalogTimestamp are then replaced together,
        /// the catalog object passed in is saved to the cache, and CatalogUpdated is raised with
        /// the old and new item lists.
        /// </summary>
        private void PopulateCatalog(CachedCatalog cachedCatalog)
        {
            var purchasableItems = new List<PurchasableItem>();
            var purchasableItemsById = new Dictionary<string, PurchasableItem>();
            var purchasableItemsByProductId = new Dictionary<string, PurchasableItem>();
            // A later item is skipped if either its Id or its ProductId has been seen already. For
            // example, from A(id1,p1), B(id1,p2), C(id2,p1) and D(id3,p3), only A and D are kept.
            foreach (var purchasableItem in cachedCatalog.Items) {
                if (purchasableItemsById.ContainsKey(purchasableItem.Id)) {
                    continue;
                } 
                if (purchasableItemsByProductId.ContainsKey(purchasableItem.ProductId)){
                    continue;
                }
                purchasableItems.Add(purchasableItem);
                purchasableItemsById.Add(purchasableItem.Id, purchasableItem);
                purchasableItemsByProductId.Add(purchasableItem.ProductId, purchasableItem);
            }
            // On the first call, from the constructor, this is null because the auto-property has
            // not been set yet. The CatalogUpdated event then carries null as the old list.
            var oldPurchasableItems = this.PurchasableItems;
            // New collections are built on every call rather than changed in place, so code
            // holding the previous collection keeps a consistent old snapshot.
            this.PurchasableItems = new ReadOnlyCollection<PurchasableItem>(purchasableItems);
            this.PurchasableItemsById = new Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem>(purchasableItemsById);
            this.PurchasableItemsByProductId = new Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem>(purchasableItemsByProductId);
            this.CatalogTimestamp = cachedCatalog.CatalogTimestamp;            
            
            // Save the catalog to local cache
            var saveResult = catalogSerializer.Save(cachedCatalog);
            // Records whether the cache save succeeded and, on failure, its error text. A failed
            // save does not stop the in-memory catalog update or the event.
            this.trackService.LogCount("inAppPurchase", 1, new Taxonomy("catalog_cache", "save", saveResult.IsSuccessful.ToString(), saveResult.IsSuccessful ? string.Empty : saveResult.ErrorInfo.ToString(), null));
            
            // Send event
            RaiseCatalogUpdated(new CatalogEventArgs(oldPurchasableItems, this.PurchasableItems));
        }


        /// <summary>
        /// One initialization attempt, called by storeInitRetryer. The callback tracks and logs the
        /// outcome, then returns the same task so the retryer sees the original Result and decides
        /// whether to try again.
        /// </summary>
        private Task<Result> InitializeStore() {
            return this.Store.Initialize().Callback((Task<Result> task) =>
			{
                // A faulted or cancelled attempt is tracked with the inner exception's message or
                // "cancelled". For a faulted attempt, the exception type, message and stack trace
                // are also sent to the log service at warn level.
                if (task.IsFaulted || task.IsCanceled)
                {
                    this.trackService.LogCount("inAppPurchase", 1, new Taxonomy("initialize", "failed", "1.13.1", settings.GameVersion, task.IsFaulted ? task.Exception.InnerException.Message : "cancelled"));
                    var initErrorInfo = new Dictionary<string, string>() {
                        { "code", "initialization_failed" }
                    };
                    // Exception holds an AggregateException wrapper, so the details are taken from
                    // InnerException.
                    if (task.IsFaulted) {
                        initErrorInfo["exception_type"] = task.Exception.InnerException.GetType().FullName;
                        initErrorInfo["message"] = task.Exception.InnerException.Message;
                        initErrorInfo["stacktrace"] = task.Exception.InnerException.StackTrace;
                    }                    
                    this.logService.Log("warn", initErrorInfo).IgnoreErrors();
			    }
				else if (!task.Result.IsSuccessful)
				{
                    // The native call finished but reported failure. This is tracked with the
                    // Result's error message and logged with the whole Result.
                    this.trackService.LogCount("inAppPurchase", 1, new Taxonomy("initialize", "failed", "1.13.1", settings.GameVersion, task.Result.ErrorInfo.Message));

                    // Initialization golden path: native plugin failed
                     this.logService.Log("warn", new Dictionary<string, string>() {
                        { "code", "initialization_failed" },
                        { "message", "native_plugin_failed" },
                        { "result", task.Result.ToString() }
                    }).IgnoreErrors();
                } else {
                    // On success, the store's post-init step runs before the transaction queue
                    // starts, so queued transactions are processed only after the store has
                    // finished setting up.
                    this.trackService.LogCount("inAppPurchase", 1, new Taxonomy("initialize", "succeed", "1.13.1", settings.GameVersion, null));
                    
                    // Run post-init steps for the store.
                    this.Store.PostInitialize();
                    
                    // Perform any other post-init steps here.
                    this.transactionQueue.Start();
                }
                
                // The original task is returned unchanged, so the retryer receives the same Result
                // that Store.Initialize produced.
                return task;
            });
        }
        
        /// <summary>
        /// This method is deprecated, used FetchProducts instead.
        /// </summary>
        /// <returns>Task</returns>
        [Obsolete("The Initialize method is deprecated, since initialization is now handled transparently to the user.")]
        public override Task<InitializationResult> Initialize() {
            // LogOnce keeps repeated calls from flooding the log with the deprecation warning.
            ZLogger.Log<InAppPurchaser>.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.Initialize.  This now starts when the InAppPurchaser is constructed.  This function now completes immediately, doing nothing.  Please remove this call.");
            // Completes at once with whatever catalog is currently loaded. It does not wait for
            // store initialization or for a product fetch.
            return Task.FromResult<InitializationResult>(new InitializationResult(new FetchProductsResult(PurchasableItems, null)));
        }

        /// <summary>
        /// Stops background work: the pending catalog refresh is cancelled and the transaction
        /// queue is stopped.
        /// </summary>
        public override void Dispose() {
            if (refreshCancelSource != null) {
                this.refreshCancelSource.Cancel();
            }
            this.transactionQueue.Stop();
            // The store is disposed only after storeInitTask has completed, meaning initialization
            // was started and then finished or gave up. A store whose initialization never began
            // is left untouched.
            if (this.storeInitTask != null && this.storeInitTask.IsCompleted)
            {
                // Only dispose the store if it was actually allowed to initialize.
                this.Store.Dispose();
            }
        }

        /// <summary>
        /// Uses the same completion check as Dispose, so a store that was never allowed to start
        /// initializing is not resumed.
        /// </summary>
        public override void OnResume() {
            if (this.storeInitTask != null && this.storeInitTask.IsCompleted)
            {
                // Only resume the store if it was actually allowed to initialize.
                this.Store.OnResume();            
            }
        }

        /// <summary>
        /// Holds the most recent fetch, so a FetchProducts call made while a fetch is still running
        /// gets that fetch back instead of starting a second one.
        /// </summary>
        private Task<FetchProductsResult> fetchProductsTask;
        
        /// <summary>
        /// Fetches and combines catalog data and native store data into one stream.
        /// </summary>
        /// <returns>Task</returns>
        public override Task<FetchProductsResult> FetchProducts() {
            // Concurrent callers share one fetch. Once the task completes, the next call starts a
            // new fetch.
            if (this.fetchProductsTask != null && !this.fetchProductsTask.IsCompleted) {
                // Already fetching products.  Return the in-progress task rather than starting another fetch.
                return this.fetchProductsTask;
            }
            // Cancelling the scheduled refresh stops a manual fetch and the timed refresh from
            // running back to back. The fetch schedules a new refresh when it finishes.
            if (refreshCancelSource != null) {
                // Cancel the pending refresh task.
                this.refreshCancelSource.Cancel();
                refreshCancelSource = null;
            }

            // Record start
            trackService.LogCount("inAppPurchase", 1, new Taxonomy("get_products", "started", null, null, null));

            // Fetch products from catalog service
            this.fetchProductsTask = catalogService.FetchProducts().Callback(catalogFetchProductsTask => {
                // Set to false when the catalog service faults, is cancelled or returns an
                // unsuccessful result. Despite its name, the store is still queried in those
                // cases, using the catalog already held.
                var continueWithStoreFetch = true;
                // Faults are tracked with the inner exception's message and logged with its type
                // and stack trace, at warn level.
                if (catalogFetchProductsTask.IsFaulted) {
                    var e = catalogFetchProductsTask.Exception.InnerException;
                    this.trackService.LogCount("inAppPurchase", 1, new Taxonomy("get_products", "failed", "catalog_products_exception", e.Message, null));
                    this.logService.Log("warn", new Dictionary<string, string>() {
                        { "code", "catalog_products_failed" },
                        { "exception_type", e.GetType().FullName },
                        { "message", e.Message },
                        { "stacktrace", e.StackTrace }
                    }).IgnoreErrors();
                    continueWithStoreFetch = false;
                } else if (catalogFetchProductsTask.IsCanceled) {
                    this.trackService.LogCount("inAppPurchase", 1, new Taxonomy("get_products", "failed", "catalog_products_canceled", null, null));
                    this.logService.Log("warn", new Dictionary<string, string>() {
                        { "code", "catalog_products_canceled" }
                    }).IgnoreErrors();
                    continueWithStoreFetch = false;
                } else if (!catalogFetchProductsTask.Result.IsSuccessful) {
                    // "Not found" covers any unsuccessful result from the catalog service. The log
                    // entry adds the device platform and form factor.
                    this.trackService.LogCount("inAppPurchase", 1, new Taxonomy("get_products", "failed", "catalog_products_not_found", catalogFetchProductsTask.Result.ErrorInfo.Error.ToString(), null));
                    this.logService.Log("warn", new Dictionary<string, string>() {
                        { "code", "catalog_not_found" },
                        { "os", DeviceInfo.Platform.ToString() },
                        { "form_factor", DeviceInfo.FormFactor.ToString() },
                        { "error", catalogFetchProductsTask.Result.ErrorInfo.ToString() }
                    }).IgnoreErrors();
                    continueWithStoreFetch = false;
                }

                // Get the list of products to use for fetching from the store.
                List<CatalogProduct> catalogProducts;
                // A successful fetch supplies the new product list. Otherwise the CatalogInfo of
                // each current item is reused, so a failed catalog call still refreshes store data
                // for the products already known.
                if (continueWithStoreFetch) {
                    // Use the list of products directly from the catalog.
                    catalogProducts = catalogFetchProductsTask.Result.CatalogProducts;
                } else {
                    // Use the catalog as-is.
                    catalogProducts = new List<CatalogProduct>(this.PurchasableItems.Count);
                    // The loop keeps the current catalog order, including for the empty catalog,
                    // where it produces an empty list.
                    for (int i = 0; i < this.PurchasableItems.Count; i++) {
                        catalogProducts.Add(this.PurchasableItems[i].CatalogInfo);
                    }
                }

                // Fetch products from the store's plugin
                return StoreFetchProducts(catalogProducts);
            });
            return this.fetchProductsTask;
        }
        
        /// <summary>
        /// Fetches the products for each given CatalogProduct from the StoreBase.
        /// </summary>
        /// <returns>Task</returns>
        private Task<FetchProductsResult> StoreFetchProducts(List<CatalogProduct> catalogProducts) {
            // Waits for store init within StoreInitTimeout, then asks the store for prices and
            // details of catalogProducts, retrying up to StoreCatalogMaxRetries. In every outcome
            // it rebuilds the catalog, schedules the next refresh and returns the current items
            // without error info.
            return this.storeInitTask.Timeout(settings.StoreInitTimeout, settings.ThreadDispatcher).Callback((Task<Task<Result>> task) => {
                // A faulted or cancelled Timeout result is treated as an init timeout.
                if (task.IsFaulted || task.IsCanceled) {
                    // Initialization golden path: init timeout
                    this.logService.Log("warn", new Dictionary<string, string>() {
                        { "code", "store_init_timed_out" },
                        { "timeout", settings.StoreInitTimeout.TotalSeconds.ToString() }
                    }).IgnoreErrors();
                    this.trackService.LogCount("inAppPurchase", 1, new Taxonomy("get_products", "failed", "store_init_timed_out", catalogProducts.Count.ToString(), null));
                    // An empty store map still rebuilds the catalog. Items whose product was
                    // already in the catalog keep their previous store data through the fallback
                    // in PopulateCatalogFromProducts.
                    this.PopulateCatalogFromProducts(catalogProducts, new Dictionary<string, StoreProduct>(0));
                    KickOffCatalogRefresh();
                    return Task.FromResult<FetchProductsResult>(new FetchProductsResult(PurchasableItems, null));
                }
                // The store is queried by product id alone, in the same order as catalogProducts.
                var productIds = catalogProducts.ConvertAll<string>(ProductToId).AsReadOnly();
                // Unlike store initialization, this retryer is limited to
                // settings.StoreCatalogMaxRetries. The lambda reads Store on each attempt.
                var retryer = new RetryHelper<FetchStoreProductsResult>(() => this.Store.FetchProducts(productIds), settings.StoreCatalogMaxRetries, 
                        settings.StoreCatalogRetryInitialDelay, settings.StoreCatalogRetryIntervalMultiplier, settings.StoreCatalogMaxRetryDelay,
                        ZLogger.Log<InAppPurchaser>.Instance, settings.ThreadDispatcher);
                return retryer.RunTask().Callback((Task<FetchStoreProductsResult> storeFetchProductsTask) => {
                    // Starts empty, so a faulted, cancelled or unsuccessful store fetch still
                    // populates the catalog, with only the fallback store data.
                    var storeProducts = new Dictionary<string, StoreProduct>(0); // At least a zero length list will be returned instead of throwing exception
                    if (storeFetchProductsTask.IsFaulted) {
                        var e = storeFetchProductsTask.Exception.InnerException;
                        this.trackService.LogCount("inAppPurchase", 1, new Taxonomy("get_products", "failed", "store_products_exception", e.Message, null));
                        this.logService.Log("warn", new Dictionary<string, string>() {
                            { "code", "store_products_failed" },
                            { "exception_type", e.GetType().FullName },
                            { "message", e.Message },
                            { "stacktrace", e.StackTrace },
                        }).IgnoreErrors();
                    } else if (storeFetchProductsTask.IsCanceled) {
                        this.trackService.LogCount("inAppPurchase", 1, new Taxonomy("get_products", "failed", "store_products_canceled", null, null));
                        this.logService.Log("warn", new Dictionary<string, string>() {
                            { "code", "store_products_failed" }
                        }).IgnoreErrors();
                    } else if (!storeFetchProductsTask.Result.IsSuccessful) {
                        this.trackService.LogCount("inAppPurchase", 1, new Taxonomy("get_products", "failed", "store_products_not_found", storeFetchProductsTask.Result.ErrorInfo.Error.ToString(), null));
                        this.logService.Log("error", new Dictionary<string, string>() {
                            { "code", "get_products_failed" },
                            { "error", storeFetchProductsTask.Result.ErrorInfo.ToString() }
                        }).IgnoreErrors();
                    } else {
                        // When the store returns the same product id twice, the first entry is
                        // kept and each later one is logged as a configuration problem.
                        foreach (var storeProduct in storeFetchProductsTask.Result.StoreProducts) {
                            if (!storeProducts.ContainsKey(storeProduct.ProductId)) {
                                storeProducts.Add(storeProduct.ProductId, storeProduct);
                            } else {
                                this.logService.Log("warn", new Dictionary<string, string>() {
                                    { "code", "duplicate_store_products" },
                                    { "product_id", storeProduct.ProductId }
                                });
                                ZLogger.Log<InAppPurchaser>.Error("Items should not have the same product_id. Your game is incorrectly configured with the item {0}", storeProduct.ProductId);
                            }
                        }                        
                    }
                    
                    // Populate purchasable items from the catalog products and store products.
                    this.PopulateCatalogFromProducts(catalogProducts, storeProducts);
                    // Scheduling the refresh here, after each completed fetch, turns the fetches
                    // into a repeating cycle with RefreshCatalogDelay between the end of one fetch
                    // and the start of the next.
                    KickOffCatalogRefresh();
                    // Returns the catalog just rebuilt by PopulateCatalogFromProducts, with no
                    // error info even if the store fetch failed.
                    return new FetchProductsResult(PurchasableItems, null);
                });
            });
        }

        /// <summary>
        /// Non-null only while a refresh delay is pending. FetchProducts and Dispose cancel it, and
        /// the delay callback clears it.
        /// </summary>
        private CancellationTokenSource refreshCancelSource;
        /// <summary>
        /// Static, so the count is shared by every InAppPurchaser instance in the process.
        /// </summary>
        private static int refreshCount = 0;
        private void KickOffCatalogRefresh() {
            // Kick off a task to periodically refresh the catalog.
            this.refreshCancelSource = new CancellationTokenSource();
            // Captures the count before incrementing it, so each scheduled refresh gets its own
            // sequence number.
            var thisRefreshCount = refreshCount;
            refreshCount += 1;
            // The delay runs on the settings' thread dispatcher and observes the token, so
            // cancelling refreshCancelSource ends the wait early with a cancelled task.
            TaskUtil.Delay(settings.RefreshCatalogDelay, this.refreshCancelSource.Token, settings.ThreadDispatcher).Callback(delayTask => {
                // Cleared before the outcome is examined, so after the delay ends a later
                // FetchProducts has no refresh left to cancel.
                this.refreshCancelSource = null;
                // A cancelled delay comes from FetchProducts or Dispose and needs no follow-up.
                // Only a delay that finishes normally starts the next fetch.
                if (delayTask.IsCanceled) {
                    // Do nothing, since this was intentional.
                } else if (delayTask.IsFaulted) {
                    ZLogger.Log<InAppPurchaser>.Error(delayTask.Exception, "Exception while delaying the refresh catalog task.");
                } else {
                    // This fetch goes through the public FetchProducts, so it shares the
                    // duplicate-call check and, when it finishes, schedules the next refresh.
                    FetchProducts().LogIfAnyErrors(ZLogger.Log<InAppPurchaser>.Instance, "RefreshCatalog");
                }
            });
        }
        
        /// <summary>
        /// Creates and populates the catalog with purchasable items based on the given catalog products,
        /// and the store items available through the map of product ids to store products.
        /// Catalog products without a matching store product reuse the store product of the existing
        /// catalog item with the same product id, if there is one.
        /// Postcondition: This.PurchasableItems will be populated with purchasable items.
        /// </summary>
        /// <param name="catalogProducts">Catalog products.</param>
        /// <param name="storeProductMap">Store product map.</param>
        private void PopulateCatalogFromProducts(List<CatalogProduct> catalogProducts, Dictionary<string, StoreProduct> storeProductMap) {
            // One item is built per catalog product, in catalog order. This method does not remove
            // duplicate product ids; PopulateCatalog does that afterwards.
            var purchasableItems = new List<PurchasableItem>();
            // Counts catalog products that matched a store product from this fetch.
            int itemsWithCatalogProductType = 0;
            // Counts items that end up with any store data, either fresh or reused. For example,
            // with p1 in the map, p2 only in the existing catalog and p3 in neither, the counts
            // are 1 and 2.
            int itemsWithStoreProductType = 0;
            foreach (var catalogProduct in catalogProducts) {
                // Try to look up matching store product for this catalog product.
                StoreProduct storeProduct = null;
                // When the id is missing from the map, TryGetValue leaves storeProduct null and
                // the fallback lookup below runs.
                storeProductMap.TryGetValue(catalogProduct.ProductId, out storeProduct);
                if (storeProduct != null) {
                    itemsWithCatalogProductType++;
                } else {
                    // No matching store product found.  Try to find matching store product in the existing catalog. If found we will use that store product.
                    PurchasableItem existingPurchasableItem = null;
                    // Relies on PurchasableItemsByProductId already being set, which the
                    // constructor guarantees by calling PopulateCatalog before any fetch.
                    this.PurchasableItemsByProductId.TryGetValue(catalogProduct.ProductId, out existingPurchasableItem);
                    if (existingPurchasableItem != null) {
                        storeProduct = existingPurchasableItem.StoreInfo;
                    }
                }
                // A null store product is allowed, and the item then carries only catalog data.
                if (storeProduct != null) {
                    itemsWithStoreProductType++;
                }
                var purchasableItem = new PurchasableItem(catalogProduct, storeProduct);
                purchasableItems.Add(purchasableItem);
            }
            
            // Tracks the total catalog products, the fresh matches and the items with any store
            // data as the three taxonomy values.
            trackService.LogCount("inAppPurchase", 1, new Taxonomy("get_products", "succeed", catalogProducts.Count.ToString(), itemsWithCatalogProductType.ToString(), itemsWithStoreProductType.ToString()));
            
            // Stamped with the local current time, not a catalog-service timestamp.
            // PopulateCatalog then caches this catalog and raises CatalogUpdated.
            PopulateCatalog(new CachedCatalog(purchasableItems, System.DateTime.Now));
        }

        /// <summary>
        /// Reads this.settings, transactionFactory and purchaseRequests, so the constructor must
        /// assign all three before calling it.
        /// </summary>
        private StoreBase CreateStore() {
            // Any Store setting other than Store.Amazon gets a GooglePlayStore.
            if (settings.Store == Wellezo.Payments.IAP.Store.Amazon) {
                return new AmazonStore(this, this.settings, this.transactionFactory, this.purchaseRequests, this.logService, this.trackService);
            } 
            return new GooglePlayStore(this, this.settings, this.transactionFactory, this.purchaseRequests, this.logService, this.trackService);
        }

    	/// <summary>
        /// Buys a product.
        /// This purchase is explicitly initiated by the user
        /// </summary>
        /// <param name="item">The purchasable item to buy.</param>
        public override Task Purchase(PurchasableItem item) {
            // Delegates to the two-argument Purchase overload with null as the second argument.
            return this.Purchase(item, null);
        }
        
        /// <summary>
        /// Records the start time, screens the purchase through inAppPurchaseService, saves the
        /// request, then waits for store init within StoreInitTimeout before handing the request to
        /// the store. The returned task finishes once this work has been scheduled; results arrive
        /// through the purchase events.
        /// </summary>
        public override Task Purchase(PurchaseRequest purchaseRequest) {
            var productId = purchaseRequest.ProductId;
            // Uses local time, and the value is set on the caller's request object before
            // screening.
            purchaseRequest.StartTime = DateTime.Now;
            string purchaseId = null;
            PurchasableItem purchasableItem = purchaseRequest.PurchasableItem;
            // Prefers the item attached to the request; otherwise looks the item up by product id.
            // purchaseId stays null when neither is found.
            if (purchasableItem != null || PurchasableItemsByProductId.TryGetValue(purchaseRequest.ProductId, out purchasableItem)) {
                purchaseId = purchasableItem.Id;
            }
            trackService.LogCount("inAppPurchase", 1, new Taxonomy("purchase", "initiated", purchaseId, settings.GameVersion, null), purchaseRequest.RequestId);
            // Screening is best effort. Only a 403 response stops the purchase; a fault, a
            // cancellation or any other unsuccessful result is logged and the purchase continues.
            return inAppPurchaseService.Screen(purchaseRequest.PurchasableItem).Callback((Task<InAppPurchaseServiceResult> screenTask) => {
                // The try block covers only screening, so an exception while reading the screen
                // result is logged and the request is still saved and sent to the store.
                try {
                    if (screenTask.IsFaulted) {
                        var e = screenTask.Exception;
                        this.logService.Log("warn", new Dictionary<string, string>() {
                            { "screen_task", "exception" },
                            { "message", e.Message },
                            { "stacktrace", e.StackTrace }
                        }).IgnoreErrors();
                    } else if (screenTask.IsCanceled) {
                        this.logService.Log("info", new Dictionary<string, string>() {
                            { "screen_task", "cancelled" }
                        }).IgnoreErrors();
                    } else if (!screenTask.Result.IsSuccessful) {
                        var errorInfo = screenTask.Result.ErrorInfo;
                        // Stays 0 unless the error is a WebErrorInfo<TransportError> with a
                        // response, so a non-web error never matches 403.
                        int responseStatus = 0;
                        if (errorInfo != null) {
                            WebErrorInfo<TransportError> webErrorInfo = errorInfo.Error as WebErrorInfo<TransportError>;
                            if (webErrorInfo != null && webErrorInfo.Response != null) {
                                responseStatus = webErrorInfo.Response.Status;
                            }
                            // An HTTP 403 is taken as a risk rejection. A failed transaction with
                            // RiskScreenFailed is raised, and the method returns before the
                            // request is saved or sent to the store.
                            if (responseStatus == 403) {
								// Transaction was transaction rejected by risk management service
                                trackService.LogCount("inAppPurchase", 1, new Taxonomy("purchase", "risk_rejected", purchaseId, null, null), purchaseRequest.RequestId);
                                var responseStatusString = responseStatus.ToString();
                                ZLogger.Log<InAppPurchaser>.Error("Risk rejected transactions.  Response = {0}", responseStatusString);
                                logService.Log("warn", new Dictionary<string, string>() {
                                        { "code", "risk_rejected_transaction" },
                                        { "method", "purchase" },
                                        { "response", responseStatusString }
                                    });
                                // The transaction gets the product id captured before screening,
                                // plus the request id and metadata, so PurchaseFailed handlers can
                                // match it to the original request.
                                var transaction = transactionFactory.CreateTransaction();
                                transaction.State = Transaction.TransactionState.Failed;
                                transaction.ProductId = productId;
				                transaction.ErrorMessage = "Risk rejected transactions";
                                transaction.Error = Transaction.TransactionError.RiskScreenFailed;
				                transaction.RequestId = purchaseRequest.RequestId;
                                transaction.Metadata = purchaseRequest.Metadata;
                                OnPurchaseFailedEvent(transaction);
                                return Task.CompletedTask;
                            }
                        }
                        // Reached for any unsuccessful result other than 403. The log records the
                        // error text, or "(null)", and the status, which is 0 when none was
                        // available.
                        this.logService.Log("info", new Dictionary<string, string>() {
                            { "screen_task", "result_unsuccessful" },
                            { "error", errorInfo == null ? "(null)" : errorInfo.ToString() },
                            { "response_status", responseStatus.ToString() }
                        }).IgnoreErrors();
                    }
                } catch (Exception e) {                    
                    logService.Log("warn", new Dictionary<string, string>(){
                        { "code", "screen_handle_exception" },
                        { "method", "purchase" },
                        { "message", e.Message },
                        { "stacktrace", e.StackTrace }
                    }).IgnoreErrors();
                }
                
                // Save the request to the unfinished requests list, so it can be resumed automatically
                // in future app runs. If an unexpired, non-failed request for this product already
                // exists, we need to use the old request and not the new one.
                var existingRequest = purchaseRequests.FindByProductId(purchaseRequest.ProductId);
                // An existing request for the same product is reused if it has not expired and has
                // not failed, so a retried purchase continues the saved request instead of
                // creating a second one.
                if (existingRequest != null && !existingRequest.HasExpired() && !existingRequest.Failed) {
                    purchaseRequest = existingRequest;
                } else {
                    purchaseRequests.Add(purchaseRequest);
                }

                // Without a service client, or once the user has auth, an init attempt is forced
                // now, so a purchase does not sit through the retryer's back-off delay.
                if (serviceClient == null || this.serviceClient.HasUserAuth)
				{
					// Almost ready, so force a retry now.
					// This will also retry to fetch the store products if store initialization is still in progress.
                    this.storeInitRetryer.ForceRetryNow();
				}

                // Wait for store init to complete before making the request
                this.storeInitTask.Timeout(settings.StoreInitTimeout, settings.ThreadDispatcher).Callback((Task<Task<Result>> task) => {
                    // Init did not finish within StoreInitTimeout. The purchase fails with
                    // NotInitialized, and the saved request stays stored.
                    if (task.IsFaulted || task.IsCanceled) {
                        // Initialization golden path: init timeout purchase initiated
                        var failedTransaction = transactionFactory.CreateTransaction();
                        failedTransaction.Error = Transaction.TransactionError.NotInitialized;
                        failedTransaction.RequestId = purchaseRequest.RequestId;
                        failedTransaction.State = Transaction.TransactionState.Failed;
                        failedTransaction.ProductId = productId;
                        failedTransaction.ErrorMessage = "Store init timed out.";
                        failedTransaction.RequestId = purchaseRequest.RequestId;
                        failedTransaction.Metadata = purchaseRequest.Metadata;
                        OnPurchaseFailedEvent(failedTransaction);
                    } else {
                        trackService.LogCount("inAppPurchase", 1, new Taxonomy("purchase", "store_purchase_started", purchaseId, null, null), purchaseRequest.RequestId);
                        this.Store.Purchase(purchaseRequest);
                    }
                });
                // Completes as soon as the init wait has been scheduled. It does not wait for the
                // store purchase.
                return Task.CompletedTask;
            });
        }
        
        /// <summary>
        /// Requests one page of history and turns each dictionary entry of the
        /// "transaction_history" list into a TransactionHistory. Errors in the call itself are
        /// logged by CallbackOrLogErrors.
        /// </summary>
        public override Task<FetchTransactionHistoryResult> FetchTransactionHistory(TransactionHistoryRequest transactionHistoryRequest) {
            return inAppPurchaseService.FetchTransactionHistory(transactionHistoryRequest.Page, transactionHistoryRequest.PerPage).CallbackOrLogErrors(ZLogger.Log<InAppPurchaser>.Instance, "FetchTransactionHistory", fetchTask => {
                // An unsuccessful service result is passed through with its error info and no
                // list.
                if (!fetchTask.Result.IsSuccessful) {
                    return new FetchTransactionHistoryResult(fetchTask.Result.ErrorInfo);
                }
                var transactionHistoryList = new List<TransactionHistory>();
                var response = fetchTask.Result.Response;
                var historyList = response.GetListOrDefault<object>("transaction_history");
                // A missing list is an error, while an empty list yields an empty history.
                if (historyList == null) {
                    return new FetchTransactionHistoryResult(new ErrorInfo(null, "History list could not be found in response"));
                }
                foreach(var historyObject in historyList) {
                    // Entries that are not string-keyed dictionaries are skipped without error.
                    var history = historyObject as Dictionary<string, object>;
                    if (history != null) {
                        TransactionHistory transaction = new TransactionHistory();
                        transaction.TransactionId = history.GetString("transaction_identifier");
                        transaction.os = history.GetString("os");
                        transaction.ProductId = history.GetString("product_id");
                        string isoTime = history.GetString("occurred_at");
                        System.DateTime dateTime;
                        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;                        
                        // Parsing is exact and culture-invariant, so occurred_at must match
                        // ISO8601_DATE_FORMAT character for character, including the literal T and
                        // Z.
                        if(System.DateTime.TryParseExact(isoTime, ISO8601_DATE_FORMAT, culture, System.Globalization.DateTimeStyles.None, out dateTime)) {
                            transaction.TransactionDate = dateTime;
                        }
                        else {
                            // A missing or malformed time falls back to the local current time, so
                            // every returned entry has a date.
                            transaction.TransactionDate = System.DateTime.Now;
                        }                        
                        transactionHistoryList.Add(transaction);
                    }
                }
                // Returned read-only, in the same order as the service's list.
                return new FetchTransactionHistoryResult(transactionHistoryList.AsReadOnly());
            });
        }

        /// <summary>
        /// This method retrieves a list of purchases for the current user
        /// This is essential if your app offers non-consumable purchases accross multiple user devices
        /// An app can test if a user has an existing **non-consumable** entitlement before offering a  (non-consumable) purchase option - to prevent the user from double-purchasing. 
        /// If a user wants to download the purchased item on a second device, your game needs a way to restore the entitlement
        /// </summary>
        public override void RestorePurchases() {
            // Waits for store init within StoreInitTimeout, then asks the store to restore. The
            // outcome is reported later through OnPurchaseRestoredEvent.
            trackService.LogCount("inAppPurchase", 1, new Taxonomy("restorePurchases", "initiated", null, null, null));
            this.storeInitTask.Timeout(settings.StoreInitTimeout, settings.ThreadDispatcher).Callback((Task<Task<Result>> task) => {
                if (task.IsFaulted || task.IsCanceled) {
                    // Initialization golden path: init timeout restore purchases
                    trackService.LogCount("inAppPurchase", 1, new Taxonomy("restorePurchases", "failed", "timeout", null, null));
                    this.logService.Log("warn", new Dictionary<string, string>() {
                        { "code", "restore_purchase_store_init_timed_out" },
                        { "timeout", settings.StoreInitTimeout.TotalSeconds.ToString() }
                    }).IgnoreErrors();
                } else {
                    // Only reached once storeInitTask has completed, which may also be after
                    // initialization gave up.
                    this.Store.RestorePurchases();
                }
            });
        }

        /// <summary>
        /// This method is used to acknowledge a product is consumed or entitled.
        /// </summary>
        /// <param name="transaction">Transaction object</param>
        public override void FinishTransaction(Transaction transaction) {
            // Looked up before the wait, from the transaction's item or its product id.
            string purchaseId = GetPurchaseId(transaction);
            trackService.LogCount("inAppPurchase", 1, new Taxonomy("finishPurchase", "initiated", purchaseId, null, null), transaction.RequestId);
            // On timeout nothing is finished or deleted, so the saved request stays in storage for
            // a later attempt.
            this.storeInitTask.Timeout(settings.StoreInitTimeout, settings.ThreadDispatcher).Callback((Task<Task<Result>> task) => {
                if (task.IsFaulted || task.IsCanceled) {
                    // Initialization golden path: init timeout finish purchase
                    trackService.LogCount("inAppPurchase", 1, new Taxonomy("finishPurchase", "failed", purchaseId, "timeout", null), transaction.RequestId);
                    this.logService.Log("warn", new Dictionary<string, string>() {
                        { "code", "finish_transaction_store_init_timed_out" },
                        { "timeout", settings.StoreInitTimeout.TotalSeconds.ToString() }
                    }).IgnoreErrors();
                } else {
                    // The store is told to finish first, and only then is the saved request
                    // deleted.
                    this.Store.FinishPurchase(transaction);
                    // Remove the request from storage
                    this.purchaseRequests.Delete((PurchaseRequest purchaseRequest) => {
                        // Deletes every saved request whose request id or product id matches, so
                        // all pending requests for this product are cleared, not only this one.
                        return purchaseRequest.RequestId == transaction.RequestId || purchaseRequest.ProductId == transaction.ProductId;
                    });
                    trackService.LogCount("inAppPurchase", 1, new Taxonomy("finishPurchase", "completed", purchaseId, null, null), transaction.RequestId);
                }
            });
        }

        #region Events

        /// <summary>
        /// Each On...Event method below follows the same pattern: invoke the subscribers inside a
        /// try block, log to both the log service and ZLogger if one throws, then track the event.
        /// An exception from game code therefore never reaches the store that raised it.
        /// </summary>
        protected internal void OnPurchaseWarningEvent(Transaction transaction, string message) {
            // Read before invoking handlers so the log entry has them even when transaction is
            // null.
            string requestId = transaction != null ? transaction.RequestId : null;
            string productId = transaction != null ? transaction.ProductId : null;
            if (this.PurchaseWarningOccurred != null) {
                TransactionEventArgs eventArgs = new TransactionEventArgs(transaction);
                try {
                    this.PurchaseWarningOccurred(this, eventArgs);
                } catch(Exception ex) {
                    this.logService.Log("error", new Dictionary<string, string>() {
                            { "code", "purchase_warning_event_exception" },
                            { "exception_type", ex.GetType().FullName },
                            { "message", ex.Message },
                            { "stacktrace", ex.StackTrace },
                            { "product_id", productId },
                            { "request_id", requestId }
                        }).IgnoreErrors();
                    ZLogger.Log<InAppPurchaser>.ErrorParams(ex, "An error occurred at onPurchaseWarning callback. ProductId={1}, ErrorMessage={0}", ex.Message, productId);
                }
            }
            // Tracking runs whether or not anyone subscribed or a handler threw, with the warning
            // text as a taxonomy value.
            string purchaseId = GetPurchaseId(transaction);
            trackService.LogCount("inAppPurchase", 1, new Taxonomy("purchase", "warning", purchaseId, message, null), requestId);
        }

        /// <summary>
        /// Tracked as "completed" with the purchase id and transaction id.
        /// </summary>
        protected internal void OnPurchaseCompletedEvent(Transaction transaction) {
            if (this.PurchaseCompleted != null) {
                TransactionEventArgs eventArgs = new TransactionEventArgs(transaction);
                try {
                    this.PurchaseCompleted(this, eventArgs);
                }
                catch(Exception ex) {
                    this.logService.Log("error", new Dictionary<string, string>() {
                            { "code", "purchase_completed_event_exception" },
                            { "exception_type", ex.GetType().FullName },
                            { "message", ex.Message },
                            { "stacktrace", ex.StackTrace },
                        }).IgnoreErrors();
                    ZLogger.Log<InAppPurchaser>.ErrorParams(ex, "An error occurred at onPurchaseCompleted callback. ErrorMessage={0}", ex.Message);
                }
            }
            // The lookups are null-safe, so a null transaction is tracked with null ids.
            string purchaseId = GetPurchaseId(transaction);
            string requestId = transaction != null ? transaction.RequestId : null;
            string transactionId = transaction != null ? transaction.TransactionId : null;
            trackService.LogCount("inAppPurchase", 1, new Taxonomy("purchase", "completed", purchaseId, null, transactionId), requestId);
        }

        /// <summary>
        /// Unlike the others, this method wraps the whole block in try/finally. Reporting the
        /// failure to inAppPurchaseService, tracking it and logging it therefore happen even if
        /// creating the event args or a handler throws.
        /// </summary>
        protected internal void OnPurchaseFailedEvent(Transaction transaction) {
            try {
                if (this.PurchaseFailed != null) {
                    TransactionEventArgs eventArgs = new TransactionEventArgs(transaction);
                    this.PurchaseFailed(this, eventArgs);
                }
            }
            catch(Exception ex) {
                this.logService.Log("error", new Dictionary<string, string>() {
                        { "code", "purchase_failed_event_exception" },
                        { "exception_type", ex.GetType().FullName },
                        { "message", ex.Message },
                        { "stacktrace", ex.StackTrace },
                    }).IgnoreErrors();
                ZLogger.Log<InAppPurchaser>.ErrorParams(ex, "An error occurred at onPurchaseFailed callback. ErrorMessage={0}", ex.Message);
            }
            finally {
                // The service report is not awaited. Faults are only logged, at error level, with
                // the inner exception.
                inAppPurchaseService.Failed(transaction).Callback(task => {
                    if (task.IsFaulted) {
                        var e = task.Exception.InnerException;
                        this.logService.Log("error", new Dictionary<string, string>() {
                                { "code", "purchase_failed_service_exception" },
                                { "exception_type", e.GetType().FullName },
                                { "message", e.Message },
                                { "stacktrace", e.StackTrace },
                            }).IgnoreErrors();
                        ZLogger.Log<InAppPurchaser>.ErrorParams(e, "An error occurred at when logging failed transaction. ErrorMessage={0}", e.Message);
                    }
                });
                // Each field is read null-safely. A null transaction is reported with null values,
                // and Error becomes null rather than an enum name.
                string purchaseId = GetPurchaseId(transaction);
                string productId = transaction != null ? transaction.ProductId : null;
                string error = transaction != null ? transaction.Error.ToString() : null;
                string errorMessage = transaction != null ? transaction.ErrorMessage : null;
                string transactionId = transaction != null ? transaction.TransactionId : null;
                string requestId = transaction != null ? transaction.RequestId : null;
                trackService.LogCount("inAppPurchase", 1, new Taxonomy("purchase", "failed", purchaseId, error, errorMessage), requestId);
                this.logService.Log("warn", new Dictionary<string, string>() {
                        { "code", "purchase_failed" },
                        { "product_id", productId },
                        { "request_id", requestId },
                        { "error", error },
                        { "error_message", errorMessage },
                        { "transaction_id", transactionId }
                    }).IgnoreErrors();
            }
        }

        /// <summary>
        /// Does nothing at all for a null transaction: no event and no tracking.
        /// </summary>
        protected internal void OnPurchaseCancelledEvent(Transaction transaction) {
            if (transaction != null) {
                if (this.PurchaseCancelled != null) {
                    TransactionEventArgs eventArgs = new TransactionEventArgs(transaction);
                    try {
                        this.PurchaseCancelled(this, eventArgs);
                    }
                    catch(Exception ex) {
                        this.logService.Log("error", new Dictionary<string, string>() {
                                { "code", "purchase_cancelled_event_exception" },
                                { "exception_type", ex.GetType().FullName },
                                { "message", ex.Message },
                                { "stacktrace", ex.StackTrace },
                            }).IgnoreErrors();
                        ZLogger.Log<InAppPurchaser>.ErrorParams(ex, "An error occurred at onPurchaseCancelled callback. ErrorMessage={0}", ex.Message);
                    }
                }
                string purchaseId = GetPurchaseId(transaction);
                string requestId = transaction.RequestId;
                string transactionId = transaction != null ? transaction.TransactionId : null;
                trackService.LogCount("inAppPurchase", 1, new Taxonomy("purchase", "cancelled", purchaseId, null, transactionId), requestId);
            }
        }

        /// <summary>
        /// Handlers receive only the success flag from the restore.
        /// </summary>
        protected internal void OnPurchaseRestoredEvent(bool status) {
            if (this.PurchaseRestored != null) {
                PurchaseRestoredEventArgs eventArgs = new PurchaseRestoredEventArgs(status);
                try {
                    this.PurchaseRestored(this, eventArgs);
                }
                catch(Exception ex) {
                    this.logService.Log("error", new Dictionary<string, string>() {
                            { "code", "purchase_restored_event_exception" },
                            { "exception_type", ex.GetType().FullName },
                            { "message", ex.Message },
                            { "stacktrace", ex.StackTrace },
                        }).IgnoreErrors();
                    ZLogger.Log<InAppPurchaser>.ErrorParams(ex, "An error occurred at onPurchaseRestore callback. ErrorMessage={0}", ex.Message);
                }
            }
            // The status is tracked as the bool's string form in the purchase id slot.
            trackService.LogCount("inAppPurchase", 1, new Taxonomy("purchase", "restored", status.ToString(), null, null));
        }

        /// <summary>
        /// Tracked as "pending_approval" with the purchase id and request id.
        /// </summary>
        protected internal void OnPurchasePendingApprovalEvent(Transaction transaction) {
            if (this.PurchasePendingApprovalOccurred != null) {
                TransactionEventArgs eventArgs = new TransactionEventArgs(transaction);
                try {
                    this.PurchasePendingApprovalOccurred(this, eventArgs);
                }
                catch(Exception ex) {
                    this.logService.Log("error", new Dictionary<string, string>() {
                            { "code", "purchase_pending_approval_event_exception" },
                            { "exception_type", ex.GetType().FullName },
                            { "message", ex.Message },
                            { "stacktrace", ex.StackTrace },
                        }).IgnoreErrors();
                    ZLogger.Log<InAppPurchaser>.ErrorParams(ex, "Error occurred at onPurchasePendingApproval callback. ErrorMessage={0}", ex.Message);
                }
            }
            string purchaseId = GetPurchaseId(transaction);
            string requestId = transaction != null ? transaction.RequestId : null;
            trackService.LogCount("inAppPurchase", 1, new Taxonomy("purchase", "pending_approval", purchaseId, null, null), requestId);
        }

        /// <summary>
        /// Handlers are raised only through the On...Event methods above, each guarded by a null
        /// check and a try/catch.
        /// </summary>
        public override event EventHandler<TransactionEventArgs> PurchaseWarningOccurred;
        public override event EventHandler<TransactionEventArgs> PurchaseCompleted;
        public override event EventHandler<TransactionEventArgs> PurchaseFailed;
        public override event EventHandler<TransactionEventArgs> PurchaseCancelled;
        public override event EventHandler<PurchaseRestoredEventArgs> PurchaseRestored;
        public override event EventHandler<TransactionEventArgs> PurchasePendingApprovalOccurred;

        #endregion

        #region Catalog properties

        /// <summary>
        /// Set only through PopulateCatalog, together with the two lookup dictionaries, so all
        /// three always describe the same item set.
        /// </summary>
        public override ReadOnlyCollection<PurchasableItem> PurchasableItems {
            get;
            protected set;
        }
        
        /// <summary>
        /// Keys are unique item Ids; PopulateCatalog drops later items that repeat an Id.
        /// </summary>
        public override Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsById {
            get;
            protected set;
        }
        
        /// <summary>
        /// Used to resolve product ids in Purchase, GetPurchaseId and PopulateCatalogFromProducts.
        /// Keys are unique, because later items that repeat a ProductId are dropped.
        /// </summary>
        public override Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsByProductId {
            get;
            protected set;
        }       
        #endregion
        
        /// <summary>
        /// Raised at most once per store initialization, from BeginStoreInitialization, and only
        /// when initialization succeeded.
        /// </summary>
        [Obsolete("The Initialized event is deprecated, since initialization is now handled transparently to the user.")]
        public override event EventHandler Initialized;
        
        /// <summary>
        /// This method is deprecated.  IAP is now always initialized by the time the game uses it
        /// since the InAppPurchaser constructor sets it up.
        /// </summary>
        [Obsolete("The IsInitialized property is deprecated, since initialization is now handled transparently to the user.")]
        public override bool IsInitialized { get; protected set; }
        
        // ============================ STATIC CONSTRUCTOR METHODS  =====================================
        
        /// <summary>
        /// Creates an IAP instance, reading an initial catalog from a json file.
        /// This constructor will be used if the assets are compiled on the device.
        /// </summary>
        public static InAppPurchaser CreateWithCatalogFromFile(
            CatalogServiceBase catalogService, InAppPurchaseServiceBase inAppPurchaseService, 
            ITrackService trackService, InAppPurchaseSettings settings, TransactionQueueBase transactionQueue, ILogService logService, CatalogSerializerBase catalogSerializer,
            string directory = DefaultCatalogDirectory, IServiceClient serviceClient = null) {
            // An explicit null falls back to the same default folder as the omitted argument.
            if (directory == null) {
                directory = DefaultCatalogDirectory;
            }
            // Combined into a Resources path of the directory, a slash and the settings' catalog
            // file name.
            string catalogFilePath = directory + "/" + settings.CatalogFile; 
            // Resources.Load returns null when no asset of this type exists at the path, which is
            // handled next.
            TextAsset textAsset = Resources.Load<TextAsset>(catalogFilePath);
            // A missing asset means the constructor runs with no initial catalog and relies on the
            // cache or starts empty.
            if (textAsset == null) {
                // There is no initial catalog for this game.
                return new InAppPurchaser(catalogService, inAppPurchaseService, trackService, settings, transactionQueue, logService, catalogSerializer, null, serviceClient);
            }
            string catalogJson = textAsset.text;
            // An empty asset is treated the same as a missing one.
            if (String.IsNullOrEmpty(catalogJson)) {
                // The initial catalog is empty.
                return new InAppPurchaser(catalogService, inAppPurchaseService, trackService, settings, transactionQueue, logService, catalogSerializer, null, serviceClient);
            }
            // Parsing, and the fallback for malformed JSON, happens in CreateWithCatalogJSON.
            return InAppPurchaser.CreateWithCatalogJSON(catalogService, inAppPurchaseService, trackService, settings, transactionQueue, logService, catalogSerializer, catalogJson, serviceClient);
        }

        /// <summary>
        /// Creates an IAP instance, specifying an initial catalog json string.
        /// This constructor should be used if you want to use a server-side purchasables response to populate the initial data.
        /// </summary>
        public static InAppPurchaser CreateWithCatalogJSON(CatalogServiceBase catalogService, InAppPurchaseServiceBase inAppPurchaseService, ITrackService trackService, InAppPurchaseSettings settings, TransactionQueueBase transactionQueue, ILogService logService, CatalogSerializerBase catalogSerializer, string catalogJson, IServiceClient serviceClient = null) {
            // Parsing is delegated to the catalog service so the JSON format matches what
            // FetchProducts receives.
            FetchCatalogProductsResult fetchCatalogProductsResult = catalogService.ParseProducts(catalogJson);
            // On a parse failure the instance is still created, with no initial catalog, rather
            // than throwing.
            if (!fetchCatalogProductsResult.IsSuccessful) {
                // Malformed JSON provided.
                return new InAppPurchaser(catalogService, inAppPurchaseService, trackService, settings, transactionQueue, logService, catalogSerializer, null, serviceClient);
            }           
            // Construct a list of purchasable items from the initial catalog
            var purchasableItems = new List<PurchasableItem>(fetchCatalogProductsResult.CatalogProducts.Count);
            foreach (var catalogProduct in fetchCatalogProductsResult.CatalogProducts) {
                // At this point we only have catalog items.
                var purchasableItem = new PurchasableItem(catalogProduct, null);
                purchasableItems.Add(purchasableItem);
            }
            // Keeps the parsed catalog timestamp, which the constructor compares with the cached
            // catalog's timestamp to pick the newer one.
            var cachedCatalog = new CachedCatalog(purchasableItems, fetchCatalogProductsResult.CatalogTimestamp);
            return new InAppPurchaser(catalogService, inAppPurchaseService, trackService, settings, transactionQueue, logService, catalogSerializer, cachedCatalog, serviceClient);
        }

        // ================== Utility Functions ===============================

        private static string ProductToId(CatalogProduct product) {
            // Used with List.ConvertAll to turn catalog products into the id list sent to the
            // store.
            return product.ProductId;
        }
        
        /// <summary>
        /// Returns the item Id used as the purchase id in tracking, or null for a null transaction
        /// or an unknown product.
        /// </summary>
        private string GetPurchaseId(Transaction transaction) {
            string purchaseId = null;
            if (transaction != null) {
                PurchasableItem retrievedPurchasableItem = transaction.PurchasableItem;
                // The transaction's own item takes priority, and the catalog lookup by product id
                // is tried only when it has none.
                if ((retrievedPurchasableItem != null) || (this.PurchasableItemsByProductId.TryGetValue(transaction.ProductId, out retrievedPurchasableItem))) {
                    purchaseId = retrievedPurchasableItem.Id;
                }
            }
            return purchaseId;
        }
    }
}
